/*
 * Wraps SharePoint Online client object model calls for one site and its tenant: reading OneDrive
 * document counts and usage, listing, creating, deleting and resizing site collections, and adding
 * site administrators. The constructor opens one authenticated ClientContext that every public
 * method shares, queueing loads and then calling ExecuteQuery to make the round trip. Most tenant
 * operations build a Tenant on that same context, so the client is expected to point at an admin
 * site. Long-running create and remove operations are polled until they finish, so those calls
 * block.
 */
using Microsoft.Online.SharePoint.TenantAdministration;
using Microsoft.SharePoint.Client;
using TalleRex.Core;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using OfficeDevPnP.Core;
using OfficeDevPnP.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;

namespace TalleRex.Providers.o365.Api
{
    public partial class SharePointOnlineApiClient : IDisposable
    {
        private static readonly string sharepointOnlineUrlTemplate = "https://{0}.sharepoint.com";
        private static readonly string microsoftDomainTemplate = ".onmicrosoft.com";
        /// <summary>
        /// Role definition name matched with string.Equals, which compares ordinally and
        /// case-sensitively.
        /// </summary>
        private static readonly string readPermissionName = "Read";

        private readonly ClientContext _siteContext;
        private readonly string _adminName;
        /// <summary>
        /// Kept as plain text so AddSiteCollectionAdminIfNotYet can open a second context against
        /// the admin URL with the same credentials.
        /// </summary>
        private readonly string _adminPassword;
        private readonly string _siteUrl;
        /// <summary>
        /// Only copied into the result of GetDriveInfo; the constructor allows it to be null.
        /// </summary>
        private readonly string _owner;

        public SharePointOnlineApiClient(string siteUrl, string adminName, string adminPassword, string owner = null)
        {
            _siteUrl = siteUrl;
            _adminName = adminName;
            _adminPassword = adminPassword;
            _owner = owner;

            // Connects inside the constructor, so bad credentials or an unreachable URL make
            // construction throw.
            _siteContext = GetClientContext(siteUrl, adminName, adminPassword);
        }

        public bool IsExistsOneDriveItems()
        {
            var list = _siteContext.Web.Lists.GetByTitle("Documents");
            // A row limit of 1 is enough, because only whether any item exists matters.
            var query = CamlQuery.CreateAllItemsQuery(1);
            var items = list.GetItems(query);

            _siteContext.Load(items);
            _siteContext.ExecuteQuery();

            return items.Count > 0;
        }

        private static ClientContext GetClientContext(string oneDriveSiteUrl, string adminName, string adminPassword)
        {
            var cntx = new ClientContext(oneDriveSiteUrl);
            var securePassword = new SecureString();
            // Copies the password character by character, because SharePointOnlineCredentials
            // takes a SecureString.
            foreach (var c in adminPassword)
            {
                securePassword.AppendChar(c);
            }
            cntx.Credentials = new SharePointOnlineCredentials(adminName, securePassword);
            // The immediate round trip makes authentication happen here rather than at the first
            // later query.
            cntx.ExecuteQuery();

            return cntx;
        }

        public void AddSiteCollectionAdminIfNotYet(string adminUrl, string newAdmin)
        {
            // EnsureUser resolves the login on this site, adding it if needed, so that IsSiteAdmin
            // can be read.
            var user = _siteContext.Web.EnsureUser(newAdmin);
            _siteContext.Load(user);
            _siteContext.ExecuteQuery();
            if (!user.IsSiteAdmin)
            {
                // Granting the admin role goes through a separate context on the admin URL, which
                // is disposed when the block ends; the shared context is left unchanged.
                using (var cntx = GetClientContext(adminUrl, _adminName, _adminPassword))
                {
                    new Tenant(cntx).SetSiteAdmin(_siteUrl, newAdmin, true);
                    cntx.ExecuteQuery();
                }
            }
        }

        public int GetItemsNumber()
        {
            var list = _siteContext.Web.Lists.GetByTitle("Documents");
            // The row limit caps the result, so the returned count never exceeds
            // MaxCalculatedItemsNumber even for larger libraries.
            var query = CamlQuery.CreateAllItemsQuery(O365OneDriveInfo.MaxCalculatedItemsNumber);
            var items = list.GetItems(query);

            _siteContext.Load(items);
			_siteContext.ExecuteQuery();

            return items.Count;
        }

