// Stand-in for the tenant extension methods of the PnP Core library (OfficeDevPnP.Core). They
// work through the SharePoint client stand-in, whose ExecuteQuery throws NotSupportedException,
// so no site collection is read or changed.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Online.SharePoint.TenantAdministration;
using OfficeDevPnP.Core.Entities;

namespace Microsoft.SharePoint.Client
{
    public static partial class TenantExtensions
    {
        public static IList<SiteEntity> GetSiteCollections(this Tenant tenant, int startIndex = 0, int endIndex = 500000, bool includeDetail = true, bool includeOD4BSites = false)
        {
            var properties = tenant.GetSiteProperties(startIndex, includeDetail);
            tenant.Context.Load(properties);
            tenant.Context.ExecuteQuery();
            return properties.Select(p => new SiteEntity
            {
                Url = p.Url,
                Title = p.Title,
                SiteOwnerLogin = p.Owner,
                Lcid = p.Lcid,
                StorageMaximumLevel = p.StorageMaximumLevel,
                StorageWarningLevel = p.StorageWarningLevel,
                StorageUsage = p.StorageUsage
            }).ToList();
        }

        public static void SetSiteProperties(this Tenant tenant, string siteFullUrl, string title = null, bool? allowSelfServiceUpgrade = null,
            SharingCapabilities? sharingCapability = null, long? storageMaximumLevel = null, long? storageWarningLevel = null,
            double? userCodeMaximumLevel = null, double? userCodeWarningLevel = null, bool? noScriptSite = null, bool wait = true)
        {
            tenant.Context.ExecuteQuery();
        }
    }

    public enum SharingCapabilities
    {
        Disabled,
        ExternalUserSharingOnly,
        ExternalUserAndGuestSharing,
        ExistingExternalUserSharingOnly
    }
}

namespace OfficeDevPnP.Core.Entities
{
    public class SiteEntity
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public string SiteOwnerLogin { get; set; }
        public uint Lcid { get; set; }
        public long StorageMaximumLevel { get; set; }
        public long StorageWarningLevel { get; set; }
        public long StorageUsage { get; set; }
    }
}

namespace OfficeDevPnP.Core
{
    /// <summary>
    /// Marks the namespace of the PnP Core library, which the callers import.
    /// </summary>
    internal static class CoreNamespace
    {
    }
}
