/*
 * Covers the persistence layer: the recent-file item control, the configuration section read in a
 * separate AppDomain, the registry-backed Storage helpers, the recent files manager's ordering,
 * limit and saving, its menus, and RestoreFormLocation. The test class is itself the
 * IRecentFilesHost. It records each opened path and throws for any path ending in gone.txt, so the
 * manager's failure path can be observed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using ZENVAREL.Persistence;

namespace Tests
{
    public class PersistenceTests : IRecentFilesHost
    {
        private readonly List<string> m_Opened = new List<string>();

        /// <summary>
        /// A path ending in gone.txt throws as a deleted file would, and any other path is recorded
        /// in m_Opened.
        /// </summary>
        public void OpenRecentFile(string strPath)
        {
            if (strPath.EndsWith("gone.txt"))
                throw new FileNotFoundException(strPath);
            m_Opened.Add(strPath);
        }

        /// <summary>
        /// A new manager reads the list saved under strKey, so every entry is removed first to
        /// start each test from an empty saved list.
        /// </summary>
        private static RecentFilesManager EmptyManager(IRecentFilesHost Host, string strKey)
        {
            var Mru = new RecentFilesManager(Host, strKey);
            foreach (var File in Mru.Files.ToList())
                Mru.RemoveFilePath(File.Path);
            return Mru;
        }

        /// <summary>
        /// Renders the list as comma-separated paths with a trailing * on pinned ones, for example
        /// "a*,c,b".
        /// </summary>
        private static string Order(RecentFilesManager Mru)
        {
            return string.Join(",", Mru.Files.Select(x => x.Path + (x.Pinned ? "*" : "")));
        }

        [Fact]
        public void RecentFileItemShowsItsFilePinAndEvents()
        {
            using (var Item = new RecentFileItem("/data/plans/plan.txt"))
            {
                var Raised = new List<string>();
                Item.PinnedClicked += (s, e) => Raised.Add("pin");
                Item.FilenameClicked += (s, e) => Raised.Add("file");
                Item.RemoveItem += (s, e) => Raised.Add("remove");
                var pbPin = Helpers.Field<PictureBox>(Item, "pbPin");

                // The label is the file name without its folder or extension.
                Assert.Equal("plan", Item.Label);
                // The pin image shows on hover or when the item is pinned. It disappears on mouse
                // leave if the item is unpinned, and whenever pinning is disabled, even while
                // Pinned is true.
                Assert.Null(pbPin.Image);
                Helpers.Call(Item, "lblLabel_MouseEnter", Item, EventArgs.Empty);
                Assert.NotNull(pbPin.Image);
                Helpers.Call(Item, "lblLabel_MouseLeave", Item, EventArgs.Empty);
                Assert.Null(pbPin.Image);
                Item.Pinned = true;
                Assert.NotNull(pbPin.Image);
                Item.PinEnabled = false;
                Assert.Null(pbPin.Image);

                // The private handlers are invoked by reflection. Copy to clipboard raises no
                // event, so only three are recorded, and the clipboard holds the full path.
                foreach (var strHandler in new[] { "pbPin_Click", "lblLabel_Click", "cmdRemoveItem_Click", "mnuCopyToClipboard_Click" })
                    Helpers.Call(Item, strHandler, Item, EventArgs.Empty);
                Assert.Equal(new[] { "pin", "file", "remove" }, Raised);
                Assert.Equal("/data/plans/plan.txt", Clipboard.GetText());
            }
        }

        /// <summary>
        /// Runs fnTest where the application's configuration file holds strConfig, and returns
        /// the "result" it leaves in that domain.
        /// </summary>
        private static string InDomainWithConfig(string strConfig, CrossAppDomainDelegate fnTest)
        {
            // The temporary file becomes the new domain's configuration file, and its
            // ApplicationBase matches this domain so the same assemblies are found.
            string strPath = Path.GetTempFileName();
            File.WriteAllText(strPath, strConfig);
            var Domain = AppDomain.CreateDomain("config", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = strPath });
            try
            {
                Domain.DoCallBack(fnTest);
                // The result set with SetData inside the other domain is read back as a string
                // before the domain is unloaded.
                return (string)Domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(Domain);
            }
        }

        [Fact]
        public void ConfigurationSectionAndDataPathAreRead()
        {
            // The expected fields are, in order: the tag, the home page, an empty documentation
            // page (its relative URL gives no value from ToUri), the persistence name, the error
            // server, and the data path from appSettings, which differs from the persistence name.
            Assert.Equal("e-Diary|http://localhost/home||Data|http://localhost/bugs|DemoData", InDomainWithConfig(@"<configuration><configSections>
  <section name='zenvarel-application' type='ZENVAREL.Persistence.ZENVARELApplicationSection, ZENVAREL' /></configSections>
  <appSettings><add key='ZENVAREL.Persistence.DataPath' value='DemoData' /></appSettings>
  <zenvarel-application tag='e-Diary'>
    <urls home-page='http://localhost/home' documentation-page='help.html' />
    <persistence name='Data' />
    <error-reporting server='http://localhost/bugs' />
  </zenvarel-application></configuration>", () =>
            {
                var Section = ZENVARELApplicationSection.GetConfigSection();
                AppDomain.CurrentDomain.SetData("result", string.Join("|", Section.Tag, Section.Urls.ToUri(Section.Urls.HomePage),
                    Section.Urls.ToUri(Section.Urls.DocumentationPage), Section.Persistence.DataPath, Section.ErrorReporting.Server, Storage.DataPath()));
            }));

            // With no entry assembly in that domain, Mono takes the product name from the calling assembly.
            Assert.Equal("True|ConfigurationErrorsException|ZENVAREL", InDomainWithConfig("<configuration />", () =>
            {
                // With no section in the file, the test expects GetConfigSection to throw
                // ConfigurationErrorsException and TryGetConfigSection to return null.
                string strError = null;
                try
                {
                    ZENVARELApplicationSection.GetConfigSection();
                }
                catch (ConfigurationErrorsException exc)
                {
                    strError = exc.GetType().Name;
                }
                AppDomain.CurrentDomain.SetData("result", string.Join("|", ZENVARELApplicationSection.TryGetConfigSection() == null, strError, Storage.DataPath()));
            }));
        }

        [Fact]
        public void StorageKeepsValuesAndCopiesWithoutOverwriting()
        {
            // Three value kinds are written: a DWord, a string, and an expandable string whose
            // variable must survive the copy unexpanded.
            using (var Key = Storage.UserAppDataRegistry(false).CreateSubKey("StorageTest"))
            {
                Key.SetValue("count", 5, RegistryValueKind.DWord);
                Key.SetValue("name", "source");
                Key.SetValue("home", "%HOME%/x", RegistryValueKind.ExpandString);
            }
            Assert.Equal(5, Storage.UserAppDataRegistry(false).OpenSubKey("StorageTest").GetValue("count"));
            // Storage and KnownLocations are expected to open the same user key.
            Assert.Equal(Storage.UserAppDataRegistry(false).Name, KnownLocations.UserAppDataRegistry(false).Name);

            // Deleting without throwing on a missing key lets reruns start from an empty target.
            Registry.CurrentUser.DeleteSubKeyTree("Software/StorageCopyTest", false);
            using (var Target = Registry.CurrentUser.CreateSubKey("Software/StorageCopyTest"))
            {
                Target.CreateSubKey("StorageTest").SetValue("name", "kept");
                // The test expects true when the copy adds values and false on the repeat, when
                // there is nothing left to add. The existing "name" stays "kept", and value kinds
                // are carried over.
                Assert.True(Storage.Copy(Storage.UserAppDataRegistry(false), Target, "StorageTest"));
                Assert.False(Storage.Copy(Storage.UserAppDataRegistry(false), Target, "StorageTest"));
                var Copied = Target.OpenSubKey("StorageTest");
                Assert.Equal(5, Copied.GetValue("count"));
                Assert.Equal(RegistryValueKind.DWord, Copied.GetValueKind("count"));
                Assert.Equal("kept", Copied.GetValue("name"));
                Assert.Equal("%HOME%/x", Copied.GetValue("home", null, RegistryValueOptions.DoNotExpandEnvironmentNames));
                Assert.Equal(RegistryValueKind.ExpandString, Copied.GetValueKind("home"));
                // A null subkey name copies Copied's values into Target itself rather than into a
                // subkey, which brings "name" across.
                Assert.True(Storage.Copy(Copied, Target, null));
                Assert.Equal("kept", Target.GetValue("name"));
            }

            // The test expects MachineAppDataRegistry(false) to return null, while both user data
            // folders exist and the user one ends with the data path.
            Assert.Null(Storage.MachineAppDataRegistry(false));
            Assert.True(Directory.Exists(Storage.UserAppDataPath()));
            Assert.True(Directory.Exists(Storage.UserLocalAppDataPath()));
            Assert.EndsWith(Storage.DataPath(), Storage.UserAppDataPath());
        }

        [Fact]
        public void RecentFilesKeepPinnedFirstWithinTheLimitAndPersist()
        {
            var Mru = EmptyManager(this, "MRU test");
            foreach (var strPath in new[] { "a", "b", "c" })
                Mru.AddFilePath(strPath);
            // The newest entry comes first, so adding a, b and c gives c,b,a; pinning a then moves
            // it ahead of every unpinned entry.
            Assert.Equal("c,b,a", Order(Mru));
            Mru.PinFilePath(true, "a");
            Assert.Equal("a*,c,b", Order(Mru));
            // With the limit at 3, adding d drops the oldest unpinned entry, b, which gives
            // a*,d,c.
            Mru.MaxMRULength = 3;
            Mru.AddFilePath("d");
            Assert.Equal("a*,d,c", Order(Mru));
            // Opening c calls the host and moves c to the front of the unpinned entries, which
            // gives a*,c,d.
            Mru.OpenRecentFile("c");
            Assert.Equal(new[] { "c" }, m_Opened);
            Assert.Equal("a*,c,d", Order(Mru));

            // With all three slots pinned, e is not added. Unpinning a puts it after the pinned
            // entries, and a new manager on the same key reads the same order back.
            Mru.PinFilePath(true, "c");
            Mru.PinFilePath(true, "d");
            Mru.AddFilePath("e");
            Assert.Equal("a*,c*,d*", Order(Mru));
            Mru.PinFilePath(false, "a");
            Assert.Equal("c*,d*,a", Order(Mru));
            Assert.Equal("c*,d*,a", Order(new RecentFilesManager(this, "MRU test")));

            // Once d is removed, gone.txt takes the free slot. Opening it throws from the host,
            // the exception reaches the caller, and the entry is dropped from the list.
            Mru.RemoveFilePath("d");
            Mru.AddFilePath("gone.txt");
            Assert.Equal("c*,gone.txt,a", Order(Mru));
            Assert.Throws<FileNotFoundException>(() => Mru.OpenRecentFile("gone.txt"));
            Assert.Equal("c*,a", Order(Mru));

            // f is added, giving c*,f,a, and lowering the limit to 1 trims the list to the pinned
            // c alone; a new manager loads that trimmed list.
            Mru.AddFilePath("f");
            Mru.MaxMRULength = 1;
            Assert.Equal("c*", Order(new RecentFilesManager(this, "MRU test")));
        }

        [Fact]
        public void RecentFilesMenusListFilesOpenThemAndEditTheList()
        {
            // This path is long enough to be shortened with an ellipsis in the menu.
            const string c_strLong = "/home/someone/documents/projects/very/deep/folder/report.txt";
            var Mru = EmptyManager(this, "MRU menus test");
            Mru.AddFilePath("/tmp/short.txt");
            Mru.AddFilePath(c_strLong);

            var File = new ToolStripMenuItem("File");
            var Opening = new ToolStripSeparator();
            var Closing = new ToolStripSeparator();
            File.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripMenuItem("Open"), Opening, Closing, new ToolStripMenuItem("Exit") });
            var Split = new ToolStripSplitButton("Recent");
            var End = new ToolStripSeparator();
            var Split2 = new ToolStripSplitButton("Recent 2");
            Split2.DropDownItems.AddRange(new ToolStripItem[] { End, new ToolStripMenuItem("Other") });
            // The manager is attached in three styles: between two separators in a menu, at the
            // top of a split button's drop-down, and before a given separator in another
            // drop-down.
            Mru.AttachUI(File, Opening, Closing);
            Mru.AttachUI(Split);
            Mru.AttachUI(Split2, End);

            using (var frm = new Form())
            {
                frm.Controls.Add(new ToolStrip(File, Split, Split2));
                frm.Show();
                // Each drop-down is opened once so that the manager fills it. File is opened
                // twice, and the expected text shows that the second filling adds no duplicates.
                foreach (var Menu in new ToolStripDropDownItem[] { File, File, Split, Split2 })
                {
                    Menu.ShowDropDown();
                    Menu.HideDropDown();
                }

                // The newest path comes first, shortened in the middle, then the short path. The
                // trailing "-" is File's closing separator, and in the split buttons it is the
                // separator placed before Edit...
                const string c_strShown = "/home/someone/documents/p.../report.txt|/tmp/short.txt|-";
                // The shlwapi stand-in counts UTF-8 bytes and cuts neither the middle nor a long name inside a character.
                Assert.Equal("/a/ééé.../x.txt", new RecentFile("/a/" + new string('é', 20) + "/x.txt").GetDisplayName(20));
                // The limit is 12 UTF-8 bytes. "/" plus two three-byte characters plus "..." comes
                // to 10 bytes, and adding 書 would make 13, past the limit.
                Assert.Equal("/報告...", new RecentFile("/x/報告書報告書.txt").GetDisplayName(12));
                Assert.Equal("Open|-|" + c_strShown + "|Exit", MenuText(File));
                Assert.Equal(c_strShown + "|Edit...", MenuText(Split));
                Assert.Equal(c_strShown + "|Edit...|-|Other", MenuText(Split2));
                // Item 2 is the first recent entry, after Open and the opening separator, and its
                // Tag carries the full path rather than the shortened text.
                Assert.Equal(c_strLong, File.DropDownItems[2].Tag);

                // Clicking that entry hands the full path to the host.
                File.DropDownItems[2].PerformClick();
                Assert.Equal(new[] { c_strLong }, m_Opened);

                // The answer is armed before Edit... is clicked. It selects index 1, the short
                // path, and removes it, which leaves only the long path.
                Helpers.WhenShown<frmEditMRU>(Edit =>
                {
                    var lb = Edit.Controls.OfType<ListBox>().Single();
                    lb.SelectedIndex = 1;
                    Edit.Controls.OfType<Button>().Single(x => x.Text == "Remove").PerformClick();
                });
                Split2.ShowDropDown();
                Split2.DropDownItems.Cast<ToolStripItem>().Single(x => x.Text == "Edit...").PerformClick();
                Assert.Equal(c_strLong, Order(Mru));
            }
        }

        private static string MenuText(ToolStripDropDownItem Menu)
        {
            return string.Join("|", Menu.DropDownItems.Cast<ToolStripItem>().Select(x => x is ToolStripSeparator ? "-" : x.Text));
        }

        [Fact]
        public void FormReopensWhereItWasClosed()
        {
            // Saved positions are cleared so that the first pass starts with no stored bounds.
            Storage.UserAppDataRegistry(false).DeleteSubKeyTree("FormPositions", false);
            var Bounds = new Rectangle(100, 120, 300, 200);
            // Pass 0 checks that the form did not already open at Bounds, then moves it there and
            // closes it. Pass 1 expects a new form, with a component of the same Name, to reopen
            // at exactly those bounds.
            for (int ii = 0; ii < 2; ii++)
            {
                using (var frm = new Form { StartPosition = FormStartPosition.Manual })
                {
                    new RestoreFormLocation { Name = "RestoreTest", Parent = frm };
                    frm.Show();
                    if (ii == 0)
                    {
                        Assert.NotEqual(Bounds, frm.Bounds);
                        frm.Bounds = Bounds;
                    }
                    else
                    {
                        Assert.Equal(Bounds, frm.Bounds);
                    }
                    frm.Close();
                }
            }
        }
    }
}
