/*
 * Defines event severity levels and the contract a logging server offers: a ping that takes
 * date-time ticks, and adding events under a full file name.
 */
using System;

namespace Zenvizo.UnifiedLoggingService
{
    [Flags]
    public enum EventLevel
    {
        InformationLow = 1,
        InformationMedium, 
        InformationHigh,
        Warning,
        Error,
        SecurityInformation,
        SecuritySuccess,
        SecurityError
    }

    public interface ILoggingServer
    {
        long Ping(long dateTimeTicks);
        void Add(string fullFileName, Event[] events);
    }
}
