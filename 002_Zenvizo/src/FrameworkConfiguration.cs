/*
 * Defines a configuration section with a required "log" element, read and written through the base
 * indexer as a LogConfiguration.
 */
using System.Configuration;

namespace Zenvizo
{
    public class FrameworkConfiguration : ConfigurationSection
    {
        [ConfigurationProperty(PropertyNames.Log, IsRequired=true)]
        public LogConfiguration Log
        {
            get
            {
                // The indexer returns object, so the value is cast to LogConfiguration.
                return (LogConfiguration)this[PropertyNames.Log];
            }
            set
            {
                this[PropertyNames.Log] = value;
            }
        }

        internal static class PropertyNames
        {
            /// <summary>
            /// The attribute and both accessors share this key, so they stay in step.
            /// </summary>
            public const string Log = "log";
        }
    }
}
