using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace Vellanex.EvleLin.DDE
{
    /// <summary>
    /// Setup of the DDE links: one row per symbol and field, with the service, topic and item that give it.
    /// A row is added or changed from the boxes below the list and removed with Remover; Salvar writes the DDEConfig.
    /// </summary>
    public class FormDDESetup : KryptonForm
    {
        private readonly string baseDirectory;
        internal readonly DataTable Links = new DataTable("Links");
        internal readonly KryptonDataGridView Grade = new KryptonDataGridView();
        /// <summary>Ativo, Serviço, Tópico and Item boxes.</summary>
        internal readonly KryptonTextBox[] Caixas = { new KryptonTextBox(), new KryptonTextBox(), new KryptonTextBox(), new KryptonTextBox() };
        internal readonly KryptonComboBox Campo = new KryptonComboBox();
        internal readonly KryptonButton Adicionar = new KryptonButton(), Alterar = new KryptonButton(), Salvar = new KryptonButton();

        public FormDDESetup(string baseDirectory)
        {
            this.baseDirectory = baseDirectory;
            Text = "Configuração do DDE";
            ClientSize = new Size(720, 420);
            StartPosition = FormStartPosition.CenterScreen;
            foreach (string c in new[] { "Ativo", "Campo", "Serviço", "Tópico", "Item" })
                Links.Columns.Add(c);
            foreach (KeyValuePair<string, Dictionary<DDEField, DDEUri>> s in DDEConfig.Load(baseDirectory))
                foreach (KeyValuePair<DDEField, DDEUri> f in s.Value)
                    Links.Rows.Add(s.Key, f.Key.ToString(), f.Value.Service, f.Value.Topic, f.Value.Item);

            KryptonHeader header = new KryptonHeader { Dock = DockStyle.Top };
            header.Values.Heading = "Vínculos DDE de ativos que não são do servidor";
            Grade.Dock = DockStyle.Fill;
            Grade.ReadOnly = true;
            Grade.AllowUserToAddRows = false;
            Grade.MultiSelect = false;
            Grade.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            Grade.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            Grade.DataSource = Links;
            Grade.SelectionChanged += Grade_SelectionChanged;

            KryptonPanel panel = new KryptonPanel { Dock = DockStyle.Bottom, Height = 100 };
            Control[] editores = { Caixas[0], Campo, Caixas[1], Caixas[2], Caixas[3] };
            Campo.DropDownStyle = ComboBoxStyle.DropDownList;
            Campo.Items.AddRange(Enum.GetNames(typeof(DDEField)));
            Campo.SelectedIndex = 0;
            for (int i = 0; i < editores.Length; i++)
            {
                KryptonLabel rotulo = new KryptonLabel { Location = new Point(8 + i * 140, 6), AutoSize = true };
                rotulo.Values.Text = Links.Columns[i].ColumnName;
                editores[i].SetBounds(8 + i * 140, 26, 130, 24);
                panel.Controls.AddRange(new Control[] { rotulo, editores[i] });
            }
            panel.Controls.AddRange(new Control[] {
                Botao(Adicionar, "Adicionar", 8, (s, e) => Gravar(Links.NewRow())),
                Botao(Alterar, "Alterar", 108, (s, e) => { if (Grade.CurrentRow != null) Gravar(((DataRowView)Grade.CurrentRow.DataBoundItem).Row); }),
                Botao(new KryptonButton(), "Remover", 208, (s, e) => { if (Grade.CurrentRow != null) ((DataRowView)Grade.CurrentRow.DataBoundItem).Row.Delete(); }),
                Botao(Salvar, "Salvar", 520, Salvar_Click),
                Botao(new KryptonButton(), "Cancelar", 620, (s, e) => Close()) });
            Controls.AddRange(new Control[] { Grade, panel, header });
        }

        private static KryptonButton Botao(KryptonButton b, string texto, int left, EventHandler click)
        {
            b.Values.Text = texto;
            b.SetBounds(left, 62, 90, 28);
            b.Click += click;
            return b;
        }

        /// <summary>Shows the selected link in the boxes, to be changed.</summary>
        private void Grade_SelectionChanged(object sender, EventArgs e)
        {
            if (Grade.CurrentRow == null || Grade.CurrentRow.DataBoundItem == null)
                return;
            DataRow r = ((DataRowView)Grade.CurrentRow.DataBoundItem).Row;
            Caixas[0].Text = r[0].ToString();
            Campo.SelectedItem = r[1].ToString();
            for (int i = 1; i < 4; i++)
                Caixas[i].Text = r[i + 1].ToString();
        }

        /// <summary>Puts the boxes into the row (added when new); every box must be filled.</summary>
        private void Gravar(DataRow r)
        {
            string[] v = Array.ConvertAll(Caixas, c => c.Text.Trim());
            if (Array.IndexOf(v, "") >= 0)
            {
                MessageBox.Show(this, "Preencha ativo, serviço, tópico e item.", Text);
                return;
            }
            r.ItemArray = new object[] { v[0].ToUpper(), Campo.SelectedItem, v[1], v[2], v[3] };
            if (r.RowState == DataRowState.Detached)
                Links.Rows.Add(r);
        }

        private void Salvar_Click(object sender, EventArgs e)
        {
            DDEConfig config = new DDEConfig();
            foreach (DataRow r in Links.Select())
                config.Set((string)r[0], (DDEField)Enum.Parse(typeof(DDEField), (string)r[1]), new DDEUri((string)r[2], (string)r[3], (string)r[4]));
            config.Save(baseDirectory);
            DialogResult = DialogResult.OK;
        }
    }
}
