using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>The Domains columns GetDomains returns, and the rows it joins (UnprotectedDomainsReportLogic reads them through EF).</summary>
    public partial class DomainsEntity
    {
        public int? ZoneItemID { get; set; }
        public int? DomainItemID { get; set; }
        public bool HostingAllowed { get; set; }
        public int? WebSiteID { get; set; }
        public int? MailDomainID { get; set; }
        public bool IsSubDomain { get; set; }
        public bool IsInstantAlias { get; set; }
        public bool IsDomainPointer { get; set; }
        public int? InstantAliasId { get; set; }
        public DateTime? CreationDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public DateTime? LastUpdateDate { get; set; }
        public string RegistrarName { get; set; }
        public bool IsDisableExpirationNotifications { get; set; }
        public DateTime? WhoisLastRefreshedDate { get; set; }
        public bool IsUseForInstanceAliasHostnames { get; set; }
        public bool AllowHypervHostnames { get; set; }
        public bool AllowHypervForAllCustomers { get; set; }
        public int Status { get; set; }
        public bool ExcludeDomainFromDmarcAutoCorrection { get; set; }
        public bool CwDisableTicketCreationDkimDnsMissing { get; set; }
        public bool CwDisableTicketCreationSpfDnsMissing { get; set; }
        public bool CwDisableTicketCreationDmarcDnsMissing { get; set; }
        public bool CwDisableTicketCreationDkimSignatureNotConfigured { get; set; }
        public bool CwDisableTicketCreationDmarcRecordIsNonCompliant { get; set; }

        [ForeignKey(nameof(ZoneItemID))]
        public ServiceItemsEntity ZoneItem { get; set; }

        [ForeignKey(nameof(WebSiteID))]
        public ServiceItemsEntity WebSite { get; set; }

        [ForeignKey(nameof(MailDomainID))]
        public ServiceItemsEntity MailDomain { get; set; }

        public ICollection<SenderBasedRoutingDomainsEntity> SenderBasedRoutingDomains { get; set; }
    }

    public partial class ServiceItemsEntity
    {
        [ForeignKey(nameof(ServiceID))]
        public ServicesEntity Service { get; set; }
    }

    /// <summary>A row of Services: a service of a server.</summary>
    [Table("Services")]
    public class ServicesEntity
    {
        [Key]
        public int ServiceID { get; set; }
        public int ServerID { get; set; }

        [ForeignKey(nameof(ServerID))]
        public ServersEntity Server { get; set; }
    }

    /// <summary>A row of Servers.</summary>
    [Table("Servers")]
    public class ServersEntity
    {
        [Key]
        public int ServerID { get; set; }
        public string ServerName { get; set; }
    }

    /// <summary>A row of SenderBasedRoutingDomains: the email route (RouteId) a domain is attached to.</summary>
    [Table("SenderBasedRoutingDomains")]
    public class SenderBasedRoutingDomainsEntity
    {
        [Key]
        public int ID { get; set; }
        public int DomainId { get; set; }
        public int RouteId { get; set; }

        [ForeignKey(nameof(DomainId))]
        public DomainsEntity Domain { get; set; }
    }

    /// <summary>A row of ExchangeOrganizationDomains: a domain (DomainID) of an organization (ItemID).</summary>
    [Table("ExchangeOrganizationDomains")]
    [PrimaryKey(nameof(ItemID), nameof(DomainID))]
    public class ExchangeOrganizationDomainsEntity
    {
        public int ItemID { get; set; }
        public int DomainID { get; set; }
        // The domain's Microsoft 365 type (MosDomainTypes; the column TalleRex.EnterpriseServer.DataBase's procedures read as ED.MosDomainType).
        public int MosDomainType { get; set; }
    }
}