        public Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo GetDriveInfo()
        {
            var drive = new O365OneDriveInfo();

            var site = _siteContext.Site;
            var web = _siteContext.Web;
            // Usage is loaded explicitly because it is not among the default Site properties.
            _siteContext.Load(site, s => s.Usage);
            _siteContext.Load(web);
            _siteContext.ExecuteQuery();

            // Usage.Storage is divided by 1024 twice to convert it to MB.
            drive.StorageUsageCurrentMB = site.Usage.Storage / 1024.0 / 1024.0;
            // The quota is back-computed from usage: used storage divided by
            // StoragePercentageUsed, then converted to MB. For example, 500 MB used with a
            // StoragePercentageUsed of 0.5 gives 1000.
            drive.StorageQuotaMB = site.Usage.Storage / site.Usage.StoragePercentageUsed / 1024.0 / 1024.0;
            drive.Owner = _owner;
            drive.Url = _siteUrl;
            drive.LastContentModifiedDate = web.LastItemModifiedDate;

            return drive;
        }

        public IEnumerable<SharePointOnlineSiteCollection> GetAllSiteCollections(bool withDetails)
        {
            var tenant = new Tenant(_siteContext);
            tenant.GetSiteProperties(0,withDetails);
            _siteContext.Load(tenant);
            _siteContext.ExecuteQuery();

            // The arguments 0 and 500000 bound the range of site collections requested through the
            // PnP extension. Each entity is converted by ConvertCentre.Get.
            var siteEntities = tenant.GetSiteCollections(0, 500000, true, false).ToList();
            var props = siteEntities.Select<SiteEntity, SharePointOnlineSiteCollection>(
                s => ConvertCentre.Get(s)
            ).ToList();

            if(withDetails)
            {
                // Each site's owner is fetched in its own round trip. A failure for one site
                // leaves its OwnerName empty instead of aborting the whole list.
                props.ForEach(s=>{
                    var site = tenant.GetSiteByUrl(s.Url);
                    _siteContext.Load(site.Owner);
                    try
                    {
                        _siteContext.ExecuteQuery();
                        s.OwnerName = site.Owner.Title;
                    }
                    catch
                    {
                        s.OwnerName = string.Empty;
                    }
                });
            }

            return props;
        }

        public SharePointOnlineSiteCollection GetSiteCollecion(int siteId)
        {
            SPOSitePropertiesEnumerable siteProperties = null;
            
            var tenant = new Tenant(_siteContext);
            siteProperties = tenant.GetSiteProperties(0, true);
            _siteContext.Load(siteProperties);
            _siteContext.ExecuteQuery();

            var siteEntities = tenant.GetSiteCollections(0, 500000, true, false).ToList();

            // siteId is matched against the hash code of each site URL, so callers must pass a
            // value produced the same way.
            var siteEntity = siteEntities.FirstOrDefault(s => siteId == s.Url.GetHashCode());

            var props = ConvertCentre.Get(siteEntity);

            var site = tenant.GetSiteByUrl(siteEntity.Url);
            _siteContext.Load(site.Owner);
            try
            {
                _siteContext.ExecuteQuery();
                props.OwnerName = site.Owner.Title;
                props.OwnerEmail = site.Owner.Email;
            }
            catch
            {
                props.OwnerName = string.Empty;
            }

            return props;
        }

        public void DeleteSiteCollection(SharePointOnlineSiteCollection siteProps)
        {
            var tenant = new Tenant(_siteContext);
            
            // RemoveSite moves the site to the tenant recycle bin. Its operation is polled every 3
            // seconds, with RefreshLoad, until IsComplete is true.
            var removeAction = tenant.RemoveSite(siteProps.Url);
            _siteContext.Load(tenant);
            _siteContext.Load(removeAction, i => i.IsComplete);
            _siteContext.ExecuteQuery();
            while(!removeAction.IsComplete)
            {
                Thread.Sleep(3000);
                removeAction.RefreshLoad();
                _siteContext.ExecuteQuery();
            }

            // The second phase removes the site from the recycle bin, which runs only after the
            // first phase has finished. It is polled the same way.
            removeAction = tenant.RemoveDeletedSite(siteProps.Url);
            _siteContext.Load(removeAction, i => i.IsComplete);
            _siteContext.ExecuteQuery();
            while(!removeAction.IsComplete)
            {
                Thread.Sleep(3000);
                removeAction.RefreshLoad();
                _siteContext.ExecuteQuery();
            }
        }

