using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;

namespace Zenvizo.Data
{
    /// <summary>
    /// Provides a caching system to cache object.
    /// </summary>
    /// <typeparam name="T">Specifies the type of object to cache.</typeparam>
    public class Cache<T> : NameObjectCollectionBase
    {
        #region Property Declaration
        /// <summary>
        /// Fires when an item is not found in the cache.
        /// </summary>
        public event EventHandler<CacheItemLoadEventArgs<T>> ItemLoad;

        /// <summary>
        /// Indicates whether to use a weak reference or not.
        /// </summary>
        private bool useWeakReferences;

        /// <summary>
        /// Contains the expiration delay of an object.
        /// </summary>
        private int expirationDelay;
        #endregion

        /// <summary>
        /// Provides a cache implementation.
        /// </summary>
        /// <param name="expirationDelay">Specifies the expiration delay of an object.</param>
        public Cache(int expirationDelay) : this(expirationDelay, false) { }

        /// <summary>
        /// Provides a cache implementation that uses weak references.
        /// </summary>
        /// <param name="expirationDelay">
        /// Specifies the expiration delay of an item.
        /// </param>
        /// <param name="useWeakReferences">
        /// Indicates whether to use weak references or not.
        /// </param>
        public Cache(int expirationDelay, bool useWeakReferences)
        {
            // Check for user errors
            if (expirationDelay < 0)
            {
                throw new InvalidOperationException("Cache expiration delay must be equal or upper than zero. Current value is " + expirationDelay.ToString());
            }

            // Zero means items never expire by time; a positive value is in seconds.
            this.useWeakReferences = useWeakReferences;
            this.expirationDelay = expirationDelay;
        }

        #region Methods
        /// <summary>
        /// Insert a new item in the cache.
        /// </summary>
        /// <param name="key">key Specifies the cache key used to reference the item.</param>
        /// <param name="item">Specifies the item to be added to the cache.</param>
        public void Add(string key, T item)
        {
            // Every public member locks on this instance, and expiry callbacks take the same lock
            // from timer threads.
            lock(this)
            {
                InternalAdd(key, item);
            }
        }

        /// <summary>
        /// Fires when an item is expired.
        /// </summary>
        protected void OnItemExpired(object sender, EventArgs e)
        {
            // Raised from the item's timer thread, not from a caller; the sender is the expired
            // item.
            CacheItem<T> item = (CacheItem<T>)sender;

            lock (this)
            {
                // Removes the entry by key, unless the key now holds a newer item, and unsubscribes,
                // so the item no longer refers to the cache.
                if (BaseGet(item.Key) == item)
                    BaseRemove(item.Key);
                item.ItemExpired -= new CacheItem<T>.OnItemExpired(OnItemExpired);
                item = null;
            }
        }

        /// <summary>
        /// Get an object from the cache, against it's given key.
        /// </summary>
        /// <param name="key">key specifies the cache key to use for the cache lookup.</param>
        /// <returns>The cached object or a null reference.</returns>
        public T Get(string key)
        {
            lock (this)
            {
                CacheItem<T> ci = (CacheItem<T>)BaseGet(key);
                // An item past its date, or one whose weak target was collected, counts as missing
                // even if its timer has not run yet.
                if (ci != null && !ci.Expired)
                {
                    return ci.Item;
                }

                if (ci != null)
                {
                    // NameObjectCollectionBase keeps duplicate keys, so the stale entry is removed
                    // before a reloaded item is added.
                    BaseRemove(key);
                }

                if (ItemLoad != null)
                {
                    CacheItemLoadEventArgs<T> args = new CacheItemLoadEventArgs<T>(key);
                    // The handler runs inside the cache lock. A non-null Item is cached with a new
                    // expiry and returned; otherwise default(T) is returned.
                    ItemLoad(this, args);
                    if (args.Item != null)
                    {
                        InternalAdd(key, args.Item);
                        return args.Item;
                    }
                }

                return default(T);
            }
        }

        /// <summary>
        /// Remove an item from the cache if exists.
        /// </summary>
        /// <param name="key">Specifies the cache key for the item to remove.</param>
        public void Remove(string key)
        {
            lock (this)
            {
                BaseRemove(key);
            }
        }

        /// <summary>
        /// Removes all items in the cache.
        /// </summary>
        public void Clear()
        {
            lock (this)
            {
                BaseClear();
            }
        }

        public T this[string index]
        {
            get { return Get(index); }
        }

        public T[] ToArray()
        {
            lock(this)
            {
                List<T> list = new List<T>();

                // Expired items are skipped but left in place; their timer or Get removes them.
                foreach (object o in BaseGetAllValues())
                {
                    CacheItem<T> item = (CacheItem<T>)o;
                    if (item != null && !item.Expired)
                    {
                        list.Add(item.Item);
                    }
                }

                return list.ToArray();
            }
        }

