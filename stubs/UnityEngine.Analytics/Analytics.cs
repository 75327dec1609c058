// Stand-in for Unity Analytics (UnityEngine.Analytics): an event is written to the log and nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Debug.Log("Analytics.CustomEvent: " + customEventName);
        }
    }
}
