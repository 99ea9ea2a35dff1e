/*
 * Answers history requests raised by HyperServer: Attach stores the shared bridge and subscribes
 * HandleRequestHistory. That handler pauses the symbol's feed, logs the request and hands its
 * arguments to a thread-pool worker. The worker, ProcessRequestCallback, unpacks them and runs
 * ProcessRequest. ProcessRequest builds a HistoryRequest, fills Bars through LoadBars, filters and
 * converts the bars to MSAHISTORYDATA, and sends them with HyperServer.HandleHistory. The worker
 * then calls bridge.ResumeSymbol, either after sending or from its exception handler.
 */
using System;
using System.Data;
using System.Threading;
using System.Collections.Generic;
using Vellanex.EvleLin;
using Vellanex.EvleLin.Log;
using Vellanex.Lib.Delivery.HTTP.Client;
using Vellanex.Timezone;

namespace HistoryFeed
{
    class HistoryRequest
    {
        /// <summary>
        /// Assigned in Attach before the handler is subscribed, then read by every queued worker.
        /// </summary>
        private static MetaStockRealtime.RealtimeBridge bridge;
        
        public int RequestId;
        public string Symbol;
        public double StartDate;
        public double EndDate;
        /// <summary>
        /// Carries the request's AdjType argument unchanged to the loader.
        /// </summary>
        public int Periodicity;

        /// <summary>
        /// Filled by LoadBars; ProcessRequest walks it in list order and takes index 0 as the
        /// resume point.
        /// </summary>
        public List<HTTPClient.Bar> Bars;
        
        public static void Attach(MetaStockRealtime.RealtimeBridge realtimeBridge)
        {
            bridge = realtimeBridge;
            // The handler is subscribed only when the server has already started; otherwise Attach
            // stores the bridge but no history request reaches this class.
            if (HyperServer.Started())
            {
                HyperServer.OnRequestHistory += HandleRequestHistory;
            }
        }

        private static void HandleRequestHistory(int requestId, string Ativo, int AdjType, double DateStart, double DateEnd)
        {
            DateTime dtRecebimento = DateTime.Now;
            
            // The feed is paused here, before queuing the work, and ProcessRequest resumes it as
            // its last step once the bars are sent (ProcessRequestCallback, when it fails).
            bridge.Feeder.PauseFeed(Ativo);

            StatusManager.Instance.RegisterLine(Grupo.Log, Modulo.MetaStockAdvisor, "Requisição: " + Ativo + " " + DateTime.FromOADate(DateStart).ToShortDateString() + " até " + DateTime.FromOADate(DateEnd).ToShortDateString());
            
            // Arguments travel as an object array whose order must match the unpacking in
            // ProcessRequestCallback; the receipt time rides along so the elapsed time logged
            // later includes the time spent queued.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessRequestCallback), new object[] { requestId, Ativo, AdjType, DateStart, DateEnd, dtRecebimento });
        }

        private static void ProcessRequest(int requestId, string Ativo, int AdjType, double DateStart, double DateEnd, DateTime dtRecebimento)
        {
            HistoryRequest request = new HistoryRequest();
                    request.RequestId = requestId;
                    request.Symbol = Ativo;
                    request.StartDate = DateStart;
                    request.EndDate = DateEnd;
                    request.Periodicity = AdjType;

                    request.LoadBars();


                    List<HyperServer.MSAHISTORYDATA> arBars = new List<HyperServer.MSAHISTORYDATA>();

                    DateTime Atual = DateTime.FromOADate(DateStart);
                    if (request.Bars.Count > 0)
                    {
                        Boolean UseAfterMarket = Configuracoes.LoadUseAfterMarket();
                        if (!UseAfterMarket)
                        {
                            // Iterates backwards so RemoveAt does not shift indexes still to be
                            // visited; bars whose Status contains "A" are dropped when the
                            // after-market setting is off.
                            for (int i = request.Bars.Count - 1; i >= 0; i--)
                            {
                                if (request.Bars[i].Status.Contains("A"))
                                {
                                    request.Bars.RemoveAt(i);
                                }
                            }
                        }

                        //já com o afteer removido dos dados.
                        int t = 0;

                        // Starts at the first bar, or at MinValue when filtering emptied the list,
                        // which makes the loop below run zero times.
                        DateTime barDate = (request.Bars.Count > 0) ? DateTime.FromOADate(request.Bars[t].Date.ToOADate()) : DateTime.MinValue;

                        
                        WSDataSet.SimbolosRow dr = SymbolCatalog.SymbolStore.Simbolos.FindByAtivo(Ativo);
                        bool index = (dr != null && dr.Mercado.ToUpper().Contains("NDICE"));
                        // Financial volume is used only for symbols whose market contains "NDICE"
                        // when the configured index volume type is "vft"; index symbols and those
                        // flagged PorMil get volumes divided by 1000.
                        bool fin = (index && Configuracoes.LoadIndexVolumeType().Equals("vft", StringComparison.CurrentCultureIgnoreCase));
                        bool porMil = (index || (dr != null && !dr.IsPorMilNull() && dr.PorMil));
                        int divideFactor = (porMil) ? 1000 : 1; 

                        // Emits bars in list order while each date is later than the requested
                        // start, stopping at the first bar on or before it or at the end of the
                        // list; with a start of day 10 and bars dated 12, 11, 10, 9, only the
                        // first two are sent.
                        while (barDate > Atual)
                        {
                            HyperServer.MSAHISTORYDATA tmpBar = new HyperServer.MSAHISTORYDATA();
                            tmpBar.DT = HyperServer.ConvertDateTimeForHistory(barDate);
                            tmpBar.High = Convert.ToDouble(request.Bars[t].High);
                            tmpBar.Low = Convert.ToDouble(request.Bars[t].Low);
                            tmpBar.Open = Convert.ToDouble(request.Bars[t].Open);
                            tmpBar.Close = Convert.ToDouble(request.Bars[t].Close);
                            try
                            {
                                decimal vol = 0;
                                if(fin){
                                    vol = request.Bars[t].FinVolume;
                                }else{
                                    vol = request.Bars[t].Volume;
                                }

                                if (vol < 0)
                                {
                                    tmpBar.Volume = 0;
                                }
                                else
                                {
                                    // Convert.ToUInt32 rounds the decimal quotient, so a volume of
                                    // 2,500,400 with the 1000 divisor becomes 2500; a quotient
                                    // above UInt32.MaxValue throws, and the empty catch leaves
                                    // Volume as it was.
                                    tmpBar.Volume = Convert.ToUInt32(vol / divideFactor);    
                                }
                            }
                            catch
                            {
                            }
                            tmpBar.OpenInt = 0;

                            arBars.Add(tmpBar);
                            t++;
                            if (t < request.Bars.Count)
                            {
                                barDate = DateTime.FromOADate(request.Bars[t].Date.ToOADate());
                            }
                            else
                            {
                                barDate = DateTime.MinValue;
                            }
                            if (!(barDate > Atual))
                            {
                                Console.WriteLine("1");
                            }
                        }
                        //end while
                    }
                    HyperServer.MSAHISTORYDATA[] hist = arBars.ToArray();
                    // Measured from receipt in the event handler, so the logged time covers
                    // queueing, loading and conversion.
                    TimeSpan tsProcessado = DateTime.Now - dtRecebimento;

                    // A non-zero result is logged as critical, but the symbol is resumed either
                    // way.
                    int Result = HyperServer.HandleHistory(request.RequestId, hist, hist.Length);

                    if (Result != 0)
                    {
                        StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, Ativo + " - Erro ao enviar para o metastock");
                    }
                    else
                    {
                        StatusManager.Instance.RegisterLine(Grupo.Log, Modulo.MetaStockAdvisor, "Resposta: " + Ativo + " " + DateTime.FromOADate(DateStart).ToShortDateString() + " até " + DateTime.FromOADate(DateEnd).ToShortDateString() + ", em " + tsProcessado.TotalSeconds.ToString() + "  segundos");
                    }

