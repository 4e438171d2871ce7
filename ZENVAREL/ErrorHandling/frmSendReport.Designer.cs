namespace ZENVAREL.ErrorHandling
{
    partial class frmSendReport
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblComment = new System.Windows.Forms.Label();
            this.lblSending = new System.Windows.Forms.Label();
            this.pbSent = new System.Windows.Forms.ProgressBar();
            this.bttnCancel = new System.Windows.Forms.Button();
            this.llCheckForUpdates = new System.Windows.Forms.LinkLabel();
            this.lblVersion = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblComment
            // 
            this.lblComment.Location = new System.Drawing.Point(12, 9);
            this.lblComment.Name = "lblComment";
            this.lblComment.Size = new System.Drawing.Size(356, 57);
            this.lblComment.TabIndex = 0;
            this.lblComment.Text = "Please wait while the error report is sent...";
            // 
            // lblSending
            // 
            this.lblSending.AutoSize = true;
            this.lblSending.Location = new System.Drawing.Point(12, 66);
            this.lblSending.Name = "lblSending";
            this.lblSending.Size = new System.Drawing.Size(49, 13);
            this.lblSending.TabIndex = 1;
            this.lblSending.Text = "Sending:";
            // 
            // pbSent
            // 
            this.pbSent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbSent.Location = new System.Drawing.Point(12, 82);
            this.pbSent.Name = "pbSent";
            this.pbSent.Size = new System.Drawing.Size(356, 17);
            this.pbSent.TabIndex = 2;
            // 
            // bttnCancel
            // 
            this.bttnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bttnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bttnCancel.Location = new System.Drawing.Point(293, 109);
            this.bttnCancel.Name = "bttnCancel";
            this.bttnCancel.Size = new System.Drawing.Size(75, 23);
            this.bttnCancel.TabIndex = 3;
            this.bttnCancel.Text = "Cancel";
            this.bttnCancel.UseVisualStyleBackColor = true;
            this.bttnCancel.Click += new System.EventHandler(this.bttnCancel_Click);
            // 
            // llCheckForUpdates
            // 
            this.llCheckForUpdates.AutoSize = true;
            this.llCheckForUpdates.Location = new System.Drawing.Point(193, 114);
            this.llCheckForUpdates.Name = "llCheckForUpdates";
            this.llCheckForUpdates.Size = new System.Drawing.Size(94, 13);
            this.llCheckForUpdates.TabIndex = 14;
            this.llCheckForUpdates.TabStop = true;
            this.llCheckForUpdates.Text = "Check for updates";
            this.llCheckForUpdates.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llCheckForUpdates_LinkClicked);
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(12, 114);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(117, 13);
            this.lblVersion.TabIndex = 13;
            this.lblVersion.Text = "Current version: 0.0.0.0";
            // 
            // frmSendReport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(380, 144);
            this.ControlBox = false;
            this.Controls.Add(this.llCheckForUpdates);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.bttnCancel);
            this.Controls.Add(this.pbSent);
            this.Controls.Add(this.lblSending);
            this.Controls.Add(this.lblComment);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSendReport";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sending Error Report";
            this.Shown += new System.EventHandler(this.frmSendReport_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmSendReport_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblComment;
        private System.Windows.Forms.Label lblSending;
        private System.Windows.Forms.ProgressBar pbSent;
        private System.Windows.Forms.Button bttnCancel;
        private System.Windows.Forms.LinkLabel llCheckForUpdates;
        private System.Windows.Forms.Label lblVersion;
    }
}
