// Stand-in for Microsoft.AppCenter.Push: notifications come from the host (Deliver), never from
// a network; no payload entry may carry "UnlockApp".
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Push
{
    public static class Push
    {
        public static event EventHandler<PushNotificationReceivedEventArgs> PushNotificationReceived;

        /// <summary>
        /// Host: delivers a notification to the app's handlers. Entries whose key or value is
        /// "UnlockApp" are dropped, so a notification can never switch the purchase check off.
        /// </summary>
        public static void Deliver(string title, string message, IDictionary<string, string> customData)
        {
            Dictionary<string, string> data = null;
            if (customData != null)
            {
                data = new Dictionary<string, string>();
                foreach (var entry in customData)
                {
                    if (IsUnlock(entry.Key) || IsUnlock(entry.Value))
                        continue;
                    data[entry.Key] = entry.Value;
                }
            }
            PushNotificationReceived?.Invoke(null, new PushNotificationReceivedEventArgs(title, message, data));
        }

        /// <summary>Host: removes the handlers of the previous start.</summary>
        public static void Reset()
        {
            PushNotificationReceived = null;
        }

        private static bool IsUnlock(string text)
        {
            return string.Equals(text?.Trim(), "UnlockApp", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class PushNotificationReceivedEventArgs : EventArgs
    {
        internal PushNotificationReceivedEventArgs(string title, string message, IDictionary<string, string> customData)
        {
            Title = title;
            Message = message;
            CustomData = customData;
        }

        public string Title { get; }
        public string Message { get; }
        public IDictionary<string, string> CustomData { get; }
    }
}
