/*
 * Shows a modal About box with the product version, and a click on the version label cycles it
 * through the last login and the HTTP client's URL. Executa keeps at most one box open through the
 * static frm. ForceClose can shut that box from outside while Executa is still waiting in
 * ShowDialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using Vellanex.Lib.Delivery.HTTP.Client;
using Vellanex.EvleLin.Properties;

namespace Vellanex.EvleLin
{
    /// <summary>
    ///     Summary description for FormAbout.
    /// </summary>
    public class FormAbout : KryptonForm
    {
        public static FormAbout frm;
        private int _infoIndex;
        private IContainer _components;
        private PictureBox pictureBox2;
        private Label VersionLabel;
        private PictureBox pictureBox4;
        private KryptonButton btnFechar;

        public FormAbout()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        private void FormAbout_Load(object sender, EventArgs e)
        {
            VersionLabel.Text = "Versão: " + Application.ProductVersion;
        }

        public static void Executa()
        {
            // While a box is open, a further call only brings it to the front instead of making
            // another.
            if (frm == null)
            {
                frm = new FormAbout();
                frm.ShowDialog();
                // ForceClose may have disposed and dropped the window while it was open.
                if (frm != null) frm.Dispose();
                // Cleared so the next call builds a fresh box.
                frm = null;
                return;
            }
            frm.Activate();
        }

        public static void ForceClose()
        {
            if (frm != null)
            {
                frm.Close();
                frm.Dispose();
                // frm is cleared only after the pending messages are processed, so Executa finds
                // it null and skips its own Dispose.
                Application.DoEvents();
                frm = null;
            }
        }

        private void FecharButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void VersionLabel_Click(object sender, EventArgs e)
        {
            // Cycles 0, 1, 2, 0. Starting from 0, which matches the text set on load, the first
            // click shows the last login, the second the URL, and the third the version again.
            _infoIndex++;
            if (_infoIndex > 2) _infoIndex = 0;

            if (_infoIndex == 0) VersionLabel.Text = "Versão: " + Application.ProductVersion;
            else if (_infoIndex == 1) VersionLabel.Text = HTTPClient.lastLogin;
            else if (_infoIndex == 2) VersionLabel.Text = HTTPClient.URL;
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Necessário para editor windows form

            if (disposing)
            {
                if (_components != null)
                {
                    _components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(FormAbout));
            pictureBox2 = new PictureBox();
            VersionLabel = new Label();
            pictureBox4 = new PictureBox();
            btnFechar = new KryptonButton();
            ((ISupportInitialize)pictureBox2).BeginInit();
            ((ISupportInitialize)pictureBox4).BeginInit();
            SuspendLayout();
            //
            // pictureBox2
            //
            pictureBox2.Image = Resources.FrameImage;
            pictureBox2.Location = new Point(1, -1);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new Size(192, 375);
            pictureBox2.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox2.TabIndex = 7;
            pictureBox2.TabStop = false;
            //
            // VersionLabel
            //
            VersionLabel.BackColor = Color.FromArgb(64, 87, 89);
            VersionLabel.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            VersionLabel.ForeColor = Color.PaleGreen;
            VersionLabel.Location = new Point(199, 313);
            VersionLabel.Name = "VersionLabel";
            VersionLabel.Size = new Size(265, 25);
            VersionLabel.TabIndex = 47;
            VersionLabel.Text = "Versão: 0.0.0.0";
            VersionLabel.TextAlign = ContentAlignment.MiddleCenter;
            VersionLabel.Click += VersionLabel_Click;
            //
            // pictureBox4
            //
            pictureBox4.Image = Resources.sobre;
            pictureBox4.Location = new Point(199, 8);
            pictureBox4.Name = "pictureBox4";
            pictureBox4.Size = new Size(264, 304);
            pictureBox4.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox4.TabIndex = 48;
            pictureBox4.TabStop = false;
            //
            // btnFechar
            //
            btnFechar.Location = new Point(371, 349);
            btnFechar.Name = "btnFechar";
            btnFechar.Size = new Size(90, 25);
            btnFechar.TabIndex = 49;
            btnFechar.Values.Text = "Fechar";
            btnFechar.Click += FecharButton_Click;
            //
            // FormAbout
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = Resources.BackgroundImage;
            ClientSize = new Size(476, 389);
            Controls.Add(btnFechar);
            Controls.Add(pictureBox4);
            Controls.Add(VersionLabel);
            Controls.Add(pictureBox2);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormAbout";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Sobre";
            Load += FormAbout_Load;
            ((ISupportInitialize)pictureBox2).EndInit();
            ((ISupportInitialize)pictureBox4).EndInit();
            ResumeLayout(false);
        }
    }
}
