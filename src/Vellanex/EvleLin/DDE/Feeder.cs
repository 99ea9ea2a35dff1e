using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using tzDDE.Client;

namespace Vellanex.EvleLin.DDE
{
    /// <summary>
    /// Reads quotes from other programs' DDE servers, as set up in the DDEConfig of the base folder. Links
    /// to the same service and topic share one conversation, connected on its own thread. Each advised
    /// last price raises OnQuote with the latest time and number of trades advised for that symbol.
    /// </summary>
    public class Feeder : IDisposable
    {
        public event DDEDisconnectedDelegate OnDisconnected;
        public event DDEQuoteDelegate OnQuote;
        public event DDEConnectionErrorDelegate OnConnectionError;
        public event DDEStatusConnection OnStatusChange;
        public event DDEStatusConnection OnSimboloProibido;

        /// <summary>A configured link of a symbol's field.</summary>
        private class Link
        {
            public string Symbol;
            public DDEField Field;
            public DDEUri Uri;
        }

        /// <summary>The latest time and number of trades advised for a symbol.</summary>
        private class Latest
        {
            public DateTime? Time;
            public long Trades;
        }

        private readonly string baseDirectory;
        private readonly string[] proibidos;
        private DDEConfig config;
        private ISynchronizeInvoke sync;
        private List<DdeClient> clients = new List<DdeClient>();
        private readonly Dictionary<string, Latest> latest = new Dictionary<string, Latest>();

        public Feeder(string baseDirectory, string[] forbiddenSymbols)
        {
            this.baseDirectory = baseDirectory;
            proibidos = (string[])forbiddenSymbols.Clone();
            Array.Sort(proibidos);
        }

        /// <summary>The symbols the server provides, sorted; they are never read over DDE.</summary>
        public string[] GetSimbolosProibidos()
        {
            return proibidos;
        }

        public DDEConfig GetConfig()
        {
            return config;
        }

        /// <summary>Opens the setup window; the links it saves are used from the next Listen.</summary>
        public void ShowSetup()
        {
            using (FormDDESetup form = new FormDDESetup(baseDirectory))
                form.ShowDialog();
            config = DDEConfig.Load(baseDirectory);
        }

        /// <summary>Like Listen(sync), with the events raised on the conversations' threads.</summary>
        public void Listen()
        {
            Listen(null);
        }

        /// <summary>Reloads the saved links and connects them; events are raised on sync's thread.</summary>
        public void Listen(ISynchronizeInvoke sync)
        {
            this.sync = sync;
            config = DDEConfig.Load(baseDirectory);
            Dictionary<string, List<Link>> conversas = new Dictionary<string, List<Link>>();
            foreach (KeyValuePair<string, Dictionary<DDEField, DDEUri>> s in config)
            {
                if (Array.BinarySearch<string>(proibidos, s.Key) >= 0)
                {
                    string simbolo = s.Key;
                    Raise(() => { if (OnSimboloProibido != null) OnSimboloProibido(simbolo); });
                    continue;
                }
                foreach (KeyValuePair<DDEField, DDEUri> f in s.Value)
                {
                    string key = (f.Value.Service + "|" + f.Value.Topic).ToUpperInvariant();
                    if (!conversas.ContainsKey(key))
                        conversas.Add(key, new List<Link>());
                    conversas[key].Add(new Link { Symbol = s.Key, Field = f.Key, Uri = f.Value });
                }
            }
            List<DdeClient> mine;
            lock (this)
                mine = clients;
            foreach (List<Link> links in conversas.Values)
                new Thread(() => Connect(mine, links)) { IsBackground = true }.Start();
        }

        /// <summary>Ends every conversation.</summary>
        public void StopAllListen()
        {
            lock (this)
            {
                foreach (DdeClient c in clients)
                    c.Dispose();
                clients = new List<DdeClient>();
            }
        }

        public void Dispose()
        {
            StopAllListen();
        }

        /// <summary>Opens one conversation and starts the advise link of each of its items.</summary>
        private void Connect(List<DdeClient> mine, List<Link> links)
        {
            DDEUri uri = links[0].Uri;
            string nome = "(Serviço = " + uri.Service + " , Tópico = " + uri.Topic + ")";
            DdeClient client = new DdeClient(uri.Service, uri.Topic);
            client.Advise += (item, text) => Received(links, item, text);
            Raise(() => { if (OnStatusChange != null) OnStatusChange("Conectando ao DDE " + nome + "..."); });
            try
            {
                client.Connect();
            }
            catch (Exception e)
            {
                client.Dispose();
                foreach (Link l in links)
                    Error(l, e);
                return;
            }
            lock (this)
            {
                if (mine != clients)
                {
                    client.Dispose();
                    return;
                }
                clients.Add(client);
            }
            client.Disconnected += (s, e) =>
            {
                foreach (Link l in links)
                    Raise(() => { if (OnDisconnected != null) OnDisconnected(l.Uri, EventArgs.Empty); });
            };
            foreach (Link l in links)
            {
                try
                {
                    client.StartAdvise(l.Uri.Item);
                }
                catch (Exception e)
                {
                    Error(l, e);
                }
            }
            Raise(() => { if (OnStatusChange != null) OnStatusChange("DDE conectado " + nome); });
        }

        /// <summary>Tells of a link that could not connect; unless handled, the reason goes to the status too.</summary>
        private void Error(Link l, Exception e)
        {
            Raise(() =>
            {
                bool handled = false;
                if (OnConnectionError != null)
                    OnConnectionError(l.Uri, l.Field, e, ref handled);
                if (!handled && OnStatusChange != null)
                    OnStatusChange(e.Message);
            });
        }

        /// <summary>Keeps an advised time or number of trades; a last price raises OnQuote.</summary>
        private void Received(List<Link> links, string item, string text)
        {
            foreach (Link l in links)
            {
                if (!string.Equals(l.Uri.Item, item, StringComparison.OrdinalIgnoreCase))
                    continue;
                Latest q;
                lock (latest)
                {
                    if (!latest.TryGetValue(l.Symbol, out q))
                        latest.Add(l.Symbol, q = new Latest());
                }
                DateTime time;
                long trades;
                double last;
                if (l.Field == DDEField.Hora)
                    q.Time = DateTime.TryParse(text, out time) ? time : (DateTime?)null;
                else if (l.Field == DDEField.Negocios && long.TryParse(text, out trades))
                    q.Trades = trades;
                else if (l.Field == DDEField.Ultimo && double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out last))
                {
                    string symbol = l.Symbol;
                    DateTime when = q.Time ?? DateTime.Now;
                    long n = q.Trades;
                    Raise(() => { if (OnQuote != null) OnQuote(symbol, last, when, n); });
                }
            }
        }

        private void Raise(Action a)
        {
            if (sync != null && sync.InvokeRequired)
                sync.BeginInvoke(a, null);
            else
                a();
        }
    }
}
