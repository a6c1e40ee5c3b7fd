/*
 * Test helpers. Run writes the given XML as the configuration file in a fresh temporary folder and
 * creates an application domain with it. It passes one argument in and takes one result out
 * through domain data, and unloads the domain even when the callback throws. FreePort and
 * NewFolder give each caller its own port and directory.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Zenvizo.Tests
{
    /// <summary>
    /// Runs code in an application domain of its own, with its own configuration file, as a
    /// separate program would; what the code stores under "result" comes back.
    /// </summary>
    internal static class TestDomain
    {
        public static object Run(string configXml, CrossAppDomainDelegate callback, object argument = null)
        {
            string configFile = Path.Combine(NewFolder(), "app.config");
            File.WriteAllText(configFile, configXml);
            AppDomainSetup setup = new AppDomainSetup();
            // Uses the same base directory as the current domain, so the test assemblies load in
            // the new one.
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = configFile;
            AppDomain domain = AppDomain.CreateDomain("test", null, setup);
            try
            {
                domain.SetData("argument", argument);
                domain.DoCallBack(callback);
                return domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public static object Argument
        {
            get { return AppDomain.CurrentDomain.GetData("argument"); }
        }

        public static void Return(object result)
        {
            AppDomain.CurrentDomain.SetData("result", result);
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the system pick a free port, which is read before the listener is
            // stopped so the caller can bind it.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "zenvizo-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
