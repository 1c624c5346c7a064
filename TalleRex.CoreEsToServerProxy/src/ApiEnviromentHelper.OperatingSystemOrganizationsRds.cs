/*
 * Builds the absolute request addresses for a remote server's operating-system, organization,
 * remote desktop and service-provider operations. Each one resolves a fixed relative path against
 * the shared _baseUri with the Uri(Uri, string) constructor. Operations that take arguments add
 * them to the path as extra segments: each value goes through PrepareParam, segments are joined by
 * "/", and the path ends with a trailing "/". The other operations use a bare path. Every member
 * is recomputed on each read and holds no state of its own, so the only shared input is _baseUri
 * at that moment, and members can be used in any order.
 */
using System;
using TalleRex.Providers.Base.Common;

namespace TalleRex.CoreEsToServerProxy
{
    public partial class ApiEnviromentHelper
    {
        public Uri GetFileTextContent => new Uri(_baseUri, "OperatingSystem/GetFileTextContent");
        /// <summary>
        /// Property names and routes differ: the OS prefix is not part of the path, so this
        /// property addresses "OperatingSystem/CreateFile". Renaming a property leaves the route
        /// unchanged, while editing the string literal changes the endpoint that is called.
        /// </summary>
        public Uri OSCreateFile => new Uri(_baseUri, "OperatingSystem/CreateFile");
        public Uri OSCreateDirectory => new Uri(_baseUri, "OperatingSystem/CreateDirectory");
        public Uri ChangeFileAttributes => new Uri(_baseUri, "OperatingSystem/ChangeFileAttributes");
        /// <summary>
        /// Only the final "s" separates this path from the one below it ("DeleteFile" and
        /// "DeleteFiles"). A slip while editing either literal quietly points one operation at the
        /// other's route.
        /// </summary>
        public Uri OSDeleteFile => new Uri(_baseUri, "OperatingSystem/DeleteFile");
        public Uri OSDeleteFiles => new Uri(_baseUri, "OperatingSystem/DeleteFiles");
        public Uri DeleteEmptyDirectories => new Uri(_baseUri, "OperatingSystem/DeleteEmptyDirectories");
        /// <summary>
        /// This route and the next differ only by the "UsingEncoding" suffix, so they are separate
        /// endpoints despite sharing a stem. The same pattern recurs in several later pairs.
        /// </summary>
        public Uri UpdateFileBinaryContent => new Uri(_baseUri, "OperatingSystem/UpdateFileBinaryContent");
        public Uri UpdateFileBinaryContentUsingEncoding => new Uri(_baseUri, "OperatingSystem/UpdateFileBinaryContentUsingEncoding");
        public Uri AppendFileBinaryContent => new Uri(_baseUri, "OperatingSystem/AppendFileBinaryContent");
        public Uri UpdateFileTextContent => new Uri(_baseUri, "OperatingSystem/UpdateFileTextContent");
        public Uri OSMoveFile => new Uri(_baseUri, "OperatingSystem/MoveFile");
        public Uri OSCopyFile => new Uri(_baseUri, "OperatingSystem/CopyFile");
        public Uri OSZipFiles => new Uri(_baseUri, "OperatingSystem/ZipFiles");
        public Uri OSUnzipFiles => new Uri(_baseUri, "OperatingSystem/UnzipFiles");
        public Uri CreateAccessDatabase => new Uri(_baseUri, "OperatingSystem/CreateAccessDatabase");
        public Uri GetGroupPermissions => new Uri(_baseUri, "OperatingSystem/GetGroupPermissions");
        public Uri GrantGroupPermissions => new Uri(_baseUri, "OperatingSystem/GrantGroupPermissions");
        public Uri SetQuotaLimitOnFolder => new Uri(_baseUri, "OperatingSystem/SetQuotaLimitOnFolder");
        public Uri GetQuotaOnFolder => new Uri(_baseUri, "OperatingSystem/GetQuotaOnFolder");
        /// <summary>
        /// The address carries no per-call values such as the directory to delete. The path is
        /// identical for every call, so whatever identifies the target is not part of this URI.
        /// </summary>
        public Uri DeleteDirectoryRecursive => new Uri(_baseUri, "OperatingSystem/DeleteDirectoryRecursive");
        public Uri OSCheckFileServicesInstallation => new Uri(_baseUri, "OperatingSystem/CheckFileServicesInstallation");
        public Uri InstallFsrmService => new Uri(_baseUri, "OperatingSystem/InstallFsrmService");
        public Uri Link => new Uri(_baseUri, "OperatingSystem/Link");
        public Uri Unlink => new Uri(_baseUri, "OperatingSystem/Unlink");
        public Uri GetFolderGraph => new Uri(_baseUri, "OperatingSystem/GetFolderGraph");
        public Uri ExecuteSyncActions => new Uri(_baseUri, "OperatingSystem/ExecuteSyncActions");
        public Uri GetInstalledOdbcDrivers => new Uri(_baseUri, "OperatingSystem/GetInstalledOdbcDrivers");
        public Uri GetDSNNames => new Uri(_baseUri, "OperatingSystem/GetDSNNames");
        /// <summary>
        /// This is the first route that takes an argument. The result is "OperatingSystem/GetDSN/"
        /// + PrepareParam(dsnName) + "/", resolved against _baseUri, and a new Uri is built on
        /// every call. The closing "/" is part of the relative string, so the final address always
        /// ends in a slash. Any change to that pattern changes the exact path that is sent.
        /// </summary>
        public Uri GetDSN(string dsnName) => new Uri(_baseUri, "OperatingSystem/GetDSN/" + PrepareParam(dsnName) + "/");
        /// <summary>
        /// Create and update take no argument and keep the same path for every call. Get and delete
        /// take dsnName and put it in the path. Converting one form into the other changes how
        /// callers must invoke the member, not just the address.
        /// </summary>
        public Uri CreateDSN => new Uri(_baseUri, "OperatingSystem/CreateDSN");
        public Uri UpdateDSN => new Uri(_baseUri, "OperatingSystem/UpdateDSN");
        public Uri DeleteDSN(string dsnName) => new Uri(_baseUri, "OperatingSystem/DeleteDSN/" + PrepareParam(dsnName) + "/");
        public Uri GetTerminalServicesSessions => new Uri(_baseUri, "OperatingSystem/GetTerminalServicesSessions");
        /// <summary>
        /// sessionId is an int yet still goes through PrepareParam before being appended. Numeric,
        /// boolean and enum arguments across this class all follow the same PrepareParam-then-"/"
        /// shape as strings.
        /// </summary>
        public Uri CloseTerminalServicesSession(int sessionId) => new Uri(_baseUri, "OperatingSystem/CloseTerminalServicesSession/" + PrepareParam(sessionId) + "/");
        public Uri GetSystemProcesses => new Uri(_baseUri, "OperatingSystem/GetSystemProcesses");
        public Uri TerminateSystemProcess(int pid) => new Uri(_baseUri, "OperatingSystem/TerminateSystemProcess/" + PrepareParam(pid) + "/");
        public Uri GetSystemServices => new Uri(_baseUri, "OperatingSystem/GetSystemServices");
        /// <summary>
        /// Segments follow the parameter order as written, giving
        /// "ChangeSystemServiceStatus/{id}/{status}/". status is a SystemServiceStatus value and
        /// becomes a path segment through PrepareParam like the rest. Swapping the two
        /// concatenations swaps their positions in the address.
        /// </summary>
        public Uri ChangeSystemServiceStatus(string id, SystemServiceStatus status) => new Uri(_baseUri, "OperatingSystem/ChangeSystemServiceStatus/" + PrepareParam(id) + "/" + PrepareParam(status) + "/");
        /// <summary>
        /// tabId precedes keywordId in the path. Either one can be filtered only through what
        /// PrepareParam makes of it, since nothing else checks the values here.
        /// </summary>
        public Uri GetWPIProducts(string tabId, string keywordId) => new Uri(_baseUri, "OperatingSystem/GetWPIProducts/" + PrepareParam(tabId) + "/" + PrepareParam(keywordId) + "/");
        public Uri GetWPIProductsFiltered => new Uri(_baseUri, "OperatingSystem/GetWPIProductsFiltered");
        /// <summary>
        /// The parameter is spelled productdId. It feeds the single segment after
        /// "GetWPIProductById/" and, like every other argument here, ends with the trailing "/".
        /// </summary>
        public Uri GetWPIProductById(string productdId) => new Uri(_baseUri, "OperatingSystem/GetWPIProductById/" + PrepareParam(productdId) + "/");
        public Uri GetWPITabs => new Uri(_baseUri, "OperatingSystem/GetWPITabs");
        public Uri InitWPIFeeds => new Uri(_baseUri, "OperatingSystem/InitWPIFeeds");
        public Uri GetWPIKeywords => new Uri(_baseUri, "OperatingSystem/GetWPIKeywords");
        public Uri GetWPIProductsWithDependencies => new Uri(_baseUri, "OperatingSystem/GetWPIProductsWithDependencies");
        public Uri InstallWPIProducts => new Uri(_baseUri, "OperatingSystem/InstallWPIProducts");
        public Uri CancelInstallWPIProducts => new Uri(_baseUri, "OperatingSystem/CancelInstallWPIProducts");
        public Uri GetWPIStatus => new Uri(_baseUri, "OperatingSystem/GetWPIStatus");
        public Uri WpiGetLogFileDirectory => new Uri(_baseUri, "OperatingSystem/WpiGetLogFileDirectory");
        public Uri WpiGetLogsInDirectory => new Uri(_baseUri, "OperatingSystem/WpiGetLogsInDirectory");
        public Uri GetLogNames => new Uri(_baseUri, "OperatingSystem/GetLogNames");
        public Uri GetLogEntries(string logName) => new Uri(_baseUri, "OperatingSystem/GetLogEntries/" + PrepareParam(logName) + "/");
        /// <summary>
        /// The path has three segments in the order logName, startRow, maximumRows, giving
        /// "GetLogEntriesPaged/{logName}/{startRow}/{maximumRows}/". A call such as (log, 100, 50)
        /// puts the prepared form of 100 before that of 50, so passing the two ints in the wrong
        /// order silently asks for a different page. No range check on either number happens here.
        /// </summary>
        public Uri GetLogEntriesPaged(string logName, int startRow, int maximumRows) => new Uri(_baseUri, "OperatingSystem/GetLogEntriesPaged/" + PrepareParam(logName) + "/" + PrepareParam(startRow) + "/" + PrepareParam(maximumRows) + "/");
        public Uri ClearLog(string logName) => new Uri(_baseUri, "OperatingSystem/ClearLog/" + PrepareParam(logName) + "/");
        /// <summary>
        /// Reboot, execute and proxy operations have fixed addresses with no arguments in the path,
        /// so calling the property twice yields equal URIs.
        /// </summary>
        public Uri RebootSystem => new Uri(_baseUri, "OperatingSystem/RebootSystem");
        public Uri Execute => new Uri(_baseUri, "OperatingSystem/Execute");
        public Uri TraceRoute => new Uri(_baseUri, "OperatingSystem/TraceRoute");
        public Uri SetProxy => new Uri(_baseUri, "OperatingSystem/SetProxy");
        public Uri GetProxy => new Uri(_baseUri, "OperatingSystem/GetProxy");
        public Uri AuthenticationCheck => new Uri(_baseUri, "OperatingSystem/AuthenticationCheck");
        /// <summary>
        /// From here the routes sit under "Organizations/" rather than "OperatingSystem/". The
        /// organization's distinguished name becomes one path segment, in whatever form
        /// PrepareParam returns.
        /// </summary>
        public Uri GetOrganizationUsersWhenChanged(string orgDistinguishedName) => new Uri(_baseUri, "Organizations/GetOrganizationUsersWhenChanged/" + PrepareParam(orgDistinguishedName) + "/");
        public Uri OrganizationExists(string organizationId) => new Uri(_baseUri, "Organizations/OrganizationExists/" + PrepareParam(organizationId) + "/");
        /// <summary>
        /// The Org prefix is dropped in the path, as OS was above. Several operations share a final
        /// segment across groups, such as "CreateUser" here and "CreateFile" earlier, so the group
        /// prefix in the literal is what tells them apart.
        /// </summary>
        public Uri OrgCreateOrganization(string organizationId) => new Uri(_baseUri, "Organizations/CreateOrganization/" + PrepareParam(organizationId) + "/");
        public Uri DeleteOrganization(string organizationId) => new Uri(_baseUri, "Organizations/DeleteOrganization/" + PrepareParam(organizationId) + "/");
        /// <summary>
        /// organizationId comes first and locationId second. The same order is used by
        /// GetLocationSettings and DeleteLocation, while SetLocationSettings takes nothing in its
        /// path.
        /// </summary>
        public Uri CreateLocation(string organizationId, string locationId) => new Uri(_baseUri, "Organizations/CreateLocation/" + PrepareParam(organizationId) + "/" + PrepareParam(locationId) + "/");
        public Uri GetLocationSettings(string organizationId, string locationId) => new Uri(_baseUri, "Organizations/GetLocationSettings/" + PrepareParam(organizationId) + "/" + PrepareParam(locationId) + "/");
        public Uri GetOrganizationUsersPasswordNeverExpires => new Uri(_baseUri, "Organizations/GetOrganizationUsersPasswordNeverExpires");
        public Uri SetLocationSettings => new Uri(_baseUri, "Organizations/SetLocationSettings");
        public Uri DeleteLocation(string organizationId, string locationId) => new Uri(_baseUri, "Organizations/DeleteLocation/" + PrepareParam(organizationId) + "/" + PrepareParam(locationId) + "/");
        public Uri MoveUserToLocation => new Uri(_baseUri, "Organizations/MoveUserToLocation");
        public Uri OrgCreateUser => new Uri(_baseUri, "Organizations/CreateUser");
        public Uri AddProxyAddresses => new Uri(_baseUri, "Organizations/AddProxyAddresses");
        /// <summary>
        /// This route puts loginName before organizationId, and EnableUser, DisableUser,
        /// OrgDeleteUser and GetUserGeneralSettings all share that order. Routes such as
        /// CreateSecurityGroup below lead with organizationId instead. Argument order must be
        /// checked per member, not assumed across the class.
        /// </summary>
        public Uri EnableUser(string loginName, string organizationId) => new Uri(_baseUri, "Organizations/EnableUser/" + PrepareParam(loginName) + "/" + PrepareParam(organizationId) + "/");
        public Uri DisableUser(string loginName, string organizationId) => new Uri(_baseUri, "Organizations/DisableUser/" + PrepareParam(loginName) + "/" + PrepareParam(organizationId) + "/");
        public Uri OrgDeleteUser(string loginName, string organizationId) => new Uri(_baseUri, "Organizations/DeleteUser/" + PrepareParam(loginName) + "/" + PrepareParam(organizationId) + "/");
        public Uri GetUserGeneralSettings(string loginName, string organizationId) => new Uri(_baseUri, "Organizations/GetUserGeneralSettings/" + PrepareParam(loginName) + "/" + PrepareParam(organizationId) + "/");
        public Uri GetUsersGeneralSettings => new Uri(_baseUri, "Organizations/GetUsersGeneralSettings");
        public Uri SetUserPasswordNeverExpires => new Uri(_baseUri, "Organizations/SetUserPasswordNeverExpires");
        /// <summary>
        /// organizationId is the first segment here, but GetSecurityGroupGeneralSettings and
        /// DeleteSecurityGroup put groupName first. Both forms end with the trailing "/".
        /// </summary>
        public Uri CreateSecurityGroup(string organizationId, string groupName) => new Uri(_baseUri, "Organizations/CreateSecurityGroup/" + PrepareParam(organizationId) + "/" + PrepareParam(groupName) + "/");
        /// <summary>
        /// notesOnly is a bool that becomes the third segment through PrepareParam, making the
        /// address "GetSecurityGroupGeneralSettings/{groupName}/{organizationId}/{notesOnly}/".
        /// </summary>
        public Uri GetSecurityGroupGeneralSettings(string groupName, string organizationId, bool notesOnly) => new Uri(_baseUri, "Organizations/GetSecurityGroupGeneralSettings/" + PrepareParam(groupName) + "/" + PrepareParam(organizationId) + "/" + PrepareParam(notesOnly) + "/");
        public Uri GetSecurityGroupsByMember(string accountName, string orgDistinguishedName) => new Uri(_baseUri, "Organizations/GetSecurityGroupsByMember/" + PrepareParam(accountName) + "/" + PrepareParam(orgDistinguishedName) + "/");
        public Uri ValidateCredentials => new Uri(_baseUri, "Organizations/ValidateCredentials");
        public Uri DeleteSecurityGroup(string groupName, string organizationId) => new Uri(_baseUri, "Organizations/DeleteSecurityGroup/" + PrepareParam(groupName) + "/" + PrepareParam(organizationId) + "/");
        public Uri SetSecurityGroupGeneralSettings => new Uri(_baseUri, "Organizations/SetSecurityGroupGeneralSettings");
        /// <summary>
        /// This route takes three segments in the order organizationId, accountName, groupName. The
        /// delete counterpart on the next line keeps exactly the same order, so the two addresses
        /// differ only in the operation name.
        /// </summary>
        public Uri AddObjectToSecurityGroup(string organizationId, string accountName, string groupName) => new Uri(_baseUri, "Organizations/AddObjectToSecurityGroup/" + PrepareParam(organizationId) + "/" + PrepareParam(accountName) + "/" + PrepareParam(groupName) + "/");
        public Uri DeleteObjectFromSecurityGroup(string organizationId, string accountName, string groupName) => new Uri(_baseUri, "Organizations/DeleteObjectFromSecurityGroup/" + PrepareParam(organizationId) + "/" + PrepareParam(accountName) + "/" + PrepareParam(groupName) + "/");
        public Uri OrgSetUserGeneralSettings => new Uri(_baseUri, "Organizations/SetUserGeneralSettings");
        public Uri SetUserGeneralSettingsNameOnly => new Uri(_baseUri, "Organizations/SetUserGeneralSettingsNameOnly");
        public Uri SetUserAzureAttributesSettings => new Uri(_baseUri, "Organizations/SetUserAzureAttributesSettings");
        public Uri SetUserPassword => new Uri(_baseUri, "Organizations/SetUserPassword");
        /// <summary>
        /// The user principal name is placed in the path as the last of three segments. Its path
        /// form is whatever PrepareParam returns for it.
        /// </summary>
        public Uri SetUserPrincipalName(string organizationId, string accountName, string userPrincipalName) => new Uri(_baseUri, "Organizations/SetUserPrincipalName/" + PrepareParam(organizationId) + "/" + PrepareParam(accountName) + "/" + PrepareParam(userPrincipalName) + "/");
        public Uri DeleteOrganizationDomain => new Uri(_baseUri, "Organizations/DeleteOrganizationDomain");
        public Uri CreateOrganizationDomain => new Uri(_baseUri, "Organizations/CreateOrganizationDomain");
        public Uri GetPasswordPolicy => new Uri(_baseUri, "Organizations/GetPasswordPolicy");
        /// <summary>
        /// organizationId precedes userPrincipalName. The nearby existence checks differ: one takes
        /// only accountName, one takes accountName then orgDistinguishedName, and one takes nothing
        /// in the path.
        /// </summary>
        public Uri GetSamAccountNameByUserPrincipalName(string organizationId, string userPrincipalName) => new Uri(_baseUri, "Organizations/GetSamAccountNameByUserPrincipalName/" + PrepareParam(organizationId) + "/" + PrepareParam(userPrincipalName) + "/");
        public Uri DoesSamAccountNameExist(string accountName) => new Uri(_baseUri, "Organizations/DoesSamAccountNameExist/" + PrepareParam(accountName) + "/");
        public Uri DoesSamAccountNameExistNotKnown => new Uri(_baseUri, "Organizations/DoesSamAccountNameExistNotKnown");
        public Uri DoesSamAccountNameExistInOrg(string accountName, string orgDistinguishedName) => new Uri(_baseUri, "Organizations/DoesSamAccountNameExistInOrg/" + PrepareParam(accountName) + "/" + PrepareParam(orgDistinguishedName) + "/");
        public Uri GetDriveMaps(string organizationId) => new Uri(_baseUri, "Organizations/GetDriveMaps/" + PrepareParam(organizationId) + "/");
        public Uri CreateMappedDrive => new Uri(_baseUri, "Organizations/CreateMappedDrive");
        public Uri DeleteMappedDrive => new Uri(_baseUri, "Organizations/DeleteMappedDrive");
        public Uri DeleteMappedDriveByPath => new Uri(_baseUri, "Organizations/DeleteMappedDriveByPath");
        public Uri DeleteMappedDrivesGPO(string organizationId) => new Uri(_baseUri, "Organizations/DeleteMappedDrivesGPO/" + PrepareParam(organizationId) + "/");
        public Uri SetDriveMapsTargetingFilter => new Uri(_baseUri, "Organizations/SetDriveMapsTargetingFilter");
        public Uri ChangeDriveMapFolderPath => new Uri(_baseUri, "Organizations/ChangeDriveMapFolderPath");
        /// <summary>
        /// daysBeforeExpiration and defaultMaxDays are both ints, placed in that order after
        /// organizationId. Since both are numbers of days, swapping them compiles fine but yields
        /// an address with the values reversed.
        /// </summary>
        public Uri GetOrganizationUsersWithExpiredPassword(string organizationId, int daysBeforeExpiration, int defaultMaxDays) => new Uri(_baseUri, "Organizations/GetOrganizationUsersWithExpiredPassword/" + PrepareParam(organizationId) + "/" + PrepareParam(daysBeforeExpiration) + "/" + PrepareParam(defaultMaxDays) + "/");
        public Uri ApplyPasswordSettings => new Uri(_baseUri, "Organizations/ApplyPasswordSettings");
        public Uri CheckPhoneNumberIsInUse => new Uri(_baseUri, "Organizations/CheckPhoneNumberIsInUse");
        /// <summary>
        /// The singular route takes loginName then organizationId in the path. The plural route on
        /// the next line has a fixed address with no arguments.
        /// </summary>
        public Uri GetOrganizationUserWithExtraData(string loginName, string organizationId) => new Uri(_baseUri, "Organizations/GetOrganizationUserWithExtraData/" + PrepareParam(loginName) + "/" + PrepareParam(organizationId) + "/");
        public Uri GetOrganizationUsersWithExtraData => new Uri(_baseUri, "Organizations/GetOrganizationUsersWithExtraData");
        public Uri GetOrganizationUserLastLogons(string organizationId) => new Uri(_baseUri, "Organizations/GetOrganizationUserLastLogons/" + PrepareParam(organizationId) + "/");
        public Uri FindOrgEntriesForImport => new Uri(_baseUri, "Organizations/FindOrgEntriesForImport");
        public Uri FindAllEntriesForImport => new Uri(_baseUri, "Organizations/FindAllEntriesForImport");
        public Uri GetAdAclIssues => new Uri(_baseUri, "Organizations/GetAdAclIssues");
        public Uri FixAdAclIssue => new Uri(_baseUri, "Organizations/FixAdAclIssue");
        public Uri GetAclIssues => new Uri(_baseUri, "Organizations/GetAclIssues");
        public Uri FixAclIssues => new Uri(_baseUri, "Organizations/FixAclIssues");
        /// <summary>
        /// From here the routes sit under "RemoteDesktopServices/". Collection, server and host
        /// names are the typical path arguments, each a single segment.
        /// </summary>
        public Uri CreateCollection => new Uri(_baseUri, "RemoteDesktopServices/CreateCollection");
        public Uri EditRdsCollectionSettings => new Uri(_baseUri, "RemoteDesktopServices/EditRdsCollectionSettings");
        public Uri UpdateRdsCollectionCustomSettings => new Uri(_baseUri, "RemoteDesktopServices/UpdateRdsCollectionCustomSettings");
        public Uri SetRdsCollectionUserProfileDisk => new Uri(_baseUri, "RemoteDesktopServices/SetRdsCollectionUserProfileDisk");
        /// <summary>
        /// collectionName is the only segment. GetCollection, GetAvailableRemoteApplications,
        /// GetCollectionRemoteApplications, GetRdsCollectionSessionHosts and GetExistingCollection
        /// build the same one-segment shape under their own names.
        /// </summary>
        public Uri GetRdsUserSessions(string collectionName) => new Uri(_baseUri, "RemoteDesktopServices/GetRdsUserSessions/" + PrepareParam(collectionName) + "/");
        public Uri AddRdsServersToDeployment => new Uri(_baseUri, "RemoteDesktopServices/AddRdsServersToDeployment");
        public Uri GetCollection(string collectionName) => new Uri(_baseUri, "RemoteDesktopServices/GetCollection/" + PrepareParam(collectionName) + "/");
        public Uri RemoveCollection => new Uri(_baseUri, "RemoteDesktopServices/RemoveCollection");
        public Uri SetUsersInCollection => new Uri(_baseUri, "RemoteDesktopServices/SetUsersInCollection");
        public Uri AddSessionHostServerToCollection => new Uri(_baseUri, "RemoteDesktopServices/AddSessionHostServerToCollection");
        public Uri AddSessionHostServersToCollection => new Uri(_baseUri, "RemoteDesktopServices/AddSessionHostServersToCollection");
        public Uri RemoveSessionHostServerFromCollection => new Uri(_baseUri, "RemoteDesktopServices/RemoveSessionHostServerFromCollection");
        public Uri RemoveSessionHostServersFromCollection => new Uri(_baseUri, "RemoteDesktopServices/RemoveSessionHostServersFromCollection");
        public Uri SetRDServerNewConnectionAllowed => new Uri(_baseUri, "RemoteDesktopServices/SetRDServerNewConnectionAllowed");
        public Uri GetRemoteInstalledPrograms => new Uri(_baseUri, "RemoteDesktopServices/GetRemoteInstalledPrograms");
        public Uri GetAvailableRemoteApplications(string collectionName) => new Uri(_baseUri, "RemoteDesktopServices/GetAvailableRemoteApplications/" + PrepareParam(collectionName) + "/");
        public Uri GetCollectionRemoteApplications(string collectionName) => new Uri(_baseUri, "RemoteDesktopServices/GetCollectionRemoteApplications/" + PrepareParam(collectionName) + "/");
        public Uri AddRemoteApplication => new Uri(_baseUri, "RemoteDesktopServices/AddRemoteApplication");
        public Uri AddRemoteApplications => new Uri(_baseUri, "RemoteDesktopServices/AddRemoteApplications");
        public Uri RemoveRemoteApplication => new Uri(_baseUri, "RemoteDesktopServices/RemoveRemoteApplication");
        /// <summary>
        /// hostName is appended as one segment. The two checks that follow use the same shape,
        /// differing only in operation name.
        /// </summary>
        public Uri AddSessionHostFeatureToServer(string hostName) => new Uri(_baseUri, "RemoteDesktopServices/AddSessionHostFeatureToServer/" + PrepareParam(hostName) + "/");
        public Uri CheckSessionHostFeatureInstallation(string hostName) => new Uri(_baseUri, "RemoteDesktopServices/CheckSessionHostFeatureInstallation/" + PrepareParam(hostName) + "/");
        public Uri CheckServerAvailability(string hostName) => new Uri(_baseUri, "RemoteDesktopServices/CheckServerAvailability/" + PrepareParam(hostName) + "/");
        public Uri GetDomainName => new Uri(_baseUri, "RemoteDesktopServices/GetDomainName");
        public Uri InstallChocoPackageOnServer => new Uri(_baseUri, "RemoteDesktopServices/InstallChocoPackageOnServer");
        public Uri UninstallChocoPackageOnServer => new Uri(_baseUri, "RemoteDesktopServices/UninstallChocoPackageOnServer");
        public Uri UpgradeChocoPackageOnServer => new Uri(_baseUri, "RemoteDesktopServices/UpgradeChocoPackageOnServer");
        /// <summary>
        /// collectionName precedes applicationName. The matching setter on the next line has a
        /// fixed address.
        /// </summary>
        public Uri GetApplicationUsers(string collectionName, string applicationName) => new Uri(_baseUri, "RemoteDesktopServices/GetApplicationUsers/" + PrepareParam(collectionName) + "/" + PrepareParam(applicationName) + "/");
        public Uri SetApplicationUsers => new Uri(_baseUri, "RemoteDesktopServices/SetApplicationUsers");
        /// <summary>
        /// The parameter here is hostname, in lower case, where the neighbouring routes use
        /// hostName or serverName. Only the position of the value in the path matters to the
        /// address.
        /// </summary>
        public Uri CheckRDSServerAvaliable(string hostname) => new Uri(_baseUri, "RemoteDesktopServices/CheckRDSServerAvaliable/" + PrepareParam(hostname) + "/");
        public Uri GetServersExistingInCollections => new Uri(_baseUri, "RemoteDesktopServices/GetServersExistingInCollections");
        public Uri LogOffRdsUser => new Uri(_baseUri, "RemoteDesktopServices/LogOffRdsUser");
        public Uri GetRdsCollectionSessionHosts(string collectionName) => new Uri(_baseUri, "RemoteDesktopServices/GetRdsCollectionSessionHosts/" + PrepareParam(collectionName) + "/");
        /// <summary>
        /// serverName is the single segment. Info, status, shutdown and restart share this shape,
        /// so the operation name in the literal alone selects which action the address targets.
        /// </summary>
        public Uri GetRdsServerInfo(string serverName) => new Uri(_baseUri, "RemoteDesktopServices/GetRdsServerInfo/" + PrepareParam(serverName) + "/");
        public Uri GetRdsServerStatus(string serverName) => new Uri(_baseUri, "RemoteDesktopServices/GetRdsServerStatus/" + PrepareParam(serverName) + "/");
        public Uri ShutDownRdsServer(string serverName) => new Uri(_baseUri, "RemoteDesktopServices/ShutDownRdsServer/" + PrepareParam(serverName) + "/");
        public Uri RestartRdsServer(string serverName) => new Uri(_baseUri, "RemoteDesktopServices/RestartRdsServer/" + PrepareParam(serverName) + "/");
        public Uri CheckCollectionDriveMappingGPOExist => new Uri(_baseUri, "RemoteDesktopServices/CheckCollectionDriveMappingGPOExist");
        public Uri SaveRdsCollectionLocalAdmins => new Uri(_baseUri, "RemoteDesktopServices/SaveRdsCollectionLocalAdmins");
        public Uri GetRdsCollectionLocalAdmins => new Uri(_baseUri, "RemoteDesktopServices/GetRdsCollectionLocalAdmins");
        public Uri MoveRdsServerToTenantOU => new Uri(_baseUri, "RemoteDesktopServices/MoveRdsServerToTenantOU");
        public Uri RemoveRdsServerFromTenantOU => new Uri(_baseUri, "RemoteDesktopServices/RemoveRdsServerFromTenantOU");
        public Uri InstallCertificate => new Uri(_baseUri, "RemoteDesktopServices/InstallCertificate");
        public Uri MoveSessionHostToRdsOU => new Uri(_baseUri, "RemoteDesktopServices/MoveSessionHostToRdsOU");
        public Uri ApplyGPO => new Uri(_baseUri, "RemoteDesktopServices/ApplyGPO");
        /// <summary>
        /// Here sessionId is a string, unlike the int sessionId of CloseTerminalServicesSession. It
        /// is followed by fqdName and the bool control, in that order, giving
        /// "ShadowSession/{sessionId}/{fqdName}/{control}/".
        /// </summary>
        public Uri ShadowSession(string sessionId, string fqdName, bool control) => new Uri(_baseUri, "RemoteDesktopServices/ShadowSession/" + PrepareParam(sessionId) + "/" + PrepareParam(fqdName) + "/" + PrepareParam(control) + "/");
        public Uri MoveSessionHostsToCollectionOU => new Uri(_baseUri, "RemoteDesktopServices/MoveSessionHostsToCollectionOU");
        public Uri GetExistingCollection(string collectionName) => new Uri(_baseUri, "RemoteDesktopServices/GetExistingCollection/" + PrepareParam(collectionName) + "/");
        public Uri ImportCollection => new Uri(_baseUri, "RemoteDesktopServices/ImportCollection");
        public Uri SendMessage => new Uri(_baseUri, "RemoteDesktopServices/SendMessage");
        public Uri RemoveRDServer => new Uri(_baseUri, "RemoteDesktopServices/RemoveRDServer");
        /// <summary>
        /// fqdName is passed in as one segment. GetServerIp on the next line takes serverName in
        /// the same position.
        /// </summary>
        public Uri GetServerNetBiosName(string fqdName) => new Uri(_baseUri, "RemoteDesktopServices/GetServerNetBiosName/" + PrepareParam(fqdName) + "/");
        public Uri GetServerIp(string serverName) => new Uri(_baseUri, "RemoteDesktopServices/GetServerIp/" + PrepareParam(serverName) + "/");
        /// <summary>
        /// The last group sits under "ServiceProvider/" and needs no arguments. Each of its four
        /// members returns the same address on every read for a given _baseUri.
        /// </summary>
        public Uri Install => new Uri(_baseUri, "ServiceProvider/Install");
        public Uri GetProviderDefaultSettings => new Uri(_baseUri, "ServiceProvider/GetProviderDefaultSettings");
        public Uri Uninstall => new Uri(_baseUri, "ServiceProvider/Uninstall");
        /// <summary>
        /// The ServProv prefix is dropped in the path, so this addresses
        /// "ServiceProvider/IsInstalled".
        /// </summary>
        public Uri ServProvIsInstalled => new Uri(_baseUri, "ServiceProvider/IsInstalled");
    }
}
