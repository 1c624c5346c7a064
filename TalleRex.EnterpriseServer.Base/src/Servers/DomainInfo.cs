using System;

namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// A domain of a hosting space, as the Domains table and its joins return it, with its
    /// registration facts and its e-mail security routing.
    /// </summary>
    [Serializable]
    public class DomainInfo
    {
        public int DomainId { get; set; }
        public int PackageId { get; set; }
        public int ZoneItemId { get; set; }
        public int DomainItemId { get; set; }
        public string DomainName { get; set; }
        public bool HostingAllowed { get; set; }
        public int WebSiteId { get; set; }
        public string WebSiteName { get; set; }
        public int MailDomainId { get; set; }
        public string MailDomainName { get; set; }
        public string ZoneName { get; set; }
        public bool IsSubDomain { get; set; }
        public bool IsInstantAlias { get; set; }
        public bool IsDomainPointer { get; set; }
        public DateTime? CreationDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public DateTime? WhoisLastRefreshedDate { get; set; }
        public string RegistrarName { get; set; }
        public bool IsDisableExpirationNotifications { get; set; }
        public bool EmailSecurity { get; set; }
        public int EmailSecurityRouteId { get; set; }
        public string EmailSecurityRouteName { get; set; }
        public string EmailSecurityEmail { get; set; }
        public string EmailSecurityPassword { get; set; }
        public string EmailSecurityAdminContact { get; set; }
        public string[] EmailSecurityDestinations { get; set; }
        public bool ExcludeDomainFromDmarcAutoCorrection { get; set; }
        public bool CwDisableTicketCreationSpfDnsMissing { get; set; }
        public bool CwDisableTicketCreationDkimDnsMissing { get; set; }
        public bool CwDisableTicketCreationDkimSignatureNotConfigured { get; set; }
        public bool CwDisableTicketCreationDmarcDnsMissing { get; set; }
        public bool CwDisableTicketCreationDmarcRecordIsNonCompliant { get; set; }
        // The Domains columns TalleRex.EnterpriseServer.DataBase's AddDomain/UpdateDomain take (Migration4608).
        public bool IsUseForInstanceAliasHostnames { get; set; }
        public bool AllowHypervHostnames { get; set; }
        public bool AllowHypervForAllCustomers { get; set; }
        // GetDomains' ServerId/ServerName (the zone's DNS server) and the Domains columns the domains report reads.
        public string ServerId { get; set; }
        public string ServerName { get; set; }
        public int? InstantAliasId { get; set; }
        public DateTime? LastUpdateDate { get; set; }
        public DomainStatus Status { get; set; }
        // DomainExpirationTask: GetDomains' MX column; registered through the local registrar (set per run, no
        // column); left out of the expiration checks (no column or line sets it); the DNS state GetDomains(.., checkDns) fills.
        public string Mx { get; set; }
        public bool IsLocalRegistration { get; set; }
        public bool ExcludeFromCheckResults { get; set; }
        public bool DnsEnabled { get; set; }
        public bool DnsValid { get; set; }
        public string DnsToolTip { get; set; }
    }
}
