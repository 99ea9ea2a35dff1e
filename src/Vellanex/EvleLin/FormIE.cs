/*
 * Opens a web page in a support window built around a WebBrowser control, holding at most one such
 * window through the static frmBrowser field. Navigate creates and positions the window when none
 * is visible, and closing the window disposes it.
 */
using ComponentFactory.Krypton.Toolkit;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Vellanex.EvleLin
{
    public class FormIE : KryptonForm
    {
        public static FormIE frmBrowser;
        private IContainer components;
        private WebBrowser webNav;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormIE()
        {
            this.InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Navigate(string URL)
        {
            // A disposed or hidden window fails the Visible check, so a new one is made. When a
            // window is already visible, the URL is ignored and the existing page stays.
            if (frmBrowser == null || !frmBrowser.Visible)
            {
                frmBrowser = new FormIE();
            }

            if (!frmBrowser.Visible)
            {
                frmBrowser.Width = 0x316;
                frmBrowser.Height = 0x2d3;
                // Places the 790 x 723 window at the bottom-left of the working area; for a
                // working area with Top 0 and Height 1040, Top = 1040 - 723 = 317.
                frmBrowser.Top = (Screen.PrimaryScreen.WorkingArea.Top + Screen.PrimaryScreen.WorkingArea.Height) - frmBrowser.Height;
                frmBrowser.Left = Screen.PrimaryScreen.WorkingArea.Left;
                frmBrowser.webNav.Navigate(URL);
                frmBrowser.Show();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FormIE_FormClosed(object sender, FormClosedEventArgs e)
        {
            frmBrowser.Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormIE));
            this.webNav = new WebBrowser();
            base.SuspendLayout();
            this.webNav.Dock = DockStyle.Fill;
            this.webNav.Location = new Point(0, 0);
            this.webNav.MinimumSize = new Size(20, 20);
            this.webNav.Name = "webNav";
            this.webNav.ScriptErrorsSuppressed = true;
            this.webNav.Size = new Size(0x124, 0x10a);
            this.webNav.TabIndex = 0;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x124, 0x10a);
            base.Controls.Add(this.webNav);
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.Name = "FormIE";
            base.StartPosition = FormStartPosition.Manual;
            this.Text = "Central de Suporte";
            this.FormClosed += new FormClosedEventHandler(this.FormIE_FormClosed);
            base.ResumeLayout(false);
        }
    }
}
