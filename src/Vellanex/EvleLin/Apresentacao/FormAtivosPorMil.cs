/*
 * Shows, in a modeless tool window, a read-only list of the symbols flagged PorMil, taken from the
 * shared symbol store. DoShow builds the form and merges the store's Simbolos table into the
 * form's own dataset, and the binding source filters and sorts those rows for the grid.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace Vellanex.EvleLin.Apresentacao
{
    /// <summary>
    ///     Lists the symbols whose volume is divided by a thousand.
    /// </summary>
    public class FormAtivosPorMil : KryptonForm
    {
        private IContainer _components;
        private WSDataSet WsDataSet;
        private BindingSource simbolosBindingSource;
        private KryptonPanel kryptonPanel1;
        private KryptonLabel kryptonLabel2;
        private DataGridView Grid;
        private DataGridViewTextBoxColumn ativoDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn nomeDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn mercadoDataGridViewTextBoxColumn;
        private KryptonButton FecharButton;
        private StatusStrip statusStrip1;

        public FormAtivosPorMil()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Each call opens a new window; an existing one is never reused. The merge runs after
        /// construction, so the binding source's PorMil=1 filter and its sort by Ativo apply to the
        /// merged rows.
        /// </summary>
        public static void DoShow()
        {
            var frmAtivosPorMil = new FormAtivosPorMil();
            frmAtivosPorMil.WsDataSet.Simbolos.Merge(SymbolCatalog.SymbolStore.Simbolos);
            frmAtivosPorMil.Show();
        }

        private void FecharButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Necessário para editor windows form

            if (disposing)
            {
                // The binding source was created in this container, so disposing the container
                // releases it too.
                if (_components != null)
                {
                    _components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            _components = new Container();
            var headerStyle = new DataGridViewCellStyle();
            var cellStyle = new DataGridViewCellStyle();
            var rowHeaderStyle = new DataGridViewCellStyle();
            WsDataSet = new WSDataSet();
            simbolosBindingSource = new BindingSource(_components);
            kryptonPanel1 = new KryptonPanel();
            kryptonLabel2 = new KryptonLabel();
            Grid = new DataGridView();
            ativoDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            nomeDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            mercadoDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            FecharButton = new KryptonButton();
            statusStrip1 = new StatusStrip();
            ((ISupportInitialize)WsDataSet).BeginInit();
            ((ISupportInitialize)simbolosBindingSource).BeginInit();
            ((ISupportInitialize)kryptonPanel1).BeginInit();
            kryptonPanel1.SuspendLayout();
            ((ISupportInitialize)Grid).BeginInit();
            SuspendLayout();
            //
            // WsDataSet
            //
            WsDataSet.DataSetName = "WSDataSet";
            WsDataSet.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
            //
            // simbolosBindingSource
            //
            simbolosBindingSource.AllowNew = false;
            simbolosBindingSource.DataMember = "Simbolos";
            simbolosBindingSource.DataSource = WsDataSet;
            simbolosBindingSource.Filter = "PorMil=1";
            //
            // kryptonPanel1
            //
            kryptonPanel1.Controls.Add(kryptonLabel2);
            kryptonPanel1.Controls.Add(Grid);
            kryptonPanel1.Controls.Add(FecharButton);
            kryptonPanel1.Dock = DockStyle.Fill;
            kryptonPanel1.Location = new Point(0, 0);
            kryptonPanel1.Name = "kryptonPanel1";
            kryptonPanel1.Size = new Size(550, 316);
            kryptonPanel1.TabIndex = 75;
            //
            // kryptonLabel2
            //
            kryptonLabel2.LabelStyle = LabelStyle.NormalPanel;
            kryptonLabel2.Location = new Point(12, 24);
            kryptonLabel2.Name = "kryptonLabel2";
            kryptonLabel2.Size = new Size(387, 19);
            kryptonLabel2.TabIndex = 77;
            kryptonLabel2.Text = "* Ativos que tiveram o volume  dividido por mil no histórico e ticks realtime";
            kryptonLabel2.Values.ExtraText = "";
            kryptonLabel2.Values.Image = null;
            kryptonLabel2.Values.Text = "* Ativos que tiveram o volume  dividido por mil no histórico e ticks realtime";
            //
            // Grid
            //
            Grid.AllowUserToAddRows = false;
            Grid.AllowUserToDeleteRows = false;
            Grid.AllowUserToOrderColumns = true;
            Grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Grid.AutoGenerateColumns = false;
            Grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            Grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerStyle.BackColor = SystemColors.Control;
            headerStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            headerStyle.ForeColor = SystemColors.WindowText;
            headerStyle.SelectionBackColor = SystemColors.Highlight;
            headerStyle.SelectionForeColor = SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            Grid.ColumnHeadersDefaultCellStyle = headerStyle;
            Grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            Grid.Columns.AddRange(new DataGridViewColumn[]
            {
                ativoDataGridViewTextBoxColumn,
                nomeDataGridViewTextBoxColumn,
                mercadoDataGridViewTextBoxColumn
            });
            Grid.DataSource = simbolosBindingSource;
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = SystemColors.Window;
            cellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cellStyle.ForeColor = SystemColors.ControlText;
            cellStyle.SelectionBackColor = SystemColors.Highlight;
            cellStyle.SelectionForeColor = SystemColors.HighlightText;
            cellStyle.WrapMode = DataGridViewTriState.False;
            Grid.DefaultCellStyle = cellStyle;
            Grid.Location = new Point(12, 53);
            Grid.Name = "Grid";
            Grid.ReadOnly = true;
            rowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeaderStyle.BackColor = SystemColors.Control;
            rowHeaderStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rowHeaderStyle.ForeColor = SystemColors.WindowText;
            rowHeaderStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeaderStyle.WrapMode = DataGridViewTriState.True;
            Grid.RowHeadersDefaultCellStyle = rowHeaderStyle;
            Grid.Size = new Size(526, 197);
            Grid.StandardTab = true;
            Grid.TabIndex = 76;
            //
            // ativoDataGridViewTextBoxColumn
            //
            ativoDataGridViewTextBoxColumn.DataPropertyName = "Ativo";
            ativoDataGridViewTextBoxColumn.HeaderText = "Ativo";
            ativoDataGridViewTextBoxColumn.Name = "ativoDataGridViewTextBoxColumn";
            ativoDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // nomeDataGridViewTextBoxColumn
            //
            nomeDataGridViewTextBoxColumn.DataPropertyName = "Nome";
            nomeDataGridViewTextBoxColumn.HeaderText = "Nome";
            nomeDataGridViewTextBoxColumn.Name = "nomeDataGridViewTextBoxColumn";
            nomeDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // mercadoDataGridViewTextBoxColumn
            //
            mercadoDataGridViewTextBoxColumn.DataPropertyName = "Mercado";
            mercadoDataGridViewTextBoxColumn.HeaderText = "Mercado";
            mercadoDataGridViewTextBoxColumn.Name = "mercadoDataGridViewTextBoxColumn";
            mercadoDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // FecharButton
            //
            FecharButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            FecharButton.Location = new Point(470, 260);
            FecharButton.Name = "FecharButton";
            FecharButton.Size = new Size(68, 25);
            FecharButton.TabIndex = 75;
            FecharButton.Text = "Fechar";
            FecharButton.Values.ExtraText = "";
            FecharButton.Values.Image = null;
            FecharButton.Values.ImageStates.ImageCheckedNormal = null;
            FecharButton.Values.ImageStates.ImageCheckedPressed = null;
            FecharButton.Values.ImageStates.ImageCheckedTracking = null;
            FecharButton.Values.Text = "Fechar";
            FecharButton.Click += FecharButton_Click;
            //
            // statusStrip1
            //
            statusStrip1.Font = new Font("Tahoma", 11F, FontStyle.Regular, GraphicsUnit.World);
            statusStrip1.Location = new Point(0, 294);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.RenderMode = ToolStripRenderMode.ManagerRenderMode;
            statusStrip1.Size = new Size(550, 22);
            statusStrip1.TabIndex = 76;
            statusStrip1.Text = "statusStrip1";
            //
            // FormAtivosPorMil
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(550, 316);
            Controls.Add(statusStrip1);
            Controls.Add(kryptonPanel1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "FormAtivosPorMil";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Relação de ativos com volume dividido por mil";
            ((ISupportInitialize)WsDataSet).EndInit();
            ((ISupportInitialize)simbolosBindingSource).EndInit();
            simbolosBindingSource.Sort = "Ativo"; // after EndInit: Mono refuses a sort before the list is bound
            ((ISupportInitialize)kryptonPanel1).EndInit();
            kryptonPanel1.ResumeLayout(false);
            kryptonPanel1.PerformLayout();
            ((ISupportInitialize)Grid).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
