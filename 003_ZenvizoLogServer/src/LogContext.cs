using System;
using System.Configuration;
using Zenvizo.UnifiedLoggingService;

namespace Zenvizo.LogServer
{
    internal class LogContext
    {
        private static LogContext instance;
        private LogFile unifiedStorage;

        private static object padLock = "For locking";

        public static LogContext Current
        {
	        get
	        {
                if (instance == null)
			        lock (padLock)
				        if (instance == null)
					        instance = new LogContext();

		        return instance;
	        }
        }

        public LogContext()
        {
            var config = (ServerConfiguration)ConfigurationManager.GetSection("zenvizo.logserver");
            if (!String.IsNullOrEmpty(config.UnifiedStorageLocation))
            {
                unifiedStorage = new LogFile(config.UnifiedStorageLocation);
            }
            else
            {
                unifiedStorage = null;
            }
        }
        public void Add(string fullFileName, Event[] events)
        {
            var storage = unifiedStorage;
            if (unifiedStorage == null)
            {
                storage = new LogFile(fullFileName);
            }
            foreach (var logEvent in events)
            {
                storage.AddEvent(logEvent);
            }
        }
    }
}
