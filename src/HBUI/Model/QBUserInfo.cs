using HBServiceEngine;
using IUSIntegrator;
using System.Collections.Generic;

namespace HBUI.Model
{
    /// <summary>
    /// What the HomeBase page shows: the apps, the product and company information and the owner.
    /// </summary>
    public class QBUserInfo
    {
        /// <summary>
        /// Both lists start empty so the view can clear and append to them. A full refresh replaces
        /// both lists, so do not keep references to them.
        /// </summary>
        public List<srvMetaData> HBEntitlements { get; set; } = new List<srvMetaData>();
        public List<srvMetaData> HBRecommendedEntitlements { get; set; } = new List<srvMetaData>();
        public MyCompanyInfo MyCompanyInfo { get; set; }
        public Customer OwnerInfoDetails { get; set; }
    }
}
