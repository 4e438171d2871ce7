/*
 * Exercises the global error handler, the user error form and the bug report upload form. Errors
 * are sorted into user errors, which reach a recording IUserErrorEngine, and bugs, which reach
 * every registered IBugReportingEngine with log files and installation identity attached. Poster
 * uploads to a one-request local HTTP server so that frmSendReport can be watched through both
 * success and failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZENVAREL.ErrorHandling;
using ZENVAREL.Persistence;
using ZENVAREL.Services;
using ZENVAREL.Shell;

namespace Tests
{
    public class ErrorHandlingTests
    {
        /// <summary>
        /// The handler is initialised once for the class, before any test registers reporters with
        /// it.
        /// </summary>
        static ErrorHandlingTests()
        {
            GlobalErrorHandler.Initialize(true);
        }

        private class UserErrors : IUserErrorEngine
        {
            public readonly List<Exception> Seen = new List<Exception>();
            public void Report(Exception ex) => Seen.Add(ex);
            public void Report(IEnumerable<Exception> Errors) => Seen.AddRange(Errors);
        }

        /// <summary>
        /// Keeps the reports it is given and, once given a server, uploads each one through WebClient,
        /// raising its events on the thread of Owner, the form that shows the upload.
        /// </summary>
        private class Poster : IBugReportingEngine
        {
            /// <summary>
            /// Each Poster has its own WebClient, so IsBusy and Cancel apply only to that Poster's
            /// upload.
            /// </summary>
            private readonly WebClient m_Client = new WebClient();
            public Uri Server;
            public readonly List<ErrorReportDetails> Reports = new List<ErrorReportDetails>();
            public Control Owner;
            /// <summary>
            /// Set by the completion event and cleared by Begin; while it is set, progress events
            /// that arrive late are ignored.
            /// </summary>
            private bool m_bDone;

            public Poster()
            {
                // WebClient posts its events to the pool in no fixed order, so progress that
                // reaches the owner after completion is dropped.
                m_Client.UploadProgressChanged += (s, e) => Owner.BeginInvoke((Action)(() => { if (!m_bDone) ProgressChanged?.Invoke(this, e); }));
                m_Client.UploadDataCompleted += (s, e) => Owner.BeginInvoke((Action)(() => { m_bDone = true; UploadCompleted?.Invoke(this, e); }));
            }

            public event UploadProgressChangedEventHandler ProgressChanged;
            public event UploadDataCompletedEventHandler UploadCompleted;

            public bool IsBusy => m_Client.IsBusy;

            public void Begin(ErrorReportDetails Report)
            {
                Reports.Add(Report);
                // Cleared for each upload so that one Poster can serve a second dialog after its
                // first upload has finished.
                m_bDone = false;
                // Started from the pool, WebClient raises its events there rather than through
                // the test thread's synchronization context.
                if (Server != null)
                    ThreadPool.QueueUserWorkItem(x => m_Client.UploadDataAsync(Server, new byte[] { 1, 2, 3 }));
            }

            public void Cancel() => m_Client.CancelAsync();
        }

        [Fact]
        public void UserErrorsGoToTheUserAndBugsToEveryReporterWithTheLogs()
        {
            var Users = new UserErrors();
            var Bugs = new[] { new Poster(), new Poster() };
            // Both Posters are expected to receive each bug. The installation registered here
            // supplies the token and install date copied into reports, and the log written here is
            // expected among the attachments.
            GlobalErrorHandler.SetUserErrorReporter(Users);
            foreach (var Bug in Bugs)
                GlobalErrorHandler.AddBugReporter(Bug);
            AppServices.Register<IInstallationInfo>(new Installation());
            File.WriteAllText(Path.Combine(Storage.UserAppDataPath(), "errors.log"), "logged");

            // There are four routes to the user: a FileNotFoundException, a type added with
            // AddErrorException, a forced report, and an exception raised on the UI thread. The
            // test expects none of them to reach a bug reporter.
            GlobalErrorHandler.ReportError(new FileNotFoundException("missing"));
            GlobalErrorHandler.AddErrorException(typeof(KeyNotFoundException));
            GlobalErrorHandler.ReportError(new KeyNotFoundException("key"));
            GlobalErrorHandler.ReportError(new InvalidOperationException("forced"), true);
            Application.OnThreadException(new UnauthorizedAccessException("denied"));
            Assert.Equal(new[] { "missing", "key", "forced", "denied" }, Users.Seen.Select(x => x.Message));
            Assert.Empty(Bugs[0].Reports);

            // A plain InvalidOperationException is treated as a bug: each Poster should get
            // exactly one report that holds this same exception object.
            var Fault = new InvalidOperationException("bug");
            GlobalErrorHandler.ReportError(Fault);
            foreach (var Bug in Bugs)
            {
                var Report = Bug.Reports.Single();
                Assert.Same(Fault, Report.Error);
                Assert.Contains(Report.FilesToAttach.Cast<string>(), x => x.EndsWith("errors.log"));
                Assert.Equal(new Installation().InstallId, Report.Token);
                Assert.Equal(new Installation().Installed, Report.Installed);
            }

            // For an aggregate, the nested IOException is expected to be the last user message.
            // Bugs[1] should gain exactly one report, carrying the first bug, which takes its
            // count from 1 to 2.
            GlobalErrorHandler.ReportError(new AggregateException(new InvalidOperationException("bug part"),
                new AggregateException(new IOException("user part")), new ArgumentException("second bug")));
            Assert.Equal("user part", Users.Seen.Last().Message);
            Assert.Equal("bug part", Bugs[1].Reports.Last().Error.Message);
            Assert.Equal(2, Bugs[1].Reports.Count);
        }

        /// <summary>
        /// A single message shows in the label. A later call switches to the list, which holds
        /// every message so far, turns a null into "Unknown error", and keeps only the newest ten.
        /// </summary>
        [Fact]
        public void UserErrorFormShowsOneMessageThenTheLastTen()
        {
            using (var frm = new frmShowUserError())
            {
                frm.Show();
                var lblMessage = frm.Controls.OfType<Label>().Single();
                var lbErrors = frm.Controls.OfType<ListBox>().Single();

                frm.AddError("first");
                Assert.Equal("first", lblMessage.Text);
                Assert.True(lblMessage.Visible);
                Assert.False(lbErrors.Visible);

                frm.AddError("second", null);
                Assert.False(lblMessage.Visible);
                Assert.True(lbErrors.Visible);
                Assert.Equal(new[] { "first", "second", "Unknown error" }, lbErrors.Items.Cast<string>());

                // The list holds 3 entries and 9 more arrive, making 12; dropping the oldest two
                // to keep ten leaves "Unknown error" at index 0.
                frm.AddError(Enumerable.Range(1, 9).Select(x => "more " + x).ToArray());
                Assert.Equal(10, lbErrors.Items.Count);
                Assert.Equal("Unknown error", lbErrors.Items[0]);
            }

            using (var frm = new frmShowUserError())
            {
                frm.Show();
                // Two messages given in one call go straight to the list, and the label stays
                // hidden.
                frm.AddError("First of two errors.", "Second of two errors.");
                var lbErrors = frm.Controls.OfType<ListBox>().Single();
                Assert.True(lbErrors.Visible);
                Assert.False(frm.Controls.OfType<Label>().Single().Visible);
                Assert.Equal(new[] { "First of two errors.", "Second of two errors." }, lbErrors.Items.Cast<string>());
            }
        }

        /// <summary>
        /// Answers one request on 127.0.0.1 with nStatus and returns the address it listened on.
        /// </summary>
        private static Uri ServeOnce(HttpStatusCode nStatus)
        {
            // Binding port 0 lets the OS pick a free port, whose number is read back; the probe is
            // then released so that HttpListener can bind the same number.
            var Probe = new TcpListener(IPAddress.Loopback, 0);
            Probe.Start();
            int nPort = ((IPEndPoint)Probe.LocalEndpoint).Port;
            Probe.Stop();
            var Listener = new HttpListener();
            Listener.Prefixes.Add($"http://127.0.0.1:{nPort}/");
            Listener.Start();
            // The background thread answers exactly one request, draining the body before setting
            // the status, then stops the listener; because it is a background thread, it does not
            // keep the test process alive.
            new Thread(() =>
            {
                var Context = Listener.GetContext();
                Context.Request.InputStream.CopyTo(Stream.Null);
                Context.Response.StatusCode = (int)nStatus;
                Context.Response.Close();
                Listener.Stop();
            }) { IsBackground = true }.Start();
            // The listener's prefix is the root, so any path under it, /report included, is
            // served.
            return new Uri($"http://127.0.0.1:{nPort}/report");
        }

        private static (string, DialogResult) SendReport(Poster Sender, HttpStatusCode nStatus)
        {
            // Registering replaces any earlier WebDestinations, because AppServices keeps one
            // instance per type.
            AppServices.Register<IWebDestinations>(new WebDestinations());
            Sender.Server = ServeOnce(nStatus);
            using (var frm = new frmSendReport(Sender, new ErrorReportDetails(new System.Collections.Specialized.StringCollection())))
            {
                // Owner is set before Show so that Poster's BeginInvoke calls have a form to
                // marshal onto.
                Sender.Owner = frm;
                var bttnCancel = frm.Controls.OfType<Button>().Single();
                // A failed upload is expected to raise a modal form. WhenShown closes the first
                // visible modal form without answering it, so the test does not block.
                if (nStatus != HttpStatusCode.OK)
                    Helpers.WhenShown<Form>(MessageBox => { }, x => x.Modal);
                frm.Show();
                // WaitFor pumps messages so that the marshalled events run. The Cancel button
                // turning into Close marks completion, after which the progress bar must stand at
                // 100.
                Assert.True(Helpers.WaitFor(() => bttnCancel.Text == "&Close"));
                Assert.Equal(100, frm.Controls.OfType<ProgressBar>().Single().Value);
                string strComment = frm.Controls.OfType<Label>().First(x => x.Name == "lblComment").Text;
                // The click closes the form, and the test returns the form's DialogResult together
                // with the comment label's text.
                bttnCancel.PerformClick();
                return (strComment, frm.DialogResult);
            }
        }

        [Fact]
        public void BugReportFormShowsTheUploadsResult()
        {
            // One engine serves the application's lifetime, so the second dialog shares the first one's.
            var Sender = new Poster();
            // A 200 response gives the success text and OK; a 500 gives "Upload Failed" and
            // Cancel. The second run relies on Begin clearing m_bDone, otherwise its progress
            // would be dropped.
            Assert.Equal(("The upload succeeded.", DialogResult.OK), SendReport(Sender, HttpStatusCode.OK));
            Assert.Equal(("Upload Failed", DialogResult.Cancel), SendReport(Sender, HttpStatusCode.InternalServerError));
        }
    }
}
