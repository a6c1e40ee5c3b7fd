/*
 * Wraps NameObjectCollectionBase as a string-keyed collection of T, and casts each stored object
 * back to T on read.
 */
using System.Collections.Specialized;

namespace Zenvizo.Data
{
    public class NamedCollection<T>:NameObjectCollectionBase
    {
        /// <summary>
        /// BaseAdd keeps duplicate keys side by side. Get and the indexer return the first value
        /// added under a key.
        /// </summary>
        public void Add(string key, T item)
        {
            BaseAdd(key, item);
        }

        public T Get(string key)
        {
            return (T)this.BaseGet(key);
        }

        public void Remove(string key)
        {
            this.BaseRemove(key);
        }

        public T this[string index]
        {
            get
            {
                return this.Get(index);
            }
        }

        public void Clear()
        {
            this.BaseClear();
        }

        public string[] GetAllKeys()
        {
            return this.BaseGetAllKeys();
        }
    }
}
