/*
 * Shows a modal, always-on-top, centred notice that the connection to the server was unstable,
 * which the user closes with its single button because the control box is hidden. The static
 * instancia field keeps more than one from opening. doShow opens the form modally, and IsShowing
 * reports whether it is currently open.
 */
using ComponentFactory.Krypton.Toolkit;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Vellanex.EvleLin
{
    public class FormInstabilidade : ComponentFactory.Krypton.Toolkit.KryptonForm
    {
        private static FormInstabilidade instancia;
        private IContainer components;
        private ComponentFactory.Krypton.Toolkit.KryptonButton buttonFechar;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelTenteNovamente;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelInstabilidade;
        private PictureBox pictureLogo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormInstabilidade()
        {
            this.InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsShowing()
        {
            return (instancia != null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool doShow()
        {
            // A second call made while the dialog is open returns false at once instead of opening
            // another one.
            if (instancia == null)
            {
                instancia = new FormInstabilidade();
                bool fechado = instancia.ShowDialog() == DialogResult.OK;
                // The field is cleared only after ShowDialog returns, so IsShowing is true for the
                // whole time the dialog is up. The result is true only when the dialog closed with
                // OK, which the Fechar button sets.
                instancia.Dispose();
                instancia = null;
                return fechado;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void buttonFechar_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.OK;
            base.Close();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormInstabilidade));
            this.pictureLogo = new PictureBox();
            this.labelTenteNovamente = new KryptonLabel();
            this.labelInstabilidade = new KryptonLabel();
            this.buttonFechar = new KryptonButton();
            ((ISupportInitialize)this.pictureLogo).BeginInit();
            base.SuspendLayout();
            this.pictureLogo.Image = global::Vellanex.EvleLin.Properties.Resources.logoFeeder;
            this.pictureLogo.Location = new Point(4, 12);
            this.pictureLogo.Name = "pictureBox1";
            this.pictureLogo.Size = new Size(80, 59);
            this.pictureLogo.TabIndex = 4;
            this.pictureLogo.TabStop = false;
            this.labelTenteNovamente.Location = new Point(0x57, 0x25);
            this.labelTenteNovamente.Name = "kryptonLabel2";
            this.labelTenteNovamente.Size = new Size(0xa2, 0x16);
            this.labelTenteNovamente.TabIndex = 3;
            this.labelTenteNovamente.Text = "Por favor, tente novamente.";
            this.labelTenteNovamente.Values.ExtraText = "";
            this.labelTenteNovamente.Values.Image = null;
            this.labelTenteNovamente.Values.Text = "Por favor, tente novamente.";
            this.labelInstabilidade.Location = new Point(0x58, 15);
            this.labelInstabilidade.Name = "kryptonLabel1";
            this.labelInstabilidade.Size = new Size(0x169, 0x16);
            this.labelInstabilidade.TabIndex = 2;
            this.labelInstabilidade.Text = "Parece que houve uma instabilidade da conexão com o servidor.";
            this.labelInstabilidade.Values.ExtraText = "";
            this.labelInstabilidade.Values.Image = null;
            this.labelInstabilidade.Values.Text = "Parece que houve uma instabilidade da conexão com o servidor.";
            this.buttonFechar.AutoSize = true;
            this.buttonFechar.Location = new Point(0x15b, 0x3a);
            this.buttonFechar.Name = "kryptonButton1";
            this.buttonFechar.Size = new Size(0x5b, 0x18);
            this.buttonFechar.TabIndex = 0;
            this.buttonFechar.Text = "Fechar";
            this.buttonFechar.Values.ExtraText = "";
            this.buttonFechar.Values.Image = null;
            this.buttonFechar.Values.ImageStates.ImageCheckedNormal = null;
            this.buttonFechar.Values.ImageStates.ImageCheckedPressed = null;
            this.buttonFechar.Values.ImageStates.ImageCheckedTracking = null;
            this.buttonFechar.Values.Text = "Fechar";
            this.buttonFechar.Click += new EventHandler(this.buttonFechar_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(450, 94);
            base.ControlBox = false;
            base.Controls.Add(this.labelInstabilidade);
            base.Controls.Add(this.labelTenteNovamente);
            base.Controls.Add(this.pictureLogo);
            base.Controls.Add(this.buttonFechar);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.Name = "FormInstabilidade";
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Instabilidade na Rede";
            base.TopMost = true;
            ((ISupportInitialize)this.pictureLogo).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
