using System;
using System.Collections.Generic;
using System.IO;

namespace Vellanex.EvleLin.DDE
{
    public delegate void DDEDisconnectedDelegate(DDEUri uri, EventArgs e);

    public delegate void DDEQuoteDelegate(string symbol, double last, DateTime time, long trades);

    public delegate void DDEConnectionErrorDelegate(DDEUri uri, DDEField field, Exception e, ref bool handled);

    public delegate void DDEStatusConnection(string text);

    /// <summary>The fields of a quote read over DDE: last price, its time, number of trades.</summary>
    public enum DDEField { Ultimo, Hora, Negocios }

    /// <summary>A DDE link: service, topic and item.</summary>
    public class DDEUri
    {
        public string Service;
        public string Topic;
        public string Item;

        public DDEUri(string service, string topic, string item)
        {
            Service = service;
            Topic = topic;
            Item = item;
        }
    }

    /// <summary>
    /// Per symbol, the DDE link of each field. Kept in the file DDEConfig.txt of the base folder, one link a
    /// line: symbol, field, service, topic and item separated by tabs.
    /// </summary>
    public class DDEConfig : SortedDictionary<string, Dictionary<DDEField, DDEUri>>
    {
        public const string FileName = "DDEConfig.txt";

        public void Set(string symbol, DDEField field, DDEUri uri)
        {
            if (!ContainsKey(symbol))
                Add(symbol, new Dictionary<DDEField, DDEUri>());
            this[symbol][field] = uri;
        }

        /// <summary>The links saved in the folder; none when there is no file.</summary>
        public static DDEConfig Load(string baseDirectory)
        {
            DDEConfig config = new DDEConfig();
            string file = Path.Combine(baseDirectory, FileName);
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] p = line.Split('\t');
                    if (p.Length == 5)
                        config.Set(p[0], (DDEField)Enum.Parse(typeof(DDEField), p[1]), new DDEUri(p[2], p[3], p[4]));
                }
            }
            return config;
        }

        public void Save(string baseDirectory)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, Dictionary<DDEField, DDEUri>> s in this)
                foreach (KeyValuePair<DDEField, DDEUri> f in s.Value)
                    lines.Add(string.Join("\t", s.Key, f.Key, f.Value.Service, f.Value.Topic, f.Value.Item));
            File.WriteAllLines(Path.Combine(baseDirectory, FileName), lines);
        }
    }
}
