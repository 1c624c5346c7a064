using System;

namespace TalleRex.EnterpriseServer.Base.DomainRegistrar
{
    /// <summary>
    /// Registered domain record; contact fields hold the registrant details.
    /// </summary>
    public class DomainRegistrarDomain
    {
        public int Id { get; set; }
        public int PackageId { get; set; }
        public int PeriodYears { get; set; }
        public string OrderId { get; set; }
        public string PrivacyOrderId { get; set; }
        public string DomainId { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public DateTime? Expires { get; set; }
        public bool ExpirationProtected { get; set; }
        public bool HoldRegistrar { get; set; }
        public bool Locked { get; set; }
        public bool Privacy { get; set; }
        public bool RenewAuto { get; set; }
        public bool Renewable { get; set; }
        public DateTime? RenewDeadline { get; set; }
        public bool TransferProtected { get; set; }
        public DateTime? CreatedAt { get; set; }
        public string AuthCode { get; set; }
        public string[] NameServers { get; set; }
        public bool Active { get; set; }
        public int? CynedexDomainId { get; set; }
        public string ContactFirstName { get; set; }
        public string ContactLastName { get; set; }
        public string ContactOrg { get; set; }
        public string ContactEmail { get; set; }
        public string ContactAddress1 { get; set; }
        public string ContactAddress2 { get; set; }
        public string ContactCity { get; set; }
        public string ContactCountry { get; set; }
        public string ContactZip { get; set; }
        public string ContactState { get; set; }
        public string ContactPhone { get; set; }
        public string ContactFax { get; set; }
        public string ContactMiddleName { get; set; }
        public string ContactJobTitle { get; set; }
        public bool DnsRefreshed { get; set; }

        /// <summary>
        /// Shows as the domain name, which may be null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
