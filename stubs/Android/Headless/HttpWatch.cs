// Stand-in (stubs/Android) helper of the headless Forms platform: counts the HTTP requests the
// app has in flight (HttpClient's diagnostic events), so the device can wait for its answers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace DalneRia.Stubs
{
    public static class HttpWatch
    {
        static int inFlight;
        static long lastEndTicks;
        static int started;

        public static int InFlight => Volatile.Read(ref inFlight);

        /// <summary>Milliseconds since the last request ended.</summary>
        public static long QuietMilliseconds => Environment.TickCount64 - Interlocked.Read(ref lastEndTicks);

        /// <summary>Starts listening once per process.</summary>
        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 1) return;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(OnEvent));
            }));
        }

        static void OnEvent(KeyValuePair<string, object> e)
        {
            // Written once per request before it is sent and once after it ends, however it ends.
            if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref inFlight);
            else if (e.Key == "System.Net.Http.Response")
            {
                Interlocked.Decrement(ref inFlight);
                Interlocked.Exchange(ref lastEndTicks, Environment.TickCount64);
            }
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) => this.next = next;
            public void OnNext(T value) => next(value);
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
