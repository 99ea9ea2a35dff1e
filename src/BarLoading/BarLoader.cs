/*
 * Builds the bar series for one symbol and interval from the local cache, fetching from the server
 * only the history missing around it. LoadBars reads the cached bars and their boundaries and may
 * download a left and a right segment. It hands both segments to Merge, then crops the bars to the
 * requested range. Any exception is logged to the status manager and yields an empty list.
 */
namespace BarLoading
{
    using System;
    using System.Collections.Generic;
    using Vellanex.Lib.Delivery.HTTP.Client;
    using Vellanex.EvleLin;
    using Vellanex.EvleLin.LoginState;
    using Vellanex.EvleLin.Log;
    using System.Runtime.CompilerServices;
    
    internal class BarLoader
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<HTTPClient.Bar> LoadBars(string symbol, DateTime start, DateTime end, int interval, bool fetchRemote)
        {
            try
            {
                CacheProvider cacheProvider = new CacheProvider(Configuracoes.CacheDir());
                List<HTTPClient.Bar> bars = cacheProvider.Load(symbol, interval);
                List<HTTPClient.Bar> leftBars = new List<HTTPClient.Bar>();
                List<HTTPClient.Bar> rightBars = new List<HTTPClient.Bar>();
                CacheResponse cacheResponse = cacheProvider.GetBoundaries(bars);
                // With auto-login on, or fetchRemote false, both fetch lists stay empty and the
                // result is the cache alone, cropped.
                if (!LoginState2.GetInstance().GetAutoLogin())
                {
                    if (fetchRemote)
                    {
                        if (cacheResponse.Bars > 0)
                        {
                            if (cacheResponse.Start > start)
                            {
                                leftBars = new List<HTTPClient.Bar>(HTTPClient.GetHistory(symbol, start, cacheResponse.Start, interval, 0, true));
                            }

                            // Example: a request for 09:00–17:00 against a cache covering
                            // 10:00–16:00 fetches 09:00–10:00 on the left and from bars[1].Date to
                            // 17:00 on the right; with a single cached bar, the right fetch starts
                            // at the cache end.
                            DateTime rightStart = cacheResponse.End;

                            if (cacheResponse.Bars > 1)
                            {
                                rightStart = bars[1].Date; 
                            }

                            if (cacheResponse.End < end)
                            {
                                rightBars = new List<HTTPClient.Bar>(HTTPClient.GetHistory(symbol, rightStart, end, interval, 0, true));
                            }
                            else
                            {
                                // When the cache already reaches end, the right fetch stops at the
                                // cache end and passes 2 instead of 0 as the fifth argument.
                                rightBars = new List<HTTPClient.Bar>(HTTPClient.GetHistory(symbol, rightStart, cacheResponse.End, interval, 2, true));
                            }
                        }
                        else
                        {
                            // Empty cache: the whole requested range is fetched into leftBars.
                            leftBars = new List<HTTPClient.Bar>(HTTPClient.GetHistory(symbol, start, end, interval, 0, true));
                        }
                    }
                }

                cacheProvider.Merge(leftBars, rightBars, bars, symbol, interval);
                cacheProvider.OuterCrop(bars, start, end);

                return bars;
            }
            catch (Exception error)
            {
                StatusManager.Instance.RegisterLine(Grupo.Error, Modulo.MetaStockAdvisor, symbol + " Erro ao carregar barras: " + error.Message);
                return new List<HTTPClient.Bar>();
            }
        }
    }
}
