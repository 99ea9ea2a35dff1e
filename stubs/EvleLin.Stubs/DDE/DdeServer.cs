// Stands in for Windows DDE (the tzDDE library's server side): conversations over loopback TCP, one line per message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using tzDDE.Proof;

namespace tzDDE.Server
{
    /// <summary>
    /// A DDE service. Register listens on a free loopback port and writes it to the service's port file.
    /// A client sends "CONNECT topic", "REQUEST item", "ADVISE item", "UNADVISE item"; the server answers
    /// "OK", "REFUSED" or "VALUE item text", and pushes "VALUE item text" on each Advise of a linked item.
    /// </summary>
    public class DdeServer
    {
        private readonly string service;
        private readonly DdeContext context;
        private readonly List<DdeConversation> conversations = new List<DdeConversation>();
        private TcpListener listener;

        public DdeServer(string service) : this(service, null)
        {
        }

        public DdeServer(string service, DdeContext context)
        {
            this.service = service;
            this.context = context;
        }

        public void Register()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            File.WriteAllText(DdeContext.PortFile(service), ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            new Thread(Accept) { IsBackground = true, Name = "DDE " + service }.Start();
        }

        /// <summary>Sends the item's value from OnAdvise to every conversation on the topic that advises it.</summary>
        public void Advise(string topic, string item)
        {
            List<DdeConversation> linked;
            lock (conversations)
                linked = conversations.FindAll(c => string.Equals(c.Topic, topic, StringComparison.OrdinalIgnoreCase) && c.Advises(item));
            if (linked.Count == 0)
                return;
            string text = DdeContext.Text((byte[])Call(() => OnAdvise(topic, item, 1)));
            foreach (DdeConversation c in linked)
                c.Send("VALUE " + item + " " + text);
        }

        protected virtual bool OnBeforeConnect(string topic)
        {
            return true;
        }

        protected virtual byte[] OnAdvise(string topic, string item, int format)
        {
            return null;
        }

        protected virtual RequestResult OnRequest(DdeConversation conversation, string item, int format)
        {
            return null;
        }

        protected virtual bool OnStartAdvise(DdeConversation conversation, string item, int format)
        {
            return true;
        }

        private object Call(Func<object> f)
        {
            return context == null ? f() : context.Run(f);
        }

        private void Accept()
        {
            while (true)
            {
                DdeConversation c = new DdeConversation(listener.AcceptTcpClient());
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        /// <summary>Answers one client's lines until it hangs up.</summary>
        private void Serve(DdeConversation c)
        {
            try
            {
                string line;
                while ((line = c.Reader.ReadLine()) != null)
                {
                    string[] parts = line.Trim().Split(new[] { ' ' }, 2);
                    string arg = parts.Length > 1 ? parts[1].Trim() : "";
                    string answer = "REFUSED";
                    try
                    {
                        switch (parts[0].ToUpperInvariant())
                        {
                            case "CONNECT":
                                if (c.Topic == null && arg != "" && (bool)Call(() => OnBeforeConnect(arg)))
                                {
                                    c.Topic = arg;
                                    lock (conversations)
                                        conversations.Add(c);
                                    answer = "OK";
                                }
                                break;
                            case "REQUEST":
                                RequestResult r = c.Topic == null ? null : (RequestResult)Call(() => OnRequest(c, arg, 1));
                                if (r != null)
                                    answer = "VALUE " + arg + " " + DdeContext.Text(r.Data);
                                break;
                            case "ADVISE":
                                if (c.Topic != null && (bool)Call(() => OnStartAdvise(c, arg, 1)))
                                {
                                    c.Link(arg, true);
                                    answer = "OK";
                                }
                                break;
                            case "UNADVISE":
                                c.Link(arg, false);
                                answer = "OK";
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    c.Send(answer);
                }
            }
            catch (IOException)
            {
            }
            lock (conversations)
                conversations.Remove(c);
            c.Close();
        }
    }

    /// <summary>One client's conversation on a topic, with its advise links.</summary>
    public class DdeConversation
    {
        private readonly TcpClient client;
        private readonly StreamWriter writer;
        private readonly HashSet<string> links = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal readonly StreamReader Reader;

        public string Topic { get; internal set; }

        internal DdeConversation(TcpClient client)
        {
            this.client = client;
            Reader = new StreamReader(client.GetStream(), Encoding.UTF8);
            writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        }

        internal bool Advises(string item)
        {
            lock (links)
                return links.Contains(item);
        }

        internal void Link(string item, bool on)
        {
            lock (links)
            {
                if (on)
                    links.Add(item);
                else
                    links.Remove(item);
            }
        }

        internal void Send(string line)
        {
            try
            {
                lock (writer)
                    writer.WriteLine(line);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        internal void Close()
        {
            client.Close();
        }
    }

    /// <summary>The data answered to a request.</summary>
    public class RequestResult
    {
        public readonly byte[] Data;

        public RequestResult(byte[] data)
        {
            Data = data;
        }
    }
}
