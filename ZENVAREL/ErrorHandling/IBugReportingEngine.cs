using System.Net;

namespace ZENVAREL.ErrorHandling
{
    /// <summary>
    /// Sends a bug report, raising the progress and completion events of the upload.
    /// </summary>
    public interface IBugReportingEngine
    {
        event UploadProgressChangedEventHandler ProgressChanged;
        event UploadDataCompletedEventHandler UploadCompleted;

        bool IsBusy { get; }

        void Begin(ErrorReportDetails Report);
        void Cancel();
    }
}
