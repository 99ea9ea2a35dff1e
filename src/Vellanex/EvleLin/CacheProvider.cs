using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Vellanex.Lib.Delivery.HTTP.Client;

namespace Vellanex.EvleLin
{
    /// <summary>How many bars a cache holds and the dates of its oldest and newest.</summary>
    internal class CacheResponse
    {
        public int Bars;
        public DateTime Start;
        public DateTime End;
    }

    /// <summary>
    /// Bars of one symbol and interval kept in a text file in the folder, newest first, one bar a
    /// line: date;open;high;low;close;volume;financial volume;trades;status.
    /// </summary>
    internal class CacheProvider
    {
        private readonly string dir;

        public CacheProvider(string dir)
        {
            this.dir = dir;
        }

        private string FileName(string symbol, int interval)
        {
            return Path.Combine(dir, symbol + "_" + interval + ".txt");
        }

        public List<HTTPClient.Bar> Load(string symbol, int interval)
        {
            List<HTTPClient.Bar> bars = new List<HTTPClient.Bar>();
            if (!File.Exists(FileName(symbol, interval)))
                return bars;
            foreach (string line in File.ReadAllLines(FileName(symbol, interval)))
            {
                string[] f = line.Split(';');
                bars.Add(new HTTPClient.Bar
                {
                    Date = DateTime.ParseExact(f[0], "s", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal),
                    Open = decimal.Parse(f[1], CultureInfo.InvariantCulture),
                    High = decimal.Parse(f[2], CultureInfo.InvariantCulture),
                    Low = decimal.Parse(f[3], CultureInfo.InvariantCulture),
                    Close = decimal.Parse(f[4], CultureInfo.InvariantCulture),
                    Volume = decimal.Parse(f[5], CultureInfo.InvariantCulture),
                    FinVolume = decimal.Parse(f[6], CultureInfo.InvariantCulture),
                    Trades = long.Parse(f[7], CultureInfo.InvariantCulture),
                    Status = f[8]
                });
            }
            return bars;
        }

        public CacheResponse GetBoundaries(List<HTTPClient.Bar> bars)
        {
            CacheResponse response = new CacheResponse { Bars = bars.Count };
            if (bars.Count > 0)
            {
                response.Start = bars[bars.Count - 1].Date;
                response.End = bars[0].Date;
            }
            return response;
        }

        /// <summary>
        /// Adds the fetched bars to the cached ones (a fetched bar replaces the cached bar of the same
        /// date), sorts newest first and saves the file when anything was fetched.
        /// </summary>
        public void Merge(List<HTTPClient.Bar> left, List<HTTPClient.Bar> right, List<HTTPClient.Bar> bars, string symbol, int interval)
        {
            if (left.Count + right.Count == 0)
                return;
            Dictionary<DateTime, HTTPClient.Bar> byDate = new Dictionary<DateTime, HTTPClient.Bar>();
            foreach (HTTPClient.Bar bar in bars)
                byDate[bar.Date] = bar;
            foreach (HTTPClient.Bar bar in left)
                byDate[bar.Date] = bar;
            foreach (HTTPClient.Bar bar in right)
                byDate[bar.Date] = bar;
            bars.Clear();
            bars.AddRange(byDate.Values);
            bars.Sort((a, b) => b.Date.CompareTo(a.Date));
            File.WriteAllLines(FileName(symbol, interval), bars.ConvertAll(b => string.Join(";", b.Date.ToString("s", CultureInfo.InvariantCulture),
                b.Open.ToString(CultureInfo.InvariantCulture), b.High.ToString(CultureInfo.InvariantCulture), b.Low.ToString(CultureInfo.InvariantCulture),
                b.Close.ToString(CultureInfo.InvariantCulture), b.Volume.ToString(CultureInfo.InvariantCulture), b.FinVolume.ToString(CultureInfo.InvariantCulture),
                b.Trades.ToString(CultureInfo.InvariantCulture), b.Status)));
        }

        /// <summary>Drops the bars dated before start or after end.</summary>
        public void OuterCrop(List<HTTPClient.Bar> bars, DateTime start, DateTime end)
        {
            bars.RemoveAll(b => b.Date < start || b.Date > end);
        }
    }
}
