/*
 * Builds absolute request URIs for a remote server's site-group and web-server routes by resolving
 * a fixed relative path against the shared _baseUri. Routes that need no values are exposed as
 * properties. Routes that carry values are methods that pass each value through PrepareParam and
 * place it in its own path segment, ending with a trailing slash. PrepareParam rejects values
 * containing a slash, turns null or empty values into the segment %A0, and percent-escapes
 * everything else. A new Uri is built on every property read or method call, and nothing is
 * cached.
 */
using System;
using TalleRex.Providers.Base.Common;

namespace TalleRex.CoreEsToServerProxy
{
    public partial class ApiEnviromentHelper
    {
        #region Users/Groups

        public Uri DeactivateEndpoints => new Uri(_baseUri, "Belnetia/DeactivateEndpoints");

        /// <summary>
        /// Each argument becomes one escaped segment, in argument order. For example, ("12", "a b")
        /// yields ".../Belnetia/GetGSMSiteAgentDetail/12/a%20b/", and a siteId of "x/y" throws
        /// before any Uri is built.
        /// </summary>
        public Uri GetGSMSiteAgentDetail(string siteId, string endpointId) => new Uri(_baseUri, $"Belnetia/GetGSMSiteAgentDetail/{PrepareParam(siteId)}/{PrepareParam(endpointId)}/");
        public Uri GetSiteGroups(string siteId) => new Uri(_baseUri, $"Belnetia/GetSiteGroups/{PrepareParam(siteId)}/");
        public Uri EditSiteGroup => new Uri(_baseUri, "Belnetia/EditSiteGroup");
        public Uri CreateSiteGroup => new Uri(_baseUri, "Belnetia/CreateSiteGroup");
        /// <summary>
        /// The arguments are positional, so swapping siteId and groupId still produces a
        /// well-formed URI that names a different resource.
        /// </summary>
        public Uri DeleteSiteGroup(string siteId, string groupId) => new Uri(_baseUri, $"Belnetia/DeleteSiteGroup/{PrepareParam(siteId)}/{PrepareParam(groupId)}/");
        public Uri GetSiteGroup(string siteId, string groupId) => new Uri(_baseUri, $"Belnetia/GetSiteGroup/{PrepareParam(siteId)}/{PrepareParam(groupId)}/");

        public Uri GetGSMSitePolicies(string siteId) => new Uri(_baseUri, $"Belnetia/GetGSMSitePolicies/{PrepareParam(siteId)}/");

        #endregion

        #region Web Server

