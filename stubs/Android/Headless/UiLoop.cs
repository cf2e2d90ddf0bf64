// Stand-in (stubs/Android) of the Android main thread for the headless Forms platform: one loop
// thread with a SynchronizationContext, so async void handlers and continuations run on it.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace DalneRia.Stubs
{
    public sealed class UiLoop : IDisposable
    {
        [ThreadStatic] static UiLoop current;

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int pending;
        int operations;
        long lastWorkTicks = Environment.TickCount64;

        public UiLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "ui loop" };
            thread.Start();
        }

        /// <summary>The loop whose thread is running the caller, if any.</summary>
        public static UiLoop Current => current;

        public bool IsLoopThread => Thread.CurrentThread == thread;

        /// <summary>True when nothing is queued or running.</summary>
        public bool IsEmpty => Volatile.Read(ref pending) == 0;

        /// <summary>async void methods started on the loop and not yet ended (they may be
        /// awaiting a delay, a request or an answer).</summary>
        public int Operations => Volatile.Read(ref operations);

        /// <summary>Milliseconds since the last work item ended.</summary>
        public long QuietMilliseconds => Environment.TickCount64 - Interlocked.Read(ref lastWorkTicks);

        /// <summary>Runs after every work item on the loop thread (the platform looks at the screen).</summary>
        public event Action AfterEach;

        /// <summary>An exception that escaped a work item: reported, never fatal.</summary>
        public event Action<Exception> Unhandled;

        /// <summary>Queues work; false (and dropped) once the loop has stopped.</summary>
        public bool Post(Action action)
        {
            Interlocked.Increment(ref pending);
            try
            {
                queue.Add(action);
                return true;
            }
            catch (InvalidOperationException)
            {
                Interlocked.Decrement(ref pending);
                return false;
            }
        }

        /// <summary>Runs <paramref name="func"/> on the loop and waits for it; its exception is rethrown here.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsLoopThread) return func();
            T result = default;
            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            var posted = Post(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            });
            if (!posted) throw new ObjectDisposedException(nameof(UiLoop), "The loop has stopped.");
            done.Wait();
            error?.Throw();
            return result;
        }

        public void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        void Run()
        {
            current = this;
            SynchronizationContext.SetSynchronizationContext(new LoopContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Guard(action);
                Guard(AfterEach);
                Interlocked.Exchange(ref lastWorkTicks, Environment.TickCount64);
                Interlocked.Decrement(ref pending);
            }
        }

        void Guard(Action action)
        {
            if (action == null) return;
            try { action(); }
            catch (Exception e)
            {
                if (Unhandled == null) Console.Error.WriteLine(e);
                else Unhandled(e);
            }
        }

        public void Dispose() => queue.CompleteAdding();

        sealed class LoopContext : SynchronizationContext
        {
            readonly UiLoop loop;
            public LoopContext(UiLoop loop) => this.loop = loop;
            public override void Post(SendOrPostCallback d, object state) => loop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => loop.Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
            public override void OperationStarted() => Interlocked.Increment(ref loop.operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref loop.operations);
        }
    }
}
