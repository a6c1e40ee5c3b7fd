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
            Assert.Equal("False tcp://localhost:572/LoggingServer", result);
        }

        [Fact]
        public void AppSettingsKeyRedirectsToASeparateFile()
        {
            string file = Path.Combine(TestDomain.NewFolder(), "zenvizo.config");
            File.WriteAllText(file, "<configuration>" + SectionDeclaration +
                "<zenvizo><log useServer=\"true\" location=\"tcp://localhost:5720/LoggingServer\"/></zenvizo></configuration>");
            // The wrapper splits the path at its last backslash, as on Windows; MONO_IOMAP maps it.
            string config = "<configuration>" + SectionDeclaration + "<appSettings><add key=\"zenvizo/eap/configuration\" value=\"" +
                file.Replace('/', '\\') + "\"/></appSettings><zenvizo><log/></zenvizo></configuration>";
            Assert.Equal("True tcp://localhost:5720/LoggingServer", TestDomain.Run(config, ReadLogSettings));
        }

        private static void ReadLogSettingsBeforeAndAfterAnEdit()
        {
            string file = (string)TestDomain.Argument;
            string before = ConfigurationWrapper<FrameworkConfiguration, ConfigurationFacade.Settings>.GetCurrent().Configuration.Log.Location;
            File.WriteAllText(file, File.ReadAllText(file).Replace("6001", "6002"));
            string after = before;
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
            File.WriteAllText(file, "<configuration>" + SectionDeclaration +
                "<zenvizo><log location=\"tcp://localhost:6001/LoggingServer\"/></zenvizo></configuration>");
            string config = "<configuration>" + SectionDeclaration + "<appSettings><add key=\"zenvizo/eap/configuration\" value=\"" +
                file.Replace('/', '\\') + "\"/></appSettings></configuration>";
            Assert.Equal("tcp://localhost:6001/LoggingServer tcp://localhost:6002/LoggingServer", TestDomain.Run(config, ReadLogSettingsBeforeAndAfterAnEdit, file));
        }

        [Fact]
        public void MissingSeparateFileThrows()
        {
            string file = Path.Combine(TestDomain.NewFolder(), "missing.config").Replace('/', '\\');
            string config = "<configuration><appSettings><add key=\"zenvizo/eap/configuration\" value=\"" + file + "\"/></appSettings></configuration>";
            Exception error = Assert.ThrowsAny<Exception>(() => TestDomain.Run(config, ReadLogSettings));
            Assert.Contains("section not found into config file", error.Message);
        }
    }
}
