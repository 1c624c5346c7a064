using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.SharePointOnline;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.SharePointOnlineServices;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline;

/// <summary>
/// Defines operations for managing SharePoint Online site collections, including adding, removing, querying, and updating site collections and associated settings.
/// </summary>
public interface ISharePointOnlineController
{
    /// <summary>
    /// Returns false when the organization's default site cannot be reached, so callers can check
    /// this before other site calls.
    /// </summary>
    bool CheckAccessToDefaultSite(int itemId);

    /// <summary>
    /// Retrieves a paged list of SharePoint Online site collections for a given package and organization, with optional filtering, sorting, and details inclusion.
    /// </summary>
    /// <returns>List of site collections.</returns>
    SharePointOnlineSiteCollectionListPaged GetSiteCollectionsPaged(int packageId, int organizationId, bool withDetails, DataQueryOptions dataQueryOptions);

    /// <summary>
    /// itemId is the organization's package item. siteProps describes the collection to create.
    /// </summary>
    int AddSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps);
    /// <summary>
    /// The collection to remove is identified through siteProps, not by a separate id.
    /// </summary>
    int RemoveSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps);

    /// <summary>
    /// Retrieves all SharePoint Online site collections associated with a given package item. Optionally includes site details.
    /// </summary>
    /// <returns>Array of site collections.</returns>
    SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(
        int itemId, bool withDetails);
    /// <summary>
    /// This covers every library across the item's sites. Single site collection admins use
    /// GetSiteDocumentsLibraries instead.
    /// </summary>
    List<SiteListOfSite> GetAllDocumentsLibraries(int itemId);
    /// <summary>
    /// The method for Single Site Collection Admin to get documents libraries of a given site.
    /// <para/>
    /// For the server admin use the similar method GetAllDocumentsLibraries.
    /// </summary>
    /// <param name="itemId">itemId of the o365 organization package item.</param>
    /// <param name="siteUrl">site Url.</param>
    /// <param name="siteTitle">site title.</param>
    /// <returns>A list of SiteListOfSite.</returns>
    List<SiteListOfSite> GetSiteDocumentsLibraries(int itemId, string siteUrl, string siteTitle);

    /// <summary>
    /// The method for SharePoint Online Sites Dashboard to get a site collection.
    /// </summary>
    SharePointOnlineSiteCollection GetSiteCollection(int itemId, int siteId);
    /// <summary>
    /// Returns the display name of the site owner.
    /// </summary>
    /// <param name="itemId">itemId of the o365 package item.</param>
    /// <param name="siteUrl">Absolute url of the site.</param>
    /// <returns>Site owner display name.</returns>
    string GetSiteOwnerTitle(int itemId, Uri siteUrl);

    /// <summary>
    /// Returns the tenant's company administrators for the organization item.
    /// </summary>
    SpoUser[] GetCompanyAdministrators(int itemId);

    /// <summary>
    /// Language identifiers usable when creating site collections.
    /// </summary>
    int[] GetSupportedLanguages(int itemId);
    /// <summary>
    /// When applyToSiteCollections is true, the limits go to existing site collections as well.
    /// </summary>
    int SetStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections);
    SharePointOnlineSiteDiskSpacesResultObject GetSharePointSitesDiskSpace(int itemId);
    /// <summary>
    /// Both values here are doubles, unlike the int quotas in UpdateQuota.
    /// </summary>
    double GetTenantStorageQuota(int itemId);
    /// <summary>
    /// This is the remaining tenant storage, read alongside GetTenantStorageQuota.
    /// </summary>
    double GetAvailableUsage(int itemId);
    /// <summary>
    /// Updates the quota settings of a site collection.
    /// </summary>
    /// <param name="itemId">itemId of the SharePoint Online Hosted Organization.</param>
    /// <param name="siteCollectionId">Site collection Id.</param>
    /// <param name="maxStorage">Site storage max memory (in MB).</param>
    /// <param name="warningStorage">Site storage warning memory (in MB).</param>
    void UpdateQuota(int itemId, int siteCollectionId, int maxStorage, int warningStorage);

    #region Permission Levels
    /// <summary>
    /// Gets the lists of the specified site.
    /// </summary>
    /// <param name="itemId">orgItem id</param>
    /// <param name="siteUrl">site URL. e.g https://contoso.sharepoint.com/sites/site1 </param>
    /// <returns>The list of SiteList</returns>
    List<SiteList> GetSiteContexts(int itemId, string siteUrl);

    /// <summary>
    /// Gets the site list name.
    /// </summary>
    /// <param name="itemId">orgItem id</param>
    /// <param name="siteUrl">site URL. e.g https://contoso.sharepoint.com/sites/site1 </param>
    /// <param name="id">list GUID</param>
    /// <returns>List name</returns>
    string GetSiteListName(int itemId, string siteUrl, Guid id);

    /// <summary>
    /// Gets the user permissions of a list.
    /// </summary>
    /// <param name="itemId">orgItem id</param>
    /// <param name="siteUrl">site URL. e.g https://contoso.sharepoint.com/sites/site1 </param>
    /// <param name="listName">list name</param>
    /// <returns>List user permissions</returns>
    List<LibraryUserPermission> GetListUserPermissions(int itemId, string siteUrl, string listName);

    /// <summary>
    /// Gets the user permissions of a list recursively.
    /// </summary>
    /// <param name="itemId">orgItem id</param>
    /// <param name="siteUrl">site URL</param>
    /// <param name="id">list GUID</param>
    /// <returns>List user permissions</returns>
    List<LibraryUserPermission> GetListUserPermissionsRecursive(int itemId, string siteUrl, Guid id);

    /// <summary>
    /// Gets the *Office 365 user mailboxes* for permission selection.
    /// <para/>
    /// Shared and room mailboxes will be excluded.
    /// </summary>
    /// <param name="orgItemId">Microsoft 365 organization service item id.</param>
    /// <returns>List of Office 365 user mailboxes for permission selection.</returns>
    Providers.Base.HostedSolution.ExchangeAccount[] GetO365AccountsForPermissions(int orgItemId);

    /// <summary>
    /// permissionLevels supplies the role definitions used to resolve each group member's effective
    /// permissions on the list.
    /// </summary>
    List<LibraryUserPermission> GetGroupMembersWithOverrides(int orgItemId, string siteUrl, Guid listId, string groupDisplayName, List<RoleDefinition> permissionLevels);

    /// <summary>
    /// Gets the permissions of one user on a list.
    /// </summary>
    /// <param name="itemId">orgItem id</param>
    /// <param name="userPrincipalName">user principal name</param>
    /// <param name="siteUrl">site URL</param>
    /// <param name="listId">list GUID</param>
    /// <returns>List user permissions</returns>
    LibraryUserPermission GetListOneUserPermissions(int itemId, string userPrincipalName, string siteUrl, Guid listId);

    /// <summary>
    /// Adds user permission level
    /// </summary>
    /// <param name="itemId">orgItem id</param>
    /// <param name="siteUrl">site URL</param>
    /// <param name="userPrincipalName">user principal name</param>
    /// <param name="listId">list GUID</param>
    /// <param name="roleDefinition">role definition</param>
    void AddListUserPermissionLevel(int itemId, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition);

    /// <summary>
    /// Removes user permission level
    /// </summary>
    /// <param name="itemId">orgItem id</param>
    /// <param name="siteUrl">site URL</param>
    /// <param name="userPrincipalName">user principal name</param>
    /// <param name="listId">list GUID</param>
    /// <param name="roleDefinition">role definition</param>
    void RemoveListUserPermissionLevel(int itemId, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition);
    /// <summary>
    /// Takes orgItemId, not the itemId used elsewhere. The list is named by both listId and
    /// listName.
    /// </summary>
    void SetOneDriveShortcut(int orgItemId, string siteUrl, Guid listId, string listName, string name);
    string GetOneDriveShortcutName(int orgItemId, string siteUrl, Guid listId);
    /// <summary>
    /// The misspelled name is part of the contract. Renaming it breaks every implementer and
    /// caller.
    /// </summary>
    ICollection<SharepointOnlineOneDriveShortcut> GetOneDriveShoutcuts(int orgItemId);
    void UpdateSharepointOnlineOneDriveShortcuts(int orgItemId, string siteUrl, Guid listId);
    /// <summary>
    /// overriden marks whether the listed users get shortcutName instead of the parent shortcut
    /// name.
    /// </summary>
    void SetOneDriveShoutcutsOverride(int orgItemId, string siteUrl, Guid listId, string listName, string parentShourtcutName, string[] userPrincipalNames, bool overriden, string shourtcutName);
    #endregion

    /// <summary>
    /// Read and write this setting as a pair; retentionDays is a day count.
    /// </summary>
    int GetSharePointOneDriveRetentionDays(int itemId);
    void SetSharePointOneDriveRetentionDays(int itemId, int retentionDays);

    Task<byte[]> GeneratePermissionsReport(int orgItemId);
    /// <summary>
    /// When findErrorsOnly is true, only errors are reported in the returned log and nothing is
    /// repaired.
    /// </summary>
    Task<ExternalLog> RepairSharepointOnlineOneDriveShortcuts(int orgItemId, bool findErrorsOnly);
}
