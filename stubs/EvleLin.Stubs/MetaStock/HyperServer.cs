// Stand-in for MetaStock's data-server interface (HyperServer), which cannot run here: a loopback port
// (EVLELIN_HYPERSERVER_PORT, default 7501) where a person plays MetaStock with text lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Vellanex.Timezone;

namespace Vellanex.EvleLin
{
    public static class HyperServer
    {
        public struct MSAREALTIMEDATA
        {
            public double DT;
            public double Last;
            public uint TradeVolume;
            public double PreviousClose;
            public double Open;
            public double High;
            public double Low;
            public uint TotalVolume;
        }

        public struct MSAHISTORYDATA
        {
            public double DT;
            public double Open;
            public double High;
            public double Low;
            public double Close;
            public uint Volume;
            public uint OpenInt;
        }

        public delegate void RequestHistoryDelegate(int requestId, string symbol, int periodicity, double dateStart, double dateEnd);
        public delegate void SymbolDelegate(string symbol);

        public static event RequestHistoryDelegate OnRequestHistory;
        public static event SymbolDelegate OnRequestTicks;
        public static event SymbolDelegate OnCancelTicks;

        /// <summary>The exchange's time zone: env EVLELIN_TIMEZONE, else the machine's.</summary>
        public static string TimezoneName = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("EVLELIN_TIMEZONE"))
            ? WindowsTimeZoneInfo.GetLocalTimezoneKey() : Environment.GetEnvironmentVariable("EVLELIN_TIMEZONE");

        private const string Usage = "comandos: history SIMBOLO aaaa-mm-dd aaaa-mm-dd INTERVALO | ticks SIMBOLO | cancel SIMBOLO";
        private static TcpListener listener;
        private static Control context;
        private static readonly List<StreamWriter> players = new List<StreamWriter>();
        private static int lastRequestId;

        /// <summary>Listens on the port. A later call starts a new session: it forgets the earlier listeners and listens anew.</summary>
        public static void Start()
        {
            OnRequestHistory = null;
            OnRequestTicks = null;
            OnCancelTicks = null;
            // A control of Start's thread: Mono's WindowsFormsSynchronizationContext posts to the first UI thread of the process.
            context = null;
            if (SynchronizationContext.Current != null)
            {
                context = new Control();
                context.CreateControl();
            }
            if (listener != null)
                listener.Stop();
            listener = null;
            string port = Environment.GetEnvironmentVariable("EVLELIN_HYPERSERVER_PORT");
            TcpListener l = new TcpListener(IPAddress.Loopback, string.IsNullOrEmpty(port) ? 7501 : int.Parse(port));
            try
            {
                l.Start();
            }
            catch (SocketException)
            {
                return;
            }
            listener = l;
            new Thread(() => Accept(l)) { IsBackground = true }.Start();
        }

        public static bool Started()
        {
            return listener != null;
        }

        public static int HandleTick(string symbol, ref MSAREALTIMEDATA data)
        {
            Send(null, string.Format(CultureInfo.InvariantCulture, "tick {0} {1:yyyy-MM-dd HH:mm:ss} ultimo={2:0.####} volume={3} total={4} abertura={5:0.####} maxima={6:0.####} minima={7:0.####} anterior={8:0.####}",
                symbol, DateTime.FromOADate(data.DT), data.Last, data.TradeVolume, data.TotalVolume, data.Open, data.High, data.Low, data.PreviousClose));
            return 0;
        }

        /// <summary>One line per bar tagged with the request id, then "end id count".</summary>
        public static int HandleHistory(int requestId, MSAHISTORYDATA[] bars, int count)
        {
            for (int i = 0; i < count; i++)
                Send(null, string.Format(CultureInfo.InvariantCulture, "history {0} {1:yyyy-MM-dd HH:mm} abertura={2:0.####} maxima={3:0.####} minima={4:0.####} fechamento={5:0.####} volume={6}",
                    requestId, DateTime.FromOADate(bars[i].DT), bars[i].Open, bars[i].High, bars[i].Low, bars[i].Close, bars[i].Volume));
            Send(null, "end " + requestId + " " + count);
            return 0;
        }

        public static double ConvertDateTimeForHistory(DateTime date)
        {
            return GetLocalDate(date).ToOADate();
        }

        public static double ConvertDateTimeForRealtime(DateTime utc)
        {
            return GetLocalDate(utc).ToOADate();
        }

        /// <summary>Server UTC time to local time in TimezoneName.</summary>
        public static DateTime GetLocalDate(DateTime utc)
        {
            return TimezoneHandler.ToLocal(TimezoneName, utc);
        }

        private static void Accept(TcpListener l)
        {
            try
            {
                while (true)
                {
                    TcpClient client = l.AcceptTcpClient();
                    new Thread(() => Play(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        /// <summary>Reads one player's command lines until it disconnects.</summary>
        private static void Play(TcpClient client)
        {
            StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            lock (players)
                players.Add(writer);
            Send(writer, Usage);
            try
            {
                StreamReader reader = new StreamReader(client.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                    Command(writer, line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (IOException)
            {
            }
            lock (players)
                players.Remove(writer);
            client.Close();
        }

        private static void Command(StreamWriter writer, string[] p)
        {
            string command = p.Length > 0 ? p[0].ToLowerInvariant() : "";
            string symbol = p.Length > 1 ? p[1].ToUpperInvariant() : "";
            DateTime start, end;
            int interval;
            if (command == "history" && p.Length == 5 && DateTime.TryParseExact(p[2], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
                && DateTime.TryParseExact(p[3], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out end) && int.TryParse(p[4], out interval))
            {
                int id = Interlocked.Increment(ref lastRequestId);
                Send(writer, "request " + id + " " + symbol);
                // The end date counts whole.
                Raise(() => { if (OnRequestHistory != null) OnRequestHistory(id, symbol, interval, start.ToOADate(), end.AddDays(1).AddSeconds(-1).ToOADate()); });
            }
            else if (command == "ticks" && p.Length == 2)
            {
                Send(writer, "ok ticks " + symbol);
                Raise(() => { if (OnRequestTicks != null) OnRequestTicks(symbol); });
            }
            else if (command == "cancel" && p.Length == 2)
            {
                Send(writer, "ok cancel " + symbol);
                Raise(() => { if (OnCancelTicks != null) OnCancelTicks(symbol); });
            }
            else if (p.Length > 0)
            {
                Send(writer, Usage);
            }
        }

        /// <summary>Runs the event on the thread that called Start, or here when it had no message loop.</summary>
        private static void Raise(Action raise)
        {
            if (context != null)
                context.BeginInvoke(raise);
            else
                raise();
        }

        /// <summary>Writes a line to one player, or to every player when none is given.</summary>
        private static void Send(StreamWriter to, string line)
        {
            lock (players)
            {
                foreach (StreamWriter writer in players.ToArray())
                {
                    if (to != null && writer != to)
                        continue;
                    try
                    {
                        writer.WriteLine(line);
                    }
                    catch (Exception)
                    {
                        players.Remove(writer);
                    }
                }
            }
        }
    }
}
