/*
 * These tests start the built log server as its own Mono process and send events to it from
 * clients whose config sets useServer. A client's LogFile sends its events to the server instead
 * of writing them, and the server writes them either to the file the client named inside its
 * storage folder, or to one unified file for all clients. The server writes on a timer, so the
 * tests poll for lines rather than reading right after Flush. Each server gets a free port and a
 * new folder, and is killed when its test ends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zenvizo.UnifiedLoggingService;

namespace Zenvizo.Tests
{
    public class LogServerTests
    {
        /// <summary>
        /// The built log server, started as its own Mono process from a config of the test's.
        /// </summary>
        private sealed class LogServer : IDisposable
        {
            private readonly Process process;
            /// <summary>
            /// A free port per server, so tests never clash with each other or with the default
            /// 572.
            /// </summary>
            public readonly int Port = TestDomain.FreePort();

            public LogServer(string unifiedStorageLocation, string storageFolder = null)
            {
                string folder = TestDomain.NewFolder();
                // The exe and dll are copied into a new folder so the
                // "Zenvizo.LogServer.exe.config" written next to them is the config that runs, not
                // one next to the test assembly.
                foreach (string file in new[] { "Zenvizo.LogServer.exe", "Zenvizo.dll" })
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
                File.WriteAllText(Path.Combine(folder, "Zenvizo.LogServer.exe.config"),
                    "<configuration><configSections><section name=\"zenvizo.logserver\" type=\"Zenvizo.LogServer.ServerConfiguration, Zenvizo.LogServer\"/></configSections>" +
                    "<zenvizo.logserver port=\"" + Port + "\"" + (unifiedStorageLocation == null ? "" : " unifiedStorageLocation=\"" + unifiedStorageLocation + "\"") +
                    (storageFolder == null ? "" : " storageFolder=\"" + storageFolder + "\"") + "/></configuration>");
                ProcessStartInfo start = new ProcessStartInfo("mono", "Zenvizo.LogServer.exe");
                start.WorkingDirectory = folder;
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                process = Process.Start(start);
                // Blocks until the server prints its first line, and fails if that line does not
                // announce the chosen port.
                Assert.Contains("listening on tcp://localhost:" + Port, process.StandardOutput.ReadLine());
            }

            public void Dispose()
            {
                process.Kill();
                process.WaitForExit();
            }
        }

        private static string ClientConfig(int port)
        {
            return "<configuration><configSections><section name=\"zenvizo\" type=\"Zenvizo.FrameworkConfiguration, Zenvizo\"/></configSections>" +
                "<zenvizo><log useServer=\"true\" location=\"tcp://localhost:" + port + "/LoggingServer\"/></zenvizo></configuration>";
        }

        /// <summary>
        /// Runs inside TestDomain with the client config, taking the log path as its argument.
        /// </summary>
        private static void LogTwoEvents()
        {
            string path = (string)TestDomain.Argument;
            LogFile log = new LogFile(path);
            log.AddEvent("remote", EventLevel.Warning, "sent to " + Path.GetFileName(path));
            log.AddEvent("remote", EventLevel.Error, "second");
            log.Flush();
            // Written by the server, not here.
            TestDomain.Return(File.Exists(path));
        }

        /// <summary>
        /// Tries 200 times at 100 ms, about 20 s, enough for several rounds of the server's timer.
        /// </summary>
        private static string[] WaitForLines(string path, int count)
        {
            // The server's own LogFileManager writes on its 5 s timer.
            for (int i = 0; i < 200; i++)
            {
                if (File.Exists(path) && File.ReadAllLines(path).Length >= count)
                    return File.ReadAllLines(path);
                Thread.Sleep(100);
            }
            throw new TimeoutException(path + " did not get " + count + " lines");
        }

        [Fact]
        public void EventsOfAClientWithUseServerReachTheFileItNamed()
        {
            string folder = TestDomain.NewFolder();
            using (LogServer server = new LogServer(null, folder))
            {
                string path = Path.Combine(folder, "client.log");
                // The result is false because the file did not exist yet when Flush returned.
                Assert.Equal(false, TestDomain.Run(ClientConfig(server.Port), LogTwoEvents, path));

                string[] lines = WaitForLines(path, 2);
                // Each line is tab-separated; after its first two fields come the source, the
                // level and the message.
                Assert.Equal(new[] { "remote", "Warning", "sent to client.log" }, lines[0].Split('\t').Skip(2));
                Assert.EndsWith("\tremote\tError\tsecond", lines[1]);

                ILoggingServer proxy = (ILoggingServer)Activator.GetObject(typeof(ILoggingServer), "tcp://localhost:" + server.Port + "/LoggingServer");
                long elapsed = proxy.Ping(DateTime.Now.Ticks);
                // Ping is given the client's current ticks and returns a span, which must fall
                // between 0 and one minute.
                Assert.InRange(elapsed, 0, TimeSpan.TicksPerMinute);

                // A file outside the server's storage folder is refused.
                string outside = Path.Combine(TestDomain.NewFolder(), "outside.log");
                Assert.ThrowsAny<Exception>(() => TestDomain.Run(ClientConfig(server.Port), LogTwoEvents, outside));
                // The failed run left no file outside the storage folder.
                Assert.False(File.Exists(outside));
            }
        }

        [Fact]
        public void UnifiedStorageLocationTakesTheEventsOfEveryClient()
        {
            string folder = TestDomain.NewFolder();
            string unified = Path.Combine(folder, "all.log");
            using (LogServer server = new LogServer(unified))
            {
                TestDomain.Run(ClientConfig(server.Port), LogTwoEvents, Path.Combine(folder, "a.log"));
                TestDomain.Run(ClientConfig(server.Port), LogTwoEvents, Path.Combine(folder, "b.log"));

                // Two clients with two events each make 4 lines in the unified file.
                string[] lines = WaitForLines(unified, 4);
                Assert.Equal(4, lines.Length);
                Assert.Contains(lines, line => line.EndsWith("sent to a.log"));
                Assert.Contains(lines, line => line.EndsWith("sent to b.log"));
                // The unified file is the only file in the folder, so a.log and b.log were never
                // written.
                Assert.Equal(new[] { "all.log" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            }
        }
    }
}
