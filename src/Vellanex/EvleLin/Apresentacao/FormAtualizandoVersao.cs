/*
 * Shows a non-modal, always-on-top notice asking the user to wait while the update is prepared,
 * placed 10 pixels from the top-right corner of the primary screen by the Shown handler. ShowForm
 * creates it, shows it and returns without waiting for it to close.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Vellanex.EvleLin;
using Vellanex.EvleLin.Properties;

namespace Vellanex.EvleLin.Apresentacao
{
    public class FormAtualizandoVersao : ComponentFactory.Krypton.Toolkit.KryptonForm
    {
        private IContainer components;
        private ComponentFactory.Krypton.Toolkit.KryptonHeader kryptonHeader;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormAtualizandoVersao()
        {
            this.InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FormAtualizandoVersao_Shown(object sender, EventArgs e)
        {
            base.Left = Screen.PrimaryScreen.Bounds.Width - (base.Width + 10);
            base.Top = Screen.PrimaryScreen.Bounds.Top + 10;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowForm()
        {
            FormAtualizandoVersao formAtualizandoVersao = new FormAtualizandoVersao();
            // Refresh forces an immediate repaint and DoEvents pumps pending messages, so the
            // window appears even if the caller goes straight into long work on the UI thread.
            formAtualizandoVersao.Show();
            formAtualizandoVersao.Refresh();
            Application.DoEvents();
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
            this.kryptonHeader = new ComponentFactory.Krypton.Toolkit.KryptonHeader();
            base.SuspendLayout();
            this.kryptonHeader.Dock = DockStyle.Fill;
            this.kryptonHeader.HeaderStyle = ComponentFactory.Krypton.Toolkit.HeaderStyle.Form;
            this.kryptonHeader.Location = new Point(0, 0);
            this.kryptonHeader.Name = "kryptonHeader1";
            this.kryptonHeader.Size = new Size(0x1eb, 0x53);
            this.kryptonHeader.TabIndex = 3;
            this.kryptonHeader.Values.Description = "";
            this.kryptonHeader.Values.Heading = "Aguarde enquanto seu ambiente é preparado para a atualização";
            this.kryptonHeader.Values.Image = null;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x1eb, 0x53);
            base.Controls.Add(this.kryptonHeader);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FormAtualizandoVersao";
            base.StartPosition = FormStartPosition.Manual;
            this.Text = "Atualizando EvleLin...";
            base.TextExtra = "";
            base.TopMost = true;
            this.Shown += new EventHandler(this.FormAtualizandoVersao_Shown);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
