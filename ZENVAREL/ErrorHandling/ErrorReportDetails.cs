using System;
using System.Collections.Specialized;

namespace ZENVAREL.ErrorHandling
{
    /// <summary>
    /// An error with the files to send along with it and the installation it came from.
    /// </summary>
    public class ErrorReportDetails
    {
        public ErrorReportDetails(StringCollection Files)
        {
            FilesToAttach = Files;
        }

        public StringCollection FilesToAttach { get; }
        public Exception Error { get; set; }
        public Guid Token { get; set; }
        public DateTime Installed { get; set; }
    }
}
