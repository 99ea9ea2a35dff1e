using System.Collections.Generic;
using System.Data;
using Vellanex.EvleLin;
using Vellanex.Lib.Delivery.HTTP.Client;

namespace SymbolCatalog
{
    /// <summary>
    /// The symbols the delivery server offers, in one table shared by the whole program.
    /// </summary>
    internal class SymbolStore
    {
        public static WSDataSet.SimbolosDataTable Simbolos = new WSDataSet().Simbolos;

        /// <summary>Downloads the server's symbol list into the shared table.</summary>
        public SymbolStore()
        {
            List<HTTPClient.Symbol> symbols = HTTPClient.GetSymbols();
            lock (Simbolos)
            {
                Simbolos.Clear();
                foreach (HTTPClient.Symbol s in symbols)
                {
                    Simbolos.AddSimbolosRow(s.Ativo, s.Nome, s.Bolsa, s.Mercado, s.PorMil, s.Grupo);
                }
            }
        }

        /// <summary>The distinct groups, in the list's order.</summary>
        public List<string> GetGroups()
        {
            List<string> groups = new List<string>();
            foreach (WSDataSet.SimbolosRow row in Simbolos)
            {
                if (!groups.Contains(row.Grupo))
                    groups.Add(row.Grupo);
            }
            return groups;
        }

        public WSDataSet.SimbolosRow[] GetSymbols(string group)
        {
            return System.Array.ConvertAll(Simbolos.Select("Grupo='" + group.Replace("'", "''") + "'", "Ativo"), r => (WSDataSet.SimbolosRow)r);
        }

        /// <summary>All the symbols.</summary>
        public WSDataSet.SimbolosRow[] johlqUmRmv()
        {
            return System.Array.ConvertAll(Simbolos.Select("", "Ativo"), r => (WSDataSet.SimbolosRow)r);
        }
    }
}
