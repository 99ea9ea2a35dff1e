/*
 * Starts the desktop client. It hooks crash logging, stops if another copy holds the
 * single-instance mutex, and applies process-wide HTTP, debug-log and proxy settings. It then runs
 * the main form's message loop only if login succeeds. A one-shot timer calls the update checker
 * ten seconds after startup on a thread-pool thread, whatever the login result.
 */
namespace AppStartup
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Threading;
    using Vellanex.Lib.Delivery.HTTP.Client;
    using Vellanex.EvleLin;
    using Vellanex.EvleLin.Update;
    using System.Net;
    using System.Runtime.CompilerServices;

    static class Program
    {
        public static bool UpdateEnabled = false;

        private static TimerCallback updateCallback = new TimerCallback(OnUpdateTimer);
        
        /// <summary>
        /// Kept in a static field so the timer stays reachable and is not garbage-collected before
        /// it fires.
        /// </summary>
        private static System.Threading.Timer updateTimer = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [STAThread]
        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
            // Window-thread exceptions never reach the handler above (Mono ends the program without it): log them, then end.
            Application.ThreadException += (s, e) => { OnUnhandledException(s, new UnhandledExceptionEventArgs(e.Exception, true)); Application.Exit(); };

            // Run() only checks the named mutex; when another copy holds it, Main just returns
            // without bringing that copy forward.
            if (SingleInstance.SingleApplication.Run())
            {
                ServicePointManager.DefaultConnectionLimit = 512;

                // Due in 10000 ms with period 0, so the callback runs exactly once.
                updateTimer = new System.Threading.Timer(updateCallback, null, 10000, 0);

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                if (Configuracoes.isDebugMode())
                {
                    HTTPClient.IsDebugMode = true;
                    string appPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    HTTPClient.DebugFileName = Path.Combine(appPath, "EvleLin.log");
                }

                HTTPClient.IsSSE = Configuracoes.isSSE();

                FormPrincipal mainForm = new FormPrincipal();

                WebProxy proxy = Configuracoes.GetWebProxy();
                if (proxy != null) WebRequest.DefaultWebProxy = proxy;

                FormLogin login = new FormLogin();

                // The main form is already built and the proxy already set at this point; if Login
                // returns false, Main returns without ever running the main form.
                if (login.Login())
                {
                    Application.Run(mainForm);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Non-Exception objects are ignored; each Exception appends a block of timestamp,
            // type, message and stack trace to Critical.txt, so earlier crashes stay in the file.
            if (e.ExceptionObject is Exception)
            {
                string path = Path.Combine(Configuracoes.CacheDir(), "Critical.txt");
                File.AppendAllText(path, Environment.NewLine + DateTime.Now.ToString() + Environment.NewLine + ((Exception)e.ExceptionObject).GetType() + Environment.NewLine + ((Exception)e.ExceptionObject).Message + Environment.NewLine + ((Exception)e.ExceptionObject).StackTrace + Environment.NewLine);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnUpdateTimer(object state)
        {
            Checker.UpdatePending();
        }
    }
}
