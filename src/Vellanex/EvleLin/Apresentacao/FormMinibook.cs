using System;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using Vellanex.Lib.Delivery.HTTP.Client;

namespace Vellanex.EvleLin.Apresentacao
{
    public partial class FormMinibook : KryptonForm
    {
        public FormMinibook()
        {
            InitializeComponent();
            // Starts compact, showing only the search bar, since both grids begin hidden.
            Height = 110;

            //Garanto que a quantidade de linhas do Minibook seja sempre 5
            MiniGrid.Rows.Add(5);

            //O método RegisterMiniBookUpdates recebe as atualizações de minibook e as mostra na tela
            HTTPClient.OnMinibook += RegisterMiniBookUpdates;
        }

        /// <summary>
        /// Realiza a pesquisa do símbolo informado
        /// </summary>
        private void PesquisarSimbolos(object sender, EventArgs e)
        {
            //Recarrega a tabela de símbolos
            wSDataSet.Simbolos.Clear();

            //Esconde o Minibook
            MiniGrid.Visible = false;

            // The table is refilled from the shared store on every search, so the grid always
            // reflects the store's current contents.
            wSDataSet.Simbolos.Merge(SymbolCatalog.SymbolStore.Simbolos);

            //Filtra a grid de pesquisa de símbolos
            SimbolosBindingSource.Filter = "ativo LIKE '%" + EscaparValorFiltro(SimboloTextBox.Text) + "%'";

            // Without this the first row would appear selected after filtering.
            SimbolsGrid.ClearSelection();

            //Exibe a grid de pesquisa de símbolos
            SimbolsGrid.Visible = true;

            //Altera o tamanho do form baseado nas informações mostradas na tela
            AjustarTamanhoForm("");

        }