                    // Resume point used when no bars remain: MinValue passed through
                    // TimezoneHandler.ToUTC with the server's timezone name, with zero trades.
                    DateTime resumeTime = TimezoneHandler.ToUTC(HyperServer.TimezoneName, DateTime.MinValue);
                    long trades = 0;
                    if (request.Bars.Count > 0)
                    {
                        // The first bar left after filtering supplies the date and trade count the
                        // feed resumes from.
                        resumeTime = request.Bars[0].Date;
                        trades = request.Bars[0].Trades;
                    }

                    bridge.ResumeSymbol(Ativo, resumeTime, trades);

        }

        public void LoadBars()
        {
            List<HTTPClient.Bar> bars = null;
            DateTime DTStart = DateTime.FromOADate(StartDate);
            DateTime DTEnd = DateTime.FromOADate(EndDate);
            try
            {
                // Apostrophes are doubled so the symbol stays a valid DataTable filter, and a null
                // Symbol searches for an empty name; the loader is told whether the symbol exists
                // in the catalog.
                DataRow[] feedData = SymbolCatalog.SymbolStore.Simbolos.Select("Ativo='" + (Symbol ?? "").Replace("'", "''") + "'");
                Boolean feedFound = (feedData != null && feedData.Length > 0);

                BarLoading.BarLoader loader = new BarLoading.BarLoader();
                bars = loader.LoadBars(Symbol, DTStart, DTEnd, Periodicity, feedFound);
            }
            catch (Exception error)
            {
                // On any failure Bars becomes an empty list, so ProcessRequest sends zero bars
                // instead of failing; if the loader itself returns null, Bars is null and
                // ProcessRequest throws into ProcessRequestCallback's handler.
                bars = new List<HTTPClient.Bar>();

                StatusManager.Instance.RegisterLine(Grupo.Error, Modulo.MetaStockAdvisor, Symbol + " Erro ao informar (" + DTStart.ToString() + " -> " + DTEnd.ToString() + "): " + error.ToString() + " -> " + error.Message);
            }
            finally
            {
                Bars = bars;
            }
        }

        private static void ProcessRequestCallback(object state)
        {
            object[] args = (object[])state;
            // Unpacked in the same order HandleRequestHistory packed them.
            int requestId = Convert.ToInt32(args[0]);
            string Ativo = args[1].ToString();
            int AdjType = Convert.ToInt32(args[2]);
            double DateStart = Convert.ToDouble(args[3]);
            double DateEnd = Convert.ToDouble(args[4]);
            DateTime dtRecebimento = Convert.ToDateTime(args[5]);
            try
            {
                ProcessRequest(requestId, Ativo, AdjType, DateStart, DateEnd, dtRecebimento);
            }
            catch (Exception error)
            {
                StatusManager.Instance.RegisterLine(Grupo.Error, Modulo.MetaStockAdvisor, Ativo + " Erro ao processar histórico: " + error.Message);
                // Resumes the feed paused by HandleRequestHistory even on failure, with MinValue
                // and zero trades as the resume point.
                bridge.ResumeSymbol(Ativo, DateTime.MinValue, 0);
            }
        }
    }
}
