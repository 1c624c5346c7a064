using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// When a domain was registered and where that was read (hosted record, RDAP or WHOIS), with its age against the
    /// policy's newly-registered threshold. AgeDays and IsNewlyRegistered stay null when no date was found.
    /// </summary>
    public class DomainRegistrationResult
    {
        public string Domain { get; set; }
        public string RegistrableDomain { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public DateTime? LastChanged { get; set; }
        public string Registrar { get; set; }
        public List<string> Statuses { get; set; } = new List<string>();
        public DomainRegistrationSource Source { get; set; }
        public string RdapServer { get; set; }
        public int ThresholdDays { get; set; }
        public int? AgeDays { get; set; }
        public bool? IsNewlyRegistered { get; set; }
        public string Error { get; set; }
    }
}
