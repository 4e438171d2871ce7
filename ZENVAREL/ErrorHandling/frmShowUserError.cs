using System.Windows.Forms;
using ZENVAREL.Shell;

namespace ZENVAREL.ErrorHandling
{
    public partial class frmShowUserError : Form
    {
        private const int MaximumErrorCount = 10;
        private int m_nTotalErrorsObserved = 0;

        public frmShowUserError()
        {
            InitializeComponent();
            this.ApplyDefaultIcon();
            Text = Application.ProductName;

            pbErrorIcon.Image = System.Drawing.SystemIcons.Error.ToBitmap();
        }

        /// <summary>
        /// Each message counts as one observation, however many one call carries. Null or empty
        /// messages become "Unknown error". The label keeps the last message.
        /// </summary>
        public void AddError(params string[] astrMessage)
        {
            foreach (var str in astrMessage)
            {
                var strMessage = string.IsNullOrEmpty(str)
                    ? "Unknown error"
                    : str;

                lblErrorMessage.Text = strMessage;
                lbErrors.Items.Add(strMessage);
            }

            m_nTotalErrorsObserved += astrMessage.Length;
            // The label and list occupy the same spot. After a second message the list replaces the
            // label.
            lblErrorMessage.Visible = (m_nTotalErrorsObserved == 1);
            lbErrors.Visible = (m_nTotalErrorsObserved > 1);

            // Oldest entries are dropped first. For example, 12 entries become the last 10.
            while (lbErrors.Items.Count > MaximumErrorCount)
            {
                lbErrors.Items.RemoveAt(0);
            }
        }
    }
}
