/*
 * Sends log events for one file through a single LogFileManager that all LogFile instances share
 * and that is created on first use. Events are handed to the manager keyed by the file's full
 * path, and Flush asks it to send that file's events.
 */
using System.IO;

namespace Zenvizo.UnifiedLoggingService
{
    public class LogFile
    {
        private string fileName;

        #region Methods

        private static LogFileManager logManager = null; // singleton
        private static object padLock = "For locking";

        private LogFileManager GetLogManager()
        {
            // The outer check skips the lock once the manager exists, and the inner check stops
            // two threads from each creating one.
            if (logManager == null)
            {
                lock (padLock)
                {
                    if (logManager == null)
                    {
                        logManager = new LogFileManager();
                    }
                }
            }
            return logManager;
        }

        #endregion

        #region Constructors

        public LogFile(string fileName) 
        {
            // FileInfo resolves a relative name against the current directory, so relative and
            // absolute spellings of one path give the same key.
            FileInfo fileInfo = new FileInfo(fileName);
            this.fileName = fileInfo.FullName;
        }

        #endregion

        #region Public Methods

        public void AddEvent(string category, EventLevel level, string message)
        {
            GetLogManager().AddEvent(fileName, Event.Create(category, level, message));
        }

        public void AddEvent(Event e)
        {
            GetLogManager().AddEvent(fileName, e);
        }

        public void Flush()
        {
            GetLogManager().SendEvents(fileName);
        }

        #endregion
    }
}
