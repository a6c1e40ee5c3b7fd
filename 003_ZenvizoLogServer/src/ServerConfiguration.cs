/*
 * Configuration section read by LogContext under "zenvizo.logserver", giving a port, an optional
 * single storage file and a storage folder, each with its own default.
 */
using System.ComponentModel;
using System.Configuration;

namespace Zenvizo.LogServer
{
    public class ServerConfiguration : ConfigurationSection
    {
        /// <summary>
        /// 572 is used when the port attribute is absent.
        /// </summary>
        [ConfigurationProperty(PropertyNames.Port, IsRequired = false, DefaultValue = 572)]
        public int Port {
            get { return (int) this[PropertyNames.Port]; }
            set { this[PropertyNames.Port] = value; }
        }

        /// <summary>
        /// When this is null or empty, LogContext writes each client's file under StorageFolder
        /// instead of one shared file.
        /// </summary>
        [ConfigurationProperty(PropertyNames.UnifiedStorageLocation, IsRequired = false, DefaultValue = null)]
        public string UnifiedStorageLocation {
            get { return (string) this[PropertyNames.UnifiedStorageLocation]; }
            set { this[PropertyNames.UnifiedStorageLocation] = value; }
        }

        /// <summary>
        /// The folder that every file a client names must lie in; the server's working folder by default.
        /// </summary>
        [ConfigurationProperty(PropertyNames.StorageFolder, IsRequired = false, DefaultValue = ".")]
        public string StorageFolder {
            get { return (string) this[PropertyNames.StorageFolder]; }
            set { this[PropertyNames.StorageFolder] = value; }
        }

        /// <summary>
        /// Attribute names shared by the ConfigurationProperty attributes and the indexer lookups,
        /// so both use the same key.
        /// </summary>
        internal static class PropertyNames
        {
            public const string Port = "port";
            public const string UnifiedStorageLocation = "unifiedStorageLocation";
            public const string StorageFolder = "storageFolder";
        }
    }
}
