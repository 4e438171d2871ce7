/*
 * A small application using the ZENVAREL library: global error handling with user errors shown in
 * frmShowUserError, web destinations as a service, and a main form that reopens where it was
 * closed and keeps a recent-files list in its File menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZENVAREL.ErrorHandling;
using ZENVAREL.Persistence;
using ZENVAREL.Services;
using ZENVAREL.Shell;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The user error reporter and the web destinations are registered before
            // Application.Run, so both are in place from the first message the form handles.
            GlobalErrorHandler.Initialize(true);
            GlobalErrorHandler.SetUserErrorReporter(new UserErrorDialog());
            AppServices.Register<IWebDestinations>(new WebDestinations());
            Application.Run(new MainForm());
        }
    }

    class UserErrorDialog : IUserErrorEngine
    {
        /// <summary>
        /// A single error goes through the list overload, so both overloads show the same dialog.
        /// </summary>
        public void Report(Exception ex) => Report(new[] { ex });

        public void Report(IEnumerable<Exception> Errors)
        {
            using (var frm = new frmShowUserError())
            {
                frm.AddError(Errors.Select(x => x.Message).ToArray());
                frm.ShowDialog(FormExtensions.FindApplicationForm());
            }
        }
    }

    class MainForm : Form, IRecentFilesHost
    {
        private readonly RecentFilesManager m_RecentFiles;
        private readonly TextBox m_txtFile = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };

        public MainForm()
        {
            Text = Application.ProductName;
            this.ApplyDefaultIcon();
            // Setting Parent ties the component to this form, and no reference to it is kept here.
            new RestoreFormLocation { Parent = this };
            m_RecentFiles = new RecentFilesManager(this);

            // The recent-file entries are placed between these two separators in the File menu,
            // below Open.
            var sepRecentStart = new ToolStripSeparator();
            var sepRecentEnd = new ToolStripSeparator();
            var mnuFile = new ToolStripMenuItem("&File");
            mnuFile.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripMenuItem("&Open...", null, Open_Click), sepRecentStart, sepRecentEnd });
            m_RecentFiles.AttachUI(mnuFile, sepRecentStart, sepRecentEnd);

            Controls.Add(m_txtFile);
            // The menu strip is added after the Fill-docked text box so that it docks first and
            // takes the top edge; the text box then fills only what remains.
            Controls.Add(new MenuStrip { Items = { mnuFile } });
        }

        private void Open_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The path is added first and then opened through the manager, which calls
                    // back this form's OpenRecentFile as host and reorders the list.
                    m_RecentFiles.AddFilePath(dlg.FileName);
                    m_RecentFiles.OpenRecentFile(dlg.FileName);
                }
            }
        }

        public void OpenRecentFile(string strPath)
        {
            // The whole file is read as text, and a read error propagates to whoever asked the
            // manager to open it.
            m_txtFile.Text = File.ReadAllText(strPath);
            Text = $"{Path.GetFileName(strPath)} - {Application.ProductName}";
        }
    }
}
