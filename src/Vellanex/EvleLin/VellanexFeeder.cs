/*
 * Buffers realtime ticks from the static HTTPClient per stock and releases them in order to one
 * shared queue for a consumer. The constructor subscribes to HTTPClient events and starts a
 * background loop. Incoming ticks land in per-stock queues only for stocks registered through
 * PauseFeed, ForceStartTick or ResumeFeed. Every few milliseconds the loop moves at most one tick
 * per active stock into the shared queue, dropping stale or offline ticks and marking sequence
 * gaps, then raises OnNewTick. Consumers poll SafeCount and call SafeDequeue, which raises
 * OnHistoryNeeded for adjusted or gap-marked ticks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vellanex.Lib.Delivery.HTTP.Client;
using System.Threading;
using Vellanex.EvleLin;
using Vellanex.EvleLin.Log;

using System.Runtime.CompilerServices;

namespace Vellanex.EvleLin
{
    public class VellanexFeeder : IDisposable
    {
        /// <summary>
        /// Kept sorted by stock string, so DrainSymbolQueues visits stocks in key order on each
        /// pass.
        /// </summary>
        private StockFeedStorage.StockTickQueueMap symbolQueues = new StockFeedStorage.StockTickQueueMap();
        /// <summary>
        /// Output queue, filled by DrainSymbolQueues on the feed thread and emptied by SafeDequeue
        /// on the consumer's thread. Both sides lock its SyncRoot.
        /// </summary>
        private Queue<HTTPClient.Tick> tickQueue = new Queue<HTTPClient.Tick>();
        /// <summary>
        /// Serializes writes to SyncDateTime coming from tick-delivery callbacks.
        /// </summary>
        private object syncLock = new object();
        /// <summary>
        /// Volatile so that StopAll's wait loop, on another thread, sees FeedLoop clear it.
        /// </summary>
        private volatile bool isRunning = false;
        /// <summary>
        /// Starts at the local clock and is replaced by the timestamp of each Clock tick.
        /// </summary>
        private DateTime syncDateTime = DateTime.Now;
        private string statusText = "";
        
        /// <summary>
        /// While false, DrainSymbolQueues still dequeues ticks from active stocks but discards them
        /// instead of forwarding them.
        /// </summary>
        private bool online = false;
        
        /// <summary>
        /// Backing fields for the three public events. Their add and remove accessors swap them
        /// without a lock, and code that raises them copies the field to a local before the null
        /// check.
        /// </summary>
        private NewTickDelegate newTickHandler;
        private HistoryNeededDelegate historyNeededHandler;
        private HTTPClient.RealtimeStatusChangeDelegate statusChangeHandler;
        /// <summary>
        /// Kept so Dispose can unsubscribe the same delegate instances from HTTPClient's events,
        /// since a fresh lambda would not match.
        /// </summary>
        private HTTPClient.TickDelegate clientTickHandler;
        private HTTPClient.RealtimeStatusChangeDelegate clientStatusHandler;

        public bool Online
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return online;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                online = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SafeEnqueueinSymbolsTicks(HTTPClient.Tick tick)
        {
            // Clock ticks update SyncDateTime even when the stock has no queue entry, because this
            // runs before the key check.
            UpdateSyncDateTime(tick);

            // Ticks for stocks with no queue entry are dropped. Only PauseFeed, ForceStartTick or
            // ResumeFeed create an entry.
            // The map's SyncRoot guards the map and every per-stock queue, as in DrainSymbolQueues.
            lock (((ICollection)symbolQueues).SyncRoot)
            {
                if (symbolQueues.ContainsKey(tick.Stock))
                {
                    symbolQueues[tick.Stock].Enqueue(tick);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSyncDateTime(HTTPClient.Tick tick)
        {
            if (tick.Type == HTTPClient.TickType.Clock)
            {
                lock (syncLock)
                {
                    SyncDateTime = tick.Timestamp;
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SafeEnqueue(HTTPClient.Tick tick)
        {
            lock (((ICollection)tickQueue).SyncRoot)
            {
                tickQueue.Enqueue(tick);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HTTPClient.Tick SafeDequeue()
        {
            // Queue.Dequeue throws InvalidOperationException on an empty queue, so callers check
            // SafeCount first.
            HTTPClient.Tick dequeued = null;
            lock (((ICollection)tickQueue).SyncRoot)
            {
                dequeued = tickQueue.Dequeue();

                // Heartbeat ticks skip the status checks and are returned as they are. History
                // handlers run on the caller's thread while the tick-queue lock is still held.
                if (dequeued != null && dequeued.Type != HTTPClient.TickType.Heartbeat)
                {
                    // Adjust is raised at most once per stock, because adjustedStocks is static,
                    // shared by all feeders and only ever added to. Later J ticks for that stock
                    // pass through without an event.
                    if (dequeued.Status == "J")
                    {
                        if (!adjustedStocks.Contains(dequeued.Stock))
                        {
                            adjustedStocks.Add(dequeued.Stock);

                            HistoryNeededDelegate adjustHandler = historyNeededHandler;
                            if (adjustHandler != null)
                            {
                                adjustHandler(dequeued.Stock, HistoryNeededEvent.Adjust);
                            }
                        }
                    }
                    else if (dequeued.Status == "*")
                    {
                        // DrainSymbolQueues sets * when it detects a gap in order numbers. Every
                        // such tick logs its PreviousOrderNumber and raises LostTick, with no
                        // once-per-stock limit.
                        Log.StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.TickManager, "Prev Tick = " + dequeued.PreviousOrderNumber.ToString());
                        HistoryNeededDelegate lostTickHandler = historyNeededHandler;
                        if (lostTickHandler != null)
                        {
                            lostTickHandler(dequeued.Stock, HistoryNeededEvent.LostTick);
                        }
                    }
                }
            }
            return dequeued;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SafeCount()
        {
            // Consumers call this before SafeDequeue, because dequeuing from an empty queue
            // throws.
            lock (((ICollection)tickQueue).SyncRoot)
            {
                return tickQueue.Count;
            }
        }
        public bool IsRunning
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isRunning;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                isRunning = value;
            }
        }

        public DateTime SyncDateTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return syncDateTime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                syncDateTime = value;
            }
        }
        public event NewTickDelegate OnNewTick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // The handler is combined onto the value just read and published with
                // CompareExchange. If another thread changed the field in between, CompareExchange
                // returns that newer value and the loop retries with it. The other five accessors
                // follow the same pattern.
                NewTickDelegate oldHandler;
                NewTickDelegate newHandler;
                oldHandler = newTickHandler;
                do
                {
                    newHandler = oldHandler;
                    NewTickDelegate temp = (NewTickDelegate)Delegate.Combine(newHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref newTickHandler, temp, newHandler);
                } while (oldHandler != newHandler);

            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                NewTickDelegate oldHandler;
                NewTickDelegate newHandler;
                oldHandler = newTickHandler;
                do
                {
                    newHandler = oldHandler;
                    // Delegate.Remove returns the list unchanged if value is not subscribed, and
                    // null once the last handler is gone.
                    NewTickDelegate temp = (NewTickDelegate)Delegate.Remove(newHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref newTickHandler, temp, newHandler);
                } while (oldHandler != newHandler);
            }
        }
        
        public event HistoryNeededDelegate OnHistoryNeeded
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                HistoryNeededDelegate oldHandler;
                HistoryNeededDelegate newHandler;
                oldHandler = historyNeededHandler;
                do
                {
                    newHandler = oldHandler;
                    HistoryNeededDelegate temp = (HistoryNeededDelegate)Delegate.Combine(newHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref historyNeededHandler, temp, newHandler);
                } while (oldHandler != newHandler);

            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                HistoryNeededDelegate oldHandler;
                HistoryNeededDelegate newHandler;
                oldHandler = historyNeededHandler;
                do
                {
                    newHandler = oldHandler;
                    HistoryNeededDelegate temp = (HistoryNeededDelegate)Delegate.Remove(newHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref historyNeededHandler, temp, newHandler);
                } while (oldHandler != newHandler);
            }
        }
        
        public event HTTPClient.RealtimeStatusChangeDelegate OnStatusChange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                HTTPClient.RealtimeStatusChangeDelegate oldHandler;
                HTTPClient.RealtimeStatusChangeDelegate newHandler;
                oldHandler = statusChangeHandler;
                do
                {
                    newHandler = oldHandler;
                    HTTPClient.RealtimeStatusChangeDelegate temp = (HTTPClient.RealtimeStatusChangeDelegate)Delegate.Combine(newHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref statusChangeHandler, temp, newHandler);
                } while (oldHandler != newHandler);

            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                HTTPClient.RealtimeStatusChangeDelegate oldHandler;
                HTTPClient.RealtimeStatusChangeDelegate newHandler;
                oldHandler = statusChangeHandler;
                do
                {
                    newHandler = oldHandler;
                    HTTPClient.RealtimeStatusChangeDelegate temp = (HTTPClient.RealtimeStatusChangeDelegate)Delegate.Remove(newHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref statusChangeHandler, temp, newHandler);
                } while (oldHandler != newHandler);
            }
        }

        /// <summary>
        /// Not null while the loop thread exists. FeedLoop clears it on exit, which lets
        /// StartFeedThread create a new thread.
        /// </summary>
        Thread feedThread = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartFeedThread()
        {
            if (feedThread == null)
            {
                // Cleared before the start so that a loop created after StopAll does not exit at
                // once.
                stopRequested = false;
                // A background thread, so it does not keep the process alive if StopAll is never
                // called.
                feedThread = new Thread(FeedLoop)
                {
                    IsBackground = true
                };
                feedThread.Start();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrainSymbolQueues()
        {
            HTTPClient.Tick item;

            lock(((ICollection)symbolQueues).SyncRoot)
            {
                foreach (KeyValuePair<string, VA0gkFNoo20mURgj4h.StockTickQueue> kvp in symbolQueues)
                {
                    // Paused stocks keep collecting ticks in their queues, and those ticks are
                    // released here only after ResumeFeed reactivates the stock.
                    if (kvp.Value.IsActive)
                    {
                        if (kvp.Value.Count > 0)
                        {
                            // Only one tick per stock is taken per pass. A backlog of n ticks
                            // therefore takes n loop iterations of about 5 ms each to release, and
                            // stocks are interleaved in key order.
                            item = kvp.Value.Dequeue();
                            // A date change resets the sequence, so the first tick of a new day
                            // passes the order-number check even if numbering restarted lower.
                            if (kvp.Value.LastTimestamp.Date != item.Timestamp.Date)
                            {
                                kvp.Value.LastOrderNumber = 0;
                            }
                            // A tick at or below the last forwarded order number, or any tick
                            // while Online is false, has already been dequeued and is dropped here
                            // without being tracked.
                            if (kvp.Value.LastOrderNumber < item.OrderNumber && Online)
                            {
                                // With LastOrderNumber 100, a tick whose PreviousOrderNumber is
                                // 100 is contiguous. A PreviousOrderNumber of 103 means ticks
                                // after 100 were missed, so that tick is marked *. A zero on
                                // either side skips the check, as happens right after the date
                                // reset.
                                if (item.PreviousOrderNumber != 0 && kvp.Value.LastOrderNumber != 0 && kvp.Value.LastOrderNumber < item.PreviousOrderNumber)
                                {
                                    item.Status = "*";
                                }
                                    
                            
                                // SafeEnqueue takes the tick-queue lock while the map lock is
                                // held, so any code that takes both locks must keep this
                                // map-then-queue order.
                                SafeEnqueue(item);
                                // LastOrderNumber and LastTimestamp advance only for forwarded
                                // ticks, so they describe the last tick the consumer can see.
                                kvp.Value.LastOrderNumber = item.OrderNumber;
                                kvp.Value.LastTimestamp = item.Timestamp;
                            }
                        }
                    }
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FeedLoop()
        {
            IsRunning = true;

            while (!stopRequested)
            {
                try
                {
                    DrainSymbolQueues();

                    // Copied to a local so that an unsubscribe between the null check and the call
                    // cannot null it out. The event fires on every pass while the queue is not
                    // empty, not once per tick.
                    NewTickDelegate handler = newTickHandler;
                    if (SafeCount() > 0 && handler != null)
                    {
                        handler();
                    }

                    Thread.Sleep(5);

                }
                catch (Exception Ex)
                {
                    
                    // Exceptions, including one thrown by a subscriber, are written to the console
                    // and the loop keeps running.
                    Console.WriteLine("Pool " + Ex.Message);
                    Thread.Sleep(5);
                }
            }

            // IsRunning is cleared before feedThread, so StopAll's wait ends only after the loop
            // has stopped touching the queues.
            IsRunning = false;
            feedThread = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PauseFeed(string Stock)
        {
            lock (((ICollection)symbolQueues).SyncRoot)
            {
                if (!symbolQueues.ContainsKey(Stock))
                {
                    // Pausing an unknown stock creates its entry, so ticks for that stock start
                    // buffering from now on.
                    symbolQueues.Add(Stock, new VA0gkFNoo20mURgj4h.StockTickQueue());
                }
                symbolQueues[Stock].IsActive = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopAll()
        {
            stopRequested = true;

            // Waits for FeedLoop to exit before clearing the map, so the loop never iterates a map
            // while it is being emptied.
            while (IsRunning)
            {
                System.Threading.Thread.Sleep(10);
            }

            lock (((ICollection)symbolQueues).SyncRoot)
            {
                // Removing index 0 repeatedly empties the map, and afterwards each stock's ticks
                // are dropped until it is registered again. tickQueue is left as it is.
                while (symbolQueues.Count > 0)
                {
                    symbolQueues.RemoveAt(0);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ForceStartTick(string Stock)
        {
            // The entry is created before registering with HTTPClient, so ticks that arrive once
            // the feed starts have a queue to land in.
            lock (((ICollection)symbolQueues).SyncRoot)
            {
                if (!symbolQueues.ContainsKey(Stock))
                {
                    symbolQueues.Add(Stock, new VA0gkFNoo20mURgj4h.StockTickQueue());
                }
            }
            // Returns true only when RegisterOrder reports StartingFeed. Any other status returns
            // false, but the entry stays in the map.
            return HTTPClient.RegisterOrder(Stock) == HTTPClient.RegisterStatus.StartingFeed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResumeFeed(string Stock, long lastOrderNumber)
        {
            lock (((ICollection)symbolQueues).SyncRoot)
            {
                if (symbolQueues.ContainsKey(Stock))
                {
                    symbolQueues[Stock].IsActive = true;
                    // The caller sets where the sequence resumes, so ticks at or below lastOrderNumber are
                    // discarded and gap checks continue from there.
                    symbolQueues[Stock].LastOrderNumber = lastOrderNumber;
                }
                else
                {
                    // A newly added entry keeps the StockTickQueue defaults, and lastOrderNumber is not
                    // applied to it.
                    symbolQueues.Add(Stock, new VA0gkFNoo20mURgj4h.StockTickQueue());
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsStockRunning(string Stock)
        {
            lock (((ICollection)symbolQueues).SyncRoot)
            {
                // Returns false both for unknown stocks and for paused ones.
                if (symbolQueues.ContainsKey(Stock) && symbolQueues[Stock].IsActive)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VellanexFeeder()
        {
            // Handlers are attached before StartRealtime, so no early tick or status change is
            // missed. HTTPClient's events are static, so each feeder adds its own subscription.
            HTTPClient.OnTick += clientTickHandler = (HTTPClient.Tick tick) => { SafeEnqueueinSymbolsTicks(tick); };
            HTTPClient.OnStatusChange += clientStatusHandler = (HTTPClient.RealtimeConnectionStatus status, System.Net.HttpStatusCode statusCode, string message) =>
            {
                HTTPClient.RealtimeStatusChangeDelegate handler = statusChangeHandler;
                if (handler != null)
                {
                    handler(status, statusCode, message);
                }
            };
            HTTPClient.StartRealtime();
            // The loop starts with no stocks registered, so ticks are dropped until a stock is
            // added.
            StartFeedThread();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Stops HTTPClient's realtime feed only if it is running, then detaches the stored
            // handlers. StopAll then waits for the loop to end and empties the map.
            if (HTTPClient.IsRunning)
            {
                HTTPClient.StopRealtime();
            }
            HTTPClient.OnTick -= clientTickHandler;
            HTTPClient.OnStatusChange -= clientStatusHandler;
             StopAll();
        }
        /// <summary>
        /// Volatile so the feed thread sees StopAll's request on its next loop check.
        /// </summary>
        volatile bool stopRequested = false;
        private static List<string> adjustedStocks = new List<string>();
    }
}
