/*
 * Drives one bug-report upload through a reporting engine and shows its progress in a small
 * dialog. The constructor subscribes to the engine's progress and completion events, showing the
 * form starts the upload with the stored report, and closing the form unsubscribes again. On
 * completion the message reflects the outcome, the bar is filled and the button caption switches
 * to the close text. The button cancels a still-busy upload and closes with OK only if the upload
 * succeeded.
 */
using System;
using System.Windows.Forms;
using System.Net;
using ZENVAREL.Properties;
using ZENVAREL.Shell;

namespace ZENVAREL.ErrorHandling
{
    public partial class frmSendReport : Form
    {
        /// <summary>
        /// Events are subscribed here and unsubscribed when the form closes, as the engine outlives it.
        /// </summary>
        private readonly IBugReportingEngine m_ReportPoster;
        private readonly ErrorReportDetails m_Report;
        /// <summary>
        /// Set only by an upload that ended with no error and no cancellation; it alone decides the
        /// dialog result.
        /// </summary>
        private bool m_bSucceeded = false;
        private bool m_bComplete = false;
        /// <summary>
        /// Null when no history page is configured, in which case the update link is hidden.
        /// </summary>
        private readonly Uri m_uriHistoryPage;

        public frmSendReport(IBugReportingEngine Poster, ErrorReportDetails Report)
        {
            InitializeComponent();
            this.ApplyDefaultIcon();

            m_Report = Report ?? throw new ArgumentNullException(nameof(Report));
            m_ReportPoster = Poster ?? throw new ArgumentNullException(nameof(Poster));
            m_ReportPoster.ProgressChanged += ReportPoster_ProgressChanged;
            m_ReportPoster.UploadCompleted += ReportPoster_UploadCompleted;
            UpdateControls();

            lblVersion.Text = $"Current version: {Application.ProductVersion}";
            var dests = Services.AppServices.GetRequiredService<Persistence.IWebDestinations>();
            m_uriHistoryPage = dests.VersionHistoryPage;
            llCheckForUpdates.Visible = m_uriHistoryPage != null;
        }

        private void ReportPoster_ProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            var nNewValue = e.ProgressPercentage;
            // Clamps to the bar's range before assigning, e.g. 105 with a maximum of 100 becomes
            // 100, because an out-of-range Value throws.
            if (nNewValue < pbSent.Minimum)
            {
                nNewValue = pbSent.Minimum;
            }
            else if (nNewValue > pbSent.Maximum)
            {
                nNewValue = pbSent.Maximum;
            }
            pbSent.Value = nNewValue;
        }

        private void ReportPoster_UploadCompleted(object sender, UploadDataCompletedEventArgs e)
        {
            if (e.Error == null && !e.Cancelled)
            {
                m_bSucceeded = true;
                lblComment.Text = Resources.ReportBug_Success;
            }
            else if (e.Cancelled)
            {
                lblComment.Text = Resources.ReportBug_Cancelled;
            }
            else if (e.Error != null)
            {
                lblComment.Text = Resources.ReportBug_Failed;
                MessageBox.Show(this, e.Error.Message, Resources.ReportBug_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            m_bComplete = true;
            pbSent.Value = pbSent.Maximum;
            UpdateControls();
        }

        private void UpdateControls()
        {
            bttnCancel.Text = m_bComplete ? Resources.BttnClose : Resources.BttnCancel;
        }

        private void bttnCancel_Click(object sender, EventArgs e)
        {
            if (m_ReportPoster.IsBusy)
            {
                // Closing does not wait for the completion event that a cancel may raise.
                m_ReportPoster.Cancel();
            }
            DialogResult = m_bSucceeded ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        private void frmSendReport_Shown(object sender, EventArgs e)
        {
            // Starting here rather than in the constructor means progress arrives once the form is
            // visible.
            m_ReportPoster.Begin(m_Report);
        }

        private void frmSendReport_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_ReportPoster.ProgressChanged -= ReportPoster_ProgressChanged;
            m_ReportPoster.UploadCompleted -= ReportPoster_UploadCompleted;
        }

        private void llCheckForUpdates_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Shell.WebBrowser.ShowUrl(m_uriHistoryPage, "SendBugReport");
        }
    }
}
