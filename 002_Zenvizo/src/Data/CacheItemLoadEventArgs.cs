using System;

namespace Zenvizo.Data
{
    /// <summary>
    /// Represents the event arguments passed in the
    /// Cache&lt;T&gt;.ItemLoad event.
    /// </summary>
    /// <typeparam name="T">Type of item to be cached.</typeparam>
    public class CacheItemLoadEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Contains a reference to the cache item.
        /// </summary>
        private T item;

        /// <summary>
        /// Contains the cache key.
        /// </summary>
        private string key;

        /// <summary>
        /// Initializes a new instance of the CacheItemLoadEventArgs&lt;T&gt; class.
        /// </summary>
        /// <param name="key">Specifies the cache key.</param>
        public CacheItemLoadEventArgs(string key)
        {
            // Item starts as default(T). A handler sets it to supply a value. Cache<T>.Get stores
            // and returns it only when it is not null, so leaving it unset counts as a miss.
            this.key = key;
        }

        /// <summary>
        /// Gets or sets the cache item.
        /// </summary>
        public T Item
        {
            get { return item; }
            set { item = value; }
        }

        /// <summary>
        /// Gets the cache key.
        /// </summary>
        public string Key
        {
            get { return key; }
        }
    }
}
