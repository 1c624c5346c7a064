using System;

namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// A DNS record template of a server, service or space (the GlobalDnsRecords table), from
    /// which zone records are made.
    /// </summary>
    [Serializable]
    public class GlobalDnsRecord
    {
        public int RecordId { get; set; }
        public int ServiceId { get; set; }
        public int ServerId { get; set; }
        public int PackageId { get; set; }
        public string RecordType { get; set; }
        public string RecordName { get; set; }
        public string RecordData { get; set; }
        public int MxPriority { get; set; }
        public int SrvPriority { get; set; }
        public int SrvWeight { get; set; }
        public int SrvPort { get; set; }
        public int IpAddressId { get; set; }
        public string ExternalIP { get; set; }
    }
}
