/*
 * Checks that a virtual list view over a page-caching source asks for the count once and for each
 * needed page once, and that a second list over the same source is answered from that source's
 * cache. UiContext is installed as the current synchronization context, so results posted back by
 * the list run only when RunUntil pumps them on the test thread. CountingSource records every
 * count and page request so the assertions can compare the exact fetch sequence.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanvafen.AgOlap.DataVirtualization;
using Xunit;

namespace Lanvafen.Client.Tests
{
    /// <summary>
    /// xUnit runs test classes that share a collection name one after another, not in parallel.
    /// </summary>
    [Collection("Thread pool")]
    public class VirtualListTests
    {
        /// <summary>
        /// 25 items in pages of 10; the fetches are recorded.
        /// </summary>
        private class CountingSource : CachingSourceCollection<string>
        {
            /// <summary>
            /// Read at the end to confirm that both lists together asked for the count only once.
            /// </summary>
            public int CountFetches;
            /// <summary>
            /// Entries read "start+count", e.g. "10+10" for the page starting at item 10. They are
            /// appended under a lock on the list itself.
            /// </summary>
            public readonly List<string> PageFetches = new List<string>();

            public CountingSource() : base(10)
            {
            }

            protected override Task<int> FetchCountAsyncOverride()
            {
                CountFetches++;
                return Task.FromResult(25);
            }

            /// <summary>
            /// Builds "item" plus the index for start up to start+count-1, cut off at 25. For
            /// example, the page at 20 asked for 10 yields only five items, item20 to item24.
            /// </summary>
            protected override Task<IList<string>> FetchPageAsyncOverride(int start, int count)
            {
                lock (PageFetches)
                    PageFetches.Add(start + "+" + count);
                // Answered a little later, as a server does: a page asked for twice meanwhile is fetched twice.
                return Task.Delay(50).ContinueWith(t => (IList<string>)Enumerable.Range(start, Math.Min(count, 25 - start)).Select(i => "item" + i).ToList());
            }
        }

        /// <summary>
        /// The test's thread as a UI thread: what is posted to it runs when RunUntil pumps.
        /// </summary>
        private class UiContext : SynchronizationContext
        {
            /// <summary>
            /// Holds posted callbacks until RunUntil takes them. TryTake can wait for a callback
            /// posted from another thread.
            /// </summary>
            private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                // The callback is queued, not run, so nothing posted to this context happens until
                // the test pumps.
                posted.Add(() => d(state));
            }

            public void RunUntil(Func<bool> done)
            {
                Action action;
                // The condition is checked before each take, so this returns at once if it already
                // holds. Otherwise it runs queued callbacks one at a time until the condition
                // holds.
                while (!done())
                {
                    // Waits up to 30000 ms for the next callback; if none arrives, the test fails
                    // with "nothing arrived" instead of hanging.
                    Assert.True(posted.TryTake(out action, 30000), "nothing arrived");
                    action();
                }
            }
        }

        [Fact]
        public void VirtualListView_FetchesTheCountThenEachPageOnce_AndTheSourceCachesPagesForTheNextList()
        {
            // The previous context is saved here and restored in finally, so later code on this
            // thread does not keep UiContext.
            var old = SynchronizationContext.Current;
            var ui = new UiContext();
            SynchronizationContext.SetSynchronizationContext(ui);
            try
            {
                var source = new CountingSource();
                var view = new VirtualListView<string>(new VirtualList<string>(source, 10));
                var counts = new List<int>();
                view.PropertyChanged += (s, e) => counts.Add(view.Count);

                // The view is empty until the count fetch completes and its result is pumped
                // through the context.
                Assert.Empty(view);
                // The handler records view.Count at each change; a single entry of 25 shows the
                // count arrived in one notification.
                ui.RunUntil(() => counts.Count > 0);
                Assert.Equal(new[] { 25 }, counts);

                // Indexes 12 and 15 lie in the same page starting at 10, so one fetch "10+10"
                // should fill both.
                var item12 = view[12];
                var item15 = view[15];
                Assert.False(item12.IsFetched);
                ui.RunUntil(() => item12.IsFetched);
                Assert.Equal(new[] { "item12", "item15" }, new[] { item12.Item, item15.Item });
                // Asking again for an index returns the same placeholder object that was filled
                // in.
                Assert.Same(item12, view[12]);
                var last = view[24];
                ui.RunUntil(() => last.IsFetched);
                Assert.Equal("item24", last.Item);
                // Only indexes 12, 15 and 24 were read, so the page at 0 is never requested.
                Assert.Equal(new[] { "10+10", "20+10" }, source.PageFetches);

                // A new list over the same source, as the slider makes on each update.
                var again = new VirtualListView<string>(new VirtualList<string>(source, 10));
                // The new list should take its count from the source without asking again.
                ui.RunUntil(() => again.Count == 25);
                var item13 = again[13];
                ui.RunUntil(() => item13.IsFetched);
                Assert.Equal("item13", item13.Item);
                // Still one count fetch and two page fetches: the second list was answered from
                // the cached count and the cached page "10+10".
                Assert.Equal(1, source.CountFetches);
                Assert.Equal(2, source.PageFetches.Count);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }
    }
}
