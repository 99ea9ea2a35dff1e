/*
 * Sorted collection mapping each stock string to its own StockTickQueue of ticks, used as the
 * per-stock buffer set.
 */
using VA0gkFNoo20mURgj4h;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace StockFeedStorage
{
    internal class StockTickQueueMap : SortedList<string, StockTickQueue>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StockTickQueueMap()
        {
        }
    }
}
