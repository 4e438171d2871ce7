/*
 * Keeps an ordered list of recent file paths, each with a pinned flag, and stores it as numbered
 * registry values under one subkey. The constructor loads the list. Add, remove, pin,
 * reorder-on-open, limit trimming and the edit dialog each rewrite the registry through
 * SaveRecentFilesList, and most of them raise InsertedFile, RemovedFile or PinnedChanged with the
 * entry's index. The AttachUI overloads rebuild menu items every time a drop-down opens. Clicking
 * an item passes its Tag path to OpenRecentFile, which calls the open delegate and then moves the
 * entry to the first unpinned position.
 */
using ZENVAREL.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZENVAREL.Persistence
{
    public class RecentFilesManager : IRecentFilesManager, IRecentFilesTracking
    {
        /// <summary>
        /// The lambda passed on is never null, so a null Host gets past the constructor's null
        /// check and fails only when a file is opened.
        /// </summary>
        public RecentFilesManager(IRecentFilesHost Host, string strRegistryKey = null)
            : this(strPath => Host.OpenRecentFile(strPath), strRegistryKey)
        {
        }

        /// <summary>
        /// The fields are set before LoadRecentFilesList because loading reads m_strRegistryKey and
        /// m_MaxNumberOfFiles and fills m_RecentFiles. At this point the limit is still the
        /// default, so at most 10 entries are loaded.
        /// </summary>
        public RecentFilesManager(Action<string> fnOpenFile, string strRegistryKey = null)
        {
            m_fnOpenFile = fnOpenFile ?? throw new ArgumentNullException( nameof(fnOpenFile));
            m_RecentFiles = new List<RecentFile>();
            // This starting value does not pass through the MaxDisplayNameLength setter, so the
            // minimum of 10 applies only to later assignments.
            m_MaxDisplayLength = 40;
            m_MaxNumberOfFiles = c_nDefaultMaxNumberOfFiles;
            m_strRegistryKey = strRegistryKey ?? c_strDefaultRegistryKey;
            LoadRecentFilesList();
        }

        private void Host_Closing(object sender, EventArgs e)
        {
            SaveRecentFilesList();
        }

        /// <summary>
        /// Writes each entry as a pair of values, MRUFileN and MRUPinnedN, with N counted from 0 in
        /// list order. If the second entry is pinned, this gives MRUFile1 = its path and MRUPinned1
        /// = "y". CreateSubKey opens the key, or creates it when it is missing.
        /// </summary>
        internal void SaveRecentFilesList()
        {
            using (var hKey = Storage.UserAppDataRegistry(false).CreateSubKey(m_strRegistryKey))
            {
                int ii = 0;
                foreach (var File in m_RecentFiles)
                {
                    string strNumber = string.Format("{0}{1}", c_strRegistryPathEntry, ii);
                    hKey.SetValue(strNumber, File.Path);

                    strNumber = string.Format("{0}{1}", c_strRegistryPinnedEntry, ii);
                    // An unpinned entry gets an empty string rather than no value, so each saved
                    // index has both of its values.
                    hKey.SetValue(strNumber, File.Pinned ? "y" : string.Empty);
                    ++ii;
                }
                // Path values from Count up to the limit, and at least up to the default limit
                // that loading reads, are deleted so a shorter list or a lowered limit does not
                // reload stale paths. With 3 files and a limit of 10, MRUFile3 to MRUFile9 are
                // removed. Leftover MRUPinned values are harmless because loading skips any index
                // whose path is empty.
                for (; ii < Math.Max(m_MaxNumberOfFiles, c_nDefaultMaxNumberOfFiles); ii++)
                {
                    string strPath = string.Format("{0}{1}", c_strRegistryPathEntry, ii);
                    hKey.DeleteValue(strPath, false);
                }
            }
        }

        /// <summary>
        /// If the subkey does not exist, OpenSubKey returns null and the list stays empty. An index
        /// whose path is missing or empty is skipped, so gaps are closed up. For example, saved
        /// paths at 0 and 2 load as entries 0 and 1.
        /// </summary>
        private void LoadRecentFilesList()
        {
            using (var hKey = Storage.UserAppDataRegistry(false).OpenSubKey(m_strRegistryKey))
            {
                if (hKey != null)
                {
                    for (int ii = 0; ii < m_MaxNumberOfFiles; ii++)
                    {
                        string strPath = string.Format("{0}{1}", c_strRegistryPathEntry, ii);
                        string strFilename = hKey.GetValue(strPath, string.Empty).ToString();
                        strPath = string.Format("{0}{1}", c_strRegistryPinnedEntry, ii);
                        // The pinned check ignores case, so both "y" and "Y" count as pinned. Any
                        // other value, or no value, counts as unpinned.
                        bool bPinned = string.Equals(hKey.GetValue(strPath, string.Empty).ToString(), "y", StringComparison.OrdinalIgnoreCase);
                        if(!string.IsNullOrEmpty(strFilename))
                        {
                            m_RecentFiles.Add(new RecentFile(strFilename, bPinned));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Values below 10 are raised to 10, so setting 5 stores 10. The new length is used the
        /// next time a drop-down is rebuilt.
        /// </summary>
        public int MaxDisplayNameLength { get { return m_MaxDisplayLength; } set { m_MaxDisplayLength = Math.Max(10, value); } }
        public int MaxMRULength
        {
            get
            {
                return m_MaxNumberOfFiles;
            }

            set
            {
                // A value below 1 becomes 1. If the list is too long, the tail is cut: with 12
                // entries and a limit of 8, RemoveRange drops the four entries from index 8
                // onward. No RemovedFile events are raised for them. The registry is saved only
                // when something was cut. Raising the limit does not reload entries from the
                // registry.
                m_MaxNumberOfFiles = Math.Max(1, value);
                if (m_RecentFiles.Count > m_MaxNumberOfFiles)
                {
                    m_RecentFiles.RemoveRange(m_MaxNumberOfFiles, m_RecentFiles.Count - m_MaxNumberOfFiles);
                    SaveRecentFilesList();
                }
            }
        }

        /// <summary>
        /// Enumerates the live list lazily. If the list changes during a foreach, the List
        /// enumerator throws InvalidOperationException. The RecentFile objects yielded are the same
        /// ones the list holds.
        /// </summary>
        public IEnumerable<RecentFile> Files
        {
            get 
            {
                foreach(var File in  m_RecentFiles)
                {
                    yield return File;
                }
            }
        }

        #region Attach/Detach
        /// <summary>
        /// DettachUI removes this handler. The other two overloads subscribe lambdas, which
        /// DettachUI cannot remove.
        /// </summary>
        public void AttachUI(ToolStripSplitButton MenuItemButton)
        {
            MenuItemButton.DropDownOpening += MenuItemButton_DropDownOpening;
        }

        /// <summary>
        /// On each opening, only the items between the two separators are replaced. Items outside
        /// them stay as they are.
        /// </summary>
        public void AttachUI(ToolStripMenuItem DropDownMenu, ToolStripSeparator MRUOpeningBracket, ToolStripSeparator MRUClosingBracket)
        {
            DropDownMenu.DropDownOpening += (sender, e) =>
            {
                // Find the menu separator
                int ii = 0;
                bool bFoundMRUStart = false;
                for (; ii < DropDownMenu.DropDownItems.Count; ++ii)
                {
                    // This is a reference comparison, so the separator instance passed in must be
                    // the one actually in the menu.
                    if (DropDownMenu.DropDownItems[ii] == MRUOpeningBracket)
                    {
                        bFoundMRUStart = true;
                        break;
                    }
                }

                // If the opening separator is not in the menu, nothing is changed.
                if (bFoundMRUStart)
                {
                    // Remove all entries 
                    ii++;
                    // Removal stops at the closing separator. If that separator is missing, it
                    // stops at the end of the menu.
                    while (ii < DropDownMenu.DropDownItems.Count && DropDownMenu.DropDownItems[ii] != MRUClosingBracket)
                    {
                        DropDownMenu.DropDownItems.RemoveAt(ii);
                    }

                    bool bAddedAnyFile = false;
                    foreach (var FileInfo in m_RecentFiles)
                    {
                        var tsb = new ToolStripMenuItem()
                        {
                            Text = FileInfo.GetDisplayName(m_MaxDisplayLength)
                        };
                        tsb.Click += RecentItem_Click;
                        tsb.Width = 200;
                        tsb.Tag = FileInfo.Path;
                        // The files go in list order right after the opening separator. With the
                        // separator at index 3, three files land at 4, 5 and 6.
                        DropDownMenu.DropDownItems.Insert(ii++, tsb);
                        bAddedAnyFile = true;
                    }
                    // The closing separator is shown only when at least one file was inserted.
                    MRUClosingBracket.Visible = bAddedAnyFile;
                }
            };
        }

        /// <summary>
        /// Everything above End is removed on each opening. End and the items after it stay. If End
        /// is not present, every item is removed.
        /// </summary>
        public void AttachUI(ToolStripSplitButton tsb, ToolStripSeparator End)
        {
            tsb.DropDownOpening += (sender, e) =>
            {
                while (tsb.DropDownItems.Count > 0 && tsb.DropDownItems[0] != End)
                {
                    tsb.DropDownItems.RemoveAt(0);
                }

                bool bAddedAnyFile = false;
                int ii = 0;
                foreach (var FileInfo in m_RecentFiles)
                {
                    var tsb2 = new ToolStripMenuItem()
                    {
                        Text = FileInfo.GetDisplayName(m_MaxDisplayLength)
                    };
                    tsb2.Click += RecentItem_Click;
                    tsb2.Width = 200;
                    tsb2.Tag = FileInfo.Path;
                    tsb.DropDownItems.Insert(ii++, tsb2);
                    bAddedAnyFile = true;
                }

                // Add the edit menu
                if (bAddedAnyFile)
                {
                    // With three files, the separator goes to index 3 and Edit to index 4, so both
                    // sit just above End. If no file was added, no Edit entry is added.
                    AddEditItem(tsb, ii);
                }
                End.Visible = bAddedAnyFile;
            };
        }

        public void DettachUI(ToolStripSplitButton MenuItemButton)
        {
            MenuItemButton.DropDownOpening -= MenuItemButton_DropDownOpening;
        }
        #endregion

        #region Events
        /// <summary>
        /// Matching uses IndexOf, so it uses RecentFile equality rather than a path comparison.
        /// This method does not save. OnEditMenuItems saves after its dialog closes.
        /// </summary>
        internal void Remove(RecentFile ToRemove)
        {
            int ii = m_RecentFiles.IndexOf(ToRemove);
            if(ii >= 0)
            {
                m_RecentFiles.RemoveAt(ii);
                OnRemovedFile(ii, ToRemove);
            }
        }

        /// <summary>
        /// Each event carries the index the entry had when the change happened. A move is reported
        /// as RemovedFile at the old index followed by InsertedFile at the new one.
        /// </summary>
        public event EventHandler<RecentFileManagerEventArg> RemovedFile;
        public event EventHandler<RecentFileManagerEventArg> InsertedFile;
        public event EventHandler<RecentFileManagerEventArg> PinnedChanged;

        private void OnRemovedFile(int nPosition, RecentFile FileInfo)
        {
            RemovedFile?.Invoke(this, new RecentFileManagerEventArg(nPosition, FileInfo));
        }

        private void OnInsertedFile(int nPosition, RecentFile FileInfo)
        {
            InsertedFile?.Invoke(this, new RecentFileManagerEventArg(nPosition, FileInfo));
        }

        private void OnPinnedChanged(int nPosition, RecentFile FileInfo)
        {
            PinnedChanged?.Invoke(this, new RecentFileManagerEventArg(nPosition, FileInfo));
        }
        #endregion

        #region Event handlers

        // Click on the recent files main command button
        // basically rebuild the drop down
        private void MenuItemButton_DropDownOpening(object sender, EventArgs e)
        {
            var tsb = sender as ToolStripSplitButton;
            if (tsb == null)
                throw new ArgumentOutOfRangeException(nameof(sender));
            // This overload clears the entire drop-down, so it owns all of its items. It adds
            // ToolStripButton items, not menu items.
            tsb.DropDownItems.Clear();

            ToolStripButton tsb2;
            foreach (var FileInfo in m_RecentFiles)
            {
                tsb2 = new ToolStripButton()
                {
                    Text = FileInfo.GetDisplayName(m_MaxDisplayLength)
                };
                tsb2.Click += RecentItem_Click;
                tsb2.Width = 200;
                tsb2.Tag = FileInfo.Path;
                tsb.DropDownItems.Add(tsb2);
            }

            // Here Edit is added even when the list is empty, unlike the overload that takes an
            // End separator.
            AddEditItem(tsb);
        }

        /// <summary>
        /// A negative nLocation appends a separator and Edit at the end. Otherwise the separator
        /// goes at nLocation and Edit at nLocation + 1.
        /// </summary>
        private ToolStripButton AddEditItem(ToolStripSplitButton MenuItemButton, int nLocation = -1)
        {
            var tsbEdit = new ToolStripButton("Edit...");
            tsbEdit.Click += OnEditMenuItems;
            if (nLocation < 0)
            {
                MenuItemButton.DropDownItems.Add(new ToolStripSeparator());
                MenuItemButton.DropDownItems.Add(tsbEdit);
            }
            else
            {
                MenuItemButton.DropDownItems.Insert(nLocation++, new ToolStripSeparator());
                MenuItemButton.DropDownItems.Insert(nLocation++, tsbEdit);
            }
            return tsbEdit;
        }

        // Invoked when selecting an item within the recent files dropdown
        private void RecentItem_Click(object sender, EventArgs e)
        {
            var tsb = sender as ToolStripItem;
            if (tsb == null)
                throw new ArgumentOutOfRangeException(nameof(sender));
            if (tsb.Tag == null)
                throw new ArgumentOutOfRangeException("Item.tag");

            // Tag holds the full path set when the item was built, while Text may show a shortened
            // name.
            string strFilename = tsb.Tag.ToString();
            OpenRecentFile(strFilename);
        }

        // Handle the FormRecentItems editing the MRU list
        private void OnEditMenuItems(object sender, EventArgs e)
        {
            ToolStripItem tsb = sender as ToolStripItem;
            if (tsb == null)
                throw new ArgumentOutOfRangeException(nameof(sender));

            using (frmEditMRU frm = new frmEditMRU(this))
            {
                // The dialog is modal and owned by the control that hosts the drop-down. It
                // receives this manager. The list is saved when the dialog closes, whatever its
                // result.
                frm.ShowDialog(tsb.GetCurrentParent().Parent);
            }
            SaveRecentFilesList();
        }
        #endregion
        #region API
        /// <summary>
        /// A null or empty path is ignored. OpenFile runs first, so if it throws, the order is left
        /// as it was. A path that is not in the list is opened but not added; that takes a separate
        /// AddFilePath call.
        /// </summary>
        public void OpenRecentFile(string strFilename)
        {
            if(!string.IsNullOrEmpty(strFilename))
            {
                OpenFile(strFilename);
                // Pinned items are allowed
                int ii = m_RecentFiles.FindIndex(x => string.Equals(x.Path, strFilename, StringComparison.OrdinalIgnoreCase));
                // Holds the index of the first unpinned entry, or -1 when every entry is pinned.
                int nLastNotPinned = m_RecentFiles.FindIndex(x => !x.Pinned);
                // Move File to the top of the MRU
                if (ii > nLastNotPinned && ii > 0 && nLastNotPinned >= 0)
                {
                    RecentFile Temp = m_RecentFiles[ii];
                    m_RecentFiles.RemoveAt(ii);
                    OnRemovedFile(ii, Temp);
                    m_RecentFiles.Insert(nLastNotPinned, Temp);
                    OnInsertedFile(nLastNotPinned, Temp);
                    SaveRecentFilesList();
                }
            }
        }

        /// <summary>
        /// Only these two exceptions remove the path. RemoveFilePath saves the list before the
        /// exception is rethrown to the caller. Any other exception passes through and the entry
        /// stays.
        /// </summary>
        private void OpenFile(string strFilename)
        {
            try
            {
                m_fnOpenFile(strFilename);
            }
            catch (System.IO.FileNotFoundException)
            {
                //Remove from the MRU list
                RemoveFilePath(strFilename);
                throw;
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                //Remove from the MRU list
                RemoveFilePath(strFilename);
                throw;
            }
        }

        /// <summary>
        /// Paths are compared without regard to case. If the path is already in the list, the
        /// method returns at once: the existing entry is neither moved nor saved.
        /// </summary>
        public void AddFilePath(string strFilename)
        {
            foreach (var File in m_RecentFiles)
            {
                if (string.Compare(File.Path, strFilename, StringComparison.OrdinalIgnoreCase) == 0)
                    return;
            }

            // determine the top of the list
            int ii = m_RecentFiles.FindIndex(x => !x.Pinned);
            if (ii < 0)
                ii = m_RecentFiles.Count;

            RecentFile NewFile = new RecentFile(strFilename);
            m_RecentFiles.Insert(ii, NewFile);
            OnInsertedFile(ii, NewFile);
            // Only one entry is dropped, and it is the last one, even if it is pinned. When the
            // list is full and every entry is pinned, the new entry is appended and then removed
            // at once, which raises InsertedFile and then RemovedFile.
            if (m_RecentFiles.Count > m_MaxNumberOfFiles)
            {
                int nLastIndex = m_RecentFiles.Count - 1;
                var temp = m_RecentFiles[nLastIndex];
                m_RecentFiles.RemoveAt(nLastIndex);
                OnRemovedFile(nLastIndex, temp);
            }
            SaveRecentFilesList();
        }

        /// <summary>
        /// PinnedChanged is raised with the entry's current index before any move. The list is
        /// saved whenever the path is found, even if the flag did not change. An unknown path does
        /// nothing.
        /// </summary>
        public void PinFilePath(bool bPin, string strFilename)
        {
            int ii = m_RecentFiles.FindIndex(x => string.Equals(x.Path, strFilename, StringComparison.OrdinalIgnoreCase));
            int nLastNotPinned = m_RecentFiles.FindIndex(x => !x.Pinned);
            if (ii != -1)
            {
                var FileInfo = m_RecentFiles[ii];
                if (FileInfo.Pinned != bPin)
                {
                    FileInfo.Pinned = bPin;
                    OnPinnedChanged(ii, FileInfo);

                    if (bPin)
                    {
                        // Pinning B in [P, A, B] gives ii = 2 and a first unpinned index of 1. B
                        // is removed, giving [P, A], and reinserted at the new first unpinned
                        // index 1, giving [P, B, A].
                        if (ii > nLastNotPinned)
                        {
                            m_RecentFiles.RemoveAt(ii);
                            OnRemovedFile(ii, FileInfo);
                            nLastNotPinned = m_RecentFiles.FindIndex(x => !x.Pinned);

                            // Has to be at least 1 thing that is pinned ...
                            if (nLastNotPinned == -1)
                                nLastNotPinned = m_RecentFiles.Count;
                            m_RecentFiles.Insert(nLastNotPinned, FileInfo);
                            OnInsertedFile(nLastNotPinned, FileInfo);
                        }
                    }
                    else
                    {
                        // Unpinning P1 in [P1, P2, A] gives ii = 0 and nLastNotPinned = 2, so the
                        // condition holds. P1 is removed, giving [P2, A], and reinserted at index
                        // 1: [P2, P1, A].
                        if (ii < (nLastNotPinned - 1) || nLastNotPinned == -1)
                        {
                            m_RecentFiles.RemoveAt(ii);
                            OnRemovedFile(ii, FileInfo);
                            nLastNotPinned = m_RecentFiles.FindIndex(x => !x.Pinned);

                            // Has to be at least 1 thing that is pinned ...
                            if (nLastNotPinned == -1)
                                nLastNotPinned = m_RecentFiles.Count;
                            m_RecentFiles.Insert(nLastNotPinned, FileInfo);
                            OnInsertedFile(nLastNotPinned, FileInfo);
                        }
                    }
                }
                SaveRecentFilesList();
            }
        }

        public void RemoveFilePath(string strFilename)
        {
            int ii;
            // The search starts from the beginning after each removal, so every match is removed
            // whatever its case. The list is saved even if nothing matched.
            while ((ii = m_RecentFiles.FindIndex(x => string.Equals(x.Path, strFilename, StringComparison.OrdinalIgnoreCase))) != -1)
            {
                var temp = m_RecentFiles[ii];
                m_RecentFiles.RemoveAt(ii);
                OnRemovedFile(ii, temp);
            }
            SaveRecentFilesList();
        }
        #endregion

        #region private members
        /// <summary>
        /// The order of this list is both the display order and the registry index order.
        /// </summary>
        private readonly List<RecentFile> m_RecentFiles;
        private int m_MaxDisplayLength;
        private int m_MaxNumberOfFiles;
        private readonly Action<string> m_fnOpenFile;

        /// <summary>
        /// These are name prefixes; the entry's index is appended, as in MRUFile0.
        /// </summary>
        private const string c_strRegistryPathEntry = "MRUFile";
        private const string c_strRegistryPinnedEntry = "MRUPinned";
        private const string c_strDefaultRegistryKey = "Recent files";
        /// <summary>
        /// Sets the starting limit. SaveRecentFilesList also uses it as the lowest index up to
        /// which MRUFile values are cleared.
        /// </summary>
        private const int c_nDefaultMaxNumberOfFiles = 10;
        private readonly string m_strRegistryKey;
        #endregion

    }
}