        public void CreateSiteCollection(SharePointOnlineSiteCollection siteProps)
        {
            var tenant = new Tenant(_siteContext);

            // Storage values are multiplied by 1024 and negative values become 0. For example,
            // MaxSiteStorage 5 gives 5120, and -1 gives 0. The admin account becomes the owner,
            // and STS#0 is the team site template.
            var properties = new SiteCreationProperties
            {
                Url = siteProps.Url,
                Title = siteProps.Title,
                Owner = _adminName,
                Template = "STS#0",
                StorageMaximumLevel = siteProps.MaxSiteStorage < 0 ? 0 : siteProps.MaxSiteStorage * 1024,
                UserCodeMaximumLevel = siteProps.WarningStorage < 0 ? 0 : siteProps.WarningStorage * 1024,
                Lcid = siteProps.LocaleId,
            };
            var action = tenant.CreateSite(properties);
            _siteContext.Load(tenant);
            _siteContext.Load(action, i => i.IsComplete);
            _siteContext.ExecuteQuery();
            // Blocks with 3 second sleeps until the tenant reports the site created, because the
            // read-only assignment below needs the site to exist.
            while (!action.IsComplete)
            {
                Thread.Sleep(3000);
                action.RefreshLoad();
                _siteContext.ExecuteQuery();
            }

            // OwnerLogin is not made the site owner. It is added to the groups holding the Read
            // role.
            AssignReadOnlyUsers(
                siteProps.Url, 
                tenant,
                siteProps.OwnerLogin
                );
        }

        public void UpdateStorageQuotas(SharePointOnlineSiteCollection siteProps)
        {
            // Both inputs are scaled by 1024 before being compared with the site's current
            // StorageMaximumLevel and StorageUsage.
            var maximumLevel = siteProps.MaxSiteStorage * 1024 ;
            var warningLevel = siteProps.WarningStorage * 1024;
            var centreContext = new Tenant(_siteContext);

            var props = centreContext.GetSitePropertiesByUrl(siteProps.Url, true);

            _siteContext.Load(props);
            centreContext.Context.ExecuteQuery();


            // The request is rejected when the new maximum is below the current maximum or below
            // the storage already used. For example, a current maximum of 10240 rejects an input
            // of 5, which scales to 5120.
            if(props.StorageMaximumLevel > maximumLevel)
                throw new ArgumentException("You can not set a quota which is lower than the current quota");

            if (props.StorageUsage > maximumLevel)
                throw new ArgumentException("You can not set a quota which is lower than the current used space");

            // Only the warning level is clamped to 0. A negative maximum still reaches the checks
            // above.
            warningLevel = warningLevel < 0 ? 0 : warningLevel;
            centreContext.SetSiteProperties(
                siteProps.Url,
                null,
                null,
                null,
                maximumLevel,
                warningLevel,
                null,
                null,
                null,
                true
                );
        }

        public SharePointOnlineSiteDiskSpace[] GetSiteCollectionsDiskSpaces()
        {
            var centreContext = new Tenant(_siteContext);
            
            centreContext.GetSiteProperties(0,true);
            _siteContext.Load(centreContext);
            _siteContext.ExecuteQuery();

            try
            {
				var siteEntities = centreContext.GetSiteCollections(0, 500000, true, false).ToList();

                return
                    siteEntities.Select(s => ConvertCentre.GetDiskSpace(s)).ToArray();
            }
            catch(Microsoft.SharePoint.Client.ServerException ex)
            {
                Log.WriteError(ex);
                return null;
            }
        }

