/*
 * Declares SharePoint Online operations keyed by an item id: site collections (paged, listed,
 * added, removed), company administrators, supported languages, storage settings and quotas, and
 * site disk space.
 */
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers;
using TalleRex.Core.Common.Providers.Base;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Core.Common.Providers.Base.SharePoint;
using TalleRex.Core.Common.Providers.Base.SharePointOnlineServices;
using TalleRex.CoreBase;
using TalleRex.CoreBase.Core.Web;
using TalleRex.CoreBase.OS;
using TalleRex.CoreEnterpriseServer;


namespace TalleRex.EnterpriseServer
{
    public interface ISharePointOnlineController
    {

        bool CheckAccessToDefaultSite(int itemId);

        /// <summary>
        /// Follows the shared paging shape; withDetails is passed through as given.
        /// </summary>
        SharePointOnlineSiteCollectionListPaged GetSiteCollectionsPaged(int packageId, int organizationId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, bool withDetails);
        int AddSiteCollection(int itemId, TalleRex.Core.Common.Providers.Base.SharePointOnlineServices.SharePointOnlineSiteCollection siteProps);
        int RemoveSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps);
        SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(int itemId, bool withDetails);
        SharePointOnlineSiteCollection GetSiteCollection(int itemId, int siteId);
        SpoUser[] GetCompanyAdministrators(int itemId);
        int[] GetSupportedLanguages(int itemId);
        /// <summary>
        /// applyToSiteCollections is the only flag; maxStorage and warningStorage are ints.
        /// </summary>
        int SetStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections);
        /// <summary>
        /// Disk space comes back as the result, and a status code comes back through the out
        /// parameter, which callers must declare.
        /// </summary>
        SharePointOnlineSiteDiskSpace[] GetSharePointSitesDiskSpace(int itemId, out int errorCode);
        double GetTenantStorageQuota(int itemId);
        double GetAvailableUsage(int itemId);
        void UpdateQuota(int itemId, int siteCollectionId, int maxStorage, int warningStorage);
    }
}
