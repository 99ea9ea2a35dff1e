// Stand-in for the maker's client library Vellanex.Lib.Delivery.HTTP.Client, which cannot be had:
// real HTTP to HTTPClient.URL (the delivery server replacement in stubs/DeliveryServer).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Vellanex.Lib.Delivery.HTTP.Client
{
    public static class HTTPClient
    {
        public static string URL;
        public static bool IsDebugMode;
        public static string DebugFileName;
        public static bool IsSSE;
        public static string lastLogin;
        public static bool IsRunning { get { return running; } }

        const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly object logLock = new object();
        static string session;
        static volatile bool running;
        static Thread reader;
        static HttpWebRequest streamRequest;
        static readonly ManualResetEvent stopped = new ManualResetEvent(false);

        public enum TickType { Trade, Clock, Heartbeat, Ultimo }
        public enum RealtimeConnectionStatus { ok, notfound, denied }
        public enum RegisterStatus { StartingFeed, AlreadyRunning, Error }
        public enum StatusRegisterMinibook { Ok, MaximumQuantityOfSymbols, Error }

        public delegate void TickDelegate(Tick tick);
        public delegate void MinibookDelegate(Minibook minibook);
        public delegate void RealtimeStatusChangeDelegate(RealtimeConnectionStatus status, HttpStatusCode statusCode, string message);

        public static event TickDelegate OnTick;
        public static event MinibookDelegate OnMinibook;
        public static event RealtimeStatusChangeDelegate OnStatusChange;

        public class Tick
        {
            public string Stock;
            public TickType Type;
            public string Status;
            public DateTime Timestamp;
            public uint OrderNumber;
            public uint PreviousOrderNumber;
            public float Last;
            public float Open;
            public float High;
            public float Low;
            public float PreviousClose;
            public uint TradeVolume;
            public long TotalVolume;
            public double TradeFinancialVolume;
            public double TotalFinancialVolume;
        }

        public class Bar
        {
            public DateTime Date;
            public decimal Open;
            public decimal High;
            public decimal Low;
            public decimal Close;
            public decimal Volume;
            public decimal FinVolume;
            public long Trades;
            public string Status;
        }

        public class MinibookItem
        {
            public int order;
            public float BestBidPrice;
            public float BestAskPrice;
            public long TotalQuantityBids;
            public long TotalQuantityAsks;
            public int NumberOfBids;
            public int NumberOfAsks;
        }

        public class Minibook
        {
            public string Stock;
            public string Status;
            public List<MinibookItem> Items;
        }

        /// <summary>One row of the server's symbol list.</summary>
        public class Symbol
        {
            public string Ativo;
            public string Nome;
            public string Bolsa;
            public string Mercado;
            public bool? PorMil;
            public string Grupo;
        }

        /// <summary>The server's current version.</summary>
        public class VersionInfo
        {
            public string Number;
            public bool Mandatory;
            public string SetupFile;
        }

        /// <summary>True when the server accepts user and password (sets lastLogin); false when it refuses them;
        /// throws WebException when it cannot be reached.</summary>
        public static bool Login(string user, string password)
        {
            string[] answer;
            string query = "/login?user=" + Uri.EscapeDataString(user) + "&password=";
            try { answer = Get(query + Uri.EscapeDataString(password), query + "***").Split('\n'); }
            catch (WebException e) when (Code(e) == HttpStatusCode.Unauthorized) { return false; }
            session = answer[0].Trim();
            lastLogin = user + " em " + DateTime.ParseExact(answer[1].Trim(), TimeFormat, Inv).ToString("dd/MM/yyyy HH:mm:ss") + " (UTC)";
            return true;
        }

        public static List<Symbol> GetSymbols()
        {
            return Lines(Get("/symbols")).Select(f => new Symbol
            {
                Ativo = f[0], Nome = f[1], Bolsa = f[2], Mercado = f[3], Grupo = f[5],
                PorMil = f[4] == "" ? (bool?)null : f[4] == "1"
            }).ToList();
        }

        public static VersionInfo GetVersion()
        {
            string[] f = Lines(Get("/version"))[0];
            return new VersionInfo { Number = f[0], Mandatory = f[1] == "1", SetupFile = f[2] };
        }

        /// <summary>Downloads the setup file into the folder; returns its full path.</summary>
        public static string DownloadSetup(string folder)
        {
            string path = Path.Combine(folder, GetVersion().SetupFile);
            Log("GET /setup");
            using (var client = new WebClient()) client.DownloadFile(URL + "/setup", path);
            return path;
        }

        /// <summary>Bars of the range, newest first. mode and adjusted are passed along; the server has no use for them.</summary>
        public static List<Bar> GetHistory(string symbol, DateTime start, DateTime end, int interval, int mode, bool adjusted)
        {
            string answer = Get("/history?symbol=" + Uri.EscapeDataString(symbol) + "&interval=" + interval
                + "&start=" + start.ToString("s", Inv) + "&end=" + end.ToString("s", Inv) + "&mode=" + mode + "&adjusted=" + adjusted);
            return Lines(answer).Select(f => new Bar
            {
                Date = DateTime.SpecifyKind(DateTime.ParseExact(f[0], TimeFormat, Inv), DateTimeKind.Utc),
                Open = decimal.Parse(f[1], Inv), High = decimal.Parse(f[2], Inv), Low = decimal.Parse(f[3], Inv),
                Close = decimal.Parse(f[4], Inv), Volume = decimal.Parse(f[5], Inv), FinVolume = decimal.Parse(f[6], Inv),
                Trades = long.Parse(f[7], Inv), Status = f[8]
            }).ToList();
        }

        public static RegisterStatus RegisterOrder(string symbol)
        {
            RegisterStatus status;
            return Enum.TryParse(Session("/register", symbol, ""), out status) ? status : RegisterStatus.Error;
        }

        public static StatusRegisterMinibook RegisterMinibook(string symbol) { return MinibookCall(symbol, "register"); }

        public static StatusRegisterMinibook UnregisterMinibook(string symbol) { return MinibookCall(symbol, "unregister"); }

        /// <summary>Starts the background thread reading the realtime stream (reconnects after a drop).</summary>
        public static void StartRealtime()
        {
            if (running) return;
            running = true;
            stopped.Reset();
            reader = new Thread(ReadStream) { IsBackground = true, Name = "HTTPClient realtime" };
            reader.Start();
        }

        public static void StopRealtime()
        {
            running = false;
            stopped.Set();
            HttpWebRequest request = streamRequest;
            if (request != null) request.Abort();
            if (reader != null && reader != Thread.CurrentThread) reader.Join(5000);
        }

        static StatusRegisterMinibook MinibookCall(string symbol, string op)
        {
            StatusRegisterMinibook status;
            return Enum.TryParse(Session("/minibook", symbol, "&op=" + op), out status) ? status : StatusRegisterMinibook.Error;
        }

        /// <summary>A call on behalf of the session; the server's refusal (HTTP error) comes back as its status text.</summary>
        static string Session(string path, string symbol, string extra)
        {
            try { return Get(path + "?session=" + session + "&symbol=" + Uri.EscapeDataString(symbol) + extra).Trim(); }
            catch (WebException e) when (e.Response != null) { return e.Message; }
        }

        static HttpStatusCode Code(WebException e)
        {
            var response = e.Response as HttpWebResponse;
            return response == null ? 0 : response.StatusCode;
        }

        /// <summary>GET of URL + pathAndQuery (logged as logged, which hides the password).</summary>
        static string Get(string pathAndQuery, string logged = null)
        {
            Log("GET " + (logged ?? pathAndQuery));
            using (var client = new WebClient { Encoding = Encoding.UTF8 }) return client.DownloadString(URL + pathAndQuery);
        }

        static List<string[]> Lines(string text)
        {
            return text.Split('\n').Where(l => l.Trim() != "").Select(l => l.Trim().Split(';')).ToList();
        }

        static void Log(string text)
        {
            if (!IsDebugMode || string.IsNullOrEmpty(DebugFileName)) return;
            lock (logLock) File.AppendAllText(DebugFileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + text + Environment.NewLine);
        }

        /// <summary>Reads the stream until StopRealtime; raises OnStatusChange when the state changes, waits 2 s before reconnecting.</summary>
        static void ReadStream()
        {
            RealtimeConnectionStatus? last = null;
            Func<bool> current = () => running && reader == Thread.CurrentThread;
            Action<RealtimeConnectionStatus, HttpStatusCode, string> status = (s, code, message) =>
            {
                if (last != s && current() && OnStatusChange != null) OnStatusChange(s, code, message);
                last = s;
            };
            while (current())
            {
                try
                {
                    string query = "/stream?session=" + session + (IsSSE ? "&sse=1" : "");
                    Log("GET " + query);
                    var request = (HttpWebRequest)WebRequest.Create(URL + query);
                    request.ReadWriteTimeout = 15000;
                    streamRequest = request;
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var lines = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        status(RealtimeConnectionStatus.ok, response.StatusCode, "");
                        string line;
                        while (current() && (line = lines.ReadLine()) != null)
                        {
                            Log(line);
                            if (IsSSE && !line.StartsWith("data:")) continue;
                            try { Dispatch((IsSSE ? line.Substring(5) : line).Trim()); }
                            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) { Log("linha ignorada: " + e.Message); }
                        }
                    }
                }
                catch (WebException e) when (Code(e) == HttpStatusCode.Unauthorized || Code(e) == HttpStatusCode.Forbidden)
                {
                    status(RealtimeConnectionStatus.denied, Code(e), e.Message);
                    if (current()) running = false;
                    break;
                }
                catch (Exception e)
                {
                    var web = e as WebException;
                    status(RealtimeConnectionStatus.notfound, web == null ? 0 : Code(web), e.Message);
                }
                stopped.WaitOne(2000);
            }
        }

        /// <summary>Raises OnTick for a T;... line and OnMinibook for a B;... line.</summary>
        static void Dispatch(string line)
        {
            string[] f = line.Split(';');
            if (f[0] == "T" && f.Length >= 16 && OnTick != null)
            {
                OnTick(new Tick
                {
                    Stock = f[1], OrderNumber = uint.Parse(f[2], Inv), PreviousOrderNumber = uint.Parse(f[3], Inv),
                    Last = float.Parse(f[4], Inv), TradeVolume = uint.Parse(f[5], Inv), TotalVolume = long.Parse(f[6], Inv),
                    TradeFinancialVolume = double.Parse(f[7], Inv), TotalFinancialVolume = double.Parse(f[8], Inv),
                    Open = float.Parse(f[9], Inv), High = float.Parse(f[10], Inv), Low = float.Parse(f[11], Inv),
                    PreviousClose = float.Parse(f[12], Inv), Status = f[13],
                    Type = f[14] == "" ? TickType.Trade : (TickType)Enum.Parse(typeof(TickType), f[14]),
                    Timestamp = DateTime.Parse(f[15], Inv, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal)
                });
            }
            else if (f[0] == "B" && f.Length >= 3 && OnMinibook != null)
            {
                OnMinibook(new Minibook
                {
                    Stock = f[1], Status = f[2],
                    Items = f.Skip(3).Select(level => level.Split(',')).Select(v => new MinibookItem
                    {
                        order = int.Parse(v[0], Inv), BestBidPrice = float.Parse(v[1], Inv), BestAskPrice = float.Parse(v[2], Inv),
                        TotalQuantityBids = long.Parse(v[3], Inv), TotalQuantityAsks = long.Parse(v[4], Inv),
                        NumberOfBids = int.Parse(v[5], Inv), NumberOfAsks = int.Parse(v[6], Inv)
                    }).ToList()
                });
            }
        }
    }
}
