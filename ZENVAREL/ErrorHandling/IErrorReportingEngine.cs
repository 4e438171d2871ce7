/*
 * Contract for reporting an exception, with an option to force it to the user.
 */
using System;

namespace ZENVAREL.ErrorHandling
{
    public interface IErrorReportingEngine
    {
        void Report(Exception ex, bool bForceReportToUser = false);
    }
}