        /// <summary>
        /// The enum goes through PrepareParam's ToString, so a defined member is sent by its name
        /// rather than its number, and an undefined numeric value is sent as digits.
        /// </summary>
        public Uri WSChangeSiteState(string siteId, TalleRex.Providers.Base.FTP.ServerState state) => new Uri(_baseUri, $"WebServer/ChangeSiteState/{PrepareParam(siteId)}/{PrepareParam(state)}/");
        public Uri WSGetSiteState(string siteId) => new Uri(_baseUri, $"WebServer/GetSiteState/{PrepareParam(siteId)}/");
        public Uri WSGetSiteId(string siteName) => new Uri(_baseUri, $"WebServer/GetSiteId/{PrepareParam(siteName)}/");
        public Uri GetSitesAccounts => new Uri(_baseUri, "WebServer/GetSitesAccounts");
        public Uri WSSiteExists(string siteId) => new Uri(_baseUri, $"WebServer/SiteExists/{PrepareParam(siteId)}/");
        public Uri CloneSite => new Uri(_baseUri, "WebServer/CloneSite");
        public Uri CopySiteDirectory => new Uri(_baseUri, "WebServer/CopySiteDirectory");
        public Uri CreateSiteDirectories => new Uri(_baseUri, "WebServer/CreateSiteDirectories");
        /// <summary>
        /// Property routes like this one construct a fresh Uri on every read, so two reads return
        /// equal but separate objects.
        /// </summary>
        public Uri WSGetSites => new Uri(_baseUri, "WebServer/GetSites");
        public Uri WSGetSite(string siteId) => new Uri(_baseUri, $"WebServer/GetSite/{PrepareParam(siteId)}/");
        public Uri GetSiteBindings(string siteId) => new Uri(_baseUri, $"WebServer/GetSiteBindings/{PrepareParam(siteId)}/");
        public Uri WSCreateSite => new Uri(_baseUri, "WebServer/CreateSite");
        public Uri WSUpdateSite => new Uri(_baseUri, "WebServer/UpdateSite");
        public Uri UpdateSiteBindings => new Uri(_baseUri, "WebServer/UpdateSiteBindings");
        /// <summary>
        /// An empty siteId does not collapse the path to "DeleteSite//". It becomes
        /// "DeleteSite/%A0/" because of PrepareParam.
        /// </summary>
        public Uri WSDeleteSite(string siteId) => new Uri(_baseUri, $"WebServer/DeleteSite/{PrepareParam(siteId)}/");
        /// <summary>
        /// AppPoolState is rendered the same way as the ServerState argument of WSChangeSiteState,
        /// through its ToString name.
        /// </summary>
        public Uri ChangeAppPoolState(string siteId, AppPoolState state) => new Uri(_baseUri, $"WebServer/ChangeAppPoolState/{PrepareParam(siteId)}/{PrepareParam(state)}/");
        public Uri GetAppPoolState(string siteId) => new Uri(_baseUri, $"WebServer/GetAppPoolState/{PrepareParam(siteId)}/");
        public Uri SetAppPoolCpuLimit => new Uri(_baseUri, "WebServer/SetAppPoolCpuLimit");
        public Uri VirtualDirectoryExist => new Uri(_baseUri, "WebServer/VirtualDirectoryExists");
        public Uri GetVirtualDirectories(string siteId) => new Uri(_baseUri, $"WebServer/GetVirtualDirectories/{PrepareParam(siteId)}/");
        public Uri GetVirtualDirectory => new Uri(_baseUri, "WebServer/GetVirtualDirectory");
        public Uri CreateVirtualDirectory => new Uri(_baseUri, "WebServer/CreateVirtualDirectory");
        public Uri CreateEnterpriseStorageVirtualDirectory => new Uri(_baseUri, "WebServer/CreateEnterpriseStorageVirtualDirectory");
        public Uri UpdateVirtualDirectory => new Uri(_baseUri, "WebServer/UpdateVirtualDirectory");
        public Uri DeleteVirtualDirectory => new Uri(_baseUri, "WebServer/DeleteVirtualDirectory");
        public Uri IsFrontPageSystemInstalled => new Uri(_baseUri, "WebServer/IsFrontPageSystemInstalled");
        public Uri IsFrontPageInstalled(string siteId) => new Uri(_baseUri, $"WebServer/IsFrontPageInstalled/{PrepareParam(siteId)}/");
        public Uri InstallFrontPage => new Uri(_baseUri, "WebServer/InstallFrontPage");
        public Uri UninstallFrontPage(string siteId, string username) => new Uri(_baseUri, $"WebServer/UninstallFrontPage/{PrepareParam(siteId)}/{PrepareParam(username)}/");
        public Uri ChangeFrontPagePassword => new Uri(_baseUri, "WebServer/ChangeFrontPagePassword");
        public Uri IsColdFusionSystemInstalled => new Uri(_baseUri, "WebServer/IsColdFusionSystemInstalled");
        public Uri GrantWebSiteAccessNTFS => new Uri(_baseUri, "WebServer/GrantWebSiteAccessNTFS");
        public Uri GrantWebSiteAccessUnix => new Uri(_baseUri, "WebServer/GrantWebSiteAccessUnix");
        public Uri InstallSecuredFolders(string siteId) => new Uri(_baseUri, $"WebServer/InstallSecuredFolders/{PrepareParam(siteId)}/");
        public Uri UninstallSecuredFolders(string siteId) => new Uri(_baseUri, $"WebServer/UninstallSecuredFolders/{PrepareParam(siteId)}/");
        public Uri GetFolders(string siteId) => new Uri(_baseUri, $"WebServer/GetFolders/{PrepareParam(siteId)}/");
        public Uri GetFolder => new Uri(_baseUri, "WebServer/GetFolder");
        public Uri UpdateFolder => new Uri(_baseUri, "WebServer/UpdateFolder");
        public Uri WSDeleteFolder => new Uri(_baseUri, "WebServer/DeleteFolder");
        public Uri RestoreSiteContentFolder(string siteId) => new Uri(_baseUri, $"WebServer/RestoreSiteContentFolder/{PrepareParam(siteId)}/");
        public Uri WSGetUsers(string siteId) => new Uri(_baseUri, $"WebServer/GetUsers/{PrepareParam(siteId)}/");
        public Uri WSGetUser(string siteId, string userName) => new Uri(_baseUri, $"WebServer/GetUser/{PrepareParam(siteId)}/{PrepareParam(userName)}/");
        public Uri WSUpdateUser => new Uri(_baseUri, "WebServer/UpdateUser");
        public Uri WSDeleteUser(string siteId, string userName) => new Uri(_baseUri, $"WebServer/DeleteUser/{PrepareParam(siteId)}/{PrepareParam(userName)}/");
        public Uri WSGetGroups(string siteId) => new Uri(_baseUri, $"WebServer/GetGroups/{PrepareParam(siteId)}/");
        public Uri GetGroup(string siteId, string groupName) => new Uri(_baseUri, $"WebServer/GetGroup/{PrepareParam(siteId)}/{PrepareParam(groupName)}/");
        public Uri WSUpdateGroup => new Uri(_baseUri, "WebServer/UpdateGroup");        
        public Uri DeleteGroup(string siteId, string groupName) => new Uri(_baseUri, $"WebServer/DeleteGroup/{PrepareParam(siteId)}/{PrepareParam(groupName)}/");
        public Uri GetHeliconApeStatus(string siteId) => new Uri(_baseUri, $"WebServer/GetHeliconApeStatus/{PrepareParam(siteId)}/");
        public Uri InstallHeliconApe(string serviceId) => new Uri(_baseUri, $"WebServer/InstallHeliconApe/{PrepareParam(serviceId)}/");
        public Uri EnableHeliconApe(string siteId) => new Uri(_baseUri, $"WebServer/EnableHeliconApe/{PrepareParam(siteId)}/");
        public Uri DisableHeliconApe(string siteId) => new Uri(_baseUri, $"WebServer/DisableHeliconApe/{PrepareParam(siteId)}/");
        public Uri GetHeliconApeFolders(string siteId) => new Uri(_baseUri, $"WebServer/GetHeliconApeFolders/{PrepareParam(siteId)}/");
        public Uri GetHeliconApeHttpdFolder => new Uri(_baseUri, "WebServer/GetHeliconApeHttpdFolder");
        public Uri GetHeliconApeFolder => new Uri(_baseUri, "WebServer/GetHeliconApeFolder");
        public Uri UpdateHeliconApeFolder => new Uri(_baseUri, "WebServer/UpdateHeliconApeFolder");
        public Uri UpdateHeliconApeHttpdFolder => new Uri(_baseUri, "WebServer/UpdateHeliconApeHttpdFolder");
        public Uri DeleteHeliconApeFolder => new Uri(_baseUri, "WebServer/DeleteHeliconApeFolder");
        public Uri GetHeliconApeUsers(string siteId) => new Uri(_baseUri, $"WebServer/GetHeliconApeUsers/{PrepareParam(siteId)}/");
        public Uri GetHeliconApeUser(string siteId, string userName) => new Uri(_baseUri, $"WebServer/GetHeliconApeUser/{PrepareParam(siteId)}/{PrepareParam(userName)}/");
        public Uri UpdateHeliconApeUser => new Uri(_baseUri, "WebServer/UpdateHeliconApeUser");
        public Uri DeleteHeliconApeUser(string siteId, string userName) => new Uri(_baseUri, $"WebServer/DeleteHeliconApeUser/{PrepareParam(siteId)}/{PrepareParam(userName)}/");
        public Uri GetHeliconApeGroups(string siteId) => new Uri(_baseUri, $"WebServer/GetHeliconApeGroups/{PrepareParam(siteId)}/");
        public Uri GetHeliconApeGroup(string siteId, string groupName) => new Uri(_baseUri, $"WebServer/GetHeliconApeGroup/{PrepareParam(siteId)}/{PrepareParam(groupName)}/");
        public Uri UpdateHeliconApeGroup => new Uri(_baseUri, "WebServer/UpdateHeliconApeGroup");
        public Uri GrantWebDeployPublishingAccess => new Uri(_baseUri, "WebServer/GrantWebDeployPublishingAccess");
        /// <summary>
        /// The account name is checked for slashes like any other argument, so a qualified name
        /// written with a back slash cannot be used in this route.
        /// </summary>
        public Uri RevokeWebDeployPublishingAccess(string siteId, string accountName) => new Uri(_baseUri, $"WebServer/RevokeWebDeployPublishingAccess/{PrepareParam(siteId)}/{PrepareParam(accountName)}/");
        public Uri DeleteHeliconApeGroup(string siteId, string groupName) => new Uri(_baseUri, $"WebServer/DeleteHeliconApeGroup/{PrepareParam(siteId)}/{PrepareParam(groupName)}/");
        public Uri GetZooApplications(string siteId) => new Uri(_baseUri, $"WebServer/GetZooApplications/{PrepareParam(siteId)}/");        
        public Uri SetZooEnvironmentVariable => new Uri(_baseUri, "WebServer/SetZooEnvironmentVariable");
        public Uri SetZooConsoleEnabled(string siteId, string appName) => new Uri(_baseUri, $"WebServer/SetZooConsoleEnabled/{PrepareParam(siteId)}/{PrepareParam(appName)}/");
        public Uri SetZooConsoleDisabled(string siteId, string appName) => new Uri(_baseUri, $"WebServer/SetZooConsoleDisabled/{PrepareParam(siteId)}/{PrepareParam(appName)}/");
        public Uri CheckLoadUserProfile => new Uri(_baseUri, "WebServer/CheckLoadUserProfile");
        public Uri EnableLoadUserProfile => new Uri(_baseUri, "WebServer/EnableLoadUserProfile");
        public Uri InitFeeds => new Uri(_baseUri, "WebServer/InitFeeds");
        public Uri SetResourceLanguage => new Uri(_baseUri, "WebServer/SetResourceLanguage");
        /// <summary>
        /// The int is formatted with ToString, so 42 becomes "42" and -1 becomes "-1". A zero
        /// becomes "0", not %A0, because "0" is a non-empty string.
        /// </summary>
        public Uri GetGalleryLanguages(int UserId) => new Uri(_baseUri, $"WebServer/GetGalleryLanguages/{PrepareParam(UserId)}/");
        public Uri GetGalleryCategories(int UserId) => new Uri(_baseUri, $"WebServer/GetGalleryCategories/{PrepareParam(UserId)}/");
        /// <summary>
        /// Only categoryId can reach the %A0 case, because an int UserId always formats to a
        /// non-empty string.
        /// </summary>
        public Uri GetGalleryApplications(int UserId, string categoryId) => new Uri(_baseUri, $"WebServer/GetGalleryApplications/{PrepareParam(UserId)}/{PrepareParam(categoryId)}/");                
        public Uri GetGalleryApplicationsFiltered => new Uri(_baseUri, "WebServer/GetGalleryApplicationsFiltered");                
        public Uri IsMsDeployInstalled => new Uri(_baseUri, "WebServer/IsMsDeployInstalled");
        public Uri GetGalleryApplication(int UserId, string id) => new Uri(_baseUri, $"WebServer/GetGalleryApplication/{PrepareParam(UserId)}/{PrepareParam(id)}/");
        public Uri GetGalleryApplicationStatus(int UserId, string id) => new Uri(_baseUri, $"WebServer/GetGalleryApplicationStatus/{PrepareParam(UserId)}/{PrepareParam(id)}/");
        public Uri DownloadGalleryApplication(int UserId, string id) => new Uri(_baseUri, $"WebServer/DownloadGalleryApplication/{PrepareParam(UserId)}/{PrepareParam(id)}/");
        public Uri GetGalleryApplicationParameters(int UserId, string id) => new Uri(_baseUri, $"WebServer/GetGalleryApplicationParameters/{PrepareParam(UserId)}/{PrepareParam(id)}/");
        public Uri InstallGalleryApplication => new Uri(_baseUri, "WebServer/InstallGalleryApplication");
        public Uri CheckWebManagementAccountExists(string accountName) => new Uri(_baseUri, $"WebServer/CheckWebManagementAccountExists/{PrepareParam(accountName)}/");
        public Uri CheckWebManagementPasswordComplexity => new Uri(_baseUri, "WebServer/CheckWebManagementPasswordComplexity");
        public Uri GrantWebManagementAccess => new Uri(_baseUri, "WebServer/GrantWebManagementAccess");
        public Uri RevokeWebManagementAccess(string siteId, string accountName) => new Uri(_baseUri, $"WebServer/RevokeWebManagementAccess/{PrepareParam(siteId)}/{PrepareParam(accountName)}/");
        public Uri ChangeWebManagementAccessPassword => new Uri(_baseUri, "WebServer/ChangeWebManagementAccessPassword");

