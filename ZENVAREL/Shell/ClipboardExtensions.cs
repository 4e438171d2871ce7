/*
 * Clipboard reads and writes catch the ExternalException that Windows raises when another process
 * holds the clipboard, and report it instead of passing it to the caller.
 */
using System.Runtime.InteropServices;
using ZENVAREL.ErrorHandling;
using ZENVAREL.Services;
using System.Drawing;
using System.Windows.Forms;

namespace ZENVAREL.Shell
{
	/// <summary>
	/// Clipboard access that reports clipboard errors instead of throwing them.
	/// </summary>
	public static class ClipboardExtensions
	{

		public static void SafelySetText (string strText)
		{
			try
			{
                // Clipboard.SetText refuses empty text, so null or empty text clears the clipboard.
                if (string.IsNullOrEmpty(strText))
                    Clipboard.Clear();
                else
                    Clipboard.SetText(strText);
			}
			catch ( ExternalException exc )
			{
				// The registered reporting engine takes the report; the global handler is used
				// only when no engine is registered.
				IErrorReportingEngine engine = AppServices.GetService<IErrorReportingEngine>();
				if ( engine != null )
					engine.Report( exc, true );
				else
					GlobalErrorHandler.ReportError( exc, true );
			}
		}

		public static bool SafelyGetImage (out Image img)
		{
			try
			{
                // True means the clipboard was read, even if it held no image and img is null;
                // false follows only a clipboard error.
                img = Clipboard.GetImage();
				return true;
			}
			catch ( ExternalException exc )
			{
				AppServices.Expect<IErrorReportingEngine>( re => {re.Report( exc, true );} );
			}

			img = null;
			return false;
		}
	}
}
