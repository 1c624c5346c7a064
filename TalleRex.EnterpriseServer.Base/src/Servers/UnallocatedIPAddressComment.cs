using System;

namespace TalleRex.EnterpriseServer.Base.Servers
{
    [Serializable]
    public class UnallocatedIPAddressComment
    {
        /// <summary>
        /// Unallocated ip address ID
        /// </summary>
        public int ID { get; set; }
        public int ItemID { get; set; }
        public string ExternalIP { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Unlike CreatedDate, this is nullable, so null means never seen.
        /// </summary>
        public DateTime? LastSeen { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
