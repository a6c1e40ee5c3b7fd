/*
 * Exercises LogFile from the outside by adding events, flushing them and reading the resulting
 * file back to check line format, buffering, concurrent writers and rolling. Each test works in
 * its own fresh temporary folder, so log files never carry over between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zenvizo.UnifiedLoggingService;

namespace Zenvizo.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void EventsReachTheFileAsTabSeparatedLines()
        {
            string path = Path.Combine(TestDomain.NewFolder(), "local.log");
            LogFile log = new LogFile(path);
            log.AddEvent("tests", EventLevel.Warning, "first");
            log.AddEvent("tests", EventLevel.Error, "second");
            log.Flush();

            string[] lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            // Each line is expected to hold tab-separated fields; the first two are skipped
            // unchecked, and the rest are source, level name and message.
            Assert.Equal(new[] { "tests", "Warning", "first" }, lines[0].Split('\t').Skip(2));
            Assert.Equal(new[] { "tests", "Error", "second" }, lines[1].Split('\t').Skip(2));
        }

        [Fact]
        public void ThreadsLoggingAtOnceLoseNoEvents()
        {
            string path = Path.Combine(TestDomain.NewFolder(), "threads.log");
            new LogFile(path).Flush();
            Exception failure = null;
            Thread[] threads = Enumerable.Range(0, 8).Select(t => new Thread(() =>
            {
                try
                {
                    LogFile log = new LogFile(path);
                    for (int i = 0; i < 2000; i++)
                        log.AddEvent("tests", EventLevel.InformationLow, "thread " + t);
                }
                catch (Exception e)
                {
                    // An exception on a worker thread would not reach the test's assertions, so it
                    // is kept here and checked after all threads are joined.
                    failure = e;
                }
            })).ToArray();
            foreach (Thread thread in threads)
                thread.Start();
            foreach (Thread thread in threads)
                thread.Join();
            // The threads never flush their own instances, so 16000 lines (8 threads × 2000
            // events) are expected only after a flush through yet another LogFile on the same
            // path.
            new LogFile(path).Flush();

            Assert.Null(failure);
            Assert.Equal(16000, File.ReadAllLines(path).Length);
        }

        [Fact]
        public void BufferIsSentPast512Events()
        {
            string path = Path.Combine(TestDomain.NewFolder(), "buffer.log");
            LogFile log = new LogFile(path);
            for (int i = 0; i < 512; i++)
                log.AddEvent("tests", EventLevel.InformationLow, "event " + i);
            // All 512 events are expected to stay buffered with no file written yet; the 513th is
            // expected to send all 513 lines without any Flush.
            Assert.False(File.Exists(path));

            log.AddEvent("tests", EventLevel.InformationLow, "event 512");
            Assert.Equal(513, File.ReadAllLines(path).Length);
        }

        [Fact]
        public void DateTimeNameRollsPastTwoMegabytes()
        {
            string folder = TestDomain.NewFolder();
            string active = Path.Combine(folder, "site.log");
            // 2,000,001 characters is just past the size at which the active file is expected to
            // roll before the next event lands in it.
            File.WriteAllText(active, new string('x', 2 * 1000 * 1000 + 1));

            // The {DateTime} placeholder is dropped for the active file, site.log, and the old
            // content is expected under a name with digit groups in its place, as the pattern
            // below checks.
            LogFile log = new LogFile(Path.Combine(folder, "site{DateTime}.log"));
            log.AddEvent("tests", EventLevel.InformationLow, "after roll");
            log.Flush();

            Assert.EndsWith("after roll", File.ReadAllText(active).TrimEnd());
            string rolled = Directory.GetFiles(folder).Single(f => f != active);
            Assert.Matches(@"site\d{6,8}-\d{6}-\d+\.log$", rolled);
            Assert.Equal(2 * 1000 * 1000 + 1, new FileInfo(rolled).Length);
        }
    }
}
