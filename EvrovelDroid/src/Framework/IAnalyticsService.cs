/*
 * Declares how usage is reported: events with no, one or many string parameters, user properties,
 * and whether the build is a debug one.
 */
using System.Collections.Generic;

namespace Evrovel.Framework
{
    /// <summary>
    /// Tracks what the user does.
    /// </summary>
    public interface IAnalyticsService
    {
        void TrackEvent(string eventId);
        void TrackEvent(string eventId, string paramName, string value);
        void TrackEvent(string eventId, IDictionary<string, string> parameters);
        void SetUserProperty(string propertyID, string value);
        bool IsDebug { get; }
    }
}
