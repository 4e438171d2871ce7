namespace ZENVAREL.ErrorHandling
{
    partial class frmShowUserError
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
            this.pbErrorIcon = new System.Windows.Forms.PictureBox();
            this.bttnOk = new System.Windows.Forms.Button();
            this.lblErrorMessage = new System.Windows.Forms.Label();
            this.lbErrors = new System.Windows.Forms.ListBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbErrorIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pbErrorIcon
            // 
            this.pbErrorIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbErrorIcon.Location = new System.Drawing.Point(12, 26);
            this.pbErrorIcon.Name = "pbErrorIcon";
            this.pbErrorIcon.Size = new System.Drawing.Size(32, 32);
            this.pbErrorIcon.TabIndex = 0;
            this.pbErrorIcon.TabStop = false;
            // 
            // bttnOk
            // 
            this.bttnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bttnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bttnOk.Location = new System.Drawing.Point(363, 99);
            this.bttnOk.Name = "bttnOk";
            this.bttnOk.Size = new System.Drawing.Size(75, 23);
            this.bttnOk.TabIndex = 1;
            this.bttnOk.Text = "OK";
            this.bttnOk.UseVisualStyleBackColor = true;
            // 
            // lblErrorMessage
            // 
            this.lblErrorMessage.AutoEllipsis = true;
            this.lblErrorMessage.Location = new System.Drawing.Point(50, 12);
            this.lblErrorMessage.Name = "lblErrorMessage";
            this.lblErrorMessage.Size = new System.Drawing.Size(388, 84);
            this.lblErrorMessage.TabIndex = 2;
            this.lblErrorMessage.Text = "Single error message";
            this.lblErrorMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbErrors
            // 
            this.lbErrors.FormattingEnabled = true;
            this.lbErrors.IntegralHeight = false;
            this.lbErrors.Location = new System.Drawing.Point(50, 12);
            this.lbErrors.Name = "lbErrors";
            this.lbErrors.Size = new System.Drawing.Size(388, 60);
            this.lbErrors.TabIndex = 3;
            // 
            // frmShowUserError
            // 
            this.AcceptButton = this.bttnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bttnOk;
            this.ClientSize = new System.Drawing.Size(450, 134);
            this.Controls.Add(this.lblErrorMessage);
            this.Controls.Add(this.lbErrors);
            this.Controls.Add(this.bttnOk);
            this.Controls.Add(this.pbErrorIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmShowUserError";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "An Error Occurred";
            ((System.ComponentModel.ISupportInitialize)(this.pbErrorIcon)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox pbErrorIcon;
        private System.Windows.Forms.Button bttnOk;
        private System.Windows.Forms.Label lblErrorMessage;
        private System.Windows.Forms.ListBox lbErrors;
    }
}
