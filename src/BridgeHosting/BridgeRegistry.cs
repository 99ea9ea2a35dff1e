using MetaStockRealtime;

namespace BridgeHosting
{
    /// <summary>
    /// Hands a bridge whose HyperServer has started to the parts that serve MetaStock's requests.
    /// </summary>
    internal static class BridgeRegistry
    {
        public static void Register(RealtimeBridge bridge)
        {
            HistoryFeed.HistoryRequest.Attach(bridge);
        }
    }
}
