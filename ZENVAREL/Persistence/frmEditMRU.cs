/*
 * A dialog that lists the manager's recent files for multi-selection, so the user can remove
 * entries or show one in Explorer. The list box holds the RecentFile objects themselves, and each
 * removal passes the selected object to the manager. UpdateControls runs after loading and on
 * every selection change. Close acts as both accept and cancel button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZENVAREL.Shell;

namespace ZENVAREL.Persistence
{
   public class frmEditMRU : Form
   {
      private readonly RecentFilesManager m_RecentFileManager;
      private IContainer components;
      private ListBox lbRecentFiles;
      private Button bttnRemove;
      private Button bttnExplorer;
      private Button bttnClose;

      public frmEditMRU( RecentFilesManager RecentFilesManager )
      {
         InitializeComponent();
			this.ApplyDefaultIcon();

         m_RecentFileManager = RecentFilesManager;
         foreach ( var item in m_RecentFileManager.Files )
            lbRecentFiles.Items.Add( item );

         UpdateControls();
      }

      private void bttnRemove_Click( object sender, EventArgs e )
      {
         // Each pass removes the first selected item from the manager, then from the list. This
         // shrinks SelectedItems, so the loop ends when nothing is selected.
         while ( lbRecentFiles.SelectedItems.Count > 0 )
         {
            m_RecentFileManager.Remove( (RecentFile) lbRecentFiles.SelectedItems[ 0 ] );
            lbRecentFiles.Items.Remove( lbRecentFiles.SelectedItems[ 0 ] );
         }
      }

      private void bttnExplorer_Click( object sender, EventArgs e )
      {
         if ( lbRecentFiles.SelectedItems.Count == 1 )
            WindowsExplorer.ExploreItem( ((RecentFile) lbRecentFiles.SelectedItems[ 0 ]).Path );
      }

      private void lbRecentFiles_SelectedIndexChanged( object sender, EventArgs e )
      {
         UpdateControls();
      }

      private void UpdateControls()
      {
         // Explorer needs exactly one selected item; Remove needs at least one.
         bttnExplorer.Enabled = lbRecentFiles.SelectedItems.Count == 1;
         bttnRemove.Enabled = lbRecentFiles.SelectedItems.Count > 0;
      }

      protected override void Dispose( bool disposing )
      {
         if ( disposing && components != null )
            components.Dispose();

         base.Dispose( disposing );
      }

      private void InitializeComponent()
      {
         var resources = new ComponentResourceManager( typeof( frmEditMRU ) );
         lbRecentFiles = new ListBox();
         bttnRemove = new Button();
         bttnExplorer = new Button();
         bttnClose = new Button();
         SuspendLayout();

         lbRecentFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         lbRecentFiles.FormattingEnabled = true;
         lbRecentFiles.HorizontalScrollbar = true;
         lbRecentFiles.IntegralHeight = false;
         lbRecentFiles.Location = new Point( 12, 12 );
         lbRecentFiles.Name = "lbRecentFiles";
         lbRecentFiles.SelectionMode = SelectionMode.MultiExtended;
         lbRecentFiles.Size = new Size( 371, 192 );
         lbRecentFiles.TabIndex = 0;
         lbRecentFiles.SelectedIndexChanged += lbRecentFiles_SelectedIndexChanged;

         bttnRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
         bttnRemove.Location = new Point( 12, 210 );
         bttnRemove.Name = "bttnRemove";
         bttnRemove.Size = new Size( 75, 23 );
         bttnRemove.TabIndex = 1;
         bttnRemove.Text = "Remove";
         bttnRemove.UseVisualStyleBackColor = true;
         bttnRemove.Click += bttnRemove_Click;

         bttnExplorer.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
         bttnExplorer.Location = new Point( 93, 210 );
         bttnExplorer.Name = "bttnExplorer";
         bttnExplorer.Size = new Size( 75, 23 );
         bttnExplorer.TabIndex = 1;
         bttnExplorer.Text = "Explorer";
         bttnExplorer.UseVisualStyleBackColor = true;
         bttnExplorer.Click += bttnExplorer_Click;

         bttnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         bttnClose.DialogResult = DialogResult.OK;
         bttnClose.Location = new Point( 308, 210 );
         bttnClose.Name = "bttnClose";
         bttnClose.Size = new Size( 75, 23 );
         bttnClose.TabIndex = 1;
         bttnClose.Text = "Close";
         bttnClose.UseVisualStyleBackColor = true;

         AcceptButton = bttnClose;
         AutoScaleDimensions = new SizeF( 6F, 13F );
         AutoScaleMode = AutoScaleMode.Font;
         CancelButton = bttnClose;
         ClientSize = new Size( 395, 245 );
         Controls.Add( bttnClose );
         Controls.Add( bttnExplorer );
         Controls.Add( bttnRemove );
         Controls.Add( lbRecentFiles );
         Icon = (Icon) resources.GetObject( "$this.Icon" );
         MaximizeBox = false;
         MinimizeBox = false;
         Name = "frmEditMRU";
         ShowInTaskbar = false;
         StartPosition = FormStartPosition.CenterParent;
         Text = "Edit Recent Files List";
         ResumeLayout( false );
      }
   }
}
