// Stand-in for Xamarin.Forms (not served here): the phone's one UI thread. The host pumps it;
// awaits in the app resume on it; Device.StartTimer posts to it; pages and popups change on it only.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public sealed class UiThread : SynchronizationContext
    {
        public static UiThread Main { get; private set; }
        public readonly List<Exception> Errors = new List<Exception>();
        readonly Queue<Action> queue = new Queue<Action>();
        int operations, userWaits;

        public UiThread() { Main = this; }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue) { queue.Enqueue(() => d(state)); Monitor.PulseAll(queue); }
        }

        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        // Android refuses a change of the views from another thread.
        public static void Check()
        {
            if (Main != null && Current != Main) throw new InvalidOperationException("Only the original thread that created a view hierarchy can touch its views.");
        }

        // A task that only the person at the phone ends (an alert, a popup awaited by the app).
        public static void WaitingForUser(Task task)
        {
            var ui = Main;
            if (ui == null) return;
            Interlocked.Increment(ref ui.userWaits);
            task.ContinueWith(t => Interlocked.Decrement(ref ui.userWaits), TaskContinuationOptions.ExecuteSynchronously);
        }

        // Runs the action on the UI thread, then everything it sets going, until the app waits on the person
        // (or, with minSeconds, at least that long, so timers fire).
        public void Run(Action action, double minSeconds = 0, double maxSeconds = 30)
        {
            if (action != null) Post(_ => action(), null);
            var old = Current;
            SetSynchronizationContext(this);
            var start = DateTime.UtcNow;
            try
            {
                while (true)
                {
                    Action next = null;
                    lock (queue)
                    {
                        if (queue.Count > 0) next = queue.Dequeue();
                        else
                        {
                            var passed = (DateTime.UtcNow - start).TotalSeconds;
                            if (passed >= maxSeconds || passed >= minSeconds && operations <= userWaits) return;
                            Monitor.Wait(queue, 20);
                            continue;
                        }
                    }
                    try { next(); } catch (Exception e) { Errors.Add(e); }
                }
            }
            finally { SetSynchronizationContext(old); }
        }
    }
}
