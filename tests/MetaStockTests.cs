/*
 * Runs the MetaStock realtime bridge end to end, and some of its parts on their own. The shared
 * fixture first snapshots two HKCU trees. It then points XDG_DATA_HOME at a temp folder, seeds a
 * delivery server with users, symbols and hourly IBOV history, and logs in. It builds the bridge
 * on an STA thread that runs a window's message loop, then connects a TCP client to HyperServer's
 * port, taking MetaStock's place. Tests either exchange lines with HyperServer (Play, ReadUntil,
 * Publish) or call TickRegistry, CacheProvider and VellanexFeeder directly. Dispose stops
 * everything and puts the registry, environment and time zone back before deleting the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MetaStockRealtime;
using Microsoft.Win32;
using TickTracking;
using Vellanex.EvleLin;
using Vellanex.EvleLin.Log;
using Vellanex.Lib.Delivery.HTTP.Client;
using Xunit;

namespace EvleLin.Tests
{
    /// <summary>
    /// The bridge as the program joins it: delivery server over a temp data folder, login, MetaStock's
    /// DownLoader folder in the registry, the bridge built on a window's thread, and a player on HyperServer's port.
    /// </summary>
    public sealed class MetaStockBridge : IDisposable
    {
        /// <summary>
        /// A new GUID per fixture keeps the folder apart from any other run; Dispose deletes it
        /// with everything under it.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "evlelin-ms-" + Guid.NewGuid().ToString("N"));
        internal RealtimeBridge Bridge;
        /// <summary>
        /// Filled on the window thread by the ChartUpdateRequested handler, so additions lock the
        /// list.
        /// </summary>
        internal readonly List<string> ChartUpdates = new List<string>();
        private readonly DeliveryServer.DeliveryService server;
        /// <summary>
        /// Both trees are snapshotted before anything writes to them, then deleted and rebuilt from
        /// the snapshot in Dispose, so whatever the bridge adds under them is removed.
        /// </summary>
        private static readonly string[] Roots = { "Software\\Equis", "Software\\VellaNex\\EvleLin\\Config" };
        /// <summary>The keys (path) and values (path, name, value, kind) found under Roots before the tests.</summary>
        private readonly List<object[]> registry = new List<object[]>();
        /// <summary>
        /// Values in force before the tests, put back in Dispose; if XDG_DATA_HOME was unset, xdg
        /// is null and setting it back removes the variable.
        /// </summary>
        private readonly string xdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME"), zone = HyperServer.TimezoneName;
        private readonly TcpClient player;
        /// <summary>
        /// One reader over the single connection for the whole class, so each ReadUntil carries on
        /// where the previous test's read stopped.
        /// </summary>
        private readonly StreamReader reader;
        private Form window;

        public MetaStockBridge()
        {
            // Must run before the first Configuracoes.Save or registry write below, so the
            // snapshot holds only what was there before the tests.
            foreach (string root in Roots)
                Snapshot(root);
            // Redirected before any setting is saved, so data stored under the XDG data folder
            // lands inside Dir.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Dir, "home"));
            // In UTC the history rows written below come back at the same hours the tests compare
            // against, e.g. 16:00 stays 16:00.
            HyperServer.TimezoneName = "UTC";
            // With after-market off, the 21:00 bar marked A is left out of the history that
            // MetaStock receives.
            Configuracoes.Save("UseAfterMarket", false);
            // QTT makes index volume come from quantity: the 16:00 bar's 16000 reaches MetaStock
            // as volume=16.
            Configuracoes.Save("IndexVolumeType", "QTT");
            // One user "u" with password "p", the pair the login below uses.
            Write("server/users.txt", "u;p");
            // The fifth field marks ITSA4 alone with 1 (read as por mil by ScaleVolume and the
            // tick test). The last field, BOVESPA or INDICES, decides which Quotehouse .sym file
            // each symbol lands in.
            Write("server/symbols.txt", "PETR4;PETROBRAS PN;BOVESPA;VISTA;0;BOVESPA\nITSA4;ITAUSA PN;BOVESPA;VISTA;1;BOVESPA\nIBOV;IBOVESPA;BOVESPA;ÍNDICE;;INDICES");
            // Five hourly IBOV bars on the history day, each with close h and volume h*1000. For
            // example, 16 gives close 16 and volume 16000. Only the 21:00 bar carries status A.
            Write("server/history/IBOV.60.csv", string.Join("\n", new[] { 13, 14, 15, 16, 21 }.Select(h =>
                "2026-12-10 " + h + ":00:00;100;110;90;" + h + ";" + h * 1000 + ";5;7;" + (h == 21 ? "A" : "N"))));
            // A leftover .sym file; the preparation test expects it gone, with only the BOVESPA
            // and INDICES files left.
            Write("dl/Quotehouse - Antigo.sym", "x");
            // Preparation moves this file to .old and writes an empty sectors document in its
            // place.
            Write("dl/SectorsAndIndustries1.xml", "<sectors><sector/></sectors>");
            // 40 known bytes, so the test can see that the new file keeps only the first four (1,
            // 2, 3, 4) and that the .old copy is the full 40.
            File.WriteAllBytes(Path.Combine(Dir, "dl", "SymbolDatabase1.dta"), Enumerable.Range(1, 40).Select(i => (byte)i).ToArray());
            // Tells the bridge where MetaStock's DownLoader folder is: the dl folder inside Dir.
            Registry.CurrentUser.CreateSubKey("Software\\Equis\\MetaStock Pro 11\\File Paths").SetValue("DownLoader", Path.Combine(Dir, "dl"));
            // The key exists before the bridge starts; the preparation test reads
            // RealtimeIntervalLagMinutes back from it.
            Registry.CurrentUser.CreateSubKey("Software\\Equis\\Realtime Server").Close();

            // The first free port goes to the delivery server; the second one, taken below,
            // becomes HyperServer's port, and the player connects to it.
            int port = FreePort();
            server = new DeliveryServer.DeliveryService(port, Path.Combine(Dir, "server"));
            // Both variables are set before the bridge is built, so it reaches this server and
            // listens on the chosen port.
            Environment.SetEnvironmentVariable("TZMSREALTIMEURL", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("EVLELIN_HYPERSERVER_PORT", (port = FreePort()).ToString());
            // HTTPClient is static, so realtime is stopped and the URL reset before logging in
            // against this fixture's server.
            HTTPClient.StopRealtime();
            HTTPClient.URL = RealtimeBridge.GetRealtimeUrl();
            // A failed login fails the fixture and with it every test in the class.
            Assert.True(HTTPClient.Login("u", "p"));

            // The main window's thread: the bridge is built there and HyperServer raises its events there.
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                window = new Form();
                // Reading Handle creates the native window before RealtimeBridge and DDEAdvisor
                // receive it.
                IntPtr handle = window.Handle;
                Bridge = new RealtimeBridge(window);
                Bridge.Advisor = new DDEAdvisor(window);
                Bridge.ChartUpdateRequested += (symbol, e) => { lock (ChartUpdates) ChartUpdates.Add(symbol + " " + e); };
                // Signals before Application.Run, which blocks this thread until the window
                // closes; the constructor waits on this event.
                ready.Set();
                Application.Run(window);
            });
            // Windows Forms needs a single-threaded apartment for its windows and message loop.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ready.WaitOne();
            // With a 20 s receive timeout, a reply that never comes makes ReadUntil throw instead
            // of hanging the run.
            player = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 20000 };
            reader = new StreamReader(player.GetStream());
            // The first line HyperServer sends after connecting is dropped, so the first test's
            // reads start at its own replies.
            reader.ReadLine();
        }

        public void Write(string file, string text)
        {
            // Creates the parent folders of a path relative to Dir, e.g. server/history for
            // server/history/IBOV.60.csv.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Dir, file)));
            File.WriteAllText(Path.Combine(Dir, file), text);
        }

        /// <summary>Sends a line as MetaStock would.</summary>
        public void Play(string line)
        {
            // A new writer wraps the shared stream on each call; AutoFlush sends the line at once.
            // It is not disposed, because disposing a StreamWriter closes the stream under it.
            StreamWriter writer = new StreamWriter(player.GetStream()) { AutoFlush = true };
            writer.WriteLine(line);
        }

        /// <summary>The lines HyperServer writes, up to and with the first that ends.</summary>
        public List<string> ReadUntil(Func<string, bool> end)
        {
            // Always reads at least one line; lines after the ending one stay buffered in the
            // reader for the next call.
            List<string> lines = new List<string>();
            do
                lines.Add(reader.ReadLine());
            while (!end(lines.Last()));
            return lines;
        }

        public void Publish(string ticks)
        {
            server.Publish(ticks);
        }

        public static void WaitFor(Func<bool> done)
        {
            // Polls up to 500 times at 20 ms, about 10 s, then asserts once more so a success on
            // the last poll still passes.
            for (int i = 0; i < 500 && !done(); i++)
                Thread.Sleep(20);
            Assert.True(done());
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; stopping the listener frees it for the real
            // server to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Walks the tree depth first. Each key gets a one-element entry holding its path, so keys
        /// without values are recreated too. Each value gets a four-element entry with its kind, so
        /// it is written back with that same kind. A missing key adds nothing.
        /// </summary>
        private void Snapshot(string path)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                if (key == null)
                    return;
                registry.Add(new object[] { path });
                foreach (string name in key.GetValueNames())
                    registry.Add(new object[] { path, name, key.GetValue(name), key.GetValueKind(name) });
                foreach (string sub in key.GetSubKeyNames())
                    Snapshot(path + "\\" + sub);
            }
        }

        public void Dispose()
        {
            // Stops the connection, the bridge, the window loop and realtime, then restores the
            // registry, environment and time zone, and finally removes the folder.
            player.Close();
            Bridge.Dispose();
            // Closing the main form ends the loop; ExitThread would post its quit to Mono's shared parent window, i.e. to another thread.
            window.Invoke((MethodInvoker)window.Close);
            HTTPClient.StopRealtime();
            server.Dispose();
            // Passing false ignores roots that did not exist; everything under both roots is
            // removed before the snapshot is replayed.
            foreach (string root in Roots)
                Registry.CurrentUser.DeleteSubKeyTree(root, false);
            // Entries are replayed in snapshot order, so parent keys come before their children;
            // path-only entries just recreate the key.
            foreach (object[] entry in registry)
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey((string)entry[0]))
                    if (entry.Length == 4)
                        key.SetValue((string)entry[1], entry[2], (RegistryValueKind)entry[3]);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdg);
            HyperServer.TimezoneName = zone;
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// The class fixture is built once and shared by all tests here, so they share one connection,
    /// one bridge and the static state set in its constructor.
    /// </summary>
    public class MetaStockTests : IClassFixture<MetaStockBridge>
    {
        /// <summary>
        /// One second past 13:00 UTC on the history day; tick tests add minutes, days and months to
        /// it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 10, 13, 0, 1, DateTimeKind.Utc);
        private readonly MetaStockBridge f;

        public MetaStockTests(MetaStockBridge f)
        {
            this.f = f;
        }

        /// <summary>
        /// Checks what preparation leaves behind: three MetaStock registry values, one .sym file
        /// per symbol group in place of the old one, BOVESPA lines sorted by name as "name
        /// (symbol),symbol,exchange,,0000,0000", and the symbol database and sectors files replaced
        /// after being copied to .old.
        /// </summary>
        [Fact]
        public void PreparationWritesMetaStockSettingsSymbolFilesAndResetsItsLists()
        {
            string dl = Path.Combine(f.Dir, "dl");
            Assert.Equal(0, Registry.CurrentUser.OpenSubKey("Software\\Equis\\DAL 9.0\\eSignal").GetValue("Max Cache Entries"));
            Assert.Equal(30, Registry.CurrentUser.OpenSubKey("Software\\Equis\\Realtime Server").GetValue("RealtimeIntervalLagMinutes"));
            Assert.Equal(73, Registry.CurrentUser.OpenSubKey("Software\\Equis\\MetaStock Pro 11\\OpenFileData").GetValue("Periodicity"));
            Assert.Equal(new[] { "Quotehouse - BOVESPA.sym", "Quotehouse - INDICES.sym" }, Directory.GetFiles(dl, "*.sym").Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(new[] { "ITAUSA PN (ITSA4),ITSA4,BOVESPA,,0000,0000", "PETROBRAS PN (PETR4),PETR4,BOVESPA,,0000,0000" }, File.ReadAllLines(Path.Combine(dl, "Quotehouse - BOVESPA.sym")));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0, 0, 0, 0, 0, 0, 0, 0 }, File.ReadAllBytes(Path.Combine(dl, "SymbolDatabase1.dta")));
            Assert.Equal(40, File.ReadAllBytes(Path.Combine(dl, "SymbolDatabase1.old")).Length);
            Assert.Equal("<?xml version=\"1.0\"?><sectors></sectors>", File.ReadAllText(Path.Combine(dl, "SectorsAndIndustries1.xml")));
            Assert.Equal("<sectors><sector/></sectors>", File.ReadAllText(Path.Combine(dl, "SectorsAndIndustries1.old")));
        }

        /// <summary>
        /// The first call fills the cache from the server: bars come newest first, the 21:00 A bar
        /// is dropped, and volume 16000 becomes 16.
        /// </summary>
        [Fact]
        public void HistoryComesNewestFirstWithoutAfterMarketIndexVolumeByThousandThenPartlyFromCache()
        {
            List<string> first = History();
            Assert.Equal(new[] { "16:00 fechamento=16 volume=16", "15:00 fechamento=15 volume=15", "14:00 fechamento=14 volume=14", "13:00 fechamento=13 volume=13" }, first);

            // The cached 14:00 bar is changed: asking again keeps it, the bars at the ends come from the server again.
            CacheProvider cache = new CacheProvider(Configuracoes.CacheDir());
            // The cache holds all five bars, the 21:00 A bar included; only what is sent to
            // MetaStock leaves it out.
            List<HTTPClient.Bar> bars = cache.Load("IBOV", 60);
            Assert.Equal(5, bars.Count);
            HTTPClient.Bar changed = bars.Single(b => b.Date.Hour == 14);
            changed.Close = 99;
            // Merge gets the edited bar in its first list; as the cache merge test shows, a bar
            // with an existing date replaces the stored one.
            cache.Merge(new List<HTTPClient.Bar> { changed }, new List<HTTPClient.Bar>(), bars, "IBOV", 60);
            Assert.Equal(first.Select(l => l.Replace("fechamento=14", "fechamento=99")), History());
        }

        /// <summary>
        /// An unknown time zone name makes history processing fail. The test expects an error line
        /// logged for IBOV and the IBOV feed running again. The finally block restores UTC, since
        /// the zone is static and shared by the class.
        /// </summary>
        [Fact]
        public void FailedHistoryIsLoggedAndResumesTheFeed()
        {
            // Only lines logged after this count, so lines from earlier tests cannot satisfy the
            // waits; the list is locked while read because other threads add to it.
            List<StatusLine> log = StatusManager.Instance.Lines;
            int seen = log.Count;
            HyperServer.TimezoneName = "Zona/Inexistente";
            try
            {
                f.Play("history IBOV 2026-12-10 2026-12-10 60");
                MetaStockBridge.WaitFor(() => { lock (log) return log.Skip(seen).Any(l => l.Texto.StartsWith("IBOV Erro ao processar histórico")); });
                MetaStockBridge.WaitFor(() => f.Bridge.Feeder.IsStockRunning("IBOV"));
            }
            finally
            {
                HyperServer.TimezoneName = "UTC";
            }
        }

        /// <summary>
        /// With no DDE client, starting and then stopping a tick leaves the feeder not running that
        /// symbol. The client is put back so later tests keep it.
        /// </summary>
        [Fact]
        public void CancelWithoutDdeClientPausesTheSymbol()
        {
            DdeFeed.DdeFeedClient dde = f.Bridge.DdeClient;
            f.Bridge.DdeClient = null;  // as in auto-login mode
            try
            {
                f.Bridge.ForceStartTick("VALE3");
                f.Bridge.ForceStopTick("VALE3");
                Assert.False(f.Bridge.Feeder.IsStockRunning("VALE3"));
            }
            finally
            {
                f.Bridge.DdeClient = dde;
            }
        }

        /// <summary>
        /// Sends one history request. It reads up to the "request &lt;id&gt;" reply and takes the
        /// id from its second word, then reads up to "end &lt;id&gt; ". It keeps only that id's
        /// history rows and picks words 3, 7 and 8, e.g. "16:00 fechamento=16 volume=16".
        /// </summary>
        private List<string> History()
        {
            f.Play("history IBOV 2026-12-10 2026-12-10 60");
            string id = f.ReadUntil(l => l.StartsWith("request "))[0].Split(' ')[1];
            List<string> lines = f.ReadUntil(l => l.StartsWith("end " + id + " "));
            return lines.Where(l => l.StartsWith("history " + id + " 2026-12-10 ")).Select(l =>
            {
                string[] p = l.Split(' ');
                return p[3] + " " + p[7] + " " + p[8];
            }).ToList();
        }

        /// <summary>
        /// Of five ITSA4 trades, only orders 1 and 4 reach MetaStock. The repeated order 1 and the
        /// A and L trades are dropped, and one Auction chart update is raised. ITSA4 is por mil, so
        /// 25000 shows as 25 and the 82000 total as 82. After the cancel, an ITSA4 trade is no
        /// longer sent, while PETR4 (not por mil) passes unscaled as 100.
        /// </summary>
        [Fact]
        public void TicksComeScaledWithoutRepeatsAfterMarketOrAuctionAndStopOnCancel()
        {
            List<StatusLine> log = StatusManager.Instance.Lines;
            int seen = log.Count;
            f.Play("ticks ITSA4");
            f.Play("ticks PETR4");
            // Waits until both symbols are logged as registered, so the published trades find
            // their feeds in place.
            MetaStockBridge.WaitFor(() => { lock (log) return log.Skip(seen).Count(l => l.Texto.StartsWith("Registrando ")) == 2; });
            f.Publish("T;ITSA4;1;0;10.1;25000;25000;1;1;10;11;9;10;N;Trade;\nT;ITSA4;1;0;10.2;25000;25000;1;1;10;11;9;10;N;Trade;\n"
                + "T;ITSA4;2;1;10.3;25000;50000;1;1;10;11;9;10;A;Trade;\nT;ITSA4;3;2;10.4;25000;75000;1;1;10;11;9;10;L;Trade;\n"
                + "T;ITSA4;4;3;10.5;7000;82000;1;1;10;11;9;10;N;Trade;\n");
            // Reading stops at the 10.5 tick; other line kinds read on the way are filtered out.
            Assert.Equal(new[] { "tick ITSA4 ultimo=10.1 volume=25 total=25", "tick ITSA4 ultimo=10.5 volume=7 total=82" },
                f.ReadUntil(l => l.Contains("ultimo=10.5")).Where(l => l.StartsWith("tick ")).Select(Tick));
            Assert.Equal(new[] { "ITSA4 Auction" }, f.ChartUpdates);

            f.Play("cancel ITSA4");
            MetaStockBridge.WaitFor(() => !f.Bridge.Feeder.IsStockRunning("ITSA4"));
            // The ITSA4 trade is published before the PETR4 one, so if it had been forwarded it
            // would show up among the lines read before the PETR4 tick.
            f.Publish("T;ITSA4;5;4;10.6;1000;83000;1;1;10;11;9;10;N;Trade;\nT;PETR4;1;0;37.5;100;100;1;1;37;38;37;37;N;Trade;\n");
            Assert.Equal(new[] { "tick PETR4 ultimo=37.5 volume=100 total=100" }, f.ReadUntil(l => l.StartsWith("tick PETR4")).Where(l => l.StartsWith("tick ")).Select(Tick));
        }

        private static string Tick(string line)
        {
            // Keeps words 0, 1 and 4 to 6 of a tick line, e.g. "tick ITSA4 ultimo=10.1 volume=25
            // total=25"; words 2 and 3 are dropped.
            string[] p = line.Split(' ');
            return string.Join(" ", p.Take(2).Concat(p.Skip(4).Take(3)));
        }

        /// <summary>
        /// TickRegistry is static and keeps one tracker per symbol, so TRG is used by this test
        /// alone. Order 10 is taken. Order 10 again, or the lower 9, on the same day is discarded.
        /// Order 1 is taken again the next day.
        /// </summary>
        [Fact]
        public void TickRegistryDiscardsRepeatedOrdersOnTheSameDayOnlyAndFlagsAStaleMinute()
        {
            Assert.Equal(TickCheck.Put, TickRegistry.CheckTick(Trade("TRG", 10, 0, Day)));
            Assert.Equal(TickCheck.Discard, TickRegistry.CheckTick(Trade("TRG", 10, 0, Day.AddMinutes(5))));
            Assert.Equal(TickCheck.Discard, TickRegistry.CheckTick(Trade("TRG", 9, 0, Day.AddMinutes(5))));
            Assert.Equal(TickCheck.Put, TickRegistry.CheckTick(Trade("TRG", 1, 0, Day.AddDays(1))));

            // The minute boundary has not moved for over 65 s.
            object tracker = ((IDictionary)typeof(TickRegistry).GetField("trackers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))["TRG"];
            // Moves the tracker's last boundary change 70 s into the past in Environment.TickCount
            // milliseconds, beyond the 65 s limit, so the next trade is flagged Loose.
            tracker.GetType().GetField("boundaryChangedTicks", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tracker, (long)Environment.TickCount - 70000);
            Assert.Equal(TickCheck.Loose, TickRegistry.CheckTick(Trade("TRG", 2, 1, Day.AddDays(1).AddSeconds(30))));
            // Numbering restarts on the same day of a later month.
            Assert.Equal(TickCheck.Put, TickRegistry.CheckTick(Trade("TRG", 1, 0, Day.AddDays(1).AddMonths(1))));
        }

        /// <summary>
        /// Each row gives volume 2500000 and financial volume 1234567.89. A plain VISTA row, or no
        /// row at all, passes 2500000 unchanged. A por mil row divides it to 2500. An index divides
        /// quantity to 2500 under QTT, and takes the financial volume divided by a thousand,
        /// 1234.57 rounded up to 1235, under VFT.
        /// </summary>
        [Theory]
        [InlineData("VISTA", null, "VFT", 2500000u)]
        [InlineData("VISTA", true, "QTT", 2500u)]
        [InlineData("ÍNDICE", null, "QTT", 2500u)]
        [InlineData("ÍNDICE", null, "VFT", 1235u)]
        [InlineData(null, null, "VFT", 2500000u)]
        public void ScaleVolumeDividesPorMilAndIndicesAndTakesFinancialVolumeForIndicesOnVft(string mercado, bool? porMil, string type, uint expected)
        {
            Configuracoes.Save("IndexVolumeType", type);
            // A null market stands for a symbol without a row; otherwise a one-row table is built
            // with the given market and por mil flag.
            WSDataSet.SimbolosRow row = mercado == null ? null : new WSDataSet().Simbolos.AddSimbolosRow("X", "X", "B", mercado, porMil, "G");
            Assert.Equal(expected, RealtimeBridge.ScaleVolume(row, 2500000, 1234567.89m));
            // Puts back the QTT setting that the fixture started with, which the other tests rely
            // on.
            Configuracoes.Save("IndexVolumeType", "QTT");
        }

        /// <summary>
        /// Merges into its own cache folder. The first merge stores days 0 and 1 at close 1, plus
        /// day 3. The second merge adds day 4 and replaces day 1 with close 2. The loaded list is
        /// newest first (4, 3, 1, 0), its bounds run from day 0 to day 4, and cropping to days 1..3
        /// keeps the bars on both edges.
        /// </summary>
        [Fact]
        public void CacheMergeReplacesBarsOfTheSameDateKeepsNewestFirstAndCropDropsOutside()
        {
            string dir = Path.Combine(f.Dir, "cache");
            Directory.CreateDirectory(dir);
            CacheProvider cache = new CacheProvider(dir);
            Func<int, decimal, HTTPClient.Bar> bar = (day, close) => new HTTPClient.Bar { Date = Day.Date.AddDays(day), Close = close, Status = "N" };
            List<HTTPClient.Bar> bars = cache.Load("CCH", 1440);
            Assert.Empty(bars);
            cache.Merge(new List<HTTPClient.Bar> { bar(0, 1), bar(1, 1) }, new List<HTTPClient.Bar> { bar(3, 1) }, bars, "CCH", 1440);
            cache.Merge(new List<HTTPClient.Bar>(), new List<HTTPClient.Bar> { bar(4, 2), bar(1, 2) }, cache.Load("CCH", 1440), "CCH", 1440);

            bars = cache.Load("CCH", 1440);
            Assert.Equal(new[] { "4 2", "3 1", "1 2", "0 1" }, bars.Select(b => (b.Date - Day.Date).Days + " " + b.Close));
            CacheResponse bounds = cache.GetBoundaries(bars);
            Assert.Equal(Tuple.Create(4, Day.Date, Day.Date.AddDays(4)), Tuple.Create(bounds.Bars, bounds.Start, bounds.End));
            cache.OuterCrop(bars, Day.Date.AddDays(1), Day.Date.AddDays(3));
            Assert.Equal(new[] { 3, 1 }, bars.Select(b => (b.Date - Day.Date).Days));
        }

        /// <summary>
        /// The feeder passes order 5 and drops the repeated 5 and the lower 3. It passes 6, then
        /// passes 9 marked "*" because its previous number 8 is not the 6 last seen, and raises one
        /// LostTick. Order 1 on the next day passes as a new day's start.
        /// </summary>
        [Fact]
        public void FeederPassesRisingOrderNumbersRestartsThemEachDayAndMarksGaps()
        {
            VellanexFeeder feeder = new VellanexFeeder { Online = true };
            List<string> passed = new List<string>(), needed = new List<string>();
            // Each OnNewTick takes exactly one tick off the queue; the list is locked because the
            // handler runs on the feeder's thread while the test polls it.
            feeder.OnNewTick += () => { HTTPClient.Tick t = feeder.SafeDequeue(); lock (passed) passed.Add(t.OrderNumber + t.Status); };
            feeder.OnHistoryNeeded += (symbol, e) => needed.Add(symbol + " " + e);
            feeder.ResumeFeed("FDR", 0);
            foreach (HTTPClient.Tick t in new[] { Trade("FDR", 5, 4, Day), Trade("FDR", 5, 4, Day), Trade("FDR", 3, 2, Day), Trade("FDR", 6, 5, Day), Trade("FDR", 9, 8, Day), Trade("FDR", 1, 0, Day.AddDays(1)) })
                feeder.SafeEnqueueinSymbolsTicks(t);
            MetaStockBridge.WaitFor(() => { lock (passed) return passed.Count == 4; });
            feeder.StopAll();
            Assert.Equal(new[] { "5N", "6N", "9*", "1N" }, passed);
            Assert.Equal(new[] { "FDR LostTick" }, needed);
        }

        /// <summary>
        /// Another thread pauses 3000 other symbols while 300 consecutive ZZZ trades are enqueued;
        /// every one of them must still come out.
        /// </summary>
        [Fact]
        public void FeederKeepsEveryTickWhileStocksAreAddedAndDrained()
        {
            VellanexFeeder feeder = new VellanexFeeder { Online = true };
            int passed = 0;
            feeder.OnNewTick += () => { feeder.SafeDequeue(); Interlocked.Increment(ref passed); };
            feeder.ResumeFeed("ZZZ", 0);
            Thread adder = new Thread(() => { for (int i = 0; i < 3000; i++) feeder.PauseFeed("A" + i); });
            adder.Start();
            // SpinWait between trades spreads them over the time the other thread spends adding
            // symbols.
            for (uint order = 1; order <= 300; order++, Thread.SpinWait(5000))
                feeder.SafeEnqueueinSymbolsTicks(Trade("ZZZ", order, order - 1, Day));
            adder.Join();
            MetaStockBridge.WaitFor(() => passed == 300);
            feeder.StopAll();
        }

        /// <summary>
        /// A plain trade with status N; only the symbol, the order numbers and the time vary
        /// between tests.
        /// </summary>
        private static HTTPClient.Tick Trade(string symbol, uint order, uint previous, DateTime time)
        {
            return new HTTPClient.Tick { Stock = symbol, OrderNumber = order, PreviousOrderNumber = previous, Timestamp = time, Status = "N" };
        }
    }
}
