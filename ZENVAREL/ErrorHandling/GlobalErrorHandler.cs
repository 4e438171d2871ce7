using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using NLog;
using ZENVAREL.Persistence;

namespace ZENVAREL.ErrorHandling
{
    // Singleton class that receives error reports from a number of other classes
    // It then presents the error to the user or passes it on to the bug reporters,
    // depending on the type of the error.
    public class GlobalErrorHandler : IErrorReportingEngine
    {
        private readonly object m_oFilesToAttachLock = new object();
        private readonly List<string> m_FilesToAttach = new List<string>();
        private readonly object m_oReportAsErrorLock = new object();
        private readonly List<Type> m_ReportAsError = new List<Type>();
        private readonly object m_oLockReporters = new object();
        private readonly List<IBugReportingEngine> m_BugReporters = new List<IBugReportingEngine>();
        /// <summary>
        /// Static helpers dereference this without a null check, so they require Initialize to have
        /// run.
        /// </summary>
        private static GlobalErrorHandler m_Handler  = null;
        private readonly NLog.Logger m_Logger;
        private IUserErrorEngine m_UserErrorReporter = null;

        // Any reported exception of type in this list will be a UserError
        // but others will be treated as a bug report
        //
        public static void AddErrorException(Type New)
        {
            // Duplicates are ignored. Subclasses of an added type are also treated as user errors.
            lock (m_Handler.m_oReportAsErrorLock)
            {
                if (!m_Handler.m_ReportAsError.Contains(New))
                {
                    m_Handler.m_ReportAsError.Add(New);
                }
            }
        }

        // Constructor
        //
        private GlobalErrorHandler(bool bHandleUncaughtExceptions)
        {
            m_Logger = LogManager.GetCurrentClassLogger();

            // The lists are filled before the instance is published through m_Handler, so no other
            // thread can see them yet. The default user errors are added without the lock for that
            // reason.
            RegisterDefaultFilesToIncludeInBugReports();
            RegisterDefaultUserErrors();
            if (bHandleUncaughtExceptions)
            {
                // By default we catch and handle Application exceptions only.
                // Only deal with other (Thread and Domain) exceptions if this is true.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += ApplicationThreadException;
                AppDomain.CurrentDomain.UnhandledException += AppDomainException;
                // This event is raised on the finalizer thread, not the UI thread.
                TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            }
            LogApplicationInfo();
        }

        // Combined Constructor and Singleton
        //
        public static void Initialize(bool bHandleUncaughtExceptions)
        {
            if (m_Handler == null)
            {
                // A second call throws rather than replacing the registered instance.
                m_Handler = new GlobalErrorHandler(bHandleUncaughtExceptions);
                Services.AppServices.Register<IErrorReportingEngine>(m_Handler);
            }
            else
            {
                throw new InvalidOperationException("Already initialized");
            }
        }

        // Write info on application, OS to log file
        //
        private void LogApplicationInfo()
        {
            m_Logger.Info($"Application: {Application.ProductName}; Version {Application.ProductVersion}");
            m_Logger.Info($"Culture: {Application.CurrentCulture}");
            m_Logger.Info($"Input language: {Application.CurrentInputLanguage.Culture}");
            m_Logger.Info($"Operating system: {Environment.OSVersion.VersionString}");
            m_Logger.Info($"Start time [UTC]: {DateTime.UtcNow}");
        }

        // Unhandled errors of these types are reported in a favourable way to the user
        //
        private void RegisterDefaultUserErrors()
        {
            // A match on a base type also covers derived types, so FileNotFoundException counts
            // through IOException.
            m_ReportAsError.Add(typeof(ApplicationException));
            m_ReportAsError.Add(typeof(System.IO.IOException));
            m_ReportAsError.Add(typeof(System.Security.Policy.PolicyException));
            m_ReportAsError.Add(typeof(System.Security.SecurityException));
            m_ReportAsError.Add(typeof(System.Xml.XmlException));
            m_ReportAsError.Add(typeof(UnauthorizedAccessException));
            m_ReportAsError.Add(typeof(OutOfMemoryException));
        }

