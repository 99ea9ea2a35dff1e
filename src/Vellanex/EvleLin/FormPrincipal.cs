using ComponentFactory.Krypton.Toolkit;
using MetaStockRealtime;
using Notifications;
using System;
using System.Drawing;
using System.Windows.Forms;
using Themes;
using Vellanex.EvleLin.Apresentacao;
using Vellanex.EvleLin.Log;
using Vellanex.EvleLin.LoginState;
using Vellanex.EvleLin.Properties;
using Vellanex.Lib.Delivery.HTTP.Client;

namespace Vellanex.EvleLin
{
    /// <summary>
    /// Main window: joins the MetaStock bridge and the DDE server, shows the status log and opens the other windows.
    /// </summary>
    public class FormPrincipal : KryptonForm
    {
        internal RealtimeBridge bridge;
        internal KryptonListBox listStatus;
        internal PictureBox pictureStatus;
        internal KryptonComboBox comboTema;
        private KryptonManager manager;

        public FormPrincipal()
        {
            InitializeComponent();
        }

        private void FormPrincipal_Load(object sender, EventArgs e)
        {
            lock (StatusManager.Instance.Lines)
                foreach (StatusLine line in StatusManager.Instance.Lines)
                    listStatus.Items.Add(line);
            StatusManager.Instance.OnLine += OnStatusLine;
            LoginState2 state = LoginState2.GetInstance();
            state.StatusChanged += OnLoginStatus;
            pictureStatus.Image = state.rememberPassword ? Resources.red : Resources.green;
            bridge = new RealtimeBridge(this);
            bridge.Advisor = new DDEAdvisor(this);
            bridge.Advisor.OnTopicConnected += topic => StatusManager.Instance.RegisterLine(Grupo.Log, Modulo.DDEManager, "Tópico DDE conectado: " + topic);
            bridge.ChartUpdateRequested += OnChartUpdate;
            bridge.StatusChanged += (s, a) => Post(() => TaskbarPopup.ShowPopup("Login", "EvleLin - ", "Credencial inválida: o servidor recusou usuário e senha.", false, 5));
            foreach (PaletteItem item in comboTema.Items)
                if (item.GetPaletteMode() == manager.GlobalPaletteMode)
                    comboTema.SelectedItem = item;
        }

        /// <summary>Runs the action on the window's thread; dropped once the window is gone (e.g. Application.Exit in the bridge).</summary>
        private void Post(MethodInvoker action)
        {
            if (IsHandleCreated)
                BeginInvoke(action);
        }

        /// <summary>Lines come from any thread.</summary>
        private void OnStatusLine(StatusLine line)
        {
            Post(() => listStatus.TopIndex = listStatus.Items.Add(line));
        }

        private void OnLoginStatus(bool autoLogin, bool rememberPassword)
        {
            Post(() => pictureStatus.Image = rememberPassword ? Resources.red : Resources.green);
        }

        private void OnChartUpdate(string symbol, HistoryNeededEvent eventType)
        {
            string motivo = eventType == HistoryNeededEvent.Auction ? "leilão" : eventType == HistoryNeededEvent.Adjust ? "ajuste" : "tick perdido";
            Post(() => TaskbarPopup.ShowPopup(symbol, "EvleLin - ", "Atualize o gráfico de " + symbol + " (" + motivo + ").", false, 5));
        }

        private void FormPrincipal_FormClosed(object sender, FormClosedEventArgs e)
        {
            StatusManager.Instance.OnLine -= OnStatusLine;
            LoginState2.GetInstance().StatusChanged -= OnLoginStatus;
            bridge.Dispose();
            FormAbout.ForceClose();
        }

        private KryptonButton Button(string text, int y, EventHandler click)
        {
            KryptonButton button = new KryptonButton();
            button.Location = new Point(12, y);
            button.Size = new Size(130, 28);
            button.Values.Text = text;
            button.Click += click;
            return button;
        }

        private void InitializeComponent()
        {
            KryptonPanel panel = new KryptonPanel();
            listStatus = new KryptonListBox();
            pictureStatus = new PictureBox();
            comboTema = new KryptonComboBox();
            manager = new KryptonManager();
            panel.Dock = DockStyle.Fill;
            pictureStatus.Location = new Point(12, 12);
            pictureStatus.Size = new Size(24, 24);
            pictureStatus.SizeMode = PictureBoxSizeMode.StretchImage;
            comboTema.DropDownStyle = ComboBoxStyle.DropDownList;
            comboTema.Location = new Point(12, 262);
            comboTema.Size = new Size(130, 22);
            comboTema.Items.AddRange(new object[] {
                new PaletteItem("Sistema", PaletteModeManager.ProfessionalSystem),
                new PaletteItem("Office 2007 Azul", PaletteModeManager.Office2007Blue),
                new PaletteItem("Office 2007 Prata", PaletteModeManager.Office2007Silver),
                new PaletteItem("Office 2007 Preto", PaletteModeManager.Office2007Black),
                new PaletteItem("Sparkle Azul", PaletteModeManager.SparkleBlue) });
            comboTema.SelectedIndexChanged += (s, e) => ((PaletteItem)comboTema.SelectedItem).ApplyPaletteMode(manager);
            listStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listStatus.Location = new Point(152, 12);
            listStatus.Size = new Size(470, 272);
            panel.Controls.AddRange(new Control[] {
                pictureStatus,
                Button("Configurações", 44, (s, e) => bridge.OpenConfiguration()),
                Button("Reiniciar DDE", 80, (s, e) => { if (bridge.DdeClient != null) bridge.RestartDde(); }), // no DDE in auto-login mode
                Button("Mini livro", 116, (s, e) => new FormMinibook().Show()),
                Button("Ativos por mil", 152, (s, e) => FormAtivosPorMil.DoShow()),
                Button("Suporte", 188, (s, e) => FormIE.Navigate(HTTPClient.URL + "/support")),
                Button("Sobre", 224, (s, e) => FormAbout.Executa()),
                comboTema, listStatus });
            ClientSize = new Size(634, 296);
            Controls.Add(panel);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "EvleLin";
            Load += FormPrincipal_Load;
            FormClosed += FormPrincipal_FormClosed;
        }
    }
}
