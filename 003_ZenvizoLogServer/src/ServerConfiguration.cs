using System.ComponentModel;
using System.Configuration;

namespace Zenvizo.LogServer
{
    public class ServerConfiguration : ConfigurationSection
    {
        [ConfigurationProperty(PropertyNames.Port, IsRequired = false, DefaultValue = 572)]
        public int Port {
            get { return (int) this[PropertyNames.Port]; }
            set { this[PropertyNames.Port] = value; }
        }

        [ConfigurationProperty(PropertyNames.UnifiedStorageLocation, IsRequired = false, DefaultValue = null)]
        public string UnifiedStorageLocation {
            get { return (string) this[PropertyNames.UnifiedStorageLocation]; }
            set { this[PropertyNames.UnifiedStorageLocation] = value; }
        }

        internal static class PropertyNames
        {
            public const string Port = "port";
            public const string UnifiedStorageLocation = "unifiedStorageLocation";
        }
    }
}
