namespace Vellanex.EvleLin.Apresentacao
{
    partial class FormMinibook
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMinibook));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            this.kryptonPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.ErrorLabel = new ComponentFactory.Krypton.Toolkit.KryptonHeader();
            this.PesquisarButton = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.SimboloTextBox = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.buttonSpecAny1 = new ComponentFactory.Krypton.Toolkit.ButtonSpecAny();
            this.kryptonLabel1 = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.MiniGrid = new ComponentFactory.Krypton.Toolkit.KryptonDataGridView();
            this.QtdOfertasCompra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.QtdCompras = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Compra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Venda = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.QtdVendas = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.QtdOfertasVenda = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SimbolsGrid = new ComponentFactory.Krypton.Toolkit.KryptonDataGridView();
            this.ativoDataGridViewButtonColumn = new System.Windows.Forms.DataGridViewButtonColumn();
            this.nomeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bolsaDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SimbolosBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.wSDataSet = new Vellanex.EvleLin.WSDataSet();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).BeginInit();
            this.kryptonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MiniGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SimbolsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SimbolosBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wSDataSet)).BeginInit();
            this.SuspendLayout();
            // 
            // kryptonPanel
            // 
            this.kryptonPanel.Controls.Add(this.ErrorLabel);
            this.kryptonPanel.Controls.Add(this.PesquisarButton);
            this.kryptonPanel.Controls.Add(this.SimboloTextBox);
            this.kryptonPanel.Controls.Add(this.kryptonLabel1);
            this.kryptonPanel.Controls.Add(this.MiniGrid);
            this.kryptonPanel.Controls.Add(this.SimbolsGrid);
            this.kryptonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel.Name = "kryptonPanel";
            this.kryptonPanel.Size = new System.Drawing.Size(319, 221);
            this.kryptonPanel.TabIndex = 0;
            // 
            // ErrorLabel
            // 
            this.ErrorLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ErrorLabel.HeaderStyle = ComponentFactory.Krypton.Toolkit.HeaderStyle.Secondary;
            this.ErrorLabel.Location = new System.Drawing.Point(0, 0);
            this.ErrorLabel.Name = "ErrorLabel";
            this.ErrorLabel.Size = new System.Drawing.Size(319, 4);
            this.ErrorLabel.StateNormal.Content.ShortText.Color1 = System.Drawing.Color.Red;
            this.ErrorLabel.StateNormal.Content.ShortText.Color2 = System.Drawing.Color.Cyan;
            this.ErrorLabel.TabIndex = 71;
            this.ErrorLabel.Values.Description = "";
            this.ErrorLabel.Values.Heading = "";
            this.ErrorLabel.Values.Image = null;
            // 
            // PesquisarButton
            // 
            this.PesquisarButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PesquisarButton.Location = new System.Drawing.Point(276, 27);
            this.PesquisarButton.Name = "PesquisarButton";
            this.PesquisarButton.Size = new System.Drawing.Size(38, 28);
            this.PesquisarButton.TabIndex = 2;
            this.PesquisarButton.Text = "OK";
            this.PesquisarButton.Values.ExtraText = "";
            this.PesquisarButton.Values.Image = null;
            this.PesquisarButton.Values.ImageStates.ImageCheckedNormal = null;
            this.PesquisarButton.Values.ImageStates.ImageCheckedPressed = null;
            this.PesquisarButton.Values.ImageStates.ImageCheckedTracking = null;
            this.PesquisarButton.Values.ImageTransparentColor = System.Drawing.Color.White;
            this.PesquisarButton.Values.Text = "OK";
            this.PesquisarButton.Click += new System.EventHandler(this.FilterSimbolo);
            // 
            // SimboloTextBox
            // 
            this.SimboloTextBox.AllowDrop = true;
            this.SimboloTextBox.AlwaysActive = false;
            this.SimboloTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SimboloTextBox.ButtonSpecs.AddRange(new ComponentFactory.Krypton.Toolkit.ButtonSpecAny[] {
            this.buttonSpecAny1});
            this.SimboloTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.SimboloTextBox.Location = new System.Drawing.Point(57, 27);
            this.SimboloTextBox.Name = "SimboloTextBox";
            this.SimboloTextBox.Size = new System.Drawing.Size(215, 28);
            this.SimboloTextBox.StateCommon.Content.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SimboloTextBox.StateCommon.Content.Padding = new System.Windows.Forms.Padding(4, 4, -1, -1);
            this.SimboloTextBox.TabIndex = 1;
            this.SimboloTextBox.TabStop = false;
            // 
            // buttonSpecAny1
            // 
            this.buttonSpecAny1.ExtraText = "";
            this.buttonSpecAny1.Image = ((System.Drawing.Image)(resources.GetObject("buttonSpecAny1.Image")));
            this.buttonSpecAny1.ImageTransparentColor = System.Drawing.Color.White;
            this.buttonSpecAny1.Text = "Pesquisar";
            this.buttonSpecAny1.ToolTipImage = null;
            this.buttonSpecAny1.UniqueName = "047B4B7D9B59484C047B4B7D9B59484C";
            this.buttonSpecAny1.Click += new System.EventHandler(this.PesquisarSimbolos);
            // 
            // kryptonLabel1
            // 
            this.kryptonLabel1.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalPanel;
            this.kryptonLabel1.Location = new System.Drawing.Point(3, 33);
            this.kryptonLabel1.Name = "kryptonLabel1";
            this.kryptonLabel1.Size = new System.Drawing.Size(55, 20);
            this.kryptonLabel1.TabIndex = 0;
            this.kryptonLabel1.Text = "Símbolo";
            this.kryptonLabel1.Values.ExtraText = "";
            this.kryptonLabel1.Values.Image = null;
            this.kryptonLabel1.Values.Text = "Símbolo";
            // 
            // MiniGrid
            // 
            this.MiniGrid.AllowUserToAddRows = false;
            this.MiniGrid.AllowUserToDeleteRows = false;
            this.MiniGrid.AllowUserToResizeColumns = false;
            this.MiniGrid.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.MiniGrid.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.MiniGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MiniGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.MiniGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.MiniGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.QtdOfertasCompra,
            this.QtdCompras,
            this.Compra,
            this.Venda,
            this.QtdVendas,
            this.QtdOfertasVenda});
            this.MiniGrid.GridStyles.Style = ComponentFactory.Krypton.Toolkit.DataGridViewStyle.Sheet;
            this.MiniGrid.GridStyles.StyleBackground = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.GridBackgroundSheet;
            this.MiniGrid.GridStyles.StyleColumn = ComponentFactory.Krypton.Toolkit.GridStyle.Sheet;
            this.MiniGrid.GridStyles.StyleDataCells = ComponentFactory.Krypton.Toolkit.GridStyle.Sheet;
            this.MiniGrid.GridStyles.StyleRow = ComponentFactory.Krypton.Toolkit.GridStyle.Sheet;
            this.MiniGrid.Location = new System.Drawing.Point(3, 61);
            this.MiniGrid.MultiSelect = false;
            this.MiniGrid.Name = "MiniGrid";
            this.MiniGrid.ReadOnly = true;
            this.MiniGrid.RowHeadersVisible = false;
            this.MiniGrid.RowTemplate.Height = 20;
            this.MiniGrid.RowTemplate.ReadOnly = true;
            this.MiniGrid.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.MiniGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.MiniGrid.Size = new System.Drawing.Size(311, 148);
            this.MiniGrid.StateCommon.BackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.GridBackgroundSheet;
            this.MiniGrid.TabIndex = 78;
            this.MiniGrid.Visible = false;
            // 
            // QtdOfertasCompra
            // 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.QtdOfertasCompra.DefaultCellStyle = dataGridViewCellStyle2;
            this.QtdOfertasCompra.HeaderText = "Ofertas";
            this.QtdOfertasCompra.Name = "QtdOfertasCompra";
            this.QtdOfertasCompra.ReadOnly = true;
            this.QtdOfertasCompra.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // QtdCompras
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.QtdCompras.DefaultCellStyle = dataGridViewCellStyle3;
            this.QtdCompras.HeaderText = "Qtd.";
            this.QtdCompras.Name = "QtdCompras";
            this.QtdCompras.ReadOnly = true;
            this.QtdCompras.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Compra
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle4.Format = "N2";
            dataGridViewCellStyle4.NullValue = null;
            this.Compra.DefaultCellStyle = dataGridViewCellStyle4;
            this.Compra.HeaderText = "Compra";
            this.Compra.Name = "Compra";
            this.Compra.ReadOnly = true;
            this.Compra.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Venda
            // 
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle5.Format = "N2";
            dataGridViewCellStyle5.NullValue = null;
            this.Venda.DefaultCellStyle = dataGridViewCellStyle5;
            this.Venda.HeaderText = "Venda";
            this.Venda.Name = "Venda";
            this.Venda.ReadOnly = true;
            this.Venda.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // QtdVendas
            // 
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.QtdVendas.DefaultCellStyle = dataGridViewCellStyle6;
            this.QtdVendas.HeaderText = "Qtd.";
            this.QtdVendas.Name = "QtdVendas";
            this.QtdVendas.ReadOnly = true;
            this.QtdVendas.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // QtdOfertasVenda
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.QtdOfertasVenda.DefaultCellStyle = dataGridViewCellStyle7;
            this.QtdOfertasVenda.HeaderText = "Ofertas";
            this.QtdOfertasVenda.Name = "QtdOfertasVenda";
            this.QtdOfertasVenda.ReadOnly = true;
            this.QtdOfertasVenda.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // SimbolsGrid
            // 
            this.SimbolsGrid.AllowUserToAddRows = false;
            this.SimbolsGrid.AllowUserToDeleteRows = false;
            this.SimbolsGrid.AllowUserToOrderColumns = true;
            this.SimbolsGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SimbolsGrid.AutoGenerateColumns = false;
            this.SimbolsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.SimbolsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.SimbolsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ativoDataGridViewButtonColumn,
            this.nomeDataGridViewTextBoxColumn,
            this.bolsaDataGridViewTextBoxColumn});
            this.SimbolsGrid.DataSource = this.SimbolosBindingSource;
            this.SimbolsGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.SimbolsGrid.Location = new System.Drawing.Point(3, 61);
            this.SimbolsGrid.Name = "SimbolsGrid";
            this.SimbolsGrid.ReadOnly = true;
            this.SimbolsGrid.RowHeadersVisible = false;
            this.SimbolsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.SimbolsGrid.Size = new System.Drawing.Size(311, 148);
            this.SimbolsGrid.StateCommon.BackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.GridBackgroundList;
            this.SimbolsGrid.TabIndex = 3;
            this.SimbolsGrid.Visible = false;
            this.SimbolsGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.SimbolsGrid_CellContentClick);
            // 
            // ativoDataGridViewButtonColumn
            // 
            this.ativoDataGridViewButtonColumn.DataPropertyName = "Ativo";
            this.ativoDataGridViewButtonColumn.HeaderText = "Ativo";
            this.ativoDataGridViewButtonColumn.Name = "ativoDataGridViewButtonColumn";
            this.ativoDataGridViewButtonColumn.ReadOnly = true;
            this.ativoDataGridViewButtonColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ativoDataGridViewButtonColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.ativoDataGridViewButtonColumn.Text = "OK";
            // 
            // nomeDataGridViewTextBoxColumn
            // 
            this.nomeDataGridViewTextBoxColumn.DataPropertyName = "Nome";
            this.nomeDataGridViewTextBoxColumn.HeaderText = "Nome";
            this.nomeDataGridViewTextBoxColumn.Name = "nomeDataGridViewTextBoxColumn";
            this.nomeDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // bolsaDataGridViewTextBoxColumn
            // 
            this.bolsaDataGridViewTextBoxColumn.DataPropertyName = "Bolsa";
            this.bolsaDataGridViewTextBoxColumn.HeaderText = "Bolsa";
            this.bolsaDataGridViewTextBoxColumn.Name = "bolsaDataGridViewTextBoxColumn";
            this.bolsaDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // SimbolosBindingSource
            // 
            this.SimbolosBindingSource.AllowNew = false;
            this.SimbolosBindingSource.DataMember = "Simbolos";
            this.SimbolosBindingSource.DataSource = this.wSDataSet;
            this.SimbolosBindingSource.Filter = "PorMil=1";
            // 
            // wSDataSet
            // 
            this.wSDataSet.DataSetName = "WSDataSet";
            this.wSDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // FormMinibook
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(319, 221);
            this.Controls.Add(this.kryptonPanel);
            this.MaximizeBox = false;
            this.Name = "FormMinibook";
            this.Text = "Mini livro";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CancelFormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).EndInit();
            this.kryptonPanel.ResumeLayout(false);
            this.kryptonPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MiniGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SimbolsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SimbolosBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wSDataSet)).EndInit();
            this.SimbolosBindingSource.Sort = "Ativo"; // after EndInit: Mono refuses a sort before the list is bound
            this.ResumeLayout(false);

        }

        #endregion

        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox SimboloTextBox;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel kryptonLabel1;
        private ComponentFactory.Krypton.Toolkit.KryptonButton PesquisarButton;
        private ComponentFactory.Krypton.Toolkit.ButtonSpecAny buttonSpecAny1;
        private ComponentFactory.Krypton.Toolkit.KryptonDataGridView SimbolsGrid;
        private System.Windows.Forms.BindingSource SimbolosBindingSource;
        private WSDataSet wSDataSet;
        private System.Windows.Forms.DataGridViewButtonColumn ativoDataGridViewButtonColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn nomeDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn bolsaDataGridViewTextBoxColumn;
        private ComponentFactory.Krypton.Toolkit.KryptonHeader ErrorLabel;
        private ComponentFactory.Krypton.Toolkit.KryptonDataGridView MiniGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn QtdOfertasCompra;
        private System.Windows.Forms.DataGridViewTextBoxColumn QtdCompras;
        private System.Windows.Forms.DataGridViewTextBoxColumn Compra;
        private System.Windows.Forms.DataGridViewTextBoxColumn Venda;
        private System.Windows.Forms.DataGridViewTextBoxColumn QtdVendas;
        private System.Windows.Forms.DataGridViewTextBoxColumn QtdOfertasVenda;
    }
}
