/*
 * Checks a text box's contents. When an ErrorProvider is given, it sets the error text on failure
 * and clears it on success; otherwise only the return value carries the result.
 */
using System;
using System.Windows.Forms;
using System.Net.Mail;

namespace ZENVAREL.Services
{
	/// <summary>
	/// Validation of text box input, optionally indicated with an ErrorProvider.
	/// </summary>
	public static class ValidationHelpers
	{
		#region This method will check an Email Address.

		/// <summary>
		/// Validates mail address using a simple text pattern
		/// </summary>
		/// <param name="ep">An ErrorProvider to indicate errors, may be null.</param>
		public static bool IsValidEmail (TextBox txt, ErrorProvider ep = null)
		{
			try
			{
				string strAddress = txt.Text;

				// Empty text fails with "Required" before parsing; any text that MailAddress
				// accepts passes, including the display-name form, and its FormatException message
				// becomes the error text.
				if ( string.IsNullOrEmpty( strAddress ) )
				{
					if ( ep != null )
						ep.SetError( txt, "Required" );
					return false;
				}

                // converts an email address into a MailAddress instance.
                // if this fails, the address is formatted incorrectly
                new MailAddress ( strAddress );

				if ( ep != null )
					ep.SetError( txt, null );

				return true;
			}
			catch ( FormatException exc )
			{
				if ( ep != null )
					ep.SetError( txt, exc.Message );
				return false;
			}
		}
		#endregion

		public static bool IsValidName (TextBox txt, ErrorProvider ep = null)
		{
			string strPerson = txt.Text;

			if ( string.IsNullOrEmpty( strPerson ) )
			{
				if ( ep != null )
					ep.SetError( txt, "Required" );

				return false;
			}

			// Example: "Ann & Bob" fails at '&', and the error lists all nine characters separated
			// by commas; text of only spaces passes.
			char[] arrInvalid = new[] {'[', ']', '<', '>', '?', '&', '%', '@', '*'};

			//make sure that none of the invalid characters is present
			if ( strPerson.IndexOfAny( arrInvalid ) >= 0 )
			{
				if ( ep != null )
					ep.SetError( 
						txt, 
						"The following characters are not allowed: " 
							+ string.Join( ", ", arrInvalid ) 
					);
				return false;
			}

			if ( ep != null )
				ep.SetError( txt, null );

			return true;
		}
	}
}
