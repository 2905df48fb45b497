/*
 * Stand-in for Silverlight's UI thread (System.Windows.Threading): one dispatcher whose queue and
 * timers run on the phone's UI thread, with a SynchronizationContext that posts to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using WindowsPhone;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private static readonly Dispatcher _current = new Dispatcher();
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly List<DispatcherTimer> _timers = new List<DispatcherTimer>();

        internal static Dispatcher Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Returns nothing here, where Silverlight's BeginInvoke returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            lock (_queue)
            {
                _queue.Enqueue(a);
                Monitor.PulseAll(_queue);
            }
        }

        internal void AddTimer(DispatcherTimer timer)
        {
            lock (_queue)
            {
                if (!_timers.Contains(timer)) _timers.Add(timer);
                Monitor.PulseAll(_queue);
            }
        }

        internal void RemoveTimer(DispatcherTimer timer)
        {
            lock (_queue) _timers.Remove(timer);
        }

        /// <summary>While the app is dormant its timers do not tick.</summary>
        internal bool Paused { get; set; }

        internal void Clear()
        {
            Paused = false;
            lock (_queue)
            {
                _queue.Clear();
                _timers.Clear();
            }
        }

        /// <summary>Lets the timers run as if the time had passed (tests do not wait an hour).</summary>
        internal void Advance(TimeSpan time)
        {
            lock (_queue)
            {
                foreach (var timer in _timers) timer.Due -= time;
                Monitor.PulseAll(_queue);
            }
        }

        /// <summary>Runs queued work and due timers on the calling thread until stop is set.</summary>
        internal void Run(Func<bool> stop)
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            while (!stop())
            {
                Action next = null;
                DispatcherTimer due = null;
                lock (_queue)
                {
                    if (_queue.Count > 0)
                    {
                        next = _queue.Dequeue();
                    }
                    else
                    {
                        var now = DateTime.UtcNow;
                        var wait = TimeSpan.FromMilliseconds(50);
                        foreach (var timer in Paused ? new List<DispatcherTimer>() : _timers)
                        {
                            if (timer.Due <= now) { due = timer; break; }
                            if (timer.Due - now < wait) wait = timer.Due - now;
                        }
                        if (due == null) Monitor.Wait(_queue, wait);
                    }
                }
                // An exception from queued work or a tick goes through Phone.Guard, which ends the
                // app; in Silverlight a handler of Application.UnhandledException can mark it
                // handled and the loop goes on.
                if (next != null) Phone.Guard(next);
                if (due != null)
                {
                    due.Due = DateTime.UtcNow + due.Interval;
                    Phone.Guard(due.RaiseTick);
                }
            }
        }
    }

    internal class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherSynchronizationContext(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _dispatcher.BeginInvoke(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Phone.Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; private set; }

        internal DateTime Due { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            Due = DateTime.UtcNow + Interval;
            Dispatcher.Current.AddTimer(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            Dispatcher.Current.RemoveTimer(this);
        }

        internal void RaiseTick()
        {
            if (IsEnabled && Tick != null) Tick(this, EventArgs.Empty);
        }
    }
}
