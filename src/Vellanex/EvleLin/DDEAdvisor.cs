/*
 * Runs a DDE server named "TZMS" whose topics are symbols and whose items are quote and book field
 * codes, fed by ticks and minibooks. The constructor hooks the static HTTPClient.OnMinibook event
 * and creates the server, while tick data has to be pushed in through Advise. When a client
 * connects to a topic, the uppercased symbol is added to Symbols, and only symbols in that list
 * are stored in Connections and advised. Advise keeps the latest tick and minibook for each symbol
 * and tells the server which field items changed. ddeServer_OnRequestData later answers each item
 * from that stored data as culture-formatted text. Configuracoes.LoadDDEServer gates connecting,
 * requests and advising.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Vellanex.EvleLin
{
    public class DDEAdvisor
    {
        #region Public Members

        /// <summary>
        /// Filled on the first HOR or DAT request while empty, and shared by every instance because
        /// it is static.
        /// </summary>
        public static string TimezoneName = string.Empty;

        #endregion

        #region Private Members

        #region Events

        /// <summary>
        /// Raised with the uppercased topic name each time a topic connection is accepted.
        /// </summary>
        public event TopicConnected OnTopicConnected;                

        #endregion

        private DDE.Server.TZDdeServer ddeServer;
        private ISynchronizeInvoke sync;

        #endregion

        #region private Methods

        private void TopicConnected(string topic)
        {
            if (OnTopicConnected != null)
                OnTopicConnected(topic);
        }
        #endregion

        public DDEAdvisor(ISynchronizeInvoke SyncInvoke)
        {
            sync = SyncInvoke;

            // The event is static, so every minibook the HTTP client publishes reaches Advise, for
            // every DDEAdvisor built.
            Vellanex.Lib.Delivery.HTTP.Client.HTTPClient.OnMinibook += new global::Vellanex.Lib.Delivery.HTTP.Client.HTTPClient.MinibookDelegate(HTTPClient_OnMinibook);

            DDEServer();
        }

        void HTTPClient_OnMinibook(global::Vellanex.Lib.Delivery.HTTP.Client.HTTPClient.Minibook minibook)
        {
            Advise(minibook);
        }

        private Object _privLock = new Object();
        /// <summary>
        /// Maps a symbol to a SymbolEntry holding its last tick in n4caArlld2 and its last minibook
        /// in TI2aHnDVQJ. Only Advise fills it.
        /// </summary>
        SymbolDictionary Connections = new SymbolDictionary();
        /// <summary>
        /// Holds the uppercased topic names of accepted DDE connections. This class only ever adds
        /// to it.
        /// </summary>
        public SymbolsList Symbols = new SymbolsList();

        #region Functions Members
        
        /// <summary>
        /// Creates the server on the first call and returns the same instance after that. Every
        /// advise goes through here.
        /// </summary>
        private DDE.Server.TZDdeServer DDEServer()
        {
            if (ddeServer == null)
            {
                // The server gets a DdeContext built on the ISynchronizeInvoke that was passed to
                // the constructor.
                ddeServer = new DDE.Server.TZDdeServer("TZMS", new tzDDE.Proof.DdeContext(sync));
                ddeServer.OnRequestData += new DDE.Server.TZDdeServer.RequestData(ddeServer_OnRequestData);
                ddeServer.OnTopicConnect += new DDE.Server.TZDdeServer.TopicConnect(ddeServer_OnTopicConnect);
            }
            return ddeServer;
        }

        private void ddeServer_OnTopicConnect(string topic, ref bool accept)
        {
            // The connection is refused whenever LoadDDEServer returns false. The symbol is
            // recorded only when a connection is accepted, and only once per name.
            accept = Configuracoes.LoadDDEServer();
            if (accept)
            {
                if (!Symbols.Contains(topic.ToUpper()))
                    Symbols.Add(topic.ToUpper());
                TopicConnected(topic.ToUpper());
            }
        }

        /// <summary>
        /// Looks up the uppercased topic in Connections and answers the field from the stored tick
        /// first, then from the stored minibook. An unknown field, an unknown topic, a disabled
        /// server or any exception gives an empty string.
        /// </summary>
        private string ddeServer_OnRequestData(string topic, string field)
        {
            try
            {
                if (Configuracoes.LoadDDEServer() && Connections.ContainsKey(topic.ToUpper()))
                {
                    Vellanex.Lib.Delivery.HTTP.Client.HTTPClient.Tick t = Connections[topic.ToUpper()].n4caArlld2;
                    Vellanex.Lib.Delivery.HTTP.Client.HTTPClient.Minibook m = Connections[topic.ToUpper()].TI2aHnDVQJ;

                    // Tick codes are matched first; when the tick is null or the code is not a
                    // tick code, control falls through to the book branch with the same field.
                    if (t != null)
                    {
                        // Field codes are compared case-insensitively through ToUpper.
                        if (field.ToUpper() == "ULT")
                            return t.Last.ToString(Thread.CurrentThread.CurrentCulture);
                        if (field.ToUpper() == "ABE")
                            return t.Open.ToString(Thread.CurrentThread.CurrentCulture);
                        if (field.ToUpper() == "MAX")
                            return t.High.ToString(Thread.CurrentThread.CurrentCulture);
                        if (field.ToUpper() == "MIN")
                            return t.Low.ToString(Thread.CurrentThread.CurrentCulture);
                        if (field.ToUpper() == "FEC")
                            return t.PreviousClose.ToString(Thread.CurrentThread.CurrentCulture);
                        if (field.ToUpper() == "NOM")
                            return t.Stock.ToString(Thread.CurrentThread.CurrentCulture);
                        if (field.ToUpper() == "NEG")
                            return t.OrderNumber.ToString(Thread.CurrentThread.CurrentCulture);
                        if (field.ToUpper() == "QTT")
                            return t.TotalVolume.ToString(Thread.CurrentThread.CurrentCulture);
                        if (field.ToUpper() == "QUL")
                            return t.TradeVolume.ToString(Thread.CurrentThread.CurrentCulture);
                        if (field.ToUpper() == "VFT")
                            return t.TotalFinancialVolume.ToString(Thread.CurrentThread.CurrentCulture);
                        if (field.ToUpper() == "VFU")
                            return t.TradeFinancialVolume.ToString(Thread.CurrentThread.CurrentCulture);
                        if (field.ToUpper() == "VAR")
                        {
                            double var = 0;

                            // With no positive previous close the change stays 0. Example: Last
                            // 10.5 and PreviousClose 10 give (1.05 - 1) * 100 = 5, sent as 5.00 in
                            // N2 format with the culture's decimal separator.
                            if (t.PreviousClose > 0)
                                var = ((t.Last / t.PreviousClose) - 1) * 100;

                            return var.ToString("N2", Thread.CurrentThread.CurrentCulture);
                        }
                        if (field.ToUpper() == "VAP")
                        {
                            double dif = 0;

                            // This is the absolute change, so 10.5 - 10 = 0.5 is sent as 0.50. It
                            // stays 0 when there is no positive previous close.
                            if (t.PreviousClose > 0)
                                dif = t.Last - t.PreviousClose;

                            return dif.ToString("N2", Thread.CurrentThread.CurrentCulture);
                        }
                        if (field.ToUpper() == "HOR" || field.ToUpper() == "DAT")
                        {
                            // The local timezone key is looked up once and reused by all later
                            // requests.
                            if (string.IsNullOrEmpty(TimezoneName))
                            {
                                TimezoneName = global::Vellanex.Timezone.WindowsTimeZoneInfo.GetLocalTimezoneKey();
                            }
                            DateTime time = global::Vellanex.Timezone.TimezoneHandler.ToLocal(TimezoneName, t.Timestamp);

                            // HOR returns the converted date and time, and DAT returns only its
                            // date part.
                            if (field.ToUpper() == "HOR")
                                return time.ToString(Thread.CurrentThread.CurrentCulture);
                            return (time.Date).ToString(Thread.CurrentThread.CurrentCulture);
                        }
                    }

                    if (m != null)
                    {
                        // An empty field would make Substring fail, so it is answered with an
                        // empty string before parsing.
                        if (field.Length < 1)
                            return "";

                        // Book fields are a prefix plus a one-digit level. For example, "OCP3"
                        // gives level = 3 and prefix = "OCP". If the last character is not a digit,
                        // Convert throws and the catch returns "".
                        int level = Convert.ToInt32(field.ToUpper().Substring(field.Length - 1, 1));
                        string prefix = field.ToUpper().Substring(0, field.Length - 1);
                        // The level is matched on each item's order value, not on its position in
                        // the list.
                        Vellanex.Lib.Delivery.HTTP.Client.HTTPClient.MinibookItem item = FindItem(m, level);

                        if (item != null)
                        {
                            if (prefix == "OCP")
                                return item.BestBidPrice.ToString(Thread.CurrentThread.CurrentCulture);
                            if (prefix == "OVD")
                                return item.BestAskPrice.ToString(Thread.CurrentThread.CurrentCulture);
                            if (prefix == "QOC")
                                return item.TotalQuantityBids.ToString(Thread.CurrentThread.CurrentCulture);
                            if (prefix == "QOV")
                                return item.TotalQuantityAsks.ToString(Thread.CurrentThread.CurrentCulture);
                            if (prefix == "NOC")
                                return item.NumberOfBids.ToString(Thread.CurrentThread.CurrentCulture);
                            if (prefix == "NOV")
                                return item.NumberOfAsks.ToString(Thread.CurrentThread.CurrentCulture);
                        }
                    }
                }

                return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Entry point for the static minibook event. Because the tick is null, the stored tick is
        /// left unchanged.
        /// </summary>
        public void Advise(Lib.Delivery.HTTP.Client.HTTPClient.Minibook m)
        {
            Advise(null, m);
        }

        public void Advise(Lib.Delivery.HTTP.Client.HTTPClient.Tick t)
        {
            Advise(t, null);
        }

        /// <summary>
        /// Stores the new data and advises only the items whose values differ from what was stored
        /// before. The symbol comes from the tick when there is one, otherwise from the book; with
        /// neither, nothing happens. Symbols that are not in Symbols are ignored, so data for a
        /// symbol flows only after a client has connected to its topic.
        /// </summary>
        public void Advise(Lib.Delivery.HTTP.Client.HTTPClient.Tick t, Lib.Delivery.HTTP.Client.HTTPClient.Minibook m)
        {
            if (Configuracoes.LoadDDEServer())
            {
                string ativo = "";
                if (t != null)
                    ativo = t.Stock.Trim();
                else if (m != null)
                    ativo = m.Stock.Trim();
                else
                    return;

                if (Symbols.Contains(ativo))
                {
                    Vellanex.Lib.Delivery.HTTP.Client.HTTPClient.Tick tFrom = null;
                    Vellanex.Lib.Delivery.HTTP.Client.HTTPClient.Minibook mFrom = null;

                    // The previous tick and book are read before the entry is overwritten, because
                    // every comparison below is made against them.
                    if (Connections.ContainsKey(ativo))
                    {
                        tFrom = Connections[ativo].n4caArlld2;
                        mFrom = Connections[ativo].TI2aHnDVQJ;

                        if (t != null)
                            Connections[ativo].n4caArlld2 = t;

                        if (m != null)
                        {
                            // Copies levels that exist only in the old book into the new one and
                            // pads it to five levels, so missing levels keep their last values.
                            // Those copied items are the same objects as in mFrom, so they cause
                            // no advise.
                            MergeMinibook(mFrom, m);

                            Connections[ativo].TI2aHnDVQJ = m;
                        }
                    }
                    else
                    {
                        // This is the first data for the symbol. t may be null here and stays null
                        // until a tick arrives, which ddeServer_OnRequestData checks.
                        SymbolEntry entry = new SymbolEntry();

                        entry.n4caArlld2 = t;

                        if (m != null)
                            MergeMinibook(null, m);

                        entry.TI2aHnDVQJ = m;

                        Connections.Add(ativo, entry);
                    }

                    // With no earlier tick, the comparison is against a fresh Tick carrying only
                    // Stock and Status, so every field that differs from a new Tick's value is
                    // advised.
                    if (tFrom == null)
                    {
                        tFrom = new Lib.Delivery.HTTP.Client.HTTPClient.Tick();
                        tFrom.Stock = ativo;
                        tFrom.Status = "";
                    }
                    // An empty previous book is padded to levels 1 to 5 with items that set only
                    // order, so FindItem finds every level and new values are compared against a
                    // fresh item's.
                    if (mFrom == null)
                    {
                        mFrom = new Lib.Delivery.HTTP.Client.HTTPClient.Minibook();
                        mFrom.Stock = ativo;
                        mFrom.Status = "";

                        MergeMinibook(null, mFrom);
                    }

                    if (t != null)
                    {
                        if (t.Stock != tFrom.Stock)
                            DDEServer().Advise(ativo, "NOM");
                        if (t.Last != tFrom.Last)
                            DDEServer().Advise(ativo, "ULT");
                        if (t.OrderNumber != tFrom.OrderNumber)
                            DDEServer().Advise(ativo, "NEG");
                        if (t.TotalVolume != tFrom.TotalVolume)
                            DDEServer().Advise(ativo, "QTT");
                        if (t.TotalFinancialVolume != tFrom.TotalFinancialVolume)
                            DDEServer().Advise(ativo, "VFT");
                        // HOR and DAT are both read from Timestamp, so one timestamp change
                        // advises both.
                        if (t.Timestamp != tFrom.Timestamp)
                            DDEServer().Advise(ativo, "HOR");
                        if (t.Timestamp != tFrom.Timestamp)
                            DDEServer().Advise(ativo, "DAT");
                        if (t.Open != tFrom.Open)
                            DDEServer().Advise(ativo, "ABE");
                        if (t.High != tFrom.High)
                            DDEServer().Advise(ativo, "MAX");
                        if (t.Low != tFrom.Low)
                            DDEServer().Advise(ativo, "MIN");
                        // VAR and VAP are derived from Last and PreviousClose, so they are advised
                        // when either changes.
                        if (t.Last != tFrom.Last || t.PreviousClose != tFrom.PreviousClose)
                            DDEServer().Advise(ativo, "VAR");
                        if (t.PreviousClose != tFrom.PreviousClose)
                            DDEServer().Advise(ativo, "FEC");
                        if (t.TradeVolume != tFrom.TradeVolume)
                            DDEServer().Advise(ativo, "QUL");
                        if (t.TradeFinancialVolume != tFrom.TradeFinancialVolume)
                            DDEServer().Advise(ativo, "VFU");
                        if (t.Last != tFrom.Last || t.PreviousClose != tFrom.PreviousClose)
                            DDEServer().Advise(ativo, "VAP");
                    }
                    if (m != null)
                    {
                        // Each level of the new book is compared with the level of the same order
                        // in the previous book. A level that was absent before is advised in full.
                        for (int i = 0; i < m.Items.Count; i++)
                        {
                            // An exception on one level is swallowed, so the remaining levels are
                            // still advised.
                            try
                            {
                                Vellanex.Lib.Delivery.HTTP.Client.HTTPClient.MinibookItem item = FindItem(mFrom, m.Items[i].order);                                

                                string level = m.Items[i].order.ToString();

                                if (item == null || m.Items[i].BestAskPrice != item.BestAskPrice)
                                {
                                    // Each book item is advised under two names, the plain code
                                    // plus level and the same text in single quotes, so a client
                                    // link under either form gets the update.
                                    DDEServer().Advise(ativo, "'" + "OVD" + level + "'");
                                    DDEServer().Advise(ativo, "OVD" + level);
                                }
                                if (item == null || m.Items[i].BestBidPrice != item.BestBidPrice)
                                {
                                    DDEServer().Advise(ativo, "'" + "OCP" + level + "'");
                                    DDEServer().Advise(ativo, "OCP" + level);
                                }
                                if (item == null || m.Items[i].NumberOfAsks != item.NumberOfAsks)
                                {
                                    DDEServer().Advise(ativo, "'" + "NOV" + level + "'");
                                    DDEServer().Advise(ativo, "NOV" + level);
                                }
                                if (item == null || m.Items[i].NumberOfBids != item.NumberOfBids)
                                {
                                    DDEServer().Advise(ativo, "'" + "NOC" + level + "'");
                                    DDEServer().Advise(ativo, "NOC" + level);
                                }
                                if (item == null || m.Items[i].TotalQuantityAsks != item.TotalQuantityAsks)
                                {
                                    DDEServer().Advise(ativo, "'" + "QOV" + level + "'");
                                    DDEServer().Advise(ativo, "QOV" + level);
                                }
                                if (item == null || m.Items[i].TotalQuantityBids != item.TotalQuantityBids)
                                {
                                    DDEServer().Advise(ativo, "'" + "QOC" + level + "'");
                                    DDEServer().Advise(ativo, "QOC" + level);
                                }
                            }
                            catch (Exception)
                            {
                                
                                
                            }
                        }
                    }

                }
            }
        }

        #region Aux Methods

        /// <summary>
        /// Linear search by order value that returns the first match or null. Both m and its Items
        /// must be non-null.
        /// </summary>
        private Lib.Delivery.HTTP.Client.HTTPClient.MinibookItem FindItem(Lib.Delivery.HTTP.Client.HTTPClient.Minibook m, int order)
        {
            for (int i = 0; i < m.Items.Count; i++)
            {
                if (m.Items[i].order == order)
                    return m.Items[i];
            }
            return null;
        }

        /// <summary>
        /// Gives to every level of from that it lacks, then fills gaps so that orders 1 to 5 exist.
        /// Items taken from from are added by reference at the end of to's list.
        /// </summary>
        private void MergeMinibook(Lib.Delivery.HTTP.Client.HTTPClient.Minibook from, Lib.Delivery.HTTP.Client.HTTPClient.Minibook to)
        {
            if (to == null)
                return;
            if (to.Items == null)
                to.Items = new List<Lib.Delivery.HTTP.Client.HTTPClient.MinibookItem>();
            if (from != null)
            {
                for (int i = 0; i < from.Items.Count; i++)
                {
                    Lib.Delivery.HTTP.Client.HTTPClient.MinibookItem item = FindItem(to, from.Items[i].order);
                    if (item == null)
                    {
                        to.Items.Add(from.Items[i]);
                    }
                }
            }

            //Garante os 5 níveis no minibook..
            if (to.Items.Count < 5)
            {
                // Each missing order i is inserted at index i - 1. Example: orders 1 and 3 lead to
                // inserting 2 at index 1, then 4 at index 3 and 5 at index 4, ending with 1 to 5
                // in order. The loop is skipped when five or more items already exist.
                for (int i = 1; i < 6; i++)
                {
                    bool faltando = true;
                    for (int x = 0; x < to.Items.Count; x++)
                    {
                        if (to.Items[x].order == i)
                        {
                            faltando = false;
                        }
                    }

                    if (faltando)
                    {
                        to.Items.Insert(i - 1, new global::Vellanex.Lib.Delivery.HTTP.Client.HTTPClient.MinibookItem() { order = i });
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
