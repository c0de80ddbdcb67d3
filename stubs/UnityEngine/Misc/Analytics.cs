// Stand-in for Unity Analytics (UnityEngine.Analytics): nothing is sent; a custom event is logged through
// Debug.Log with its values, and answers Ok.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok, InvalidData
    }

    public static class Analytics
    {
        /// <summary>Logs "Analytics.CustomEvent name {key: value, ...}" and answers Ok.</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            var values = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value));
            Debug.Log(string.Format("Analytics.CustomEvent {0} {{{1}}}", customEventName, values));
            return AnalyticsResult.Ok;
        }
    }
}
