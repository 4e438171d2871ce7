/*
 * Catches unhandled exceptions from Windows Forms, the AppDomain and unobserved tasks, and sends
 * each one either to a user-facing error path or to a bug report made through the injected
 * IBugReportingEngine. InitializeHandler must run first: it creates the single instance that every
 * static method reaches through GetHandler. InitTaskHandler must then be called on the UI thread
 * so Report can move work onto that thread's scheduler. An exception whose type is in the
 * user-resolvable list, or derives from a type in it, counts as a user error, and an
 * AggregateException is flattened and judged one inner exception at a time. Other exceptions are
 * logged and passed to ReportBug, which signals a shared event while the report runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Packaging;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using MiniDumpWriter;
using NLog;
using NLog.Config;
using ZENVAREL.Persistence;
using System.Xml.Serialization;
using ZENVAREL.Services;

namespace ZENVAREL.ErrorHandling
{
    [Obsolete("Use GlobalErrorHandler instead")]
    public partial class GUIExceptionHandler : IErrorReportingEngine
    {
        /// <summary>
        /// Only the first call creates and registers the instance, so later calls are ignored even
        /// if they pass a different engine or flag. The other static members depend on this call,
        /// because GetHandler returns m_Handler.
        /// </summary>
        public static void InitializeHandler(IBugReportingEngine ErrorReportingEngine, bool bHandleErrors = true)
        {
            if (m_Handler == null)
            {
                m_Handler = new GUIExceptionHandler(ErrorReportingEngine, bHandleErrors);
                AppServices.Register<IErrorReportingEngine>(m_Handler);
            }
        }

        /// <summary>
        /// Must run on the UI thread after InitializeHandler. FromCurrentSynchronizationContext
        /// captures the calling thread's context and throws if that thread has none. If the handler
        /// is not yet created, h is null and the lock throws. The null check under m_oLock means
        /// repeated calls neither capture again nor subscribe twice.
        /// </summary>
        public static void InitTaskHandler(bool bHandleErrors = true)
        {
            if (bHandleErrors)
            {
                GUIExceptionHandler h = GetHandler();

                lock (h.m_oLock)
                {
                    if (h.m_UIThreadScheduler == null)
                    {
                        h.m_UIThreadScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                        TaskScheduler.UnobservedTaskException += h.TaskScheduler_UnobservedTaskException;
                    }
                }
            }
        }

        private static GUIExceptionHandler GetHandler()
        {
            return m_Handler;
        }

        private GUIExceptionHandler(IBugReportingEngine ErrorReportingEngine, bool bHandleErrors = true)
        {
            // A null engine is rejected before any state is set up.
            if (ErrorReportingEngine == null) throw new ArgumentNullException("ErrorReportingEngine");
            m_ErrorReportingEngine = ErrorReportingEngine;

            m_Logger = LogManager.GetCurrentClassLogger();
            // These masks are expanded only when a report is sent, so each report picks up
            // whatever .log files exist in the roaming and local app data folders at that moment.
            m_FilesToAttach.Add(Path.Combine(Storage.UserAppDataPath(), "*.log"));
            m_FilesToAttach.Add(Path.Combine(Storage.UserLocalAppDataPath(), "*.log"));

            // Matching also accepts subclasses, so any exception derived from a listed type, such
            // as a FileNotFoundException under IOException, is treated as a user error.
            m_ReportAsError.Add(typeof(ApplicationException));

            // IO exceptions will typically be file reading problems which the user can correct
            m_ReportAsError.Add(typeof(System.IO.IOException));

            // PolicyException occurs when we do something like open a remote file and then try open a local file, or read/write outside the AppDomain
            m_ReportAsError.Add(typeof(PolicyException));

            // A security exception is similar to a policy error in that it occurs when the app fails security
            m_ReportAsError.Add(typeof(System.Security.SecurityException));

            // If there's an XML error loading a template, configuration etc... the user can resolve
            m_ReportAsError.Add(typeof(XmlException));

            // Surprisingly an unauthorized access exception can occur when there is a problem with file permission. This stops the app working
            // but the user can resolve if allocated permissions (eg UAC)
            m_ReportAsError.Add(typeof(UnauthorizedAccessException));

            m_ReportAsError.Add(typeof(OutOfMemoryException));

            // With bHandleErrors false the type list and startup logging are still set up, but no
            // global hooks are installed, so only explicit calls to ReportException or Report
            // reach the handler.
            if (bHandleErrors)
            {
                // Enable Windows Forms to handle unhandled exceptions in the main app thread, but raise the ThreadException event so we can deal with them ourselves
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

                // Add the event handler for handling UI thread exceptions to the event.
                Application.ThreadException += new ThreadExceptionEventHandler(ApplicationThreadException);

                // Catch any exceptions that occur in background threads (created by the app or threadpool)
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(AppDomainException);
            }

            // These entries go into the log files that GatherFilesToSend later attaches, so every
            // bug report carries the product, version and culture.
            m_Logger.Info(String.Format("Application: {0}; Version {1}", Application.ProductName, Application.ProductVersion));
            m_Logger.Info("Culture: {0}", Application.CurrentCulture.ToString());
            m_Logger.Info("Input language: {0}", Application.CurrentInputLanguage.Culture);
            m_Logger.Info("Start time: {0}", DateTime.UtcNow);
        }

        /// <summary>
        /// The Contains check stops duplicates from being added. Adding a base type also covers all
        /// of its subclasses.
        /// </summary>
        public static void AddErrorException(Type New)
        {
            if (!m_ReportAsError.Contains(New))
            {
                m_ReportAsError.Add(New);
            }
        }

        private void AppDomainException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject may not be an Exception. In that case ex is null, LogException
            // writes only the message, and ReportBug still runs with a null Error.
            Exception ex = e.ExceptionObject as Exception;

            LogException(ex, "Application domain exception");

            ReportBug(ex);
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                // SetObserved marks the exception as handled before any logging that might fail.
                // Logging errors are swallowed so that Report still runs.
                e.SetObserved();
                LogException(e.Exception, "Unobserved task exception");
            }
            catch { }

            // This event fires when a faulted task is finalized, usually away from the UI thread.
            // When a UI scheduler has been captured, Report therefore posts the work to it.
            GetHandler().Report(e.Exception, false);
        }

        private void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Logging does not happen here. ReportException logs only on its bug path.
            ReportException(e.Exception);
        }

        public static void ReportException(Exception ex)
        {
            if (ex != null)
            {
                // The user-error test comes first, so an AggregateException is split only when its
                // own type is not in the list. If typeof(Exception) has been added, every
                // exception takes the user path.
                if (ShouldReportExceptionAsUserError(ex))
                {
                    ReportErrorToUser(ex);
                }
                else
                {
                    AggregateException aex = ex as AggregateException;
                    if (aex != null) ReportAggregateException(aex);
                    else
                    {
                        LogException(ex, "Unhandled exception");
                        ReportBug(ex);
                    }
                }
            }
        }

        private static void ReportAggregateException(AggregateException ex)
        {
            // Flatten merges nested aggregates so each leaf exception is judged on its own. For
            // example, inner exceptions {IOException("disk full"), ArgumentException} give a user
            // message of "disk full" and a bug report of the whole flattened aggregate, which
            // still includes the IOException. An aggregate with no inner exceptions reports
            // nothing.
            AggregateException flattened = ex.Flatten();

            StringBuilder userMsg = new StringBuilder();
            bool reportAsUser = false;
            bool bug = false;
            foreach (var x in flattened.InnerExceptions)
            {
                if (ShouldReportExceptionAsUserError(x))
                {
                    userMsg.AppendLine(x.Message);
                    reportAsUser = true;
                }
                else
                {
                    bug = true;
                }
            }

            // When both kinds are present, the user is told first and the bug is reported after
            // that.
            if (reportAsUser)
            {
                ReportErrorToUser(userMsg.ToString());
            }

            if (bug)
            {
                ReportBug(flattened);
            }
        }

        private static void LogException(Exception ex, string strMessage)
        {
            if (ex == null)
            {
                GetHandler().m_Logger.Error(strMessage);
            }
            else
            {
                GetHandler().m_Logger.Error(ex, strMessage);
            }
            // The flush puts the entry on disk before a possible crash and before
            // GatherFilesToSend attaches the log files.
            LogManager.Flush();
        }

        public static void ReportErrorToUser(Exception ex)
        {
            // ex must not be null, because its Message is read directly.
            ReportErrorToUser(ex.Message);
        }

        private static void ReportErrorToUser(string strMessage)
        {
        }

        static void ReportBug(Exception ex)
        {
            // Files are gathered when the report is made, so the attached logs include the entry
            // LogException has just flushed.
            var bugDetails = new ErrorReportDetails(GatherFilesToSend())
            {
                Error = ex
            };

            IInstallationInfo ii = AppServices.GetService<IInstallationInfo>();
            // Token and Installed are set only when an IInstallationInfo service is registered.
            if (ii != null)
            {
                bugDetails.Token = ii.InstallId;
                bugDetails.Installed = ii.Installed;
            }

            GUIExceptionHandler engine = GetHandler();
            try
            {
                // While Begin runs, the event stays signalled so Report on other threads skips
                // posting work to the UI scheduler. The finally block resets it even if Begin
                // throws, and that exception then reaches the caller.
                engine.m_evtReportingCrash.Set();
                engine.m_ErrorReportingEngine.Begin(bugDetails);
            }
            finally
            {
                engine.m_evtReportingCrash.Reset();
            }
        }

        static StringCollection GatherFilesToSend()
        {
            StringCollection filesToSend = new StringCollection();

            foreach (string filemask in m_FilesToAttach)
            {
                // Each mask is split into a folder and a pattern, for example
                // "...\Roaming\App\*.log" becomes that folder and "*.log". GetFiles throws if the
                // folder does not exist, and the exception propagates out of ReportBug.
                string[] files = Directory.GetFiles(Path.GetDirectoryName(filemask), Path.GetFileName(filemask));

                if (files != null)
                {
                    filesToSend.AddRange(files);
                }
            }

            return filesToSend;
        }

        static string CreateMiniDump()
        {
            // Where do we write our minidump to?
            string strMiniDump = Path.Combine(Storage.UserLocalAppDataPath(), "MiniDump.dmp");
            string strZip = Path.Combine(Storage.UserLocalAppDataPath(), "MiniDump.zip");

            // Write a minidump and then add this to our attachments
            try
            {
                if (DumpWriter.Write(strMiniDump, MiniDumpType.Normal))
                {
                    using (Package zipPackage = Package.Open(strZip, FileMode.Create, FileAccess.ReadWrite))
                    {
                        PackagePart packagePart = zipPackage.CreatePart(new Uri("/Content/MiniDump.dmp", UriKind.Relative), "application/octet-stream", CompressionOption.Normal);

                        using (FileStream fileStream = new FileStream(strMiniDump, FileMode.Open, FileAccess.Read))
                        {
                            Stream stDest = packagePart.GetStream();

                            byte[] buffer = new byte[1024];
                            int iRead = 0;
                            while ((iRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                stDest.Write(buffer, 0, iRead);
                            }
                            fileStream.Close();
                        }
                    }
                }
            }
            catch (Exception exLogging)
            {
                GetHandler().m_Logger.Error(exLogging, "Creating minidump");
                LogManager.Flush();
                return String.Empty;
            }

            return strMiniDump;
        }

        private static bool ShouldReportExceptionAsUserError(Exception ex)
        {
            // A null ex gives a null type, which the overload answers with false.
            lock (m_oReportAsErrorLock)
            {
                return ShouldReportExceptionAsUserError(ex?.GetType(), m_ReportAsError);
            }
        }

        private static (List<Exception>, List<Exception>) ClassifyExceptions(AggregateException ex)
        {
            List<Exception> UserResolvable = null, Bugs = null;
            AggregateException flattened = ex.Flatten();
            lock (m_oReportAsErrorLock)
            {
                foreach (var x in flattened.InnerExceptions)
                {
                    if (ShouldReportExceptionAsUserError(x?.GetType(), m_ReportAsError))
                    {
                        if (UserResolvable == null) UserResolvable = new List<Exception>();
                        UserResolvable.Add(x);
                    }
                    else
                    {
                        if (Bugs == null) Bugs = new List<Exception>();
                        Bugs.Add(x);
                    }
                }
            }

            return (UserResolvable, Bugs);
        }

        private static bool ShouldReportExceptionAsUserError(Type Test, IEnumerable<Type> ReportAsUserError)
        {
            if (Test == null)
            {
                return false;
            }

            // Returns true at the first base or exact match, so list order does not change the
            // result. An empty list gives false.
            foreach (Type t in ReportAsUserError)
            {
                if (t == Test || Test.IsSubclassOf(t))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// bForceReportToUser sends a non-aggregate exception to the user path whatever its type.
        /// Aggregates ignore the flag and are split by type. The scheduler is read under m_oLock
        /// because InitTaskHandler may set it from another thread.
        /// </summary>
        public void Report(Exception ex, bool bForceReportToUser)
        {
            TaskScheduler scheduler;
            lock (m_oLock)
            {
                scheduler = m_UIThreadScheduler;
            }

            // When a UI scheduler was captured and the caller is on another scheduler, the
            // exception is only posted to be reported on the UI scheduler, unless
            // m_evtReportingCrash shows ReportBug is in progress. On the UI scheduler, or before
            // InitTaskHandler has run, it is reported here, once.
            if (scheduler != null && TaskScheduler.Current.Id != scheduler.Id)
            {
                try
                {
                    // WaitOne(0) tests the event without blocking. When the posted task runs on
                    // the UI scheduler, the Id check matches and the exception is reported there.
                    if (!m_evtReportingCrash.WaitOne(0))
                    {
                        // If the mutex was signalled then we're already reporting a crash, let it take care of presenting itself to the UI
                        Task.Factory.StartNew(() => Report(ex, bForceReportToUser), CancellationToken.None, TaskCreationOptions.PreferFairness, scheduler);
                    }
                }
                catch (Exception exTasking)
                {
                    // If scheduling fails, the failure is logged and that exception is not
                    // reported.
                    NLog.LogManager.GetCurrentClassLogger().Error(exTasking, "Failed to thunk to UI thread");
                }
                // The caller returns without waiting for the posted report to run.
                return;
            }

            if (ex is AggregateException ae)
            {
                ReportAggregateException(ae);
            }
            else
            {
                if (bForceReportToUser || ShouldReportExceptionAsUserError(ex))
                {
                    ReportUserExceptions(ex);
                }
                else
                {
                    ReportBugExceptions(ex);
                }
            }
        }

        private void ReportUserExceptions(Exception ex)
        {
        }

        private void DoOnUIThread(Action fnAction)
        {
            TaskScheduler scheduler;
            lock (m_oLock)
            {
                scheduler = m_UIThreadScheduler;
            }

            if (scheduler != null && TaskScheduler.Current.Id != scheduler.Id)
            {
                try
                {
                    if (!m_evtReportingCrash.WaitOne(0))
                    {
                        // If the mutex was signalled then we're already reporting a crash, let it take care of presenting itself to the UI
                        Task.Factory.StartNew(fnAction, CancellationToken.None, TaskCreationOptions.PreferFairness, scheduler);
                    }
                }
                catch (Exception exTasking)
                {
                    NLog.LogManager.GetCurrentClassLogger().Error(exTasking, "Failed to thunk to UI thread");
                }
            }
            else
            {
                fnAction();
            }
        }

        /// <summary>
        /// Static and filled once by the constructor with the two app data masks.
        /// </summary>
        private static readonly List<string> m_FilesToAttach = new List<string>();

        /// <summary>
        /// Guards m_UIThreadScheduler between InitTaskHandler and the methods that read it.
        /// </summary>
        private readonly object m_oLock = new object();
        /// <summary>
        /// Signalled only while ReportBug's call to Begin is running. It is shared by all threads
        /// that call Report.
        /// </summary>
        private readonly ManualResetEvent m_evtReportingCrash = new ManualResetEvent(false);

        /// <summary>
        /// Held while the type list is scanned.
        /// </summary>
        private static readonly object m_oReportAsErrorLock = new object();
        private static readonly List<Type> m_ReportAsError = new List<Type>();

        /// <summary>
        /// Set once by InitializeHandler and returned by GetHandler. Static members that use it
        /// need it set.
        /// </summary>
        private static GUIExceptionHandler m_Handler = null;
        private readonly Logger m_Logger;
        private readonly IBugReportingEngine m_ErrorReportingEngine;
        /// <summary>
        /// Stays null until InitTaskHandler runs. While it is null, Report handles exceptions on
        /// the calling thread.
        /// </summary>
        private TaskScheduler m_UIThreadScheduler = null;
    }
}
