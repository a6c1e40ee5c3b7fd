/*
 * A logging event: Create stamps it with the local time and a name for the running process, and
 * ToString renders it as one tab-separated line, which LogFileManager writes to the log file when
 * there is no server proxy.
 */
using System;
using System.Web;

namespace Zenvizo.UnifiedLoggingService
{
    /// <summary>
    /// Represent a logging event.
    /// </summary>
    [Serializable()]
    public class Event
    {
        private DateTime timeStamp;
        private string process;
        private string category;
        private EventLevel level;
        private string message;


        public static Event Create(string category, EventLevel level, string message)
        {
            Event e = new Event();

            e.TimeStamp = DateTime.Now;
            
            if (HttpContext.Current != null)
            {
                e.Process = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority) + HttpContext.Current.Request.ApplicationPath;
            }
            else
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
                if (assembly != null)
                {
                    // The entry assembly's simple name is the part of its full name before the
                    // first comma, e.g. "MyApp" from "MyApp, Version=..., Culture=...".
                    e.Process = assembly.FullName.Split(',')[0];
                }
                else
                {
                    // With no entry assembly, the application's base directory names the process.
                    e.Process = AppDomain.CurrentDomain.BaseDirectory;
                }
            }

            e.Category = category;
            e.Level = level;
            e.Message = message;

            return e;
        }

        public DateTime TimeStamp
        {
            get { return timeStamp; }
            set { timeStamp = value; }
        }

        public string Process
        {
            get { return process; }
            set { process = value; }
        }

        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        public EventLevel Level
        {
            get { return level; }
            set { level = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }


        public override string ToString()
        {
            // Fields in order: time stamp, process, category, level, message.
            return string.Format("{0}\t{1}\t{2}\t{3}\t{4}", this.TimeStamp, this.Process, this.Category, this.Level, this.Message);
        }
    }
}
