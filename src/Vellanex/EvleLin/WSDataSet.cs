using System;
using System.Data;

namespace Vellanex.EvleLin
{
    /// <summary>
    /// Typed data set of the symbols the delivery server offers.
    /// </summary>
    [Serializable]
    public class WSDataSet : DataSet
    {
        private SimbolosDataTable tableSimbolos;

        public WSDataSet()
        {
            DataSetName = "WSDataSet";
            tableSimbolos = new SimbolosDataTable();
            Tables.Add(tableSimbolos);
        }

        public SimbolosDataTable Simbolos
        {
            get { return tableSimbolos; }
        }

        [Serializable]
        public class SimbolosDataTable : TypedTableBase<SimbolosRow>
        {
            public SimbolosDataTable()
            {
                TableName = "Simbolos";
                DataColumn ativo = Columns.Add("Ativo", typeof(string));
                Columns.Add("Nome", typeof(string));
                Columns.Add("Bolsa", typeof(string));
                Columns.Add("Mercado", typeof(string));
                Columns.Add("PorMil", typeof(bool));
                Columns.Add("Grupo", typeof(string));
                ativo.AllowDBNull = false;
                PrimaryKey = new DataColumn[] { ativo };
            }

            public SimbolosRow this[int index]
            {
                get { return (SimbolosRow)Rows[index]; }
            }

            public SimbolosRow FindByAtivo(string Ativo)
            {
                return (SimbolosRow)Rows.Find(new object[] { Ativo });
            }

            public SimbolosRow AddSimbolosRow(string Ativo, string Nome, string Bolsa, string Mercado, bool? PorMil, string Grupo)
            {
                SimbolosRow row = (SimbolosRow)NewRow();
                row.ItemArray = new object[] { Ativo, Nome, Bolsa, Mercado, PorMil.HasValue ? (object)PorMil.Value : DBNull.Value, Grupo };
                Rows.Add(row);
                return row;
            }

            protected override DataTable CreateInstance()
            {
                return new SimbolosDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SimbolosRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(SimbolosRow);
            }
        }

        public class SimbolosRow : DataRow
        {
            internal SimbolosRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string Ativo
            {
                get { return (string)this["Ativo"]; }
                set { this["Ativo"] = value; }
            }

            public string Nome
            {
                get { return IsNull("Nome") ? "" : (string)this["Nome"]; }
                set { this["Nome"] = value; }
            }

            public string Bolsa
            {
                get { return IsNull("Bolsa") ? "" : (string)this["Bolsa"]; }
                set { this["Bolsa"] = value; }
            }

            public string Mercado
            {
                get { return IsNull("Mercado") ? "" : (string)this["Mercado"]; }
                set { this["Mercado"] = value; }
            }

            public bool PorMil
            {
                get { return (bool)this["PorMil"]; }
                set { this["PorMil"] = value; }
            }

            public string Grupo
            {
                get { return IsNull("Grupo") ? "" : (string)this["Grupo"]; }
                set { this["Grupo"] = value; }
            }

            public bool IsPorMilNull()
            {
                return IsNull("PorMil");
            }
        }
    }
}
