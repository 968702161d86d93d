using System.Collections.Generic;

namespace HBServiceEngine
{
    /// <summary>
    /// Called with the services whose subscription state has been learnt.
    /// </summary>
    public delegate void WORKCOMPLETEDUI(List<srvMetaData> metadata);

    /// <summary>
    /// One app of My Apps or Recommended Apps, as the services data file describes it.
    /// </summary>
    public class srvMetaData
    {
        /// <summary>
        /// Key for lookup, for merging refresh results, and for the fallback button caption.
        /// </summary>
        public string serviceID;
        public string subTypeID;
        /// <summary>
        /// Both lists sort on this ascending, so lower values show first.
        /// </summary>
        public int priority;
        /// <summary>
        /// Decides whether the app appears in My Apps or in Recommended Apps. The background check
        /// writes it.
        /// </summary>
        public bool isSubscribed;
        /// <summary>
        /// Not read from the services file.
        /// </summary>
        public bool isBtnDisabled;
        public string srvIcon;
        public string srvText4Image;
        public string srvTextunderImage;
        // a qbw: command, or a URL for QuickBooks' browser
        public string srvLaunchTarget;
    }
}
