using System;
using System.Collections.Generic;
using Vellanex.Lib.Delivery.HTTP.Client;

namespace VA0gkFNoo20mURgj4h
{
    /// <summary>
    /// Pending ticks of one stock, with where its order numbering stands. A new queue is active.
    /// </summary>
    internal class StockTickQueue : Queue<HTTPClient.Tick>
    {
        public bool IsActive = true;

        public long LastOrderNumber;

        public DateTime LastTimestamp;
    }
}
