// Stand-in for QuickBooks' DataSyncUtils.QBInformation and its billing answers: no service is
// subscribed unless a test's own call subscribes it.
using System.Collections.Generic;

namespace DataSyncUtils
{
    public static class QBInformation
    {
        private static readonly HashSet<string> subscribed = new HashSet<string>();

        public static bool IsServiceSubscribed(string serviceID)
        {
            lock (subscribed)
            {
                return subscribed.Contains(serviceID);
            }
        }

        public static void SetServiceSubscribed(string serviceID)
        {
            lock (subscribed)
            {
                subscribed.Add(serviceID);
            }
        }
    }
}
