using System;
using System.Collections.Generic;
using System.Timers;
using Zenvizo.Configuration;

namespace Zenvizo.UnifiedLoggingService
{
    /// <summary>
    /// Manages log file access.
    /// </summary>
    internal class LogFileManager
    {
        private Dictionary<string, FileCache> logFileRepository = new Dictionary<string, FileCache>();
        private System.Timers.Timer timer = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Zenvizo.UnifiedLoggingService.LogFileManager"/> class.
        /// </summary>
        public LogFileManager()
        {
            // Flushes all buffered files every five seconds in addition to the size trigger.
            timer = new System.Timers.Timer(5000);
            timer.Enabled = true;
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
        }

        ~LogFileManager()
        {
            timer.Enabled = false;
            // An exception escaping a finalizer ends the process, and at process exit the remoting
            // channel may already be gone, so what cannot be sent then is dropped.
            try { SendEvents(); } catch (Exception) { }
        }
        
        
        /// <summary>
        /// Adds the specified file path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="e">The event.</param>
        public void AddEvent(string filePath, Event e)
        {
            // The timer thread sends while application threads add, so the repository and its
            // lists are only touched under its lock.
            lock (logFileRepository)
            {
                if (!logFileRepository.ContainsKey(filePath))
                    logFileRepository.Add(filePath, new FileCache());

                // While a file is being flushed, new events go to TempEvents so the list being sent is
                // not modified.
                if (logFileRepository[filePath].SendingData)            
                    logFileRepository[filePath].TempEvents.Add(e);
                else
                {
                    logFileRepository[filePath].Events.Add(e);
                
                    // A file's buffer is flushed as soon as it exceeds 512 events, that is on the
                    // 513th.
                    if (logFileRepository[filePath].Events.Count > 512)
                    {
                        SendEvents(filePath);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the events.
        /// </summary>
        private void SendEvents()
        {
            lock (logFileRepository)
            {
                foreach (string filePath in logFileRepository.Keys)
                {
                    SendEvents(filePath);
                }
            }
        }

        /// <summary>
        /// Sends the events for the specified file path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void SendEvents(string filePath)
        {
            lock (logFileRepository)
            {
                FileCache f;
                // A file with no event added yet has nothing to send.
                if (!logFileRepository.TryGetValue(filePath, out f))
                    return;

                // already sending log file events
                if (f.SendingData)
                    return;

                f.SendingData = true;

                try
                {
                    if (ServerProxy.GetCurrent() == null)
                    {
                        List<string> events = new List<string>();

                        foreach (Event e in f.Events)
                            events.Add(e.ToString());

                        LogFileWriter.Write(filePath, events.ToArray());
                    }
                    else
                    {
                        ServerProxy.GetCurrent().Add(filePath, f.Events.ToArray());
                    }
                }
                finally
                {
                    // Runs even when writing or sending throws, so failed events are dropped rather
                    // than retried, and buffered temp events move back to the main list.
                    f.Events.Clear();
                    f.SendingData = false;
                    f.Events.AddRange(f.TempEvents.ToArray());
                    f.TempEvents.Clear();
                }
            }
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Stopping the timer keeps a slow flush from overlapping with the next tick.
                timer.Stop();
                SendEvents();
            }
            finally
            {
                timer.Start();
            }
        }
    }
}
