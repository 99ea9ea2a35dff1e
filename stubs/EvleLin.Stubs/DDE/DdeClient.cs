// Stands in for Windows DDE (the tzDDE library's client side): a conversation with a service over loopback TCP.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using tzDDE.Proof;

namespace tzDDE.Client
{
    public delegate void DdeAdviseHandler(string item, string text);

    /// <summary>
    /// A conversation with a service on a topic. Each command waits for its answer line; "VALUE" lines
    /// that answer no request are advised values and raise Advise on the reading thread.
    /// </summary>
    public class DdeClient : IDisposable
    {
        /// <summary>How long a command waits for its answer (a person may be typing it).</summary>
        private const int Timeout = 60000;

        public readonly string Service;
        public readonly string Topic;
        public event DdeAdviseHandler Advise;
        public event EventHandler Disconnected;

        private TcpClient tcp;
        private StreamWriter writer;
        private readonly object command = new object();
        private string pending;
        private string answer;
        private bool closed;

        public DdeClient(string service, string topic)
        {
            Service = service;
            Topic = topic;
        }

        /// <summary>Finds the service's port file and opens the conversation; throws when the service or topic is missing.</summary>
        public void Connect()
        {
            string file = DdeContext.PortFile(Service);
            if (!File.Exists(file))
                throw new IOException("Serviço DDE " + Service + " não encontrado");
            tcp = new TcpClient("127.0.0.1", int.Parse(File.ReadAllText(file).Trim()));
            writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            StreamReader reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
            new Thread(() => Read(reader)) { IsBackground = true, Name = "DDE " + Service + "|" + Topic }.Start();
            if (Send("CONNECT " + Topic, null) != "OK")
                throw new IOException("Tópico " + Topic + " recusado pelo serviço DDE " + Service);
        }

        /// <summary>The item's current value.</summary>
        public string Request(string item)
        {
            string a = Send("REQUEST " + item, item);
            if (!a.StartsWith("VALUE "))
                throw new IOException("Item " + item + " recusado");
            return Value(a).Item2;
        }

        public void StartAdvise(string item)
        {
            if (Send("ADVISE " + item, null) != "OK")
                throw new IOException("Item " + item + " recusado");
        }

        public void StopAdvise(string item)
        {
            Send("UNADVISE " + item, null);
        }

        /// <summary>Sends a command and waits for its answer; for a request, the VALUE line of that item.</summary>
        private string Send(string line, string requested)
        {
            lock (command)
            {
                answer = null;
                pending = requested ?? "";
                writer.WriteLine(line);
                if (!Monitor.Wait(command, Timeout) || answer == null)
                    throw new IOException("Sem resposta do serviço DDE " + Service);
                return answer;
            }
        }

        private static Tuple<string, string> Value(string line)
        {
            string[] p = line.Split(new[] { ' ' }, 3);
            return Tuple.Create(p.Length > 1 ? p[1] : "", p.Length > 2 ? p[2] : "");
        }

        private void Read(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    bool value = line.StartsWith("VALUE ", StringComparison.OrdinalIgnoreCase);
                    if (value)
                        line = "VALUE " + line.Substring(6);
                    lock (command)
                    {
                        if (pending != null && (value ? string.Equals(pending, Value(line).Item1, StringComparison.OrdinalIgnoreCase) : pending == ""))
                        {
                            answer = line.ToUpperInvariant() == "OK" ? "OK" : line;
                            pending = null;
                            Monitor.PulseAll(command);
                            continue;
                        }
                    }
                    try
                    {
                        if (value && Advise != null)
                            Advise(Value(line).Item1, Value(line).Item2);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (command)
                Monitor.PulseAll(command);
            if (!closed && Disconnected != null)
                Disconnected(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            closed = true;
            if (tcp != null)
                tcp.Close();
        }
    }
}
