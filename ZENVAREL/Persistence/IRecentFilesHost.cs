namespace ZENVAREL.Persistence
{
    /// <summary>
    /// The application that opens a file picked from the recent files list.
    /// </summary>
    public interface IRecentFilesHost
    {
        void OpenRecentFile(string strPath);
    }

    public interface IRecentFilesManager
    {
    }

    public interface IRecentFilesTracking
    {
    }
}
