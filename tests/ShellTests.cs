/*
 * Exercises the ZENVAREL shell helpers through real WinForms and file-system effects: form icons,
 * named web destinations, the clipboard, the platform check, file modification watching, the
 * failed-link dialog and folder or item display. Tests share process-wide state through
 * AppServices registrations, the default icon, the clipboard and environment variables, so each
 * test sets what it reads. ShowUrlAndCopy drives the failed-link dialog across threads for the
 * tests that open links.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZENVAREL.Persistence;
using ZENVAREL.Services;
using ZENVAREL.Shell;

namespace Tests
{
    public class ShellTests
    {
        [Fact]
        public void FormsGetTheDefaultIconAndTheApplicationFormIsFound()
        {
            using (var frm = new Form())
            {
                frm.ApplyDefaultIcon();
                // An icon applied without a custom default is expected to be 32 pixels wide.
                Assert.Equal(32, frm.Icon.Width);

                var Custom = new Icon(SystemIcons.Warning, 16, 16);
                try
                {
                    frm.SetDefaultIcon(Custom);
                    Assert.Equal(Custom.Width, frm.Icon.Width);
                    // The form is expected to receive its own icon object, not the instance passed
                    // to SetDefaultIcon.
                    Assert.NotSame(Custom, frm.Icon);
                }
                finally
                {
                    // Passing null restores the built-in default, so later tests still see the
                    // 32-pixel icon.
                    FormExtensions.SetDefaultIcon((Icon)null);
                }

                frm.Show();
                Assert.NotNull(FormExtensions.FindApplicationForm());
                frm.Close();
            }
        }

        [Fact]
        public void WebDestinationsAreFoundByName()
        {
            AppServices.Register<IWebDestinations>(new WebDestinations { HomePage = new Uri("http://localhost/home") });
            var Dests = AppServices.GetRequiredService<IWebDestinations>();
            // Adding "HomePage" overrides the HomePage property set at registration, so Get
            // returns the custom address.
            Dests.Add("HomePage", new Uri("http://localhost/custom"));
            Dests.Add("Shop", new Uri("http://localhost/shop"));

            Assert.Equal("http://localhost/custom", Dests.Get("HomePage").AbsoluteUri);
            Assert.Equal("http://localhost/shop", Dests.Find("Shop").AbsoluteUri);
            Assert.Null(Dests.Find("Nowhere"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Dests.Get("Nowhere"));
            // Get throws both for an unknown name and for "ForumPage", while Find returns null
            // instead of throwing.
            Assert.Throws<ArgumentOutOfRangeException>(() => Dests.Get("ForumPage"));
            Assert.Contains("Shop", Dests.Destinations);
            Assert.Contains("VersionHistoryPage", Dests.Destinations);
            // Destinations includes names never added here, such as VersionHistoryPage, and lists
            // "HomePage" twice: once for the property and once for the added entry.
            Assert.Equal(2, Dests.Destinations.Count(x => x == "HomePage"));
        }
    
        [Fact]
        public void ClipboardTextIsSetAndReadBack()
        {
            ClipboardExtensions.SafelySetText("copied text");
            Assert.Equal("copied text", Clipboard.GetText());
            ClipboardExtensions.SafelySetText(null);
            Assert.False(Clipboard.ContainsText());
            // After the clipboard is cleared, SafelyGetImage still reports success but yields no
            // image.
            Assert.True(ClipboardExtensions.SafelyGetImage(out Image img));
            Assert.Null(img);
        }

        [Fact]
        public void ThisPlatformIsNotWindows()
        {
            Assert.False(EnvironmentInfo.IsWindows());
        }

        [Fact]
        public void WatcherReportsTheFilesNewTimeUntilDisposed()
        {
            string strPath = Path.GetTempFileName();
            var Seen = new List<FileWatcherEventArgs>();
            var Watcher = new FileWatcher(strPath);
            Watcher.ModifiedTimeChanged += (s, e) => { lock (Seen) Seen.Add(e); };
            var dtNew = DateTime.Now.AddMinutes(-5);
            File.SetLastWriteTime(strPath, dtNew);

            // Waits until the watcher's event, raised on another thread, reports the exact time
            // that was written.
            Assert.True(Helpers.WaitFor(() => { lock (Seen) return Seen.Any(x => x.Modified == dtNew); }));
            Assert.Equal(strPath, Seen.Last().FilePath);

            Watcher.Dispose();
            int nSeen = Seen.Count;
            File.SetLastWriteTime(strPath, dtNew.AddMinutes(1));
            // Gives a disposed watcher time to report the second change, so an unchanged count
            // shows it has stopped.
            Thread.Sleep(1200);
            Assert.Equal(nSeen, Seen.Count);

            // Both the file and its folder are missing when the watcher starts, so this checks
            // that creating them later is still reported.
            string strLater = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "later.txt");
            var Later = new List<DateTime>();
            using (var LaterWatcher = new FileWatcher(strLater))
            {
                LaterWatcher.ModifiedTimeChanged += (s, e) => { lock (Later) Later.Add(e.Modified); };
                Directory.CreateDirectory(Path.GetDirectoryName(strLater));
                File.WriteAllText(strLater, "");
                File.SetLastWriteTime(strLater, dtNew);
                Assert.True(Helpers.WaitFor(() => { lock (Later) return Later.Contains(dtNew); }));
            }
        }

        private static string ShowUrlAndCopy(Uri uri)
        {
            ZENVAREL.Shell.WebBrowser.ShowUrl(uri, "menu");
            frmShowUrlError frm = null;
            Assert.True(Helpers.WaitFor(() => (frm = Application.OpenForms.OfType<frmShowUrlError>().FirstOrDefault(x => x.Visible)) != null));
            string strShown = null;
            // The dialog belongs to another thread, so its controls are read and clicked through
            // Invoke.
            frm.Invoke((Action)(() =>
            {
                strShown = frm.Controls.OfType<TextBox>().Single().Text;
                frm.Controls.OfType<Button>().Single(x => x.Text == "Copy").PerformClick();
                frm.Close();
            }));
            // The dialog's own thread disposes it; until then it still counts as open and visible.
            Assert.True(Helpers.WaitFor(() => frm.IsDisposed));
            // Clicking Copy is expected to put exactly the displayed link on the clipboard.
            Assert.Equal(strShown, Clipboard.GetText());
            return strShown;
        }

        [Fact]
        public void FailedLinkIsShownWithItsReferralToCopy()
        {
            AppServices.Register<IInstallationInfo>(new Installation());
            // The shown link keeps the existing query and appends zenvarel_ref, built from an id
            // prefix and the "menu" source passed to ShowUrl, plus u=42 taken from the registered
            // installation.
            Assert.Equal("http://localhost/page?a=1&zenvarel_ref=demo-menu&u=42", ShowUrlAndCopy(new Uri("http://localhost/page?a=1")));

            AppServices.Register<IInstallationInfo>(null);
            AppServices.Id = "Tool";
            // Without installation info the u parameter is left out and the referral uses "tool"
            // from the Id "Tool".
            Assert.Equal("http://localhost/page?zenvarel_ref=tool-menu", ShowUrlAndCopy(new Uri("http://localhost/page")));
        }

        [Fact]
        public void ExplorerShowsTheFolderOrSelectsTheItem()
        {
            string strLog = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("EXPLORER_LOG", strLog);
            // SystemRoot decides where explorer is started from; the assertions read its command
            // line from the file named by EXPLORER_LOG.
            Environment.SetEnvironmentVariable("SystemRoot", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs")));

            WindowsExplorer.ExploreFolder("/tmp/some folder");
            Assert.True(Helpers.WaitFor(() => File.ReadAllText(strLog).Contains("explorer /tmp/some folder")));
            WindowsExplorer.ExploreItem("/tmp/some file.txt");
            // Items are shown with the "/select," switch before the path, while folders are passed
            // on their own.
            Assert.True(Helpers.WaitFor(() => File.ReadAllText(strLog).Contains("explorer /select, /tmp/some file.txt")));
        }
    }
}
