/*
 * Shows the license text in a fixed-size dialog. ShowLicense builds the form. The constructor lays
 * out the controls, then swaps the placeholder text for the RTF file when that file exists. The
 * Close button returns OK and ends the dialog.
 */
using ZENVAREL.Shell;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZENVAREL.License
{
    public class frmLicense : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RichTextBox rtcLicense;
        private System.Windows.Forms.Button bttnClose;

        /// <summary>
        /// Modal; the form is disposed as soon as it closes.
        /// </summary>
        public static void ShowLicense(Form frmParent)
        {
            using (frmLicense dlg = new frmLicense())
            {
                // Blocks until the dialog closes. With the control box hidden, the Close button is
                // the visible way out, and pressing Enter triggers it as the accept button.
                dlg.ShowDialog(frmParent);
            }
        }


        public frmLicense()
        {
            // The controls must exist before the file is loaded into rtcLicense below.
            InitializeComponent();

            FormExtensions.ApplyDefaultIcon(this);

			// Attempt to load the license first
			string strLicense = Path.Combine(Application.StartupPath, "License Agreement.rtf");
            // The file must be RTF and sit in the application folder. If it is absent, the
            // placeholder text from InitializeComponent stays.
            if (File.Exists(strLicense))
            {
                // Loads the file as RTF, replacing the placeholder text.
                rtcLicense.LoadFile(strLicense);
            }
        }
        #region Windows Form Designer generated code


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never creates a container, so components stays null.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rtcLicense = new System.Windows.Forms.RichTextBox();
            this.bttnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rtcLicense
            // 
            this.rtcLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtcLicense.Location = new System.Drawing.Point(12, 12);
            this.rtcLicense.Name = "rtcLicense";
            this.rtcLicense.Size = new System.Drawing.Size(406, 406);
            this.rtcLicense.TabIndex = 0;
            this.rtcLicense.Text = "The license could not be found.";
            // 
            // bttnClose
            // 
            this.bttnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bttnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bttnClose.Location = new System.Drawing.Point(343, 424);
            this.bttnClose.Name = "bttnClose";
            this.bttnClose.Size = new System.Drawing.Size(75, 23);
            this.bttnClose.TabIndex = 1;
            this.bttnClose.Text = "Close";
            this.bttnClose.UseVisualStyleBackColor = true;
            // 
            // frmLicense
            // 
            this.AcceptButton = this.bttnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(430, 459);
            this.ControlBox = false;
            this.Controls.Add(this.bttnClose);
            this.Controls.Add(this.rtcLicense);
            this.Name = "frmLicense";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "License";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