        public NamedCollection<T> ToNamedCollection()
        {
            lock(this)
            {
                NamedCollection<T> col = new NamedCollection<T>();

                foreach (string key in BaseGetAllKeys())
                {
                    CacheItem<T> item = (CacheItem<T>)base.BaseGet(key);
                    if (item != null && !item.Expired)
                    {
                        col.Add(key, item.Item);
                    }
                }

                return col;
            }
        }

        /// <summary>
        /// Internal method for adding a new item to the cache
        /// </summary>
        private void InternalAdd(string key, T item)
        {
            CacheItem<T> ci;
            // With no delay there is no timer and no expiry subscription. The item leaves only
            // through Remove, Clear, or Get finding its weak target collected.
            if (expirationDelay == 0)
            {
                ci = new CacheItem<T>(key, item, DateTime.MinValue, useWeakReferences);
            }
            else
            {
                ci = new CacheItem<T>(key, item, DateTime.Now.AddSeconds(expirationDelay), useWeakReferences);
                // Only timed items are subscribed, since only they start a timer.
                ci.ItemExpired += new CacheItem<T>.OnItemExpired(this.OnItemExpired);
            }

            // Adding under a key already in use replaces its item.
            BaseSet(key, ci);
        }
        #endregion

        #region Private Classes
        /// <summary>
        /// Holds one cached value, either strongly or through a WeakReference. When a delay is set,
        /// it runs a timer that reports expiry once.
        /// </summary>
        private class CacheItem<T1>
        {
            public delegate void OnItemExpired(object sender, EventArgs e);

            public event OnItemExpired ItemExpired;

            private WeakReference weakReference;

            private bool useWeakReference;

            private string key;

            private T1 item;

            private DateTime expirationDate;

            private System.Timers.Timer timer;


            /// <summary>
            /// Initializes a new instance of the CacheItem class, with its given parameters.
            /// </summary>
            public CacheItem(string key, T1 item, DateTime expirationDate, bool useWeakReference)
            {
                this.key = key;
                this.expirationDate = expirationDate;
                this.useWeakReference = useWeakReference;

                if (this.useWeakReference)
                    weakReference = new WeakReference(item);
                else
                    this.item = item;

                if (this.expirationDate != DateTime.MinValue)
                {
                    TimeSpan span = expirationDate - DateTime.Now;
                    // The 3000 ms margin makes the timer fire after Expired has already turned
                    // true, e.g. a 60 s delay gives about 63000 ms.
                    timer = new System.Timers.Timer(span.TotalMilliseconds + 3000);
                    timer.Elapsed += new System.Timers.ElapsedEventHandler(Expire);
                    timer.Start();
                }
            }

            /// <summary>
            /// Returns the key of the item
            /// </summary>
            public string Key
            {
                get { return key; }
            }

            /// <summary>
            /// Returns the item according to the item is wether allocated upfront or not.
            /// </summary>
            public T1 Item
            {
                get
                {
                    if (useWeakReference)
                        return (T1)weakReference.Target;
                    else
                        return item;
                }
            }


            private void Expire(object sender, System.Timers.ElapsedEventArgs e)
            {

                // System.Timers.Timer repeats by default, so stopping it makes expiry run only
                // once.
                timer.Stop();
                T1 currentItem = default(T1);

                if (useWeakReference)
                {
                    if (!typeof(T1).IsEnum)
                    {
                        currentItem = (T1)weakReference.Target;
                    }

                    // The reference is cleared so the cache item no longer keeps the value
                    // reachable.
                    weakReference.Target = null;
                }
                else
                {
                    currentItem = item;
                    item = default(T1);
                }

                // The event argument is null; only the sender is used.
                if (ItemExpired != null)
                    ItemExpired(this, null);

                currentItem = default(T1);
            }

            /// <summary>
            /// Returns true if the object expiration date expired
            /// </summary>
            public bool Expired
            {
                get
                {
                    // With weak references a collected target counts as expired, even when there
                    // is no delay.
                    if (useWeakReference)
                    {
                        if (expirationDate == DateTime.MinValue)
                        {
                            return weakReference.Target == null;
                        }
                        else
                        {
                            return (DateTime.Now > expirationDate) || weakReference.Target == null;
                        }
                    }
                    else
                    {
                        if (expirationDate == DateTime.MinValue)
                        {
                            return false;
                        }
                        else
                        {
                            return (DateTime.Now > expirationDate);
                        }
                    }
                }
            }
        }
        #endregion

    }
}
