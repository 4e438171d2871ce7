/*
 * Dialog shown when a link cannot be opened. It displays the link in a read-only text box, and its
 * Copy button puts that text on the clipboard through ClipboardExtensions, so clipboard failures
 * are reported rather than thrown. Close, Enter or Escape dismiss it with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace ZENVAREL.Shell
{
	/// <summary>
	/// Shows a link that the shell could not open, so it can be copied
	/// </summary>
	public class frmShowUrlError : Form
	{
		private IContainer components;
		private Panel panel1;
		private Label lblHeading;
		private Label label1;
		private TextBox txtUrl;
		private Button bttnCopy;
		private Button bttnClose;

		public frmShowUrlError (string strUrl)
		{
			InitializeComponent();

			// The text is set after InitializeComponent, which must have created txtUrl first.
			txtUrl.Text = strUrl;
		}

		private void bttnCopy_Click (object sender, EventArgs e)
		{
			// Copies the box's text rather than a stored field; because the box is read-only, that
			// text is still the link passed in.
			ClipboardExtensions.SafelySetText( txtUrl.Text );
		}

		#region Windows Form Designer generated code

		protected override void Dispose (bool disposing)
		{
			// Components are disposed only on an explicit dispose; a finalizer call reaches only
			// the base class.
			if ( disposing && components != null )
				components.Dispose();

			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the controls, sets their layout and wiring, then adds them to the form. Layout is
		/// suspended on the panel and the form, so it runs once, in the ResumeLayout and
		/// PerformLayout calls at the end.
		/// </summary>
		private void InitializeComponent ()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblHeading = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtUrl = new System.Windows.Forms.TextBox();
			this.bttnCopy = new System.Windows.Forms.Button();
			this.bttnClose = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add( this.lblHeading );
			// Docked to the top, the white panel forms a 64 pixel header band above the message.
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point( 0, 0 );
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size( 347, 64 );
			this.panel1.TabIndex = 1;
			// 
			// lblHeading
			// 
			this.lblHeading.AutoSize = true;
			this.lblHeading.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
			this.lblHeading.Location = new System.Drawing.Point( 12, 24 );
			this.lblHeading.Name = "lblHeading";
			this.lblHeading.Size = new System.Drawing.Size( 123, 13 );
			this.lblHeading.TabIndex = 0;
			this.lblHeading.Text = "Unable to open URL";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point( 12, 79 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 323, 28 );
			this.label1.TabIndex = 2;
			this.label1.Text = "An error occured opening this URL. Please copy and paste it into your Web Browser";
			// 
			// txtUrl
			// 
			this.txtUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			// Anchored left and right, the box widens with the form, while Copy, anchored top
			// right, stays beside it.
			this.txtUrl.Location = new System.Drawing.Point( 15, 126 );
			this.txtUrl.Name = "txtUrl";
			// Read-only, so the link can be selected and copied but not edited.
			this.txtUrl.ReadOnly = true;
			this.txtUrl.Size = new System.Drawing.Size( 239, 20 );
			this.txtUrl.TabIndex = 3;
			// 
			// bttnCopy
			// 
			this.bttnCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bttnCopy.Location = new System.Drawing.Point( 260, 124 );
			this.bttnCopy.Name = "bttnCopy";
			this.bttnCopy.Size = new System.Drawing.Size( 75, 23 );
			this.bttnCopy.TabIndex = 4;
			this.bttnCopy.Text = "Copy";
			this.bttnCopy.UseVisualStyleBackColor = true;
			// This is the dialog's only event handler; Close needs none because its DialogResult
			// closes a modal form.
			this.bttnCopy.Click += new System.EventHandler( this.bttnCopy_Click );
			// 
			// bttnClose
			// 
			this.bttnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bttnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bttnClose.Location = new System.Drawing.Point( 260, 169 );
			this.bttnClose.Name = "bttnClose";
			this.bttnClose.Size = new System.Drawing.Size( 75, 23 );
			this.bttnClose.TabIndex = 4;
			this.bttnClose.Text = "Close";
			this.bttnClose.UseVisualStyleBackColor = true;
			// 
			// frmShowUrlError
			// 
			this.AcceptButton = this.bttnClose;
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			// Font scaling from a 6 by 13 base resizes the layout when the system font differs.
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bttnClose;
			this.ClientSize = new System.Drawing.Size( 347, 204 );
			this.Controls.Add( this.bttnClose );
			this.Controls.Add( this.bttnCopy );
			this.Controls.Add( this.txtUrl );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.panel1 );
			// A fixed dialog border with no minimize or maximize box keeps the size set above.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmShowUrlError";
			this.Text = "Error";
			this.panel1.ResumeLayout( false );
			this.panel1.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion
	}
}