        // These files are included with bug reports
        //
        private void RegisterDefaultFilesToIncludeInBugReports()
        {
            lock (m_oFilesToAttachLock)
            {
                // Entries are wildcard patterns that GatherFilesToSend splits into a directory and
                // a file pattern.
                m_FilesToAttach.Add(Path.Combine(Storage.UserAppDataPath(), "*.log"));
                m_FilesToAttach.Add(Path.Combine(Storage.UserLocalAppDataPath(), "*.log"));
            }
        }

        // Connect to the Unhandled Exceptions in a .NET application
        //
        private void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            if (ex is AggregateException aggr)
            {
                ex = aggr.Flatten();
            }
            LogException(ex, "Application thread exception");
            ReportException(ex);
        }
        private void AppDomainException(object sender, UnhandledExceptionEventArgs e)
        {
            // An ExceptionObject that is not an Exception becomes null. It is logged as a message
            // only and classified as a bug.
            Exception ex = e.ExceptionObject as Exception;
            if (ex is AggregateException aggr)
            {
                ex = aggr.Flatten();
            }
            LogException(ex, "Application domain exception");
            ReportException(ex);
        }
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                // Marking the exception observed stops the runtime from escalating it. The empty
                // catch keeps anything thrown by logging or reporting from escaping on the
                // finalizer thread.
                e.SetObserved();
                var ex = e.Exception.Flatten();
                LogException(ex, "Unobserved task exception");
                ReportException(ex);
            }
            catch {}
        }

        // Presents an error to the user and/or log the error
        // The prefered Error Reporter will always log
        // Strictly speaking, the caller should call this once per catch
        //      block - but make it easy to see how this could be wrong
        //
        public void Report(Exception ex, bool bForceReportToUser = false)
        {
            LogException(ex, "Error");
            ReportException(ex, bForceReportToUser);
        }

        // Helper version of above, convenient
        //   GlobalErrorHandler.ReportError(xxx);
        //
        // Obviously, doesn't work in a catch filter :-)
        //
        public static void ReportError(Exception ex, bool bForceReportToUser = false)
        {
            m_Handler.Report(ex, bForceReportToUser);
        }

        // Connects some class as the preferred method to handle errors
        //
        public static void SetUserErrorReporter(IUserErrorEngine UserErrorReporter)
        {
            if (UserErrorReporter is null)
            {
                throw new ArgumentNullException(nameof(UserErrorReporter));
            }
            if (m_Handler == null)
            {
                throw new InvalidOperationException("No error reporter");
            }

            lock (m_Handler.m_oLockReporters)
            {
                m_Handler.m_UserErrorReporter = UserErrorReporter;
            }
        }

        // Add a bug reporting object
        //
        public static void AddBugReporter(IBugReportingEngine bre)
        {
            if (bre is null)
            {
                throw new ArgumentNullException(nameof(bre));
            }
            if (m_Handler == null)
            {
                throw new InvalidOperationException("No error reporter");
            }

            lock (m_Handler.m_oLockReporters)
            {
                m_Handler.m_BugReporters.Add(bre);
            }
        }

        private void LogException(Exception ex, string strMessage)
        {
            if (ex is null)
            {
                m_Logger.Error(strMessage);
            }
            else
            {
                m_Logger.Error(ex, strMessage);
            }
            // Flushing writes the entry to disk before the log files are gathered for a bug
            // report.
            NLog.LogManager.Flush();
        }

        // Report from all bug reporters
        // 
        private void ReportBug(Exception ex)
        {
            // The snapshot lets reporters be added while this loop runs. A failing reporter is
            // logged and does not stop the others.
            var Reporters = GetBugReportingEngines();
            var RecentError = CreateErrorReport(ex);

            foreach (var bre in Reporters)
            {
                try
                {
                    bre.Begin(RecentError);
                }
                catch (Exception ex2)
                {
                    m_Logger.Error(ex2, "Failed to report bug");
                }
            }
        }

        // Look at the kind of error and decide if the user wants to know
        //
        private void ReportException(Exception ex, bool bForceReportToUser = false)
        {
            // The aggregate check comes first, so bForceReportToUser has no effect on an
            // AggregateException.
            if (ex is AggregateException aggr)
            {
                ReportAggregateException(aggr);
            }

            // Is the error user related?
            else if (bForceReportToUser || ShouldReportExceptionAsUserError(ex))
            {
                // If no user error reporter has been set, the error is only logged.
                GetUserErrorReporter()?.Report(ex);
            }

            // Otherwise it's a bug.
            else
            {
                ReportBug(ex);
            }
        }

        // Report the user errors of an aggregate to the user
        // and the rest as a bug.
        //
        private void ReportAggregateException(AggregateException ex)
        {
            // split the AggregateException depending on type
            // Report user errors to user and send log for the others
            //
            var (UserErrors, BugErrors) = ClassifyExceptions(ex.Flatten());
            if (UserErrors.Count > 0)
            {
                GetUserErrorReporter()?.Report(UserErrors);
            }

            // Just send one bug report for the whole batch, using the first exception
            if (BugErrors.Count > 0)
            {
                // Only the first bug exception is sent. The rest appear only in the log entry
                // written for the aggregate.
                ReportBug(BugErrors[0]);
            }
        }

        // Combines a single exception with installation data into a single report object
        // which is handed to the bug reporting engines
        //
        private ErrorReportDetails CreateErrorReport(Exception ex)
        {
            var Rpt = new ErrorReportDetails(GatherFilesToSend())
            {
                Error = ex
            };
            // Without an IInstallationInfo service, Token and Installed keep their defaults.
            var Inst = Services.AppServices.GetService<IInstallationInfo>();
            if (Inst != null)
            {
                Rpt.Token = Inst.InstallId;
                Rpt.Installed = Inst.Installed;
            }
            return Rpt;
        }

        // Collect all the files to be sent along with bug reports
        //
        private StringCollection GatherFilesToSend()
        {
            lock (m_oFilesToAttachLock)
            {
                var ret = new StringCollection();
                foreach (var WildCardPath in m_FilesToAttach)
                {
                    // For example, "dir\*.log" is split into directory "dir" and pattern "*.log".
                    var arWildCard = Directory.GetFiles(Path.GetDirectoryName(WildCardPath),
                        Path.GetFileName(WildCardPath));
                    if (arWildCard != null)
                    {
                        ret.AddRange(arWildCard);
                    }
                }
                return ret;
            }
        }

        // return the current user error reporting engine
        //
        private IUserErrorEngine GetUserErrorReporter()
        {
            lock (m_oLockReporters)
            {
                return m_UserErrorReporter;
            }
        }

        // return all the current bug reporting engines
        //
        private IReadOnlyCollection<IBugReportingEngine> GetBugReportingEngines()
        {
            lock (m_oLockReporters)
            {
                // A copy is returned so callers iterate without holding the lock.
                return new List<IBugReportingEngine>(m_BugReporters);
            }
        }

        // return true if the exception type should be reported to the user
        //
        private bool ShouldReportExceptionAsUserError(Exception ex)
        {
            lock (m_oReportAsErrorLock)
            {
                // A null exception yields false and is handled as a bug.
                return ShouldReportExceptionAsUserError(ex?.GetType(), m_ReportAsError);
            }
        }

        // Split the aggregated exception into User and Bug reports
        //
        private (List<Exception>, List<Exception>) ClassifyExceptions(AggregateException ex)
        {
            var UserErrors = new List<Exception>();
            var BugCollection = new List<Exception>();
            var Flattened = ex.Flatten();

            lock (m_oReportAsErrorLock)
            {
                foreach (var Sub in Flattened.InnerExceptions)
                {
                    // A null inner exception is classified as a bug.
                    if (ShouldReportExceptionAsUserError(Sub?.GetType(), m_ReportAsError))
                    {
                        UserErrors.Add(Sub);
                    }
                    else
                    {
                        BugCollection.Add(Sub);
                    }
                }
            }
            return (UserErrors, BugCollection);
        }

        // is the type derived from any of the reportable error types?
        //
        private bool ShouldReportExceptionAsUserError(Type Test, IEnumerable<Type> ReportAsUserError)
        {
            if (Test is null)
            {
                return false;
            }

            foreach (var RptErrorType in ReportAsUserError)
            {
                // IsSubclassOf returns false for the type itself, so equality is tested
                // separately.
                if ((Test == RptErrorType) || Test.IsSubclassOf(RptErrorType))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
