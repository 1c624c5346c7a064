namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// The options of AddDomainWithProvisioning as one model, for the call that provisions the domain in the background.
    /// </summary>
    public class AddDomainWithProvisioningModel
    {
        public string DomainName { get; set; }
        public DomainType DomainType { get; set; }
        public bool CreateWebSite { get; set; }
        public bool EnableSSLForWebSite { get; set; }
        public int PointWebSiteId { get; set; }
        public int PointMailDomainId { get; set; }
        public bool CreateDnsZone { get; set; }
        public bool AllowSubDomains { get; set; }
        public string HostName { get; set; }
        public bool IsAutoRenew { get; set; }
        public bool IsUseForInstanceAliasHostnames { get; set; }
        public bool AllowHypervHostnames { get; set; }
        public bool AllowHypervForAllCustomers { get; set; }
        public bool ExcludeDomainFromDmarcAutoCorrection { get; set; }
        public bool CwDisableTicketCreationDkimDnsMissing { get; set; }
        public bool CwDisableTicketCreationSpfDnsMissing { get; set; }
        public bool CwDisableTicketCreationDmarcDnsMissing { get; set; }
        public bool CwDisableTicketCreationDkimSignatureNotConfigured { get; set; }
        public bool CwDisableTicketCreationDmarcRecordIsNonCompliant { get; set; }
    }
}
