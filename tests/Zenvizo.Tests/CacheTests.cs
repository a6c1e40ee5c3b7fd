/*
 * These tests check Cache<T>, a keyed store that lets an ItemLoad handler fill misses, drops items
 * after a delay given in seconds, and can hold items through weak references. The constructor's
 * first argument is that delay: 1 expires an item within 1.1 s, and -1 is refused. The timing
 * tests sleep real time, so they take several seconds each.
 */
using System;
using System.Threading;
using Xunit;
using Zenvizo.Data;

namespace Zenvizo.Tests
{
    public class CacheTests
    {
        [Fact]
        public void ItemLoadFillsMissesAndTheResultIsKept()
        {
            int loads = 0;
            Cache<string> cache = new Cache<string>(0);
            // Each load bumps the counter. The handler answers null for "unknown" only, so the
            // final count of 2 means "b" was loaded once and then served from the cache. "a" was
            // added and never loaded, and the null for "unknown" was not stored, as ToArray shows.
            cache.ItemLoad += (sender, e) => { loads++; e.Item = e.Key == "unknown" ? null : "value of " + e.Key; };
            cache.Add("a", "A");

            Assert.Equal("A", cache["a"]);
            Assert.Equal("value of b", cache.Get("b"));
            Assert.Equal("value of b", cache.Get("b"));
            Assert.Null(cache.Get("unknown"));
            Assert.Equal(2, loads);
            Assert.Equal(new[] { "A", "value of b" }, cache.ToArray());
            NamedCollection<string> named = cache.ToNamedCollection();
            // ToNamedCollection keeps the keys in the order their items came in.
            Assert.Equal(new[] { "a", "b" }, named.GetAllKeys());
            Assert.Equal("value of b", named["b"]);
        }

        [Fact]
        public void ItemsExpireAfterTheirDelay()
        {
            Cache<string> cache = new Cache<string>(1);
            cache.Add("a", "A");
            Assert.Equal("A", cache.Get("a"));
            // 1.1 s is just past the 1 s delay given to this cache.
            Thread.Sleep(1100);
            Assert.Null(cache.Get("a"));
            Assert.Empty(cache.ToArray());
            Assert.Throws<InvalidOperationException>(() => new Cache<string>(-1));
        }

        [Fact]
        public void AddingUnderAKeyInUseReplacesTheItemAndTheOldTimerLeavesTheNewOne()
        {
            Cache<string> cache = new Cache<string>(2);
            cache.Add("a", "old");
            cache.Add("a", "newer");
            Assert.Equal("newer", cache.Get("a"));
            Assert.Equal(new[] { "newer" }, cache.ToArray());

            // The first items' timers fire 5 s after they were added, while this one still holds.
            Thread.Sleep(4000);
            // Re-adding at 4 s and checking at 5.5 s puts the check after the earlier timers have
            // fired, so a stale timer that removed by key alone would make this Get return null.
            cache.Add("a", "newest");
            Thread.Sleep(1500);
            Assert.Equal("newest", cache.Get("a"));
        }

        [Fact]
        public void WeakReferencesLetCollectedItemsGo()
        {
            Cache<object> cache = new Cache<object>(0, true);
            object kept = new object();
            cache.Add("kept", kept);
            // The array is made inside another method so that no local of this test keeps it
            // reachable once that method returns.
            AddUnreferenced(cache);
            // A collect, a wait for finalizers and a second collect give the GC every chance to
            // clear the weak reference before the asserts.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            Assert.Same(kept, cache.Get("kept"));
            Assert.Null(cache.Get("dropped"));
        }

        private static void AddUnreferenced(Cache<object> cache)
        {
            cache.Add("dropped", new byte[1024]);
        }
    }
}