        /// <summary>
        /// The certificate routes below carry no path values, so every certificate detail has to be
        /// supplied outside the URI.
        /// </summary>
        public Uri GenerateCSR => new Uri(_baseUri, "WebServer/GenerateCSR");
        public Uri GenerateRenewalCSR => new Uri(_baseUri, "WebServer/GenerateRenewalCSR");
        public Uri GetCertificate => new Uri(_baseUri, "WebServer/GetCertificate");
        public Uri WSInstallCertificate => new Uri(_baseUri, "WebServer/InstallCertificate");
        public Uri InstallPFX => new Uri(_baseUri, "WebServer/InstallPFX");
        public Uri ExportCertificate => new Uri(_baseUri, "WebServer/ExportCertificate");
        public Uri GetServerCertificates => new Uri(_baseUri, "WebServer/GetServerCertificates");
        public Uri DeleteCertificate => new Uri(_baseUri, "WebServer/DeleteCertificate");
        public Uri ImportCertificate => new Uri(_baseUri, "WebServer/ImportCertificate");
        public Uri CheckCertificate => new Uri(_baseUri, "WebServer/CheckCertificate");
        public Uri InstallLetsEncryptCertificate => new Uri(_baseUri, "WebServer/InstallLetsEncryptCertificate");

        public Uri GetDirectoryBrowseEnabled(string siteId) => new Uri(_baseUri, $"WebServer/GetDirectoryBrowseEnabled/{PrepareParam(siteId)}/");
        /// <summary>
        /// bool.ToString gives "True" or "False" with a capital letter, so true produces
        /// ".../SetDirectoryBrowseEnabled/5/True/".
        /// </summary>
        public Uri SetDirectoryBrowseEnabled(string siteId, bool enabled) => new Uri(_baseUri, $"WebServer/SetDirectoryBrowseEnabled/{PrepareParam(siteId)}/{PrepareParam(enabled)}/");
        public Uri IsClamDirectoryExists => new Uri(_baseUri, "WebServer/IsClamDirectoryExists");
        public Uri GetSignatureVer => new Uri(_baseUri, "WebServer/GetSignatureVer");
        public Uri UpdateSignature => new Uri(_baseUri, "WebServer/UpdateSignature");
        public Uri GetClamAVSettings => new Uri(_baseUri, "WebServer/GetClamAVSettings");
        public Uri SetClamAVSettings => new Uri(_baseUri, "WebServer/SetClamAVSettings");
        public Uri ScanSite => new Uri(_baseUri, "WebServer/ScanSite");
        /// <summary>
        /// The interpolated strings in these host routes contain no placeholders, so they produce
        /// the same text as plain literals.
        /// </summary>
        public Uri IsUnixHost => new Uri(_baseUri, $"WebServer/IsUnixHost");
        public Uri IsWindowsHost => new Uri(_baseUri, $"WebServer/IsWindowsHost");
        public Uri HostPlatform => new Uri(_baseUri, $"WebServer/HostPlatform");
        public Uri HostServer => new Uri(_baseUri, $"WebServer/HostServer");
        public Uri HostVersion => new Uri(_baseUri, $"WebServer/HostVersion");
        /// <summary>
        /// Like the other property routes, this one has no trailing slash, unlike the methods that
        /// append segments.
        /// </summary>
        public Uri WebEcho => new Uri(_baseUri, $"WebServer/Echo");

        #endregion

        /// <summary>
        /// Takes any value, including enums, ints and bools, and works on its ToString text, so
        /// each type's own formatting decides what appears in the path.
        /// </summary>
        private string PrepareParam(object paramValue)
        {
            // A null value skips the slash check and falls through to the %A0 result below.
            if (paramValue != null)
            {
                // Both separators are tested on the raw text before escaping, so "a/b" throws
                // instead of being sent as "a%2Fb".
                if (paramValue.ToString().Contains("\\") || paramValue.ToString().Contains("/"))
                {
                    // A plain Exception is thrown, and its message includes the rejected value.
                    throw new Exception(string.Format("Parameter value {0} contains slash. It's not allowed.", paramValue));
                }
            }

            // Null, and any value whose ToString gives null or "", yields the literal "%A0", which
            // is returned without further escaping. Other text is percent-escaped by
            // Uri.EscapeDataString, so "a b" becomes "a%20b" and reserved characters such as "?"
            // become "%3F".
            return string.IsNullOrEmpty(paramValue?.ToString()) ? "%A0" : Uri.EscapeDataString(paramValue.ToString());
        }        
    }
}
