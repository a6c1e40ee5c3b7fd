using System.Configuration;

namespace Zenvizo.Configuration
{
    /// <summary>
    /// Describes the required properties to create a wrapper for a configuration wrapper.
    /// </summary>
public abstract class ConfigurationWrapperSettingsBase
{
    /// <summary>
    /// Gets the configuration key of the global configuration.
    /// </summary>
    /// <value>The global configuration key.</value>
    public abstract string GlobalConfigurationAppSettingsKey { get; }

    /// <summary>
    /// Gets the name of the section.
    /// </summary>
    /// <value>The name of the section.</value>
    public abstract string SectionName { get; }
    }
}