        //Escapa os caracteres especiais do valor usado no filtro LIKE
        private static string EscaparValorFiltro(string valor)
        {
            // A null text yields an empty pattern, so the filter becomes LIKE '%%' and lists every
            // symbol.
            if (valor == null)
                return string.Empty;

            var builder = new System.Text.StringBuilder();
            foreach (var c in valor)
            {
                // DataView filter LIKE treats * and % as wildcards and [ ] as escape brackets, so
                // each is wrapped in brackets to match literally. Example: "A%B" becomes "A[%]B".
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    builder.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    builder.Append("''");
                else
                    builder.Append(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Ao clicar no símbolo procurado será mostrado o minibook deste símbolo
        /// </summary>
        private void SimbolsGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            //Se a coluna clicada não for a de ativo não faz nada
            if (e.ColumnIndex != -1 && e.RowIndex != -1 && SimbolsGrid.Columns[e.ColumnIndex] == ativoDataGridViewButtonColumn)
            {
                
                //Obtém o item selecionado
                var item = SimbolsGrid.Rows[e.RowIndex].DataBoundItem;

                //Pega o ativo selecionado do item\linha
                var ativo = ((System.Data.DataRowView)(item)).Row["Ativo"].ToString();

                //Carrega o texto no textbox de ativos
                SimboloTextBox.Text = ativo;

                //Esconde a grid de pesquisa de símbolos
                SimbolsGrid.Visible = false;

                //Esconde a label de erro caso tenha aparecido
                AjustarTamanhoForm("");

                //Exibe o minibook do símbolo selecionado
                ExibirMinibook(SimboloTextBox.Text);
            }
        }

        //Centraliza todos os calculos referentes ao tamanho do form
        private void AjustarTamanhoForm(string error)
        {
            //Ajusta o texto do label de erro
            ErrorLabel.Text = error;

            //Se não tem nenhum erro e queremos exibir algum minibook
            if(string.IsNullOrEmpty(error))
            {
                // Tall enough to show the search grid or the minibook under the search bar.
                Height = 245;
            }
            else //Caso exista erro esconde o minibook e a grid de pesquisa de símbolos
            {
                // Short height that shows only the search bar and the error header.
                Height = 110;
                MiniGrid.Visible = false;
                SimbolsGrid.Visible = false;
            }
        }

        //Ao clickar no botão OK mostra o Minibook, caso o símbolo seja válido
        private void FilterSimbolo(object sender, EventArgs e)
        {
            //Valida se o ativo informado existe
            if (SymbolCatalog.SymbolStore.Simbolos.FindByAtivo(SimboloTextBox.Text) == null)
            {
                // An unknown symbol never reaches registration, so the previous registration stays
                // active.
                AjustarTamanhoForm("Símbolo não encontrado");
                return;
            }

            //Esconde a mensagem de erro
            AjustarTamanhoForm("");

            //Esconde a grid de pesquisa de símbolos
            SimbolsGrid.Visible = false;

            //Exibe o minibook do símbolo informado
            ExibirMinibook(SimboloTextBox.Text);
        }

        private string MinibookRegistered = string.Empty;

        /// <summary>
        /// Solicita o Minibook de um símbolo específico
        /// </summary>
        /// <param name="symbol">Símbolo para o qual se quer exibir o minibook</param>
        private void ExibirMinibook(string symbol)
        {
            // A failed unregister must not stop the new registration, so errors are swallowed
            // here.
            try
            {
                //Verifica se já está registrado algum minibook
                if(!string.IsNullOrEmpty(MinibookRegistered))
                {
                    //Caso exista um minibook registrado remove o mesmo
                    HTTPClient.UnregisterMinibook(MinibookRegistered);
                }
            }
            catch
            {
                //Se der algum erro continua processando
            }

            //Exibe o Minibook com todas as linhas vázias
            Text = symbol + " Mini livro";//Altera o título do MiniBook
            // The symbol is recorded before registering, so updates that arrive during the
            // registration call are already accepted.
            MinibookRegistered = symbol;
            // Clearing and re-adding keeps exactly five empty rows, so values from the previous
            // symbol do not remain visible.
            MiniGrid.Rows.Clear();
            MiniGrid.Rows.Add(5);

            // Only the maximum-symbols status is treated as an error; every other result shows the
            // grid.
            var result = HTTPClient.RegisterMinibook(symbol);

            //Se der erro ao solicitar exibir o erro
            if(result == HTTPClient.StatusRegisterMinibook.MaximumQuantityOfSymbols)
            {
                // This also hides the grid, leaving only the error message visible.
                AjustarTamanhoForm("Serviço não disponível");
                return;
            }

            //Se chegou aqui é que está tudo certo para exibir o Minibook
            MiniGrid.Visible = true;
        }

        /// <summary>
        /// Atualiza os dados na tela do Minibook de um símbolo específico
        /// </summary>
        private void RegisterMiniBookUpdates(HTTPClient.Minibook minibook)
        {
            // Updates for any symbol other than the one registered here are ignored, so a late
            // update from a previously registered symbol cannot overwrite the current book.
            if (minibook.Stock.Equals(MinibookRegistered))
            {
                foreach (var minibookItem in minibook.Items)
                {
                    // Each item's order is 1-based and maps to row order - 1, so it must be 1 to
                    // 5; any other value indexes outside the five rows and throws. Columns 0-2 are
                    // the bid side and 3-5 the ask side, matching the designer column order.
                    MiniGrid.Rows[minibookItem.order - 1].Cells[5].Value = minibookItem.NumberOfAsks;
                    MiniGrid.Rows[minibookItem.order - 1].Cells[4].Value = minibookItem.TotalQuantityAsks;
                    MiniGrid.Rows[minibookItem.order - 1].Cells[3].Value = minibookItem.BestAskPrice;
                    MiniGrid.Rows[minibookItem.order - 1].Cells[0].Value = minibookItem.NumberOfBids;
                    MiniGrid.Rows[minibookItem.order - 1].Cells[1].Value = minibookItem.TotalQuantityBids;
                    MiniGrid.Rows[minibookItem.order - 1].Cells[2].Value = minibookItem.BestBidPrice;

                }
            }
        }

        //Ao fechar o form remove o registro do minibook no servidor
        private void CancelFormClosing(object sender, FormClosingEventArgs e)
        {
            // Unregistering is attempted before detaching the handler, and a failure does not
            // block closing the form.
            try
            {
                //Verifica se já está registrado algum minibook
                if (!string.IsNullOrEmpty(MinibookRegistered))
                {
                    //remove o minibook registrado
                    HTTPClient.UnregisterMinibook(MinibookRegistered);
                }
            }
            catch
            {
                //Se der algum erro continua processando
            }

            //Desassina o evento de atualização da grid do minibook
            HTTPClient.OnMinibook -= RegisterMiniBookUpdates;

        }
    }
}
