/*
 * Opens a link through the Windows shell on a new STA thread, so the caller does not wait. The
 * thread holds the instance and runs ShowUrl; on failure it logs the error and shows
 * frmShowUrlError modally on that same thread.
 */
using System;
using System.Diagnostics;
using System.Threading;
using ZENVAREL.Persistence;
using ZENVAREL.Services;
using NLog;

namespace ZENVAREL.Shell
{
	/// <summary>
	/// Opens a URL with the shell on a separate STA thread, showing the URL in a dialog if that fails.
	/// </summary>
	public class WebBrowser
	{
		private readonly string m_strUrl;

		private WebBrowser (string strUrl)
		{
			if ( string.IsNullOrEmpty( strUrl ) )
				throw new ArgumentNullException( "strUrl" );

			m_strUrl = strUrl;

			Thread thread = new Thread( new ThreadStart( this.ShowUrl ) );
			// The dialog shown on failure needs a single-threaded apartment.
			thread.TrySetApartmentState( ApartmentState.STA );
			thread.Start();
		}

		public static void ShowUrl (Uri uriUrl)
		{
			new WebBrowser( uriUrl.AbsoluteUri );
		}

		/// <summary>
		/// Shows a URL with a referral query naming the application, the context and, where known, the installation
		/// </summary>
		public static void ShowUrl (Uri uriUrl, string strContext)
		{
			string strAppId;
			string strInstallId = null;

			IInstallationInfo info = AppServices.GetService<IInstallationInfo>();
			if ( info != null )
			{
				strInstallId = info.GetFormattedInstallId();
				strAppId = info.ApplicationId.ToLower();
			}
			else
			{
				strAppId = AppServices.Id.ToLower();
			}

			// Example: app id "app", context "menu" and install id "42" give
			// zenvarel_ref=app-menu&u=42.
			string strRef = "zenvarel_ref=" + strAppId + "-" + strContext;
			if ( !string.IsNullOrEmpty( strInstallId ) )
				strRef = strRef + "&u=" + strInstallId;

			UriBuilder builder = new UriBuilder( uriUrl );
			// UriBuilder.Query returns a leading "?", and its setter adds one back. So "?a=1" is
			// trimmed to "a=1" and becomes "a=1&zenvarel_ref=app-menu"; a bare "?" counts as no
			// query.
			if ( !string.IsNullOrEmpty( builder.Query ) && builder.Query.Length > 1 )
				builder.Query = builder.Query.Substring( 1 ) + "&" + strRef;
			else
				builder.Query = strRef;

			ShowUrl( builder.Uri );
		}

		protected void ShowUrl ()
		{
			try
			{
				Process proc = new Process();
				ProcessStartInfo psi = new ProcessStartInfo( m_strUrl )
				{
					WindowStyle = ProcessWindowStyle.Normal,
					UseShellExecute = true
				};
				proc.StartInfo = psi;
				proc.Start();
				proc.Dispose();
			}
			catch ( Exception exc )
			{
				// A failed start is logged before the dialog opens, because ShowDialog blocks this
				// thread until the user closes it.
				LogManager.GetCurrentClassLogger().Error<Exception>( exc );

				using ( frmShowUrlError frm = new frmShowUrlError( m_strUrl ) )
				{
					frm.ShowDialog();
				}
			}
		}
	}
}
