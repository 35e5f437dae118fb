// Stand-in for Microsoft.AppCenter.Analytics: events are kept in a local log (no network).
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>One line per tracked event: its name, then its properties as {key=value, ...}. Lock it when reading.</summary>
        public static readonly List<string> Log = new List<string>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var line = name;
            if (properties != null && properties.Count > 0)
                line += " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            lock (Log)
                Log.Add(line);
        }
    }
}
