using System.Configuration;

namespace Zenvizo
{
    /// <summary>
    /// Defines the Log Configuration element.
    /// <para>
    /// Use this configuration element type to implement log configuration.
    /// </para>
    /// </summary>
    public class LogConfiguration : ConfigurationElement
    {
        internal static class PropertyNames
        {
            /// <summary>
            /// Attribute names are kept as constants so the ConfigurationProperty attributes and
            /// the indexers cannot drift apart.
            /// </summary>
            public const string ServiceLocation = "location";
            public const string UseServer = "useServer";
        }

        /// <summary>
        /// Gets the location of the centralized log service.
        /// </summary>
        /// <value>The centralized log service location.</value>
        [ConfigurationProperty(LogConfiguration.PropertyNames.ServiceLocation, IsRequired = false, DefaultValue = @"tcp://localhost:572/LoggingServer")]
        public string Location
        {
            // When the attribute is absent, the TCP loopback default applies, so a server location
            // always has a value.
            get { return (string)this[LogConfiguration.PropertyNames.ServiceLocation]; }
            set { this[LogConfiguration.PropertyNames.ServiceLocation] = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [use server].
        /// </summary>
        /// <value><c>true</c> if [use server]; otherwise, <c>false</c>.</value>
        [ConfigurationProperty(LogConfiguration.PropertyNames.UseServer, IsRequired = false, DefaultValue = false)]
        public bool UseServer
        {
            // Defaults to false, so logging stays local unless useServer is set explicitly.
            get { return (bool)this[LogConfiguration.PropertyNames.UseServer]; }
            set { this[LogConfiguration.PropertyNames.UseServer] = value; }
        }            
    }
}
