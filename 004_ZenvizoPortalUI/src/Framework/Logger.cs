using System;
using System.Configuration;
using System.Diagnostics;
using Zenvizo.UnifiedLoggingService;
namespace Zenvizo.Portal.UI.Framework
{
	/// <summary>
	/// Static class for logging purpose for the controls part of the ZenviZo
	/// </summary>
	internal static class Logger
	{
		private static object padlock = "For locking";
		private static LogFile logfile;

		/// <summary>
		/// gets an instance of the logfile object
		/// </summary>
		/// <returns>the LogFile instance</returns>
		private static LogFile GetInstance()
		{
			// Checked twice so that only one thread creates the log file instance.
			if (logfile == null)
			{
				lock (padlock)
				{
					if (logfile == null)
					{
						String path = ConfigurationSettings.AppSettings["zenvizo/eap/portal/logfile"];
						// With no path configured there is no log file and traces are dropped; the
						// setting is checked again on each call.
						if (!String.IsNullOrEmpty(path))
							logfile = new LogFile(path);
					}
				}
			}
			return logfile;
		}

		/// <summary>
		/// Adds a trace to the logfile if one is found in the web.config
		/// </summary>
		/// <param name="category">the category of the debugger</param>
		/// <param name="level">the level of debug</param>
		/// <param name="message">the message to log</param>
		public static void Trace(String category, EventLevel level, String message)
		{
			if (GetInstance() != null)
				GetInstance().AddEvent(category, level, message);
		}
	}
}
