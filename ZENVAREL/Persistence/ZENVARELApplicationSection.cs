/*
 * Maps the application's custom configuration section onto typed properties: a required tag
 * attribute plus optional urls, persistence and error-reporting child elements. GetConfigSection
 * and TryGetConfigSection load the section through ConfigurationManager, and UrlsElement.ToUri
 * turns a page string into an absolute Uri. Each property reads and writes its value by the name
 * in its ConfigurationProperty attribute, so that string must match the XML.
 */
using System.Configuration;

namespace ZENVAREL.Persistence
{
    /// <summary>
    /// This encapsulates the zenvarel-application section of an xml configuration file.
    /// The following is an example:
    /// <![CDATA[
    /// <zenvarel-application tag="e-Diary">
    ///   <persistence name="Data" />
    /// </zenvarel-application>
    /// ]]>
    /// </summary>
	public class ZENVARELApplicationSection : ConfigurationSection
	{
        public static ZENVARELApplicationSection GetConfigSection ()
        {
            // Uses the same lookup as TryGetConfigSection, but an absent section raises a
            // ConfigurationErrorsException.
            ZENVARELApplicationSection sect = ZENVARELApplicationSection.TryGetConfigSection();
            if (sect == null)
                throw (new ConfigurationErrorsException ("Missing zenvarel-application configuration section"));
            return sect;
        }

        public static ZENVARELApplicationSection TryGetConfigSection ()
        {
            // The as-cast gives null both when no section is registered under this name and when
            // one is registered with another type.
            return ConfigurationManager.GetSection("zenvarel-application") as ZENVARELApplicationSection;
        }

		/// <summary>
		/// Required: a section with no tag attribute fails to load with a
		/// ConfigurationErrorsException.
		/// </summary>
		[ConfigurationProperty("tag", IsRequired=true)]
		public string Tag
		{
			get { return this["tag"] as string ; }
			// Sections returned by GetSection are read-only, so setters like this one succeed only
			// on a section taken from an opened Configuration.
			set {this["tag"] = value; }
		}

        [ConfigurationProperty("urls", IsRequired = false)]
        public UrlsElement Urls
        {
            get { return this["urls"] as UrlsElement ; }
        }

        [ConfigurationProperty("persistence", IsRequired = false)]
        public PersistenceElement Persistence
        {
            get { return this["persistence"] as PersistenceElement ; }
        }

		/// <summary>
		/// Error reporting persists for the whole application
		/// </summary>
		[ConfigurationProperty ("error-reporting", IsRequired = false)]
		public ErrorReportingElement ErrorReporting
		{
			get { return this["error-reporting"] as ErrorReportingElement; }
		}

    }

    /// <summary>
    /// Summary description for PersistenceElement.
    /// </summary>
    public class PersistenceElement : ConfigurationElement
    {
        /// <summary>
        /// The property is DataPath, but the XML attribute it reads is name, as in the example
        /// above.
        /// </summary>
        [ConfigurationProperty("name", IsRequired=false)]
        public string DataPath
        {
            get {return this["name"] as string ; }
            set {this["name"] = value; }
        }

    }

	public class ErrorReportingElement :ConfigurationElement
	{
		/// <summary>
		/// Specifies an alternative address to send error reports, e.g. during transition
		/// or for users with a custom reporting server
		/// </summary>
		[ConfigurationProperty ("server", IsRequired = false)]
		public string Server
		{
			// Absent optional attributes come back through the as-cast as null or empty, so
			// callers test for both.
			get { return this["server"] as string ; }
			set { this["server"] = value; }
		}
	}

    /// <summary>
    /// Specialised wrapper for the zenvarel-application/urls section of a config file. This section specifies web page
    /// that may vary between products within a product family, and thus accessed using a list of well known keys.
    /// </summary>
    public class UrlsElement :ConfigurationElement
    {

        /// <summary>
        /// Each page key is optional and independent of the others; ToUri is the only step that
        /// checks a value's form.
        /// </summary>
        [ConfigurationProperty ("home-page", IsRequired =false)]
        public string HomePage
        {
            get { return this["home-page"] as string ; }
            set { this["home-page"] = value ; }
        }

        [ConfigurationProperty ("buy-now-page", IsRequired =false)]
        public string BuyNowPage
        {
            get { return this["buy-now-page"] as string ; }
            set { this["buy-now-page"] = value ; }
        }

        [ConfigurationProperty ("contact-page", IsRequired = false)]
        public string ContactPage
        {
            get { return this["contact-page"] as string ; }
            set { this["contact-page"] = value ; }
        }

        [ConfigurationProperty ("survey-page", IsRequired = false)]
        public string SurveyPage
        {
            get { return this["survey-page"] as string ; }
            set { this["survey-page"] = value ; }
        }

        [ConfigurationProperty ("recommend-yes", IsRequired = false)]
        public string RecommendYes
        {
            get { return this["recommend-yes"] as string ; }
            set { this["recommend-yes"] = value ; }
        }

        [ConfigurationProperty ("recommend-no", IsRequired = false)]
        public string RecommendNo
        {
            get { return this["recommend-no"] as string ; }
            set { this["recommend-no"] = value ; }
        }

        [ConfigurationProperty ("version-history-page", IsRequired = false)]
        public string VersionHistoryPage
        {
            get { return this["version-history-page"] as string ; }
            set { this["version-history-page"] = value ; }
        }

        [ConfigurationProperty ("documentation-page", IsRequired = false)]
        public string DocumentationPage
        {
            get { return this["documentation-page"] as string ; }
            set { this["documentation-page"] = value ; }
        }


        /// <summary>
        /// The property name and key differ here: RegistrationHelp reads registration-help-page.
        /// </summary>
        [ConfigurationProperty ("registration-help-page", IsRequired = false)]
        public string RegistrationHelp
        {
            get { return this["registration-help-page"] as string ; }
            set { this["registration-help-page"] = value ; }
        }

        [ConfigurationProperty ("facebook-page", IsRequired = false)]
        public string FacebookPage
        {
            get { return this["facebook-page"] as string ; }
            set { this["facebook-page"] = value ; }
        }

        [ConfigurationProperty ("youtube-page", IsRequired = false)]
        public string YouTubePage
        {
            get { return this["youtube-page"] as string ; }
            set { this["youtube-page"] = value ; }
        }

        [ConfigurationProperty ("forum-page", IsRequired = false)]
        public string ForumPage
        {
            get { return this["forum-page"] as string ; }
            set { this["forum-page"] = value ; }
        }

        [ConfigurationProperty ("newsletter-subscription-page", IsRequired = false)]
        public string NewsletterSubscriptionPage
        {
            get { return this["newsletter-subscription-page"] as string ; }
            set { this["newsletter-subscription-page"] = value ; }
        }

        /// <summary>
        /// Only absolute strings become a Uri. A value with a scheme such as http: parses, while a
        /// relative value like help.html, an empty value or null gives null instead of an
        /// exception.
        /// </summary>
        public System.Uri ToUri (string strUri)
        {
            System.Uri uri ;

            if ( System.Uri.TryCreate (strUri, System.UriKind.Absolute, out uri) )
                return uri;

            return null;
        }
    }
}
