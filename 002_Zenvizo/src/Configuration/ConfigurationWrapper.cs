using System;
using System.Configuration;
using System.IO;

namespace Zenvizo.Configuration
{
    /// <summary>
    /// <para>
    /// Wraps a <see cref="System.Configuration.ConfigurationSection"/>.
    /// </para>
    /// </summary>
    /// <typeparam name="TSection">The section to wrap.</typeparam>
    /// <typeparam name="TSettings">The settings describing the location of the xml section inside configuration file.</typeparam>
    public class ConfigurationWrapper<TSection, TSettings> where TSection : ConfigurationSection where TSettings : ConfigurationWrapperSettingsBase, new()
    {
        private TSection configuration;

        private static ConfigurationWrapper<TSection, TSettings> instance = null;
        private static string configurationFilePath = string.Empty;
        private static FileSystemWatcher watcher = null;

        private static object padLock = "For locking";

        /// <summary>
        /// Gets the current configuration wrapper.
        /// </summary>
        /// <returns>A configuration wrapper.</returns>        
        public static ConfigurationWrapper<TSection, TSettings> GetCurrent()
        {
            //Create an instance of the settings of the configuration wrapper
            TSettings settings = new TSettings();

            //Check if global configuration is not redirected to another config file
            string newConfigFilePath = ConfigurationSettings.AppSettings[settings.GlobalConfigurationAppSettingsKey];
            // Unlocked first check keeps the common path free of locking; the test is repeated
            // under the lock because another thread may have rebuilt the instance meanwhile. The
            // instance is read once into current, as the watcher may reset it at any time.
            ConfigurationWrapper<TSection, TSettings> current = instance;
            if (current == null || newConfigFilePath != configurationFilePath)
            {
                lock (padLock)
                {
                    //Check if global configuration is not redirected to another config file
                    if (instance == null || newConfigFilePath != configurationFilePath)
                    {
                        //If the watcher is null, instanciate one.
                        if (watcher == null)
                        {
                            watcher = new FileSystemWatcher();
                            watcher.NotifyFilter = NotifyFilters.LastWrite;
                            watcher.Changed += new FileSystemEventHandler(watcher_Changed);
                        }

                        //reset watcher with the new configuration file path
                        if (!string.IsNullOrEmpty(newConfigFilePath))
                        {
                            // The folder and file name come from the full path, in the form the
                            // watcher reports its events with.
                            watcher.Path = Path.GetDirectoryName(Path.GetFullPath(newConfigFilePath));
                            watcher.Filter = Path.GetFileName(Path.GetFullPath(newConfigFilePath));

                            // Only LastWrite changes on this one file raise events, so the
                            // instance is dropped and rebuilt on the next call after an edit.
                            watcher.EnableRaisingEvents = true;
                        }
                        else
                        {
                            // With no redirection key the section comes from the application's own
                            // config, which this watcher does not follow.
                            watcher.EnableRaisingEvents = false;
                        }

                        // The path is stored before the instance so the watcher handler compares
                        // against the file now in use.
                        configurationFilePath = newConfigFilePath;
                        instance = new ConfigurationWrapper<TSection, TSettings>(newConfigFilePath);
                    }
                    current = instance;
                }
            }

            return current;
        }

        private static void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // A change to any other file, or one arriving when no instance exists, is ignored;
            // clearing the instance makes the next GetCurrent reload the file. The configured path
            // is compared in its full form, as the watcher reports it.
            if (instance != null && e.FullPath == Path.GetFullPath(configurationFilePath))
            {
                lock (padLock)
                {
                    if (instance != null && e.FullPath == Path.GetFullPath(configurationFilePath))
                    {
                        //Resetting the instance to null
                        instance = null;
                    }
                }
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="T:Zenvizo.Configuration.ConfigurationWrapper`2"/> class.
        /// </summary>
        /// <param name="filePath">The file path of the config file.</param>
        protected ConfigurationWrapper(string filePath)
        {
            TSettings settings = new TSettings();
            // Loading of the configuration
            if (!string.IsNullOrEmpty(filePath))
            {
                if (!File.Exists(filePath))
                {
                    // A missing redirected file fails fast here instead of yielding a null section
                    // later.
                    throw new Exception(typeof(FrameworkConfiguration).Name + " section not found into config file : [" + filePath + "]");
                }

                ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
                configFile.ExeConfigFilename = filePath;
                System.Configuration.Configuration localConfiguration = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);

                // The cast yields null if the file lacks the section, so Configuration can be
                // null.
                configuration = (TSection)localConfiguration.GetSection(settings.SectionName);
            }
            else
            {
                configuration = (TSection)ConfigurationManager.GetSection(settings.SectionName);
            }
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public TSection Configuration
        {
            get { return configuration; }
        }
    }
}
