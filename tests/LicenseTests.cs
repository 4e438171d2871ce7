/*
 * Checks that the licence dialog shows the RTF agreement found beside the program, and a fixed
 * message once that file is gone.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZENVAREL.License;

namespace Tests
{
    public class LicenseTests
    {
        private static string ShowLicense()
        {
            string strText = null;
            // The answer is armed before the modal ShowLicense call, because it only fires from
            // the message loop that call runs; it captures the rich text box's text and then
            // closes the dialog.
            Helpers.WhenShown<frmLicense>(frm => strText = frm.Controls.OfType<RichTextBox>().Single().Text);
            using (var Owner = new Form())
            {
                frmLicense.ShowLicense(Owner);
            }
            return strText;
        }

        [Fact]
        public void TheAgreementBesideTheProgramIsShown()
        {
            string strPath = Path.Combine(Application.StartupPath, "License Agreement.rtf");
            File.WriteAllText(strPath, @"{\rtf1\ansi Terms of use.\par}");
            try
            {
                Assert.Contains("Terms of use.", ShowLicense());
            }
            finally
            {
                File.Delete(strPath);
            }
            Assert.Equal("The license could not be found.", ShowLicense());
        }
    }
}
