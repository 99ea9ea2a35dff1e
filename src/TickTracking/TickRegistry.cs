/*
 * Keeps one TickTracker per symbol in a static dictionary and classifies incoming ticks against
 * it. CheckTick creates a tracker for unseen symbols and discards same-day repeated or older order
 * numbers, returning Loose when the tracker is stale. RecordTick replaces a symbol's tracker with
 * one seeded from a synthetic tick.
 */
namespace TickTracking
{
    using System;
    using System.Collections.Generic;
    using Vellanex.Lib.Delivery.HTTP.Client;
    using Vellanex.EvleLin;
    using TickState;
    using System.Runtime.CompilerServices;

    internal class TickRegistry
    {
        private static Dictionary<string, TickTracker> trackers = new Dictionary<string, TickTracker>();

        private static DateTime lastRecordedTime = DateTime.MinValue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static TickTracker FindTracker(string symbol)
        {
            if (trackers.ContainsKey(symbol))
            {
                return trackers[symbol];
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RecordTick(string symbol, long orderNumber, DateTime timestamp)
        {
            // The cutoff is shared by all symbols, so an earlier timestamp is dropped even for a
            // different symbol; equal timestamps pass.
            if (timestamp < lastRecordedTime)
            {
                return;
            }

            lastRecordedTime = timestamp;

            HTTPClient.Tick tick = new HTTPClient.Tick();
            tick.Stock = symbol;
            // Convert.ToUInt32 throws OverflowException for negative or too-large order numbers.
            tick.OrderNumber = Convert.ToUInt32(orderNumber);
            tick.Timestamp = timestamp;
            tick.Status = " ";

            // A fresh tracker replaces any existing one, so the symbol's previous boundary timing
            // is lost.
            TickTracker tracker = new TickTracker();
            tracker.UpdateTick(tick);

            if (trackers.ContainsKey(symbol))
            {
                trackers[symbol] = tracker;
            }
            else
            {
                trackers.Add(symbol, tracker);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ResetSymbol(string symbol)
        {
            // Unknown symbols are ignored; only the cached boundary is cleared, and the last tick
            // is kept.
            TickTracker tracker = FindTracker(symbol);

            if (tracker != null)
            {
                tracker.ResetBoundary();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TickCheck CheckTick(HTTPClient.Tick tick)
        {
            TickTracker tracker = FindTracker(tick.Stock);

            if (tracker == null)
            {
                TickTracker newTracker = new TickTracker();

                newTracker.UpdateTick(tick);

                trackers.Add(tick.Stock, newTracker);

                return TickCheck.Put;
            }
            else
            {
                // A same-day tick whose order number is not above the last one is discarded
                // without touching the tracker; a lower number on a different local day is
                // accepted.
                if (tick.OrderNumber <= tracker.LastTick().OrderNumber)
                {
                    DateTime oldServerDateTime = HyperServer.GetLocalDate(tracker.LastTick().Timestamp);

                    if (oldServerDateTime.Date == HyperServer.GetLocalDate(tick.Timestamp).Date)
                    {
                        return TickCheck.Discard;
                    }
                }

                tracker.UpdateTick(tick);

                // UpdateTick has just reset the timer if this tick moved to a new minute, so Loose
                // arises only when the boundary has stayed unchanged for more than 64935 ms.
                if (tracker.IsStale())
                {
                    return TickCheck.Loose;
                }
          
                return TickCheck.Put;
            }
        }
    }
}
