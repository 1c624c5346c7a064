using System;
using Newtonsoft.Json;

// Azure Resource Manager items named by the provider contract. Those whose ...Properties class
// stands beside them have the shape of the other ARM items here (id, name, type, location,
// properties; a sub-resource: name, properties); the rest carry no members.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices
{
    [Serializable]
    public class BprtTokenResult
    {
        // The bulk enrollment token, its expiry and the package account it was made for
        // (MicrosoftOnlineServicesController.GenerateBprt stores them as the organization's AzureBulkToken).
        public string Token { get; set; }
        public DateTime ExpirationDate { get; set; }
        public string PackageUserUpn { get; set; }
    }

    [Serializable]
    public class DefenderDevicePackageCollection
    {
        // What TalleRex.EnterpriseServer.Code's Defender sync (MicrosoftOnlineServicesController.AutopilotDevicesAndDefenderSync) reads: the packages and the agent's log.
        public System.Collections.Generic.List<WindowsDefenderATP.DefenderDevicePackage> Items { get; set; }
        public TalleRex.Providers.Base.Common.ExternalLog Log { get; set; }
    }

    [Serializable]
    public class M365AppUsagePeriod
    {
    }

    /// <summary>
    /// A list of a SharePoint site; TalleRex.EnterpriseServer.Code keeps the ones whose Type is "DocumentLibrary", and TalleRex.EnterpriseServer.Base's
    /// SiteListOfSite copies it with its site's URL and title.
    /// </summary>
    [Serializable]
    public class SiteList
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }
    }

    [Serializable]
    public class VerifiedIdIssuanceResult
    {
        // What VerifiedIdService reads of an issuance request (the same as of a presentation request).
        public string RequestId { get; set; }
        public string Url { get; set; }
        public string QrCodeDataUri { get; set; }
        public long Expiry { get; set; }
    }

}

// Named by its callers in this namespace.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderForCloud
{
    /// <summary>A Defender for Cloud compliance assessment (TalleRex.EnterpriseServer.Code GetTenantDefenderAssessments hands them on unread).</summary>
    [Serializable]
    public class AzureDefenderAssessmentItem
    {
    }

    [Serializable]
    public class AzureDefenderSecureScore
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderForCloud.AzureDefenderSecureScoreProperties Properties { get; set; }
    }
}

// Named by its callers in this namespace.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost
{
    [Serializable]
    public class AzureMetricQueryResult
    {
    }

    [Serializable]
    public class AzureReservationUtilizationItem
    {
    }

    [Serializable]
    public class AzureStorageTierUsage
    {
    }
}

// Named by its callers in this namespace.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Network
{
    [Serializable]
    public class AzureNetworkInterfaceItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Network.AzureNetworkInterfaceProperties Properties { get; set; }
    }
}

// Named by its callers in this namespace.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.EntraRolesPim
{
    [Serializable]
    public class EntraRoleAssignment
    {
        // The assigned directory role's name (MosMissingO365UserNotificationTask lists a missing user's roles by it).
        public string RoleDisplayName { get; set; }
    }
}

// Named by its callers in this namespace.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    [Serializable]
    public class M365AppUserDetail
    {
        // What TalleRex.EnterpriseServer.Code's app-usage read (MicrosoftOnlineServicesController.ServicesAndOffers) looks at: the user's principal name, which a
        // tenant that conceals names reports without an '@'.
        public string UserPrincipalName { get; set; }
    }
}

// Named by its callers in this namespace.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    [Serializable]
    public class SentinelWatchlist
    {
        /// <summary>
        /// The watchlist's alias in the Sentinel workspace, by which it is updated and deleted.
        /// </summary>
        public string Name { get; set; }
    }
}

// Named by its callers in this namespace.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline
{
    [Serializable]
    public class SiteUser
    {
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP
{
    /// <summary>
    /// One Defender for Endpoint machine with its vulnerabilities and recommendations, as TalleRex.EnterpriseServer.Code's Defender sync
    /// (MicrosoftOnlineServicesController .14/.50/.61) saves it.
    /// </summary>
    [Serializable]
    public class DefenderDevicePackage
    {
        public WindowsDefenderMachine Machine { get; set; }
        public System.Collections.Generic.List<WindowsDefenderVulnerability> Vulnerabilities { get; set; }
        public System.Collections.Generic.List<WindowsDefenderRecommendation> Recommendations { get; set; }
    }
}
