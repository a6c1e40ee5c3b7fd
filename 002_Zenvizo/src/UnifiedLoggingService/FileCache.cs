/*
 * Holds two lists of Event objects and a flag as plain settable properties, with no locking, so
 * callers sharing one instance must coordinate access themselves.
 */
using System.Collections.Generic;

namespace Zenvizo.UnifiedLoggingService
{
    internal class FileCache
    {
        
        private List<Event> _Events;
        
        private List<Event> _TempEvents;
        
        private bool _SendingData;
        
        public FileCache()
        {
            // Both lists start empty, so Events and TempEvents are only null if a caller assigns
            // null.
            this.Events = new List<Event>();
            this.TempEvents = new List<Event>();
            this.SendingData = false;
        }
        
        public List<Event> Events
        {
            get
            {
                return this._Events;
            }
            set
            {
                // Replaces the reference outright; anyone holding the previous list keeps that
                // separate instance.
                this._Events = value;
            }
        }

        public List<Event> TempEvents
        {
            get
            {
                return this._TempEvents;
            }
            set
            {
                this._TempEvents = value;
            }
        }
        
        public bool SendingData
        {
            get
            {
                return this._SendingData;
            }
            set
            {
                this._SendingData = value;
            }
        }
    }
}
