/*
 * Exercises the program's windows against a delivery server running over a temp copy of
 * stubs/data. UiServer walks up from the test folder to find stubs/data, copies it, starts the
 * server on a free loopback port and points TZMSREALTIMEURL at it. RegistryBackup restores a key's
 * values after a test. Ui pumps messages, arms a timer that acts on a form once it is open inside
 * a modal loop, and reaches private fields and handlers by reflection. Tests arm Ui.When before a
 * call that shows a window, then assert on the state left behind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Vellanex.EvleLin;
using Vellanex.EvleLin.Apresentacao;
using Vellanex.EvleLin.Log;
using Vellanex.EvleLin.LoginState;
using Vellanex.Lib.Delivery.HTTP.Client;
using Xunit;

namespace EvleLin.Tests
{
    /// <summary>The delivery server on a free loopback port over a temp copy of stubs/data; TZMSREALTIMEURL points at it.</summary>
    public sealed class UiServer : IDisposable
    {
        /// <summary>
        /// A new GUID per fixture keeps the copy apart from any other run; Dispose deletes it.
        /// </summary>
        public readonly string Data = Path.Combine(Path.GetTempPath(), "evlelin-ui-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        private readonly DeliveryServer.DeliveryService server;

        public UiServer()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // TrimEnd drops a trailing separator, because GetDirectoryName("a/b/") returns "a/b"
            // itself rather than its parent.
            while (!Directory.Exists(Path.Combine(dir, "stubs", "data")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            string source = Path.Combine(dir, "stubs", "data");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Cutting the source prefix leaves the leading separator, so e.g.
                // stubs/data/history/X.csv is copied to Data/history/X.csv.
                string target = Data + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // Port 0 lets the system choose; the listener is stopped so the server can bind that
            // port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new DeliveryServer.DeliveryService(port, Data);
            Url = "http://127.0.0.1:" + port;
            // UiTests sets this again in its constructor, since a test may point HTTPClient
            // elsewhere.
            Environment.SetEnvironmentVariable("TZMSREALTIMEURL", Url);
        }

        /// <summary>The first user of users.txt.</summary>
        public string[] User { get { return File.ReadAllLines(Path.Combine(Data, "users.txt"))[0].Split(';'); } }

        public void Publish(string lines) { server.Publish(lines); }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(Data, true);
        }
    }

    /// <summary>Puts back the values a test changed under HKCU\key.</summary>
    public sealed class RegistryBackup : IDisposable
    {
        private readonly string path;
        /// <summary>
        /// Only the key's own values are kept, not its subkeys; the value kinds are not stored.
        /// </summary>
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public RegistryBackup(string path)
        {
            this.path = path;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
                if (key != null)
                    foreach (string name in key.GetValueNames())
                        values[name] = key.GetValue(name);
        }

        public void Dispose()
        {
            // CreateSubKey opens the key, or creates it if missing. Values added since the backup
            // are deleted, and saved ones are rewritten with kinds inferred from their .NET types.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
            {
                foreach (string name in key.GetValueNames())
                    if (!values.ContainsKey(name))
                        key.DeleteValue(name);
                foreach (KeyValuePair<string, object> value in values)
                    key.SetValue(value.Key, value.Value);
            }
        }
    }

    /// <summary>Window helpers: pumping, running code once a modal loop runs, private members of first-commit windows.</summary>
    public static class Ui
    {
        /// <summary>
        /// Runs DoEvents, so this thread handles queued messages such as timer ticks and calls
        /// marshalled from other threads. It stops once done holds or ms elapse, without asserting;
        /// callers assert afterwards.
        /// </summary>
        public static void Pump(Func<bool> done, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Once a T is open on this thread's message loop (e.g. inside ShowDialog), runs the action on it.</summary>
        public static System.Windows.Forms.Timer When<T>(Action<T> action) where T : Form
        {
            // A Windows Forms timer ticks on the thread that created it whenever that thread pumps
            // messages, including inside ShowDialog, so it must be armed before the blocking call.
            // It stops before running the action, so the action runs once even if it opens another
            // modal loop. It is returned so callers can dispose it with using.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T form = Open<T>();
                if (form != null && form.Visible)
                {
                    timer.Stop();
                    action(form);
                }
            };
            timer.Start();
            return timer;
        }

        public static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Looks up a non-public instance field on the object's runtime type; a private field
        /// declared only in a base class is not found this way.
        /// </summary>
        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static void Call(object owner, string method)
        {
            // Calls a non-public handler with a null sender and empty event arguments, so the
            // method must take exactly those two parameters.
            owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, new object[] { null, EventArgs.Empty });
        }
    }

    /// <summary>
    /// Tests share one server and HTTPClient's static state, so the constructor resets its URL
    /// before each test.
    /// </summary>
    public class UiTests : IClassFixture<UiServer>
    {
        /// <summary>
        /// The key where the remembered login is stored; the login tests back it up and restore it.
        /// </summary>
        private const string LastUser = "Software\\VellaNex\\EvleLin\\LastUser";
        private readonly UiServer server;

        public UiTests(UiServer server)
        {
            this.server = server;
            HTTPClient.URL = server.Url;
            Environment.SetEnvironmentVariable("TZMSREALTIMEURL", server.Url);
        }

        /// <summary>
        /// Typing in the window and clicking with Remember checked logs in. The user name and
        /// password are stored, and ReadAutoLogin is set, while GetAutoLogin stays false for this
        /// login.
        /// </summary>
        [Fact]
        public void LoginWindowLogsInAndRemembersTheUser()
        {
            using (new RegistryBackup(LastUser))
            {
                // Without a remembered login, Login shows the window, and the armed timer then
                // fills it in.
                LoginState2.GetInstance().ClearAutoLogin();
                FormLogin login = new FormLogin();
                Ui.When<FormLogin>(f =>
                {
                    login.textUsuario.Text = server.User[0];
                    login.textSenha.Text = server.User[1];
                    login.checkLembrar.Checked = true;
                    login.buttonEntrar.PerformClick();
                });
                // Login blocks in the window's loop until the timer's click completes it.
                Assert.True(login.Login());
                Assert.Equal(server.User[0], LoginState2.GetInstance().GetUserName());
                Assert.True(LoginState2.GetInstance().ReadAutoLogin());
                Assert.Equal(server.User[1], LoginState2.GetInstance().ReadPassword());
                Assert.False(LoginState2.GetInstance().GetAutoLogin());
            }
        }

        /// <summary>
        /// Once a login is remembered, Login succeeds and the state reports auto login. If the
        /// window shows anyway, the timer closes it so the call cannot block. The finally block
        /// clears auto login so later tests are not logged in by it.
        /// </summary>
        [Fact]
        public void RememberedLoginGoesThroughWithoutWindowInAutoLoginMode()
        {
            using (new RegistryBackup(LastUser))
            {
                LoginState2 state = LoginState2.GetInstance();
                state.SaveLogin(server.User[0], server.User[1]);
                using (Ui.When<FormLogin>(f => f.Close()))
                try
                {
                    Assert.True(new FormLogin().Login());
                    Assert.True(state.GetAutoLogin());
                }
                finally
                {
                    state.SetAutoLogin(false);
                }
            }
        }

        /// <summary>
        /// Calling the click handler directly runs the checks without showing the window. A blank
        /// user and an empty password are caught before the server, and bad credentials are
        /// reported from the login. DialogResult None means the window stays open.
        /// </summary>
        [Theory]
        [InlineData(" ", "x", "Informe o usuário")]
        [InlineData("u", "", "Informe a senha")]
        [InlineData("ninguem", "errada", "Usuário ou senha inválidos")]
        public void LoginWindowSaysWhatIsWrongAndStaysOpen(string user, string password, string message)
        {
            using (FormLogin login = new FormLogin())
            {
                login.textUsuario.Text = user;
                login.textSenha.Text = password;
                login.buttonEntrar_Click(null, EventArgs.Empty);
                Assert.Equal(message, login.labelMensagem.Values.Text);
                Assert.Equal(DialogResult.None, login.DialogResult);
            }
        }

        /// <summary>
        /// OK saves the index volume type, the DDE server flag and a proxy whose port 3128 is read
        /// back from the address. Cancel, after choosing QTT, leaves VFT in place.
        /// </summary>
        [Fact]
        public void SettingsAreSavedOnOkAndLeftOnCancel()
        {
            using (new RegistryBackup("Software\\VellaNex\\EvleLin\\Config"))
            {
                Configuracoes.Save("IndexVolumeType", "QTT");
                Configuracoes.Save("DDEServer", true);
                Ui.When<FormConfig>(form =>
                {
                    form.comboVolume.SelectedItem = "VFT";
                    form.checkDDEServer.Checked = false;
                    form.textProxy.Text = "http://127.0.0.1:3128";
                    form.buttonOK.PerformClick();
                });
                FormConfig.Execute();
                Assert.Equal("VFT", Configuracoes.LoadIndexVolumeType());
                Assert.False(Configuracoes.LoadDDEServer());
                Assert.Equal(3128, Configuracoes.GetWebProxy().Address.Port);

                Ui.When<FormConfig>(form =>
                {
                    form.comboVolume.SelectedItem = "QTT";
                    form.CancelButton.PerformClick();
                });
                FormConfig.Execute();
                Assert.Equal("VFT", Configuracoes.LoadIndexVolumeType());
            }
        }

        /// <summary>
        /// A line registered before the window exists appears in its list once it opens. A line
        /// registered on another thread appears after messages are pumped. If no Equis key existed
        /// before, the tree the window creates is deleted afterwards.
        /// </summary>
        [Fact]
        public void MainWindowJoinsBridgeAndAdvisorAndShowsStatusLines()
        {
            bool equis = Registry.CurrentUser.OpenSubKey("Software\\Equis") != null;
            StatusManager.Instance.RegisterLine(Grupo.Log, Modulo.Login, "linha antiga");
            FormPrincipal form = new FormPrincipal();
            try
            {
                form.Show();
                Assert.NotNull(form.bridge.Advisor);
                // Registered on another thread, so the list only changes once this thread pumps
                // the marshalled update.
                new Thread(() => StatusManager.Instance.RegisterLine(Grupo.Log, Modulo.TickManager, "linha nova")).Start();
                Ui.Pump(() => form.listStatus.Items.Cast<StatusLine>().Any(l => l.Texto == "linha nova"));
                List<string> texts = form.listStatus.Items.Cast<StatusLine>().Select(l => l.Texto).ToList();
                Assert.Contains("linha antiga", texts);
                Assert.Contains("Inicialização completada!", texts);
                Assert.Contains("linha nova", texts);
            }
            finally
            {
                form.Close();
                HTTPClient.StopRealtime();
                if (!equis)
                    Registry.CurrentUser.DeleteSubKeyTree("Software\\Equis", false);
            }
        }

        /// <summary>
        /// After logging in and starting realtime, searching a three-letter prefix lists only
        /// matching symbols. A full symbol hides that grid and shows a five-row book, updated from
        /// a published book line. An unknown symbol reports not found. With maxbooks=1 in
        /// settings.txt, a second window reports the service unavailable. The settings file is
        /// restored afterwards.
        /// </summary>
        [Fact]
        public void MinibookFindsSymbolsShowsBookAndSaysNotFoundOrUnavailable()
        {
            HTTPClient.StopRealtime();
            Assert.True(HTTPClient.Login(server.User[0], server.User[1]));
            HTTPClient.StartRealtime();
            // Building a store fills the static Simbolos list that the test reads its symbols
            // from.
            new SymbolCatalog.SymbolStore();
            string symbol = SymbolCatalog.SymbolStore.Simbolos[0].Ativo;
            string settings = Path.Combine(server.Data, "settings.txt"), saved = File.ReadAllText(settings);
            FormMinibook first = new FormMinibook(), second = null;
            try
            {
                first.Show();
                Ui.Get<Control>(first, "SimboloTextBox").Text = symbol.Substring(0, 3);
                Ui.Call(first, "PesquisarSimbolos");
                DataGridView found = Ui.Get<DataGridView>(first, "SimbolsGrid");
                Assert.True(found.Rows.Count > 0);
                Assert.All(found.Rows.Cast<DataGridViewRow>(), r => Assert.Contains(symbol.Substring(0, 3), ((System.Data.DataRowView)r.DataBoundItem)["Ativo"].ToString()));

                Ui.Get<Control>(first, "SimboloTextBox").Text = symbol;
                Ui.Call(first, "FilterSimbolo");
                DataGridView book = Ui.Get<DataGridView>(first, "MiniGrid");
                Assert.True(book.Visible);
                Assert.False(found.Visible);
                server.Publish("B;" + symbol + ";N;1,10.50,10.52,1200,800,5,3;2,10.49,10.53,900,1500,4,6\n");
                // The book update arrives from the realtime thread; pumping lets it reach the grid
                // before row 1 is checked.
                Ui.Pump(() => book.Rows[1].Cells[4].Value != null);
                Assert.Equal(5, book.Rows.Count);
                Assert.Equal(1500L, book.Rows[1].Cells[4].Value);

                Ui.Get<Control>(first, "SimboloTextBox").Text = "NAOEXISTE";
                Ui.Call(first, "FilterSimbolo");
                Assert.Equal("Símbolo não encontrado", Ui.Get<Control>(first, "ErrorLabel").Text);

                File.WriteAllText(settings, "maxbooks=1");
                second = new FormMinibook();
                second.Show();
                Ui.Get<Control>(second, "SimboloTextBox").Text = SymbolCatalog.SymbolStore.Simbolos[1].Ativo;
                Ui.Call(second, "FilterSimbolo");
                Assert.Equal("Serviço não disponível", Ui.Get<Control>(second, "ErrorLabel").Text);
            }
            finally
            {
                File.WriteAllText(settings, saved);
                HTTPClient.StopRealtime();
                first.Close();
                if (second != null)
                    second.Close();
            }
        }

        /// <summary>
        /// The expected list is read straight from the copied symbols.txt: symbols whose fifth
        /// field is 1, sorted. The grid must show exactly those, in that order.
        /// </summary>
        [Fact]
        public void AtivosPorMilListsOnlyThePorMilSymbols()
        {
            new SymbolCatalog.SymbolStore();
            FormAtivosPorMil.DoShow();
            FormAtivosPorMil form = Ui.Open<FormAtivosPorMil>();
            try
            {
                string[] expected = File.ReadAllLines(Path.Combine(server.Data, "symbols.txt")).Select(l => l.Split(';')).Where(f => f.Length > 4 && f[4] == "1").Select(f => f[0]).OrderBy(a => a).ToArray();
                Assert.NotEmpty(expected);
                Assert.Equal(expected, Ui.Get<DataGridView>(form, "Grid").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()).ToArray());
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// Four clicks cycle the label through the version, the last login, the server URL and back
        /// to the version. Once the window is closed, the static frm is cleared.
        /// </summary>
        [Fact]
        public void AboutCyclesVersionLastLoginAndServerOnClicks()
        {
            Assert.True(HTTPClient.Login(server.User[0], server.User[1]));
            List<string> seen = new List<string>();
            Ui.When<FormAbout>(about =>
            {
                Label label = Ui.Get<Label>(about, "VersionLabel");
                for (int i = 0; i < 4; i++)
                {
                    seen.Add(label.Text);
                    Ui.Call(about, "VersionLabel_Click");
                }
                about.Close();
            });
            FormAbout.Executa();
            Assert.StartsWith("Versão: " + typeof(FormAbout).Assembly.GetName().Version, seen[0]);
            Assert.Equal(new[] { seen[0], HTTPClient.lastLogin, server.Url, seen[0] }, seen);
            Assert.Null(FormAbout.frm);
        }
        /// <summary>
        /// A second Run in the same process is refused while the first one holds the named mutex.
        /// The private unhandled-exception handler appends the exception's type and message, on
        /// separate lines, to Critical.txt; only text after the previous length is checked.
        /// </summary>
        [Fact]
        public void StartTakesTheOnlyCopyAndAppendsUnhandledExceptionsToCritical()
        {
            // Within one process the named mutex is shared under Mono too: a second Run is refused.
            SingleInstance.SingleApplication.Run();
            Assert.False(SingleInstance.SingleApplication.Run());
            string critical = Path.Combine(Configuracoes.CacheDir(), "Critical.txt");
            int before = File.Exists(critical) ? File.ReadAllText(critical).Length : 0;
            typeof(AppStartup.Program).GetMethod("OnUnhandledException", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(new InvalidOperationException("falha de teste"), true) });
            Assert.Contains("System.InvalidOperationException" + Environment.NewLine + "falha de teste", File.ReadAllText(critical).Substring(before));
        }

        [Fact]
        public void UnreachableServerOpensTheInstabilityNoticeAndLoginStays()
        {
            // Points HTTPClient at loopback port 1 for this test alone; the constructor restores
            // the server URL for the next one.
            HTTPClient.URL = "http://127.0.0.1:1";
            bool notice = false;
            using (FormLogin login = new FormLogin())
            using (Ui.When<FormInstabilidade>(f => { notice = true; f.Close(); }))
            {
                login.textUsuario.Text = server.User[0];
                login.textSenha.Text = server.User[1];
                // The timer armed above only ticks while messages are pumped, so notice being true
                // means the handler showed the notice modally before returning.
                login.buttonEntrar_Click(null, EventArgs.Empty);
                Assert.True(notice);
                Assert.Equal(DialogResult.None, login.DialogResult);
            }
        }

        /// <summary>
        /// Choosing theme 3 changes the window's back colour. A chart update raised on the bridge
        /// opens a topmost popup whose right edge matches the primary screen's working area. The
        /// theme goes back to 0 in the finally block.
        /// </summary>
        [Fact]
        public void MainWindowPopsUpChartUpdatesAndAppliesTheChosenTheme()
        {
            bool equis = Registry.CurrentUser.OpenSubKey("Software\\Equis") != null;
            FormPrincipal form = new FormPrincipal();
            try
            {
                form.Show();
                Color before = form.BackColor;
                form.comboTema.SelectedIndex = 3;
                Assert.NotEqual(before, form.BackColor);
                int open = Application.OpenForms.Count;
                form.bridge.GetType().GetMethod("RaiseChartUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.bridge, new object[] { "PETR4", HistoryNeededEvent.Auction });
                Ui.Pump(() => Application.OpenForms.Count > open);
                // The popup is taken as the most recently opened form.
                Form popup = Application.OpenForms[Application.OpenForms.Count - 1];
                Assert.True(popup.TopMost);
                Assert.Equal(Screen.PrimaryScreen.WorkingArea.Right, popup.Right);
                popup.Close();
            }
            finally
            {
                form.comboTema.SelectedIndex = 0;
                form.Close();
                HTTPClient.StopRealtime();
                if (!equis)
                    Registry.CurrentUser.DeleteSubKeyTree("Software\\Equis", false);
            }
        }

        /// <summary>
        /// While the support window is open, navigating again reuses it; once it is closed, the
        /// next navigation creates a new one.
        /// </summary>
        [Fact]
        public void SupportWindowIsReusedWhileOpen()
        {
            FormIE.Navigate(server.Url + "/support");
            FormIE first = FormIE.frmBrowser;
            FormIE.Navigate(server.Url + "/support");
            Assert.Same(first, FormIE.frmBrowser);
            Assert.True(first.Visible);
            first.Close();
            FormIE.Navigate(server.Url + "/support");
            Assert.NotSame(first, FormIE.frmBrowser);
            FormIE.frmBrowser.Close();
        }

        /// <summary>
        /// With logging on, an internal log line is written to the symbol's file under the cache
        /// folder only while DebugMode is set. The flag is restored, the config key rolled back and
        /// the file deleted afterwards.
        /// </summary>
        [Fact]
        public void InternalLogGoesToTheSymbolsFileOnlyInDebugMode()
        {
            bool ativado = StatusManager.Instance.ativado;
            string file = Path.Combine(Configuracoes.CacheDir(), "TESTE3.log");
            using (new RegistryBackup("Software\\VellaNex\\EvleLin\\Config"))
            try
            {
                StatusManager.Instance.ativado = true;
                Configuracoes.Save("DebugMode", false);
                StatusManager.Instance.RegisterInternalLog("TESTE3", "fora");
                Assert.False(File.Exists(file));
                Configuracoes.Save("DebugMode", true);
                StatusManager.Instance.RegisterInternalLog("TESTE3", "dentro");
                Assert.EndsWith(" dentro" + Environment.NewLine, File.ReadAllText(file));
            }
            finally
            {
                StatusManager.Instance.ativado = ativado;
                File.Delete(file);
            }
        }
    }
}
