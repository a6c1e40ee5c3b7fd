/*
 * Remote object that clients call: Add hands events to the shared LogContext.
 */
using System;
using Zenvizo.UnifiedLoggingService;

namespace Zenvizo.LogServer
{
    internal class LogServices : MarshalByRefObject, ILoggingServer
    {
        public long Ping(long dateTimeTicks)
        {
            // Gives the server's tick clock minus the client's value.
            return DateTime.Now.Ticks - dateTimeTicks;
        }

        public void Add(string fullFileName, Event[] events)
        {
            LogContext.Current.Add(fullFileName, events);
        }
    }
}