        public IEnumerable<int> GetSupportedUILanguages()
        {
            var web = _siteContext.Web;
            _siteContext.Load(
                web,
                w => w.SupportedUILanguageIds,
                w => w.TitleResource            //Add siteEntity resource for bug's fix. Don't delete it!
                );
            _siteContext.ExecuteQuery();

            return web.SupportedUILanguageIds;
        }

        public bool VerifySharePointOnlineSiteAvailability()
        {
            // Loading and reading the site run inside the try, so a failed connection returns
            // false instead of throwing.
            try
            {
                _siteContext.Load(_siteContext.Site);
                _siteContext.ExecuteQuery();
                var siteId = _siteContext.Site.Id;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                return false;
            }

            return true;
        }

        public double CalcualteAllowedStorage()
        {
            var centreContext = new Tenant(_siteContext);

            centreContext.GetSiteProperties(0,true);
            _siteContext.Load(centreContext);
            _siteContext.ExecuteQuery();

			var siteEntities = centreContext.GetSiteCollections(0, 500000, true, false).ToList();

            // Subtracts the summed StorageUsage of every listed site from the tenant StorageQuota,
            // then divides by 1024. For example, a quota of 10240 with usage totalling 2048 gives
            // 8.0.
            return (centreContext.StorageQuota - siteEntities.Sum(s => s.StorageUsage)) / 1024.0;
        }

        public double GetTenantStorageQuota()
        {
            var centreContext = new Tenant(_siteContext);

            centreContext.GetSiteProperties(0, true);
            _siteContext.Load(centreContext);
            _siteContext.ExecuteQuery();

            // The tenant StorageQuota is divided by 1024, the same scaling that
            // CalcualteAllowedStorage uses.
            return centreContext.StorageQuota / 1024.0;
        }

        public SpoUser GetCompanyAdministrator()
        {
            var tenant = new Tenant(_siteContext);
            // The tenant root URL is derived from the admin login, not from the site URL this
            // client was opened with.
            var orgUrl = GetSharePointOnlineUrlFormOrganizationSettings(_adminName);
            Site site = tenant.GetSiteByUrl(orgUrl);
            _siteContext.Load(site.Owner);
            _siteContext.ExecuteQuery();

            return new SpoUser {DisplayName = site.Owner.Title, LoginName = site.Owner.LoginName};
        }

        /// <summary>
        /// Adds the user to each group of the site that holds the Read role.
        /// </summary>
        private void AssignReadOnlyUsers(string siteUrl, Tenant tenant, string userLogin)
        {
            var web = tenant.GetSiteByUrl(siteUrl).RootWeb;
            // Loads Member and RoleDefinitionBindings for each assignment in one round trip,
            // because GetReadOnlyGroupName reads both offline.
            _siteContext.Load(web.RoleAssignments, r => r.Include(a => a.Member, a => a.RoleDefinitionBindings));
            _siteContext.ExecuteQuery();

            var user = web.EnsureUser(userLogin);
            // The member title of each matching assignment is used as the group name.
            foreach (var groupName in GetReadOnlyGroupName(web.RoleAssignments))
            {
                web.SiteGroups.GetByName(groupName).Users.AddUser(user);
            }
            // A single ExecuteQuery commits EnsureUser and every queued AddUser together.
            _siteContext.ExecuteQuery();
        }

        private static List<string> GetReadOnlyGroupName(RoleAssignmentCollection rac)
        {
            var rgs = new List<string>();
            // A null or empty collection yields an empty list, so AssignReadOnlyUsers then adds
            // the user nowhere.
            if (rac != null && rac.Count != 0)
            {
                foreach (var ra in rac)
                {
                    if (ra.RoleDefinitionBindings.Any(r => r.Name.Equals(readPermissionName)))
                    {
                        rgs.Add(ra.Member.Title);
                    }
                }
            }

            return rgs;
        }

        private static string GetSharePointOnlineUrlFormOrganizationSettings(string userName)
        {
            var companyName = userName.Split('@').Last().Replace(microsoftDomainTemplate, "");
            return string.Format(sharepointOnlineUrlTemplate, companyName);
        }

        public void Dispose()
        {
			// Releases only the shared context; the admin context opened in
			// AddSiteCollectionAdminIfNotYet is already disposed by its using block.
			_siteContext.Dispose();
        }
    }
}
