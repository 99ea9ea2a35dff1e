/*
 * Exercises the DDE paths end to end. Fonte plays another program's quote server. DdeClient plays
 * a spreadsheet talking to the "TZMS" service that DDEAdvisor answers. A loopback TcpListener
 * plays a service whose port is written to a file in the TZDDE_DIR folder. Each test instance
 * makes its own temporary folder and points TZDDE_DIR at it; Dispose clears the variable and
 * deletes the folder. Events and advises arrive on other threads, so they are gathered in
 * BlockingCollections and read through Take. Expected numbers are written in the current thread's
 * culture through N.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DdeFeed;
using Microsoft.Win32;
using tzDDE.Client;
using tzDDE.Server;
using Vellanex.EvleLin;
using Vellanex.EvleLin.DDE;
using Vellanex.EvleLin.Log;
using Vellanex.Lib.Delivery.HTTP.Client;
using Xunit;

namespace EvleLin.Tests
{
    /// <summary>Quotes read from other programs over DDE, and the "TZMS" DDE server for spreadsheets.</summary>
    public class DdeTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no dashes) gives every test instance a folder of
        /// its own.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ddetest" + Guid.NewGuid().ToString("N"));

        public DdeTests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("TZDDE_DIR", dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("TZDDE_DIR", null);
            // The delete is recursive, so it also removes whatever a test saved in the folder,
            // such as the DDEConfig and the "MAO" port file.
            Directory.Delete(dir, true);
        }

        /// <summary>Another program's DDE server: items of one topic, advised on Set.</summary>
        private class Fonte : DdeServer
        {
            /// <summary>
            /// Holds the last text set for each item. OnAdvise reads it by indexer, so advising an
            /// item that was never Set raises KeyNotFoundException.
            /// </summary>
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

            public Fonte(string service) : base(service)
            {
                Register();
            }

            public void Set(string topic, string item, string text)
            {
                // The value is stored before Advise because OnAdvise reads Values[item] to build
                // the advised data.
                Values[item] = text;
                Advise(topic, item);
            }

            protected override byte[] OnAdvise(string topic, string item, int format)
            {
                // Every format gets the same bytes: the text as ASCII with a trailing NUL.
                return Encoding.ASCII.GetBytes(Values[item] + "\0");
            }
        }

        /// <summary>
        /// Waits at most 10000 ms and fails with "nada chegou", so an event that never comes fails
        /// the test instead of blocking it.
        /// </summary>
        private static T Take<T>(BlockingCollection<T> c)
        {
            T x;
            Assert.True(c.TryTake(out x, 10000), "nada chegou");
            return x;
        }

        /// <summary>
        /// Every tick has PreviousClose 10 and a fixed UTC timestamp. For example, Last 10.5 is +5%
        /// over 10, which the spreadsheet test expects as 5.ToString("N2") from "VAR".
        /// </summary>
        private static HTTPClient.Tick Tick(float last, uint neg)
        {
            return new HTTPClient.Tick { Stock = "XPTO3", Status = "", Last = last, PreviousClose = 10, OrderNumber = neg, Timestamp = new DateTime(2026, 12, 14, 13, 15, 30, DateTimeKind.Utc) };
        }

        private static HTTPClient.Minibook Book(params HTTPClient.MinibookItem[] items)
        {
            return new HTTPClient.Minibook { Stock = "XPTO3", Status = "", Items = new List<HTTPClient.MinibookItem>(items) };
        }

        private static string N(double v)
        {
            return v.ToString(Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// A separate float overload is needed because widening a float to double changes its text.
        /// 10.9f as double prints as a long expansion, not "10.9".
        /// </summary>
        private static string N(float v)
        {
            return v.ToString(Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// Fills FormDDESetup's boxes for three fields of lowercase "xpto3" and saves them. Then it
        /// restarts the client, waits for the "DDE conectado" status and expects quotes built from
        /// the Fonte items.
        /// </summary>
        [Fact]
        public void SetupSavesLinksThatRestartUsesAndQuotesOfSubscribedSymbolsComeOut()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string file = Path.Combine(baseDir, DDEConfig.FileName);
            // Any config file left in the base directory is removed first, and again in finally,
            // so runs do not see each other's links.
            File.Delete(file);
            Fonte fonte = new Fonte("COTACAO");
            BlockingCollection<string> quotes = new BlockingCollection<string>(), status = new BlockingCollection<string>();
            // StatusManager.Instance is shared, so the handler is removed in finally.
            LineRegistered line = l => status.Add(l.Texto);
            StatusManager.Instance.OnLine += line;
            try
            {
                using (DdeFeedClient client = new DdeFeedClient(null, null, false))
                {
                    client.QuoteReceived += (s, last, trades, hora) => quotes.Add(s + " " + N(last) + " " + trades + " " + Convert.ToDateTime(hora).ToString("HH:mm:ss"));
                    using (FormDDESetup setup = new FormDDESetup(baseDir))
                    {
                        setup.Show();
                        foreach (string campo in new[] { "Ultimo", "Hora", "Negocios" })
                        {
                            setup.Campo.SelectedItem = campo;
                            // Box order is symbol, service, topic, item. The item is "X." plus the
                            // first three letters of the field in upper case: Ultimo gives X.ULT,
                            // Hora gives X.HOR, Negocios gives X.NEG.
                            string[] v = { "xpto3", "COTACAO", "BOLSA", "X." + campo.Substring(0, 3).ToUpper() };
                            for (int i = 0; i < 4; i++)
                                setup.Caixas[i].Text = v[i];
                            setup.Adicionar.PerformClick();
                        }
                        setup.Salvar.PerformClick();
                    }
                    client.RestartListening();
                    // Expects the link to be stored under "XPTO3" although "xpto3" was typed.
                    Assert.Equal("X.ULT", client.GetConfig()["XPTO3"][DDEField.Ultimo].Item);
                    // Discards status lines until one starts with "DDE conectado"; each Take can
                    // still fail after 10 s.
                    while (!Take(status).StartsWith("DDE conectado"))
                    {
                    }
                    client.Subscribe("XPTO3");
                    client.IsEnabled = true;
                    // HOR is set before any Ultimo, so both expected quotes carry 10:15:30. The
                    // first quote comes before X.NEG is set and is expected with trades 1; the
                    // second is expected with 7.
                    fonte.Set("BOLSA", "X.HOR", "10:15:30");
                    fonte.Set("BOLSA", "X.ULT", N(12.5));
                    fonte.Set("BOLSA", "X.NEG", "7");
                    fonte.Set("BOLSA", "X.ULT", N(12.75));
                    Assert.Equal("XPTO3 " + N(12.5) + " 1 10:15:30", Take(quotes));
                    Assert.Equal("XPTO3 " + N(12.75) + " 7 10:15:30", Take(quotes));
                }
            }
            finally
            {
                StatusManager.Instance.OnLine -= line;
                File.Delete(file);
            }
        }

        /// <summary>
        /// Connects with lowercase topic "xpto3" and expects OnTopicConnected to report "XPTO3".
        /// Items are requested first; then ULT and OCP1 are advised, and a new tick and book must
        /// push them in that order.
        /// </summary>
        [Fact]
        public void AdvisorAnswersSpreadsheetAndAdvisesChangedValues()
        {
            DDEAdvisor advisor = new DDEAdvisor(null);
            List<string> topics = new List<string>();
            advisor.OnTopicConnected += topics.Add;
            using (DdeClient planilha = new DdeClient("TZMS", "xpto3"))
            {
                BlockingCollection<string> pushed = new BlockingCollection<string>();
                planilha.Advise += (item, text) => pushed.Add(item + " " + text);
                planilha.Connect();
                Assert.Equal(new[] { "XPTO3" }, topics);
                advisor.Advise(Tick(10.5f, 1));
                advisor.Advise(Book(new HTTPClient.MinibookItem { order = 1, BestBidPrice = 10.4f }));
                Assert.Equal(N(10.5f), planilha.Request("ULT"));
                Assert.Equal(5.ToString("N2"), planilha.Request("VAR"));
                // HOR is expected as the tick's UTC time turned into the machine's zone and
                // written in the current culture.
                Assert.Equal(TimezoneHandlerLocal(Tick(0, 0).Timestamp), planilha.Request("HOR"));
                Assert.Equal(N(10.4f), planilha.Request("OCP1"));
                planilha.StartAdvise("ULT");
                planilha.StartAdvise("OCP1");
                advisor.Advise(Tick(11, 2));
                advisor.Advise(Book(new HTTPClient.MinibookItem { order = 1, BestBidPrice = 10.9f }));
                Assert.Equal("ULT " + N(11f), Take(pushed));
                Assert.Equal("OCP1 " + N(10.9f), Take(pushed));
            }
        }

        private static string TimezoneHandlerLocal(DateTime utc)
        {
            return Vellanex.Timezone.TimezoneHandler.ToLocal(Vellanex.Timezone.WindowsTimeZoneInfo.GetLocalTimezoneKey(), utc).ToString(Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// Items are a field name plus a book level. A book with only order 2 fills level 2. Levels
        /// 1 and 5 answer "0", while an unknown name, a name without a level and level 6 answer "".
        /// ULT before any tick answers "".
        /// </summary>
        [Fact]
        public void AdvisorAnswersBookFieldsByNameAndLevelPaddedToFive()
        {
            DDEAdvisor advisor = new DDEAdvisor(null);
            using (DdeClient planilha = new DdeClient("TZMS", "XPTO3"))
            {
                planilha.Connect();
                Assert.Equal("", planilha.Request("ULT"));
                advisor.Advise(Book(new HTTPClient.MinibookItem { order = 2, BestBidPrice = 1.5f, BestAskPrice = 1.6f, TotalQuantityBids = 300, TotalQuantityAsks = 400, NumberOfBids = 3, NumberOfAsks = 4 }));
                string[] names = { "OCP2", "OVD2", "QOC2", "QOV2", "NOC2", "NOV2", "OCP1", "OVD5", "XYZ2", "OCP", "OCP6" };
                string[] values = { N(1.5f), N(1.6f), "300", "400", "3", "4", "0", "0", "", "", "" };
                Assert.Equal(values, Array.ConvertAll(names, planilha.Request));
                // A later book with only order 1 is expected to leave level 2 at 1.5.
                advisor.Advise(Book(new HTTPClient.MinibookItem { order = 1, BestBidPrice = 1.4f }));
                Assert.Equal(N(1.5f), planilha.Request("OCP2"));
            }
        }

        /// <summary>
        /// With ULT and NEG advised after tick(10,1), tick(10,2) changes only NEG and tick(11,2)
        /// only ULT, so exactly those pushes are expected. The second part turns the DDEServer
        /// setting off and expects Connect to throw IOException.
        /// </summary>
        [Fact]
        public void AdvisorAdvisesOnlyChangedFieldsAndRefusesTopicWhenServerSettingOff()
        {
            DDEAdvisor advisor = new DDEAdvisor(null);
            using (DdeClient planilha = new DdeClient("TZMS", "XPTO3"))
            {
                BlockingCollection<string> pushed = new BlockingCollection<string>();
                planilha.Advise += (item, text) => pushed.Add(item + " " + text);
                planilha.Connect();
                advisor.Advise(Tick(10, 1));
                planilha.StartAdvise("ULT");
                planilha.StartAdvise("NEG");
                advisor.Advise(Tick(10, 2));
                advisor.Advise(Tick(11, 2));
                Assert.Equal("NEG 2", Take(pushed));
                Assert.Equal("ULT " + N(11f), Take(pushed));
            }
            const string chave = "Software\\VellaNex\\EvleLin\\Config";
            // The previous registry value is kept and restored in finally: deleted when it was
            // absent, so the user's setting survives the test.
            object before;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(chave))
                before = key.GetValue("DDEServer");
            try
            {
                Configuracoes.Save("DDEServer", false);
                using (DdeClient planilha = new DdeClient("TZMS", "XPTO3"))
                    Assert.Throws<IOException>(() => planilha.Connect());
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(chave))
                {
                    if (before == null)
                        key.DeleteValue("DDEServer", false);
                    else
                        key.SetValue("DDEServer", before);
                }
            }
        }

        /// <summary>
        /// PETR4 is in the forbidden list. XPTO3 points at service SUMIDO, which no one serves.
        /// ABCD4 points at service MAO, which the test answers over TCP through the port written to
        /// the "MAO" file.
        /// </summary>
        [Fact]
        public void FeederRefusesForbiddenSymbolsAndReportsMissingServiceAndDrop()
        {
            DDEConfig config = new DDEConfig();
            config.Set("PETR4", DDEField.Ultimo, new DDEUri("COTACAO", "BOLSA", "P.ULT"));
            config.Set("XPTO3", DDEField.Ultimo, new DDEUri("SUMIDO", "BOLSA", "X.ULT"));
            config.Set("ABCD4", DDEField.Ultimo, new DDEUri("MAO", "T", "ULT"));
            config.Save(dir);
            // Port 0 lets the system pick a free port, which is then written to the file.
            TcpListener mao = new TcpListener(IPAddress.Loopback, 0);
            mao.Start();
            File.WriteAllText(Path.Combine(dir, "MAO"), ((IPEndPoint)mao.LocalEndpoint).Port.ToString());
            BlockingCollection<string> events = new BlockingCollection<string>();
            using (Feeder feeder = new Feeder(dir, new[] { "VALE3", "PETR4", "BBAS3" }))
            {
                // Expects the forbidden symbols back in sorted order, whatever order they were
                // given in.
                Assert.Equal(new[] { "BBAS3", "PETR4", "VALE3" }, feeder.GetSimbolosProibidos());
                feeder.OnSimboloProibido += s => events.Add("proibido " + s);
                feeder.OnConnectionError += (DDEUri u, DDEField f, Exception e, ref bool h) => events.Add("erro " + u.Service + " " + f);
                feeder.OnQuote += (s, last, time, trades) => events.Add("cotação " + s + " " + N(last));
                feeder.OnDisconnected += (u, e) => events.Add("caiu " + u.Service);
                // Listen comes after all handlers are attached, so no early event is lost.
                feeder.Listen();
                using (TcpClient pessoa = mao.AcceptTcpClient())
                {
                    StreamReader leu = new StreamReader(pessoa.GetStream());
                    StreamWriter digita = new StreamWriter(pessoa.GetStream()) { AutoFlush = true };
                    // The exchange is "CONNECT T" answered by "ok", then "ADVISE ULT" answered by
                    // "OK", then a "VALUE ULT" line carrying the quote. Leaving the using block
                    // closes the socket, which is expected to yield "caiu MAO".
                    Assert.Equal("CONNECT T", leu.ReadLine());
                    digita.WriteLine("ok");
                    Assert.Equal("ADVISE ULT", leu.ReadLine());
                    digita.WriteLine("OK");
                    digita.WriteLine("VALUE ULT " + N(12.5));
                }
                List<string> got = new List<string>();
                // The four events come from different threads in any order, so they are sorted
                // ordinally before comparing.
                for (int i = 0; i < 4; i++)
                    got.Add(Take(events));
                got.Sort(StringComparer.Ordinal);
                Assert.Equal(new[] { "caiu MAO", "cotação ABCD4 " + N(12.5), "erro SUMIDO Ultimo", "proibido PETR4" }, got);
            }
            mao.Stop();
        }
    }
}
