/*
 * Routes each batch of events received by the server to a log file: one unified file when the
 * configuration names one, otherwise a client-named file under the storage folder. A single shared
 * instance is built lazily from the "zenvizo.logserver" section, and Add then writes the events
 * one by one through LogFile.AddEvent.
 */
using System;
using System.Configuration;
using System.IO;
using Zenvizo.UnifiedLoggingService;

namespace Zenvizo.LogServer
{
    internal class LogContext
    {
        private static LogContext instance;
        private LogFile unifiedStorage;
        private string storageFolder;

        private static object padLock = "For locking";

        public static LogContext Current
        {
	        get
	        {
                // The test is repeated inside the lock so callers that pass the first check at the
                // same moment do not each build an instance.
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
            // Full path with exactly one trailing separator, so the prefix test in Add matches
            // whole folder names; with working folder C:\srv, "logs" and "logs\" both become
            // "C:\srv\logs\".
            storageFolder = Path.GetFullPath(config.StorageFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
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
                // A client's file is kept inside the storage folder.
                string path = Path.GetFullPath(Path.Combine(storageFolder, fullFileName));
                // The path is made full first, so "..\x.log" resolves above the folder and is
                // refused here.
                if (!path.StartsWith(storageFolder))
                    throw new UnauthorizedAccessException("Log file outside the storage folder : " + fullFileName);
                storage = new LogFile(path);
            }
            foreach (var logEvent in events)
            {
                storage.AddEvent(logEvent);
            }
        }
    }
}
