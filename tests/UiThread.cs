using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xunit;

// The managers are singletons over a static kernel: no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telbeno.Zalsatia.WordRake.Tests
{
    /// <summary>
    /// Runs test bodies on one UI thread, the one whose dispatcher the managers capture, so that
    /// the work they queue always runs inside the progress dialog.
    /// </summary>
    internal static class UiThread
    {
        private static readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

        static UiThread()
        {
            var thread = new Thread(() =>
            {
                foreach (Action action in _work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action body)
        {
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception ex)
                    {
                        failure = ExceptionDispatchInfo.Capture(ex);
                    }
                    done.Set();
                });
                Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "The UI thread hung.");
            }
            if (failure != null)
            {
                failure.Throw();
            }
        }
    }
}
