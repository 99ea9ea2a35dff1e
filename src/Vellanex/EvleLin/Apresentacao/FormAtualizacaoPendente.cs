/*
 * Shows a modal, always-on-top prompt offering an update and returns the user's choice. The static
 * Show builds the form, fills the message labels according to the type argument, runs it modally
 * and disposes it. The Shown handler then places the window, and the button handlers set the
 * result that ends the modal loop.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using Vellanex.EvleLin;
using Vellanex.EvleLin.Properties;

namespace Vellanex.EvleLin.Apresentacao
{
    public class FormAtualizacaoPendente : ComponentFactory.Krypton.Toolkit.KryptonForm
    {
        private const string MensagemAtualizacaoObrigatoria = "Para continuar utilizando o EvleLin, é necessario que você\r\natualize sua versão. ";
        private const string MensagemConfirmacaoObrigatoria = "Deseja atualizar agora? (Caso responda Não, o EvleLin\r\npoderá não funcionar adequadamente)";
        private const string MensagemNovaVersao = "Existe uma nova versão disponivel!";
        private const string MensagemConfirmacao = "Deseja atualizar agora?";

        private IContainer components;
        private KryptonPanel kryptonPanel;
        private KryptonLabel labelLogo;
        private KryptonButton buttonNao;
        private KryptonButton buttonSim;
        private KryptonLabel labelMensagem1;
        private KryptonLabel labelMensagem2;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormAtualizacaoPendente()
        {
            this.InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DialogResult Show(int type)
        {
            FormAtualizacaoPendente formAtualizacaoPendente = new FormAtualizacaoPendente();

            // Type 0 puts both optional-update lines in labelMensagem1 and leaves labelMensagem2
            // empty; any other value, such as 1 or -1, shows the mandatory wording across both
            // labels.
            if (type == 0)
            {
                formAtualizacaoPendente.labelMensagem1.Text = MensagemNovaVersao + "\r\n" + MensagemConfirmacao;
            }
            else
            {
                formAtualizacaoPendente.labelMensagem1.Text = MensagemAtualizacaoObrigatoria;
                formAtualizacaoPendente.labelMensagem2.Text = MensagemConfirmacaoObrigatoria;
            }

            // ShowDialog leaves the form undisposed after it closes, so it is disposed here once
            // the result is read. Closing from the title bar yields Cancel instead of Yes or No.
            DialogResult result = formAtualizacaoPendente.ShowDialog();
            formAtualizacaoPendente.Dispose();
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FormAtualizacaoPendente_Shown(object sender, EventArgs e)
        {
            // Uses the primary screen's full bounds, not its working area. On a 1920-pixel-wide
            // screen a 500-pixel form gets Left = 1920 - 510 = 1410, sitting 10 pixels in from the
            // right and top edges.
            base.Left = Screen.PrimaryScreen.Bounds.Width - (base.Width + 10);
            base.Top = Screen.PrimaryScreen.Bounds.Top + 10;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void buttonNao_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, so Show returns No here and Yes from
            // the other button.
            base.DialogResult = DialogResult.No;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void buttonSim_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Yes;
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
            this.kryptonPanel = new KryptonPanel();
            this.labelMensagem2 = new KryptonLabel();
            this.labelMensagem1 = new KryptonLabel();
            this.labelLogo = new KryptonLabel();
            this.buttonNao = new KryptonButton();
            this.buttonSim = new KryptonButton();
            ((ISupportInitialize)this.kryptonPanel).BeginInit();
            this.kryptonPanel.SuspendLayout();
            base.SuspendLayout();
            this.kryptonPanel.Controls.Add(this.labelMensagem2);
            this.kryptonPanel.Controls.Add(this.labelMensagem1);
            this.kryptonPanel.Controls.Add(this.labelLogo);
            this.kryptonPanel.Controls.Add(this.buttonNao);
            this.kryptonPanel.Controls.Add(this.buttonSim);
            this.kryptonPanel.Dock = DockStyle.Fill;
            this.kryptonPanel.Location = new Point(0, 0);
            this.kryptonPanel.Name = "kryptonPanel1";
            this.kryptonPanel.Size = new Size(0x1f2, 0x9e);
            this.kryptonPanel.TabIndex = 0x4b;
            this.labelMensagem2.LabelStyle = LabelStyle.NormalPanel;
            this.labelMensagem2.Location = new Point(0x68, 0x2f);
            this.labelMensagem2.Name = "Msg2";
            this.labelMensagem2.Size = new Size(6, 4);
            this.labelMensagem2.StateNormal.LongText.MultiLine = InheritBool.True;
            this.labelMensagem2.StateNormal.ShortText.MultiLine = InheritBool.True;
            this.labelMensagem2.TabIndex = 0x51;
            this.labelMensagem2.Values.Text = "";
            this.labelMensagem1.LabelStyle = LabelStyle.NormalPanel;
            this.labelMensagem1.Location = new Point(0x68, 10);
            this.labelMensagem1.Name = "Msg1";
            this.labelMensagem1.Size = new Size(6, 4);
            this.labelMensagem1.StateNormal.LongText.MultiLine = InheritBool.True;
            this.labelMensagem1.StateNormal.ShortText.MultiLine = InheritBool.True;
            this.labelMensagem1.TabIndex = 80;
            this.labelMensagem1.Values.Text = "";
            this.labelLogo.Location = new Point(3, 10);
            this.labelLogo.Name = "kryptonLabel2";
            this.labelLogo.Size = new Size(0x53, 0x3a);
            this.labelLogo.StateCommon.Image.Effect = PaletteImageEffect.Disabled;
            this.labelLogo.TabIndex = 0x4f;
            this.labelLogo.Values.Image = Resources.logoFeeder;
            this.labelLogo.Values.Text = "";
            this.buttonNao.DialogResult = DialogResult.Cancel;
            this.buttonNao.Location = new Point(0x107, 0x75);
            this.buttonNao.Name = "NoButton";
            this.buttonNao.Size = new Size(0x44, 0x19);
            this.buttonNao.TabIndex = 0x4c;
            this.buttonNao.Values.Text = "Não";
            this.buttonNao.Click += new EventHandler(this.buttonNao_Click);
            this.buttonSim.Location = new Point(0xa7, 0x75);
            this.buttonSim.Name = "YesButton";
            this.buttonSim.Size = new Size(0x44, 0x19);
            this.buttonSim.TabIndex = 0x4b;
            this.buttonSim.Values.Text = "Sim";
            this.buttonSim.Click += new EventHandler(this.buttonSim_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x1f2, 0x9e);
            base.Controls.Add(this.kryptonPanel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FormAtualizacaoPendente";
            base.StartPosition = FormStartPosition.Manual;
            this.Text = "Atualização Disponível!";
            base.TopMost = true;
            this.Shown += new EventHandler(this.FormAtualizacaoPendente_Shown);
            ((ISupportInitialize)this.kryptonPanel).EndInit();
            this.kryptonPanel.ResumeLayout(false);
            this.kryptonPanel.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
