/*
 * Keeps two dictionaries keyed by protocol name, one of providers and one of channel strings,
 * which Add, Update and Remove always change together, so a protocol has both entries or neither.
 * The two lookups treat an unknown protocol differently: the indexer returns null, but GetChannel
 * throws.
 */
using System.Collections;
using System.Collections.Generic;

namespace Zenvizo.Portal.UI.Content
{
    /// <summary>
    /// The registered content providers and their channels, by protocol name; enumerates the names.
    /// </summary>
    public class ContentProviderCollection : IEnumerable<string>
    {
        private Dictionary<string, IContentProvider> providers = new Dictionary<string, IContentProvider>();
        private Dictionary<string, string> channels = new Dictionary<string, string>();

        /// <summary>
        /// Null for a protocol that is not registered.
        /// </summary>
        public IContentProvider this[string protocol]
        {
            get
            {
                IContentProvider provider;
                providers.TryGetValue(protocol, out provider);
                return provider;
            }
        }

        /// <summary>
        /// A protocol that is already registered makes providers.Add throw ArgumentException before
        /// channels is touched, so the two dictionaries stay in step; use Update to replace an
        /// entry.
        /// </summary>
        public void Add(string protocol, string channel, IContentProvider provider)
        {
            providers.Add(protocol, provider);
            channels.Add(protocol, channel);
        }

        /// <summary>
        /// Adds the protocol if it is new, or replaces both its provider and its channel if it is
        /// not.
        /// </summary>
        public void Update(string protocol, string channel, IContentProvider provider)
        {
            providers[protocol] = provider;
            channels[protocol] = channel;
        }

        /// <summary>
        /// Removing an unregistered protocol does nothing.
        /// </summary>
        public void Remove(string protocol)
        {
            providers.Remove(protocol);
            channels.Remove(protocol);
        }

        /// <summary>
        /// Unlike the indexer, this throws KeyNotFoundException for an unregistered protocol.
        /// </summary>
        public string GetChannel(string protocol)
        {
            return channels[protocol];
        }

        /// <summary>
        /// Changing the collection while this enumeration is in progress makes the dictionary's
        /// enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            return providers.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
