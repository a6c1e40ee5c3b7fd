/*
 * Each test hands TestDomain.Run a config text and a method, and compares what that method passes
 * to TestDomain.Return. ConfigurationWrapper reads the zenvizo section from that config, or from a
 * separate file named under the appSettings key. The separate file is also watched, so an edit
 * shows up on a later GetCurrent call. Each test writes its files into a folder of its own from
 * TestDomain.NewFolder.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;
using Zenvizo.Configuration;

namespace Zenvizo.Tests
{
    public class ConfigurationTests
    {
        private const string SectionDeclaration =
            "<configSections><section name=\"zenvizo\" type=\"Zenvizo.FrameworkConfiguration, Zenvizo\"/></configSections>";

        private static void ReadLogSettings()
        {
            LogConfiguration log = ConfigurationWrapper<FrameworkConfiguration, ConfigurationFacade.Settings>.GetCurrent().Configuration.Log;
            TestDomain.Return(log.UseServer + " " + log.Location);
        }

        [Fact]
        public void OwnConfigGivesTheDefaults()
        {
            object result = TestDomain.Run("<configuration>" + SectionDeclaration + "<zenvizo><log/></zenvizo></configuration>", ReadLogSettings);
            // An empty log element yields the defaults: no server, and port 572 on localhost.
            Assert.Equal("False tcp://localhost:572/LoggingServer", result);
        }

        /// <summary>
        /// Writes the separate file with the given log element, and gives the program's own config
        /// that names it under the appSettings key, in Windows form (MONO_IOMAP maps it).
        /// </summary>
        private static string ConfigNamingSeparateFile(string file, string logElement)
        {
            File.WriteAllText(file, "<configuration>" + SectionDeclaration + "<zenvizo>" + logElement + "</zenvizo></configuration>");
            // The own config also carries <log/>, which would yield the defaults, so a result
            // other than those shows the redirected file won.
            return "<configuration>" + SectionDeclaration + "<appSettings><add key=\"zenvizo/eap/configuration\" value=\"" +
                file.Replace('/', '\\') + "\"/></appSettings><zenvizo><log/></zenvizo></configuration>";
        }

        [Fact]
        public void AppSettingsKeyRedirectsToASeparateFile()
        {
            string config = ConfigNamingSeparateFile(Path.Combine(TestDomain.NewFolder(), "zenvizo.config"),
                "<log useServer=\"true\" location=\"tcp://localhost:5720/LoggingServer\"/>");
            // These values differ from the defaults in both fields, so the result proves the
            // separate file was read.
            Assert.Equal("True tcp://localhost:5720/LoggingServer", TestDomain.Run(config, ReadLogSettings));
        }

        private static void ReadLogSettingsBeforeAndAfterAnEdit()
        {
            string file = (string)TestDomain.Argument;
            string before = ConfigurationWrapper<FrameworkConfiguration, ConfigurationFacade.Settings>.GetCurrent().Configuration.Log.Location;
            File.WriteAllText(file, File.ReadAllText(file).Replace("6001", "6002"));
            string after = before;
            // Polls every 100 ms for up to 50 tries, about 5 s in all, and stops at the first
            // value that differs. If the edit is never picked up, both halves of the returned
            // string stay the same.
            for (int i = 0; i < 50 && after == before; i++)
            {
                Thread.Sleep(100);
                after = ConfigurationWrapper<FrameworkConfiguration, ConfigurationFacade.Settings>.GetCurrent().Configuration.Log.Location;
            }
            TestDomain.Return(before + " " + after);
        }

        [Fact]
        public void EditOfTheSeparateFileIsReadOnTheNextCall()
        {
            string file = Path.Combine(TestDomain.NewFolder(), "zenvizo.config");
            string config = ConfigNamingSeparateFile(file, "<log location=\"tcp://localhost:6001/LoggingServer\"/>");
            Assert.Equal("tcp://localhost:6001/LoggingServer tcp://localhost:6002/LoggingServer", TestDomain.Run(config, ReadLogSettingsBeforeAndAfterAnEdit, file));
        }

        [Fact]
        public void MissingSeparateFileThrows()
        {
            // The path is written with backslashes, as the other tests do through
            // ConfigNamingSeparateFile.
            string file = Path.Combine(TestDomain.NewFolder(), "missing.config").Replace('/', '\\');
            // This config declares no zenvizo section, so the file named under the key is the only
            // place the settings could come from.
            string config = "<configuration><appSettings><add key=\"zenvizo/eap/configuration\" value=\"" + file + "\"/></appSettings></configuration>";
            Exception error = Assert.ThrowsAny<Exception>(() => TestDomain.Run(config, ReadLogSettings));
            Assert.Contains("section not found into config file", error.Message);
        }
    }
}
