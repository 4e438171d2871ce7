using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZENVAREL.Persistence;

namespace ZENVAREL.Shell
{
    /// <summary>
    /// Holds named links: fixed Uri properties plus custom entries added at runtime. Lookups check
    /// the custom entries first.
    /// </summary>
    public class WebDestinations : IWebDestinations
    {
        /// <summary>
        /// Main page (not particularly a developers page)
        /// </summary>
		public Uri HomePage { get; set; }
        /// <summary>
        /// Page with the online store.
        /// </summary>
		public Uri BuyNowPage { get; set; }
        /// <summary>
        /// Page with contact information.
        /// </summary>
		public Uri ContactPage { get; set; }
        /// <summary>
        /// Software survey.
        /// </summary>
		public Uri SurveyPage { get; set; }
        /// <summary>
        /// If 'yes' is selected on the recommendations, then this is the next page.
        /// </summary>
		public Uri RecommendYes { get; set; }
        /// <summary>
        /// Negative recommendation results.
        /// </summary>
		public Uri RecommendNo { get; set; }
        /// <summary>
        /// Page with the software version history
        /// </summary>
		public Uri VersionHistoryPage { get; set; }
        /// <summary>
        /// Base uri for all the documentation sites.
        /// </summary>
		public Uri DocumentationBasePage { get; set; }
        /// <summary>
        /// Documentation about this software.
        /// </summary>
		public Uri DocumentationHomePage { get; set; }
        /// <summary>
        /// Documentation on registration.
        /// </summary>
		public Uri RegistrationHelp { get; set; }
        /// <summary>
        /// Facebook page
        /// </summary>
        public Uri FacebookPage { get; set; }
        /// <summary>
        /// Youtube page
        /// </summary>
        public Uri YouTubePage { get; set; }
        /// <summary>
        /// Forum page
        /// </summary>
        public Uri ForumPage { get; set; }
        /// <summary>
        /// Newsletter sign up page.
        /// </summary>
        public Uri NewsletterSubscriptionPage { get; set; }
        
        /// <summary>
        /// Yields custom names first, then every public Uri property, including unset ones. A name
        /// can appear twice if a custom entry reuses a property name.
        /// </summary>
        public IEnumerable<string> Destinations
        {
            get
            {
                foreach (var strKey in m_CustomDestinations.Keys)
                {
                    yield return strKey;
                }
                var Destinations = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
                foreach (var Dest in Destinations)
                {
                    if (Dest.PropertyType == typeof(Uri))
                    {
                        yield return Dest.Name;
                    }
                }
            }
        }

        public void Add(string strName, Uri uriDestination)
        {
            // Names are case-sensitive. A duplicate name throws ArgumentException and a null name
            // throws ArgumentNullException.
            m_CustomDestinations.Add(strName, uriDestination);
        }

        public Uri Find(string strName)
        {
            Uri uriDestination;
            // A custom entry shadows a property of the same name. Property names match ordinally,
            // and an unset property returns null just like an unknown name.
            if (m_CustomDestinations.TryGetValue(strName, out uriDestination))
                return uriDestination;
            var prop = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).FirstOrDefault(x => string.Equals(x.Name, strName, StringComparison.Ordinal) && x.PropertyType == typeof(Uri));
            if (prop != null)
                return prop.GetValue(this) as Uri;
            return null;
        }

        public Uri Get(string strName)
        {
            // Throws for unknown names and for unset properties alike.
            return Find(strName) ?? throw new ArgumentOutOfRangeException(nameof(strName), "Missing " + strName);
        }

        private readonly Dictionary<string, Uri> m_CustomDestinations = new Dictionary<string, Uri>();
    }
}
