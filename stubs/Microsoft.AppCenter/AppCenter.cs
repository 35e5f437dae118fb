// Stand-in for Microsoft.AppCenter's AppCenter class: only Start, which the app calls once.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>There is no App Center service here: nothing is sent anywhere.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            if (appSecret == null)
                throw new ArgumentNullException(nameof(appSecret));
        }
    }
}
