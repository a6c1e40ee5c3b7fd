using System;
using System.Configuration;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;

namespace Zenvizo.LogServer
{
    /// <summary>
    /// Starts the log server: serves LogServices as the well-known singleton "LoggingServer" on the
    /// port of the zenvizo.logserver section, until the process is stopped.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var config = (ServerConfiguration)ConfigurationManager.GetSection("zenvizo.logserver");
            ChannelServices.RegisterChannel(new TcpChannel(config.Port), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(LogServices), "LoggingServer", WellKnownObjectMode.Singleton);
            Console.WriteLine("Log server listening on tcp://localhost:{0}/LoggingServer", config.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
