/*
 * Returns a remoting proxy to the logging server named in the framework configuration, or null
 * when no configuration is loaded or server logging is off. The proxy is cached in static fields
 * along with the location it was built for. It is rebuilt under a lock whenever the configured
 * location changes. A TCP channel is registered the first time a proxy is built and none named tcp
 * exists.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Zenvizo.Configuration;
using static Zenvizo.ConfigurationFacade;

namespace Zenvizo.UnifiedLoggingService
{
    /// <summary>
    /// Provides a singleton access to ILoggingServer interface.
    /// Encapsulates all remoting complexity.
    /// </summary>
    internal static class ServerProxy
    {
        // Private Fields -----------------------------------------------------

        private static ILoggingServer instance = null; // singleton
        private static string        currentLocation = string.Empty;

        // For critical section synchronization
        private static object padLock = "For locking"; 
        
        // Methods ------------------------------------------------------------

        public static ILoggingServer GetCurrent()
        {   
            // Configuration is read on every call, so a change to Log.UseServer or Log.Location
            // takes effect on the next call.
            FrameworkConfiguration frameworkConfiguration = Configuration.ConfigurationWrapper<FrameworkConfiguration, Settings>.GetCurrent().Configuration;
            if (frameworkConfiguration == null || !frameworkConfiguration.Log.UseServer)
            {
                return null;
            }

            // The outer check avoids locking while the cached proxy still matches. The inner check
            // under the lock stops a second thread from rebuilding what the first one just built.
            if (instance == null || currentLocation != frameworkConfiguration.Log.Location)
            {
                lock (padLock)
                {
                    if (instance == null || currentLocation != frameworkConfiguration.Log.Location)
                    {
                        // only need to register a remoting channel once
                        bool channelFound = false;
                        // Only one channel named tcp is registered; an existing one, matched
                        // without regard to case, is reused for every later proxy.
                        IChannel[] channels = ChannelServices.RegisteredChannels;
                        for (int i = 0; i < channels.Length; i++)
                        {
                            if (string.Compare(channels[i].ChannelName, "tcp", true) == 0)
                            {
                                channelFound = true;
                                break;
                            }
                        }
                        if (!channelFound)
                        {
                            TcpChannel channel = new TcpChannel();
                            ChannelServices.RegisterChannel(channel);
                        }

                        // Activator.GetObject builds a proxy without contacting the server. The
                        // location is recorded right after, so the cache key matches this proxy.
                        instance = (ILoggingServer)Activator.GetObject(typeof(ILoggingServer), frameworkConfiguration.Log.Location);
                        currentLocation = frameworkConfiguration.Log.Location;
                    }
                }
            }
            return instance;
        }
        
    }
}
