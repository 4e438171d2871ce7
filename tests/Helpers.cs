using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZENVAREL.Persistence;

namespace Tests
{
    /// <summary>
    /// Reaches the designer-private controls and handlers of the library's forms, and answers dialogs.
    /// </summary>
    static class Helpers
    {
        private const BindingFlags c_Private = BindingFlags.Instance | BindingFlags.NonPublic;

        public static T Field<T>(object o, string strName)
        {
            return (T)o.GetType().GetField(strName, c_Private).GetValue(o);
        }

        public static object Call(object o, string strName, params object[] args)
        {
            return o.GetType().GetMethod(strName, c_Private).Invoke(o, args);
        }

        /// <summary>
        /// Runs fnAnswer on the first open form of type T once the message loop is running, e.g.
        /// under ShowDialog; the form is closed afterwards unless fnAnswer did.
        /// </summary>
        public static void WhenShown<T>(Action<T> fnAnswer, Func<T, bool> fnWhich = null) where T : Form
        {
            var tmr = new Timer { Interval = 50 };
            tmr.Tick += (s, e) =>
            {
                var frm = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && (fnWhich == null || fnWhich(x)));
                if (frm != null)
                {
                    tmr.Dispose();
                    try
                    {
                        fnAnswer(frm);
                    }
                    finally
                    {
                        frm.Close();
                    }
                }
            };
            tmr.Start();
        }

        public static bool WaitFor(Func<bool> fnDone, int nMilliseconds = 10000)
        {
            var Until = DateTime.UtcNow.AddMilliseconds(nMilliseconds);
            while (!fnDone() && DateTime.UtcNow < Until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return fnDone();
        }
    }

    class Installation : IInstallationInfo
    {
        public Guid InstallId => new Guid("0a1b2c3d-0000-0000-0000-000000000042");
        public DateTime Installed => new DateTime(2026, 1, 2);
        public string ApplicationId => "Demo";
        public string GetFormattedInstallId() => "42";
    }
}
