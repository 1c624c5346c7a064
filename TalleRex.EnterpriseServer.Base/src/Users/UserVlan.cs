/*
 * A VLAN ID, held in an unsigned 16-bit value, with a comment.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    [Serializable]
    public class UserVlan
    {
        public ushort VLanID { get; set; }
        public string Comment { get; set; }
    }
}
