/*
 * Tracks the latest tick of one symbol and the whole-minute boundary it falls in. When an update
 * moves that boundary, it records Environment.TickCount, so IsStale can tell how long the boundary
 * has stayed unchanged.
 */
namespace TickState
{
    using System;
    using Vellanex.Lib.Delivery.HTTP.Client;
    using Vellanex.EvleLin;
    using System.Runtime.CompilerServices;

    internal class TickTracker
    {
		private HTTPClient.Tick lastTick;

        public DateTime CachedBoundary;

        private Int64 boundaryChangedTicks;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HTTPClient.Tick LastTick()
        {
            return lastTick;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime CurrentBoundary()
        {
            if (this.LastTick() == null)
            {
                ResetBoundary();
            }
            else
            {
                // Rounds up to a whole minute: 10:15:00 stays 10:15:00 and 10:15:01 becomes
                // 10:16:00; fractions of a second are not cleared.
                CachedBoundary = HyperServer.GetLocalDate(this.LastTick().Timestamp);
                CachedBoundary = CachedBoundary.AddSeconds(59);
                CachedBoundary = CachedBoundary.AddSeconds(-CachedBoundary.Second);
            }

            return CachedBoundary;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetBoundary()
        {
            // The reset lasts only until the next CurrentBoundary call, which recomputes the
            // boundary from the last tick whenever one exists.
            CachedBoundary = DateTime.MinValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsStale()
        {
            // Environment.TickCount wraps after about 24.9 days; the unchecked Int32 subtraction
            // still gives the right gap across one wrap.
            return (unchecked(Environment.TickCount - (int)boundaryChangedTicks) > 64935);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTick(HTTPClient.Tick tick)
        {
            DateTime newBoundary = HyperServer.GetLocalDate(tick.Timestamp);

            newBoundary = newBoundary.AddSeconds(59);
            newBoundary = newBoundary.AddSeconds(-newBoundary.Second);

            // With no previous tick, CurrentBoundary returns MinValue, so the first update records
            // a boundary change.
            if (this.CurrentBoundary() != newBoundary)
            {
                boundaryChangedTicks = System.Environment.TickCount;
            }

            this.lastTick = tick;
        }
    }
}
