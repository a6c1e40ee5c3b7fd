using System.Configuration;
using System.Xml.Schema;

namespace Zenvizo
{
    public class FrameworkConfiguration : ConfigurationSection
    {
        /// <summary>
        /// Marked required, so loading this section fails when the log element is missing.
        /// </summary>
        [ConfigurationProperty("log", IsRequired=true)]
        public LogConfiguration Log
        {
            get
            {
                return (LogConfiguration)this["log"];
            }
            set
            {
                this["log"] = value;
            }
        }

        internal static class PropertyNames
        {
            /// <summary>
            /// Must stay equal to the "log" literals above.
            /// </summary>
            public const string Log = "log";
        }
    }
}
