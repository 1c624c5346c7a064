/*
 * A user's assigned location IDs together with an all-locations flag.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    [Serializable]
    public class UserPeerLocationsInfo
    {
        public int UserId { get; set; }        
        public bool AllLocations { get; set; }
        public int[] LocationIds { get; set; }
    }
}
