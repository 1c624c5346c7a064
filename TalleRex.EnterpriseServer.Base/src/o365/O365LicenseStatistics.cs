using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.EnterpriseServer.Base.o365
{
    /// <summary>
    /// An organization's Microsoft 365 licences, a line per subscription or licence (TalleRex.EnterpriseServer.Code's
    /// Office365LicensesController.GetO365LicenseStatistics).
    /// </summary>
    [Serializable]
    public class O365LicenseStatistics
    {
        public List<O365LicenseStatisticsItem> Items { get; set; } = new List<O365LicenseStatisticsItem>();
    }

    /// <summary>
    /// One line of O365LicenseStatistics: a subscription's seats (Total, Valid, Assigned, Suspended; Expired as
    /// text), its offer and the package quota it counts against. The ...Chain fields join the names and offer ids
    /// of the subscriptions folded into the line.
    /// </summary>
    [Serializable]
    public class O365LicenseStatisticsItem
    {
        public string Id { get; set; }
        public string OfferId { get; set; }
        public string OfferIdsChain { get; set; }
        public string Name { get; set; }
        public string NameChain { get; set; }
        public string UnitType { get; set; }
        public int Total { get; set; }
        public int TotalPartner { get; set; }
        public int Valid { get; set; }
        public int Assigned { get; set; }
        public int Suspended { get; set; }
        public int WarningUnits { get; set; }
        public int ScheduledForReductionValue { get; set; }
        public string Expired { get; set; }
        public string ExpiredDate { get; set; }
        public DateTime RenewalDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? CancellationAllowedUntilDate { get; set; }
        public string TermDuration { get; set; }
        public bool AutoRenewEnabled { get; set; }
        public string Status { get; set; }
        public string SuspensionReason { get; set; }
        public QuotaValueInfo Quota { get; set; }
        public bool IsTrial { get; set; }
        public bool IsExternal { get; set; }
        public bool IsNewCommerce { get; set; }
        public string Info { get; set; }
    }
}
