/*
 * A single row of a recent-files list: a pin picture on the left and a clickable file name filling
 * the rest. Mouse enter and leave handlers move a private display state between Normal, Hover and
 * Hint. Each move calls UpdatePinDisplay, which picks the pin image from that state, the pinned
 * flag and whether pinning is enabled. Clicks never change the state themselves; they only raise
 * PinnedClicked, FilenameClicked or RemoveItem for the owner. A context menu on the name copies
 * the path or shows it in Explorer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ZENVAREL.Properties;
using ZENVAREL.Shell;

namespace ZENVAREL.Persistence
{
   public class RecentFileItem : UserControl
   {
      private bool m_bPinned;
	   private bool m_bEnablePin = true;
	   /// <summary>
	   /// Chooses the pin image: Hover while the pointer is over the pin, Hint while it is over the
	   /// name, Normal otherwise.
	   /// </summary>
	   private enum EDisplayState
      {
         Normal,
         Hover,
         Hint,
      }
      private EDisplayState m_DisplayState;

      private string m_strPath;

      private IContainer components;
      private PictureBox pbPin;
      private Label lblLabel;
      private ContextMenuStrip cms;
      private ToolStripMenuItem cmdRemoveItem;
      private ToolTip ttPath;
      private ToolStripMenuItem mnuCopyToClipboard;
      private ToolStripMenuItem mnuWindowsExplorer;
      private ToolStripSeparator toolStripMenuItem1;

      public event EventHandler PinnedClicked;
      public event EventHandler FilenameClicked;
      public event EventHandler RemoveItem;

      public RecentFileItem()
      {
         InitializeComponent();
         // Runs after the pin box exists. With the default Normal state and no pin, it clears the
         // UnPinned image set in InitializeComponent, so an unpinned row starts with an empty pin
         // slot.
         UpdatePinDisplay();
         HighlightColor = Color.FromArgb( 145, 182, 255 );
      }

      public RecentFileItem( string strPath ) : this()
      {
         FilePath = strPath;
      }

      [DefaultValue( true )]
      public bool PinEnabled
      {
         get { return m_bEnablePin; }
         set
         {
            if ( m_bEnablePin != value )
            {
               m_bEnablePin = value;
               UpdatePinDisplay();
            }
         }
      }

      [DefaultValue( false )]
      public bool Pinned
      {
         get { return m_bPinned; }
         set
         {
            // The image is redrawn only on a real change. Clicking the pin does not set this, so a
            // PinnedClicked handler must set it to show the toggle.
            if ( m_bPinned != value )
            {
               m_bPinned = value;
               UpdatePinDisplay();
            }
         }
      }

      public string FilePath
      {
         get { return m_strPath; }
         set
         {
            // The label shows only the bare file name while the tooltip keeps the full path; for
            // example, C:\Docs\plan.txt shows as plan.
            m_strPath = value;
            Label = Path.GetFileNameWithoutExtension( m_strPath );
            ttPath.SetToolTip( lblLabel, m_strPath );
         }
      }

      public string Label
      {
         get { return lblLabel.Text; }
         set { lblLabel.Text = value; }
      }

      /// <summary>
      /// Overrides the full-path tooltip that FilePath set, until FilePath is assigned again.
      /// </summary>
      public void SetTooltip( string strTooltip )
      {
         ttPath.SetToolTip( lblLabel, strTooltip );
      }

      [Description( "Colour used for mouse over highlight" )]
      public Color HighlightColor { get; set; }

      public override Color ForeColor
      {
         get { return base.ForeColor; }
         set
         {
            // The label colour is kept in step because lblLabel_MouseLeave restores it from this
            // property after a highlight.
            base.ForeColor = value;
				lblLabel.ForeColor = value;
			}
      }

      public override string ToString()
      {
         return Label;
      }

      private void OnFilenameClicked()
      {
			FilenameClicked ?.Invoke( this, new EventArgs() );
      }

      private void OnPinnedClicked()
      {
         PinnedClicked?.Invoke( this, new EventArgs() );
      }

      private void RaiseRemoveItem()
      {
			RemoveItem ?.Invoke( this, new EventArgs() ); 
      }

      /// <summary>
      /// With pinning disabled the image is always cleared. Otherwise Normal shows an image only
      /// for pinned rows, Hover shows the hover form for either flag, and Hint adds a faint
      /// unpinned image to unpinned rows.
      /// </summary>
      private void UpdatePinDisplay()
      {
         if ( m_bEnablePin )
         {
            switch ( m_DisplayState )
            {
               case EDisplayState.Normal:
                  if ( m_bPinned )
                     pbPin.Image = Resources.Pinned;
                  else
                     pbPin.Image = null;
                  break;
               case EDisplayState.Hover:
                  pbPin.Image = m_bPinned ? Resources.PinnedHover : Resources.UnPinnedHover;
                  break;
               case EDisplayState.Hint:
                  if ( m_bPinned )
                     pbPin.Image = Resources.Pinned;
                  else
                     pbPin.Image = Resources.UnPinnedHint;
                  break;
               default:
                  break;
            }
         }
         else
            pbPin.Image = null;
      }

      private void pbPin_Click( object sender, EventArgs e )
      {
         OnPinnedClicked();
      }

      private void pbPin_MouseEnter( object sender, EventArgs e )
      {
         // With pinning off the state stays Normal, so no hover image appears.
         if ( m_bEnablePin )
         {
            m_DisplayState = EDisplayState.Hover;
            UpdatePinDisplay();
         }
      }

      private void pbPin_MouseLeave( object sender, EventArgs e )
      {
         m_DisplayState = EDisplayState.Normal;
         UpdatePinDisplay();
      }

      private void lblLabel_MouseEnter( object sender, EventArgs e )
      {
         m_DisplayState = EDisplayState.Hint;
         lblLabel.ForeColor = HighlightColor;
         UpdatePinDisplay();
      }

      private void lblLabel_MouseLeave( object sender, EventArgs e )
      {
         m_DisplayState = EDisplayState.Normal;
         lblLabel.ForeColor = ForeColor;
         UpdatePinDisplay();
      }

      private void lblLabel_Click( object sender, EventArgs e )
      {
         OnFilenameClicked();
      }

      private void cmdRemoveItem_Click( object sender, EventArgs e )
      {
         RaiseRemoveItem();
      }

      /// <summary>
      /// Remove is disabled when no RemoveItem handler is attached, since clicking it would then do
      /// nothing.
      /// </summary>
      private void cms_Opening( object sender, CancelEventArgs e )
      {
         cmdRemoveItem.Enabled = RemoveItem != null;
      }

      private void mnuCopyToClipboard_Click( object sender, EventArgs e )
      {
         ClipboardExtensions.SafelySetText( m_strPath );
      }

      private void mnuWindowsExplorer_Click( object sender, EventArgs e )
      {
         WindowsExplorer.ExploreItem( m_strPath );
      }

      protected override void Dispose( bool disposing )
      {
         if ( disposing && components != null )
            components.Dispose();

         base.Dispose( disposing );
      }

      private void InitializeComponent()
      {
         components = new Container();
         pbPin = new PictureBox();
         lblLabel = new Label();
         cms = new ContextMenuStrip( components );
         mnuCopyToClipboard = new ToolStripMenuItem();
         cmdRemoveItem = new ToolStripMenuItem();
         ttPath = new ToolTip( components );
         mnuWindowsExplorer = new ToolStripMenuItem();
         toolStripMenuItem1 = new ToolStripSeparator();
         ((ISupportInitialize) pbPin).BeginInit();
         cms.SuspendLayout();
         SuspendLayout();

         pbPin.Dock = DockStyle.Left;
         pbPin.Image = Resources.UnPinned;
         pbPin.Location = new Point( 0, 0 );
         pbPin.Name = "pbPin";
         pbPin.Padding = new Padding( 3, 0, 3, 0 );
         pbPin.Size = new Size( 22, 25 );
         pbPin.SizeMode = PictureBoxSizeMode.CenterImage;
         pbPin.TabIndex = 0;
         pbPin.TabStop = false;
         pbPin.Click += pbPin_Click;
         pbPin.MouseEnter += pbPin_MouseEnter;
         pbPin.MouseLeave += pbPin_MouseLeave;

         lblLabel.ContextMenuStrip = cms;
         lblLabel.Cursor = Cursors.Hand;
         lblLabel.Dock = DockStyle.Fill;
         lblLabel.Font = new Font( "Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Point, 0 );
         lblLabel.ForeColor = SystemColors.ControlText;
         lblLabel.Location = new Point( 22, 0 );
         lblLabel.Name = "lblLabel";
         lblLabel.Padding = new Padding( 0, 3, 0, 0 );
         lblLabel.Size = new Size( 124, 25 );
         lblLabel.TabIndex = 1;
         lblLabel.Text = "Filename";
         lblLabel.Click += lblLabel_Click;
         lblLabel.MouseEnter += lblLabel_MouseEnter;
         lblLabel.MouseLeave += lblLabel_MouseLeave;

         cms.Items.AddRange( new ToolStripItem[] { mnuCopyToClipboard, mnuWindowsExplorer, toolStripMenuItem1, cmdRemoveItem } );
         cms.Name = "cms";
         cms.Size = new Size( 214, 98 );
         cms.Opening += cms_Opening;

         mnuCopyToClipboard.Name = "mnuCopyToClipboard";
         mnuCopyToClipboard.Size = new Size( 213, 22 );
         mnuCopyToClipboard.Text = "Copy path to clipboard";
         mnuCopyToClipboard.Click += mnuCopyToClipboard_Click;

         cmdRemoveItem.Name = "cmdRemoveItem";
         cmdRemoveItem.Size = new Size( 213, 22 );
         cmdRemoveItem.Text = "Remove from list";
         cmdRemoveItem.Click += cmdRemoveItem_Click;

         mnuWindowsExplorer.Name = "mnuWindowsExplorer";
         mnuWindowsExplorer.Size = new Size( 213, 22 );
         mnuWindowsExplorer.Text = "Show in Windows Explorer";
         mnuWindowsExplorer.Click += mnuWindowsExplorer_Click;

         toolStripMenuItem1.Name = "toolStripMenuItem1";
         toolStripMenuItem1.Size = new Size( 210, 6 );

         AutoScaleDimensions = new SizeF( 6F, 13F );
         AutoScaleMode = AutoScaleMode.Font;
         Controls.Add( lblLabel );
         Controls.Add( pbPin );
         Name = "RecentFileItem";
         Size = new Size( 146, 25 );
         ((ISupportInitialize) pbPin).EndInit();
         cms.ResumeLayout( false );
         ResumeLayout( false );
      }
   }
}
