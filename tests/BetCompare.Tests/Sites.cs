using System.Net;
using Xunit;

// The tests that switch to the empty stand-in change the process-wide proxy, so none run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BetCompare.Tests
{
    /// <summary>
    /// The sites' stand-ins that stubs/with-sites.sh starts: the proxy settings point at the one
    /// serving stubs/sites; Empty switches the readers to the one serving an empty folder.
    /// </summary>
    static class Sites
    {
        public const string Connexion = "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";

        /// <summary>Runs body with the readers pointed at the stand-in that serves an empty folder.</summary>
        public static void Empty(Action body)
        {
            var proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy(Environment.GetEnvironmentVariable("SITES_EMPTY_PROXY"));
            try
            {
                body();
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        /// <summary>Starts start on this thread as the phone's main loop, and runs the work posted back to it until done.</summary>
        public static void OnMainLoop(Action start, Func<bool> done)
        {
            var loop = new MainLoop();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(loop);
            try
            {
                start();
                WaitUntil(() => { while (loop.Queue.TryTake(out var work)) work(); return done(); });
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        class MainLoop : SynchronizationContext
        {
            public readonly System.Collections.Concurrent.BlockingCollection<Action> Queue = new();
            public override void Post(SendOrPostCallback callback, object state) => Queue.Add(() => callback(state));
        }

        public static void WaitUntil(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }
    }
}
