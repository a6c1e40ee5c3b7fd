using System.Configuration;
using Zenvizo.Configuration;

namespace Zenvizo
{
    /// <summary>
    /// A class to access all sections inside configuration file.
    /// </summary>
    /// <example>
    /// Here is how to access the configuration collections.
    /// <code>
    /// string value = ConfigurationFacade.ConfigurationCollection["foo"].Value;
    /// </code>
    /// </example>
    /// <example>
    /// Here is how to access the configuration elements.
    /// <code>
    /// string value = ConfigurationFacade.Configuration.Element;
    /// </code>
    /// </example>
    public sealed class ConfigurationFacade : ConfigurationWrapper<FrameworkConfiguration, ConfigurationFacade.Settings>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Zenvizo.ConfigurationFacade"/> class.
        /// </summary>
        /// <param name="filePath">The file path to the configuration file</param>
        protected ConfigurationFacade(string filePath)
            : base(filePath)
        {
        }

        /// <summary>
        /// Gets a value indicating whether the application and server side logging is redirected to a centralized logging server.
        /// </summary>
        /// <value><c>true</c> if server is used; otherwise, <c>false</c>.</value>
        public bool UseLogServer
        {
            get
            {
                // Reads through whatever section was loaded at construction; a reload happens only
                // through a new instance from GetCurrent.
                return Configuration.Log.UseServer;
            }           
        }

        /// <summary>
        /// Gets the centralized logging service location.
        /// </summary>
        /// <value>The location of the centralized logging service.</value>
        public string LogServerLocation
        {
            get
            {
                return Configuration.Log.Location;
            }            
        }

        /// <summary>
        /// Contains all information to create a <see cref="ConfigurationWrapper"/> to access all sections inside
        /// a configuration file.
        /// </summary>
        public class Settings : ConfigurationWrapperSettingsBase
        {
            /// <summary>
            /// Gets the configuration key of the global configuration.
            /// </summary>
            /// <value>The global configuration key.</value>
            public override string GlobalConfigurationAppSettingsKey
            {
                // AppSettings key whose value, when present, is the full path of a separate file
                // holding the section; absent or empty means the application's own config file.
                get { return @"zenvizo/eap/configuration"; }
            }

            /// <summary>
            /// Gets the name of the section.
            /// </summary>
            /// <value>The name of the section.</value>
            public override string SectionName
            {
                // Name of the XML element holding FrameworkConfiguration in whichever file is
                // used.
                get { return @"zenvizo"; }
            }
        }
    }
}
