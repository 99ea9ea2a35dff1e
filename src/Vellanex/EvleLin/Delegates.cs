using System.Collections.Generic;
using Vellanex.Lib.Delivery.HTTP.Client;

namespace Vellanex.EvleLin
{
    /// <summary>Raised by the feeder when ticks wait in its queue; listeners take them with SafeDequeue.</summary>
    public delegate void NewTickDelegate();

    public delegate void HistoryNeededDelegate(string symbol, HistoryNeededEvent eventType);

    public delegate void NeedChartUpdate(string symbol, HistoryNeededEvent eventType);

    public delegate void StatusChanged(bool autoLogin, bool rememberPassword);

    public delegate void TopicConnected(string topic);

    /// <summary>Why a symbol's chart must be reloaded.</summary>
    public enum HistoryNeededEvent { Auction, Adjust, LostTick }

    /// <summary>What TickRegistry decided for a tick.</summary>
    public enum TickCheck { Put, Discard, Loose }

    /// <summary>Topics (symbols) that DDE clients connected to.</summary>
    public class SymbolsList : List<string>
    {
    }

    /// <summary>The last tick and minibook of a symbol.</summary>
    public class SymbolEntry
    {
        public HTTPClient.Tick n4caArlld2;
        public HTTPClient.Minibook TI2aHnDVQJ;
    }

    public class SymbolDictionary : Dictionary<string, SymbolEntry>
    {
    }
}
