/*
 * Keeps one default icon shared by all forms and falls back to the embedded DefaultFormIcon
 * resource when none is set. Also finds the form that best stands for the application.
 */
using System.Windows.Forms;
using System.Drawing;
using ZENVAREL.Properties;

namespace ZENVAREL.Shell
{
	/// <summary>
	/// Summary description for FormExtensions.
	/// </summary>
	public static class FormExtensions
	{
		static Icon m_DefaultIcon;

		public static void SetDefaultIcon (this Form frm, Icon di)
		{
			m_DefaultIcon = di;
			ApplyDefaultIcon( frm );
		}

		public static void SetDefaultIcon(Icon di)
		{
			m_DefaultIcon = di;
		}

		/// <summary>
		/// Apply ZENVAREL's default icon to a form, normally the application's main form
		/// </summary>
        public static void ApplyDefaultIcon(this Form frm)
        {
            if (m_DefaultIcon == null)
            {
                // Each form is given its own clone, so no form ever holds the shared icon instance
                // itself.
                frm.Icon = (Icon) Resources.DefaultFormIcon.Clone();
            }
            else
            {
                frm.Icon = (Icon) m_DefaultIcon.Clone();
            }
        }

        public static Form FindApplicationForm ()
		{
			// The order of preference is the active form, then the first MDI container, then the
			// first open form; the result is null when no form is open.
			Form frm = Form.ActiveForm;
			if ( frm == null )
			{
				foreach ( Form f in Application.OpenForms )
				{
					if ( f.IsMdiContainer )
					{
						frm = f ;
						break;
					}
				}
			}

			if ( frm == null && Application.OpenForms.Count > 0 )
				frm = Application.OpenForms[0];

			return frm;
		}
	}
}
