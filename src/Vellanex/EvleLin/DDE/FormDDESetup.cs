using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace Vellanex.EvleLin.DDE
{
    /// <summary>
    /// Setup of the DDE links: one row per symbol and field, with the service, topic and item that give it.
    /// Rows are added in the grid's last line, changed in place and removed with Remover; Salvar writes the DDEConfig.
    /// </summary>
    public class FormDDESetup : KryptonForm
    {
        private readonly string baseDirectory;
        internal readonly DataTable Links = new DataTable("Links");
        internal readonly KryptonDataGridView Grade = new KryptonDataGridView();
        internal readonly KryptonButton Salvar = new KryptonButton();

        public FormDDESetup(string baseDirectory)
        {
            this.baseDirectory = baseDirectory;
            Text = "Configuração do DDE";
            Width = 720;
            Height = 420;
            StartPosition = FormStartPosition.CenterScreen;
            foreach (string c in new[] { "Ativo", "Campo", "Serviço", "Tópico", "Item" })
                Links.Columns.Add(c);
            foreach (KeyValuePair<string, Dictionary<DDEField, DDEUri>> s in DDEConfig.Load(baseDirectory))
                foreach (KeyValuePair<DDEField, DDEUri> f in s.Value)
                    Links.Rows.Add(s.Key, f.Key.ToString(), f.Value.Service, f.Value.Topic, f.Value.Item);

            KryptonHeader header = new KryptonHeader { Dock = DockStyle.Top };
            header.Values.Heading = "Vínculos DDE de ativos que não são do servidor";
            Grade.Dock = DockStyle.Fill;
            Grade.DataSource = Links;
            Grade.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            KryptonPanel panel = new KryptonPanel { Dock = DockStyle.Bottom, Height = 44 };
            KryptonLabel dica = new KryptonLabel { Left = 8, Top = 12, AutoSize = true };
            dica.Values.Text = "Campo: Ultimo, Hora ou Negocios";
            KryptonButton remover = Botao(new KryptonButton(), "Remover", 380, (s, e) => { foreach (DataGridViewRow r in Grade.SelectedRows) if (!r.IsNewRow) Grade.Rows.Remove(r); });
            KryptonButton cancelar = Botao(new KryptonButton(), "Cancelar", 580, (s, e) => Close());
            panel.Controls.AddRange(new Control[] { dica, remover, Botao(Salvar, "Salvar", 480, Salvar_Click), cancelar });
            Controls.AddRange(new Control[] { Grade, panel, header });
        }

        private static KryptonButton Botao(KryptonButton b, string texto, int left, EventHandler click)
        {
            b.Values.Text = texto;
            b.SetBounds(left, 8, 90, 28);
            b.Click += click;
            return b;
        }

        /// <summary>Checks every row and saves them; a row with an empty cell or an unknown field is pointed out instead.</summary>
        private void Salvar_Click(object sender, EventArgs e)
        {
            Grade.EndEdit();
            DDEConfig config = new DDEConfig();
            for (int i = 0; i < Links.Rows.Count; i++)
            {
                DataRow r = Links.Rows[i];
                if (r.RowState == DataRowState.Deleted)
                    continue;
                DDEField field;
                string[] v = Array.ConvertAll(r.ItemArray, o => Convert.ToString(o).Trim());
                if (Array.IndexOf(v, "") >= 0 || !Enum.TryParse(v[1], true, out field) || !Enum.IsDefined(typeof(DDEField), field))
                {
                    MessageBox.Show(this, "Linha " + (i + 1) + ": preencha todas as colunas; o campo deve ser Ultimo, Hora ou Negocios.", Text);
                    return;
                }
                config.Set(v[0].ToUpper(), field, new DDEUri(v[2], v[3], v[4]));
            }
            config.Save(baseDirectory);
            DialogResult = DialogResult.OK;
        }
    }
}
