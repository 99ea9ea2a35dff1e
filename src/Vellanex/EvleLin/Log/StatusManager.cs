using System;
using System.Collections.Generic;
using System.IO;

namespace Vellanex.EvleLin.Log
{
    public enum Grupo { Log, Warning, Error, Critical }

    public enum Modulo { MetaStockAdvisor, DDEManager, TickManager, Login, Update }

    /// <summary>One line of the status log.</summary>
    public class StatusLine
    {
        public DateTime Hora;
        public Grupo Grupo;
        public Modulo Modulo;
        public string Texto;

        public override string ToString()
        {
            return Hora.ToString("HH:mm:ss") + " [" + Grupo + "] " + Texto;
        }
    }

    public delegate void LineRegistered(StatusLine line);

    /// <summary>
    /// Keeps the status log lines and hands each new one to the main window.
    /// </summary>
    public class StatusManager
    {
        private static readonly StatusManager instance = new StatusManager();

        public static StatusManager Instance
        {
            get { return instance; }
        }

        /// <summary>Set once the bridge runs online; the per-symbol internal log is written only then.</summary>
        public bool ativado;

        public readonly List<StatusLine> Lines = new List<StatusLine>();

        public event LineRegistered OnLine;

        public void RegisterLine(Grupo grupo, Modulo modulo, string text)
        {
            StatusLine line = new StatusLine { Hora = DateTime.Now, Grupo = grupo, Modulo = modulo, Texto = text };
            lock (Lines)
            {
                Lines.Add(line);
            }
            if (OnLine != null)
                OnLine(line);
        }

        /// <summary>In debug mode appends the text to the symbol's own file in the cache folder.</summary>
        public void RegisterInternalLog(string symbol, string text)
        {
            if (!ativado || !Configuracoes.isDebugMode())
                return;
            lock (this)
            {
                File.AppendAllText(Path.Combine(Configuracoes.CacheDir(), symbol + ".log"), DateTime.Now.ToString() + " " + text + Environment.NewLine);
            }
        }
    }
}
