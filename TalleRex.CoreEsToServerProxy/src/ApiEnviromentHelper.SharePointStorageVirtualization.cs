/*
 * Builds the absolute address of each remote operation this partial class exposes by resolving a
 * fixed relative route against the shared _baseUri field. Routes are grouped by their first
 * segment: ServiceProvider, SharePointServer, StatisticsServer, StorageSpaceServices, ServerInfo,
 * VirtualizationServer2016 and Belnetia. Operations without path arguments are properties.
 * Operations whose arguments travel in the path are methods that pass each argument through
 * PrepareParam and join the results with slashes. Nothing is cached: every access reads _baseUri
 * again and builds a new Uri.
 */
using System;

namespace TalleRex.CoreEsToServerProxy
{
    public partial class ApiEnviromentHelper
    {
        public Uri ChangeServiceItemsState => new Uri(_baseUri, "ServiceProvider/ChangeServiceItemsState");

        public Uri DeleteServiceItems => new Uri(_baseUri, "ServiceProvider/DeleteServiceItems");

        public Uri GetServiceItemsDiskSpace => new Uri(_baseUri, "ServiceProvider/GetServiceItemsDiskSpace");

        public Uri GetServiceItemsBandwidth => new Uri(_baseUri, "ServiceProvider/GetServiceItemsBandwidth");

        public Uri AllInstalled => new Uri(_baseUri, "ServiceProvider/AllInstalled");

        public Uri CurrentVersion => new Uri(_baseUri, "ServiceProvider/CurrentVersion");

        /// <summary>
        /// Called with no argument, ServerTypes.None still goes through PrepareParam and fills the
        /// segment. The route therefore always has exactly one argument segment followed by '/'.
        /// Every parameterized route in this file ends with a slash after its last segment, while
        /// every parameterless route ends without one.
        /// </summary>
        public Uri LatestVersion(ServerTypes servers = ServerTypes.None) => new Uri(_baseUri, "ServiceProvider/LatestVersion/" + PrepareParam(servers) + "/");

        /// <summary>
        /// Same shape as LatestVersion: one ServerTypes segment that defaults to None, then a
        /// trailing slash.
        /// </summary>
        public Uri UpgradeServer(ServerTypes servers = ServerTypes.None) => new Uri(_baseUri, "ServiceProvider/UpgradeServer/" + PrepareParam(servers) + "/");

        public Uri GetInstallationLog => new Uri(_baseUri, "ServiceProvider/GetInstallationLog");

        public Uri ExtendVirtualServer => new Uri(_baseUri, "SharePointServer/ExtendVirtualServer");

        public Uri UnextendVirtualServer => new Uri(_baseUri, "SharePointServer/UnextendVirtualServer");

        public Uri BackupVirtualServer => new Uri(_baseUri, "SharePointServer/BackupVirtualServer");

        public Uri RestoreVirtualServer => new Uri(_baseUri, "SharePointServer/RestoreVirtualServer");

        /// <summary>
        /// The SharePoint prefix appears only in the property name. The route itself is
        /// SharePointServer/GetTempFileBinaryChunk, which is distinct from
        /// StorageSpaceServices/GetFileBinaryChunk further down.
        /// </summary>
        public Uri SharePointGetTempFileBinaryChunk => new Uri(_baseUri, "SharePointServer/GetTempFileBinaryChunk");

        public Uri SharePointAppendTempFileBinaryChunk => new Uri(_baseUri, "SharePointServer/AppendTempFileBinaryChunk");

        public Uri GetInstalledWebParts => new Uri(_baseUri, "SharePointServer/GetInstalledWebParts");

        public Uri InstallWebPartsPackage => new Uri(_baseUri, "SharePointServer/InstallWebPartsPackage");

        public Uri DeleteWebPartsPackage => new Uri(_baseUri, "SharePointServer/DeleteWebPartsPackage");

        /// <summary>
        /// Whatever PrepareParam returns for username is spliced in as is between two slashes. A
        /// '/' in that text would split it into two path segments, and a '?' or '#' would start a
        /// query or fragment when the Uri is parsed.
        /// </summary>
        public Uri SharePointUserExists(string username) => new Uri(_baseUri, "SharePointServer/UserExists/" + PrepareParam(username) + "/");

        /// <summary>
        /// Property names in this block carry a SharePoint prefix that the route does not. For
        /// example, SharePointGetUsers resolves to SharePointServer/GetUsers.
        /// </summary>
        public Uri SharePointGetUsers => new Uri(_baseUri, "SharePointServer/GetUsers");

        public Uri SharePointGetUser(string username) => new Uri(_baseUri, "SharePointServer/GetUser/" + PrepareParam(username) + "/");

        public Uri SharePointCreateUser => new Uri(_baseUri, "SharePointServer/CreateUser");

        public Uri SharePointUpdateUser => new Uri(_baseUri, "SharePointServer/UpdateUser");

        public Uri SharePointChangeUserPassword => new Uri(_baseUri, "SharePointServer/ChangeUserPassword");

        /// <summary>
        /// Of the SharePoint user routes, UserExists, GetUser and DeleteUser carry the username in
        /// the path. CreateUser, UpdateUser and ChangeUserPassword carry no path arguments.
        /// </summary>
        public Uri SharePointDeleteUser(string username) => new Uri(_baseUri, "SharePointServer/DeleteUser/" + PrepareParam(username) + "/");

        /// <summary>
        /// The group routes mirror the user routes: Exists, Get and Delete take groupName as one
        /// segment, and Create and Update take none.
        /// </summary>
        public Uri SharePointGroupExists(string groupName) => new Uri(_baseUri, "SharePointServer/GroupExists/" + PrepareParam(groupName) + "/");

        public Uri SharePointGetGroups => new Uri(_baseUri, "SharePointServer/GetGroups");

        public Uri SharePointGetGroup(string groupName) => new Uri(_baseUri, "SharePointServer/GetGroup/" + PrepareParam(groupName) + "/");

        public Uri SharePointCreateGroup => new Uri(_baseUri, "SharePointServer/CreateGroup");

        public Uri SharePointUpdateGroup => new Uri(_baseUri, "SharePointServer/UpdateGroup");

        public Uri SharePointDeleteGroup(string groupName) => new Uri(_baseUri, "SharePointServer/DeleteGroup/" + PrepareParam(groupName) + "/");

        /// <summary>
        /// This property resolves to StatisticsServer/GetServers. The same action name under
        /// VirtualizationServer2016 is exposed as GetServersVirtualizationServer2016.
        /// </summary>
        public Uri GetServers => new Uri(_baseUri, "StatisticsServer/GetServers");

        /// <summary>
        /// This route takes a site name, while StatisticsGetSite and StatisticsDeleteSite below
        /// take a siteId in the same segment position.
        /// </summary>
        public Uri GetSiteId(string siteName) => new Uri(_baseUri, "StatisticsServer/GetSiteId/" + PrepareParam(siteName) + "/");

        public Uri StatisticsGetSites => new Uri(_baseUri, "StatisticsServer/GetSites");

        public Uri StatisticsGetSite(string siteId) => new Uri(_baseUri, "StatisticsServer/GetSite/" + PrepareParam(siteId) + "/");

        public Uri StatisticsAddSite => new Uri(_baseUri, "StatisticsServer/AddSite");

        public Uri StatisticsUpdateSite => new Uri(_baseUri, "StatisticsServer/UpdateSite");

        public Uri StatisticsDeleteSite(string siteId) => new Uri(_baseUri, "StatisticsServer/DeleteSite/" + PrepareParam(siteId) + "/");

        /// <summary>
        /// The SSP suffix exists only in the property name. The route is
        /// StorageSpaceServices/IsNtfsPermissionsHasIssues, and IsUserHasNtfsPermissionsOnFolderSSP
        /// follows the same pattern.
        /// </summary>
        public Uri IsNtfsPermissionsHasIssuesSSP => new Uri(_baseUri, "StorageSpaceServices/IsNtfsPermissionsHasIssues");

        public Uri GetFilesAndDirectoriesRecursive => new Uri(_baseUri, "StorageSpaceServices/GetFilesAndDirectoriesRecursive");

        public Uri IsUserHasNtfsPermissionsOnFolderSSP => new Uri(_baseUri, "StorageSpaceServices/IsUserHasNtfsPermissionsOnFolder");

        /// <summary>
        /// This is the only StorageSpaceServices route before the storage-tier block that carries
        /// an argument in the path: one volumeName segment.
        /// </summary>
        public Uri IsClusterSharedVolume(string volumeName) => new Uri(_baseUri, "StorageSpaceServices/IsClusterSharedVolume/" + PrepareParam(volumeName) + "/");

        public Uri StorageSpaceServicesFileExists => new Uri(_baseUri, "StorageSpaceServices/FileExists");

        public Uri GetClusterStoragePath => new Uri(_baseUri, "StorageSpaceServices/GetClusterStoragePath");

        public Uri GetAllDriveLetters => new Uri(_baseUri, "StorageSpaceServices/GetAllDriveLetters");

        public Uri IsDirectoryReadable => new Uri(_baseUri, "StorageSpaceServices/IsDirectoryReadable");

        public Uri GetSystemSubFolders => new Uri(_baseUri, "StorageSpaceServices/GetSystemSubFolders");

        public Uri UpdateStorageSettings => new Uri(_baseUri, "StorageSpaceServices/UpdateStorageSettings");

        public Uri ClearStorageSettings => new Uri(_baseUri, "StorageSpaceServices/ClearStorageSettings");

        public Uri UpdateFolderQuota => new Uri(_baseUri, "StorageSpaceServices/UpdateFolderQuota");

        public Uri CreateFolder => new Uri(_baseUri, "StorageSpaceServices/CreateFolder");

        public Uri ShareFolder => new Uri(_baseUri, "StorageSpaceServices/ShareFolder");

        public Uri GetFolderNtfsPermissions => new Uri(_baseUri, "StorageSpaceServices/GetFolderNtfsPermissions");

        public Uri ShareFolderForAccounts => new Uri(_baseUri, "StorageSpaceServices/ShareFolderForAccounts");

        public Uri GetFolderQuota => new Uri(_baseUri, "StorageSpaceServices/GetFolderQuota");

        public Uri DeleteFolder => new Uri(_baseUri, "StorageSpaceServices/DeleteFolder");

        public Uri RenameFolder => new Uri(_baseUri, "StorageSpaceServices/RenameFolder");

        public Uri FolderIsEmpty => new Uri(_baseUri, "StorageSpaceServices/FolderIsEmpty");

        /// <summary>
        /// The route text ends in "Exists" although the property name does not. It yields the same
        /// Uri as FileOrDirectoryExists further down.
        /// </summary>
        public Uri FileOrDirectoryExist => new Uri(_baseUri, "StorageSpaceServices/FileOrDirectoryExists");

        public Uri SetFolderNtfsPermissions => new Uri(_baseUri, "StorageSpaceServices/SetFolderNtfsPermissions");

        public Uri Search => new Uri(_baseUri, "StorageSpaceServices/Search");

        /// <summary>
        /// The StorageSpace prefix is only in the property name. The route is
        /// StorageSpaceServices/GetFileBinaryChunk.
        /// </summary>
        public Uri StorageSpaceGetFileBinaryChunk => new Uri(_baseUri, "StorageSpaceServices/GetFileBinaryChunk");

        public Uri GetFile => new Uri(_baseUri, "StorageSpaceServices/GetFile");

        public Uri DeleteFile => new Uri(_baseUri, "StorageSpaceServices/DeleteFile");

        public Uri RemoveShare => new Uri(_baseUri, "StorageSpaceServices/RemoveShare");

        public Uri ShareSetAbeState => new Uri(_baseUri, "StorageSpaceServices/ShareSetAbeState");

        /// <summary>
        /// The property names and routes in this pair share the spelling "Encypt". Renaming a
        /// property leaves the route string, which is what ends up in the Uri, unchanged.
        /// </summary>
        public Uri ShareSetEncyptDataAccess => new Uri(_baseUri, "StorageSpaceServices/ShareSetEncyptDataAccess");

        public Uri ShareGetEncyptDataAccessStatus => new Uri(_baseUri, "StorageSpaceServices/ShareGetEncyptDataAccessStatus");

        public Uri ShareGetAbeState => new Uri(_baseUri, "StorageSpaceServices/ShareGetAbeState");

        public Uri TestRemoteConnection => new Uri(_baseUri, "StorageSpaceServices/TestRemoteConnection");

        public Uri TestPoolName => new Uri(_baseUri, "StorageSpaceServices/TestPoolName");

        public Uri GetStoragePools => new Uri(_baseUri, "StorageSpaceServices/GetStoragePools");

        public Uri GetStorageTiers => new Uri(_baseUri, "StorageSpaceServices/GetStorageTiers");

        /// <summary>
        /// GetVolumeStorageTiers, GetStorageTierSize, GetVirtualDisk, GetVolume and
        /// RemoveVirtualDisk each put the single name argument in one segment.
        /// </summary>
        public Uri GetVolumeStorageTiers(string name) => new Uri(_baseUri, "StorageSpaceServices/GetVolumeStorageTiers/" + PrepareParam(name) + "/");

        public Uri GetStorageTierSize(string name) => new Uri(_baseUri, "StorageSpaceServices/GetStorageTierSize/" + PrepareParam(name) + "/");

        public Uri GetVirtualDisk(string name) => new Uri(_baseUri, "StorageSpaceServices/GetVirtualDisk/" + PrepareParam(name) + "/");

        public Uri GetVolume(string name) => new Uri(_baseUri, "StorageSpaceServices/GetVolume/" + PrepareParam(name) + "/");

        public Uri GetClusterResources => new Uri(_baseUri, "StorageSpaceServices/GetClusterResources");

        public Uri CreateVolume => new Uri(_baseUri, "StorageSpaceServices/CreateVolume");

        public Uri RemoveVirtualDisk(string name) => new Uri(_baseUri, "StorageSpaceServices/RemoveVirtualDisk/" + PrepareParam(name) + "/");

        /// <summary>
        /// Segments follow argument order: RenameVolume("A", "B") yields
        /// StorageSpaceServices/RenameVolume/ + PrepareParam("A") + / + PrepareParam("B") + /.
        /// Swapping the arguments swaps the segments.
        /// </summary>
        public Uri RenameVolume(string name, string newName) => new Uri(_baseUri, "StorageSpaceServices/RenameVolume/" + PrepareParam(name) + "/" + PrepareParam(newName) + "/");

        /// <summary>
        /// The three segments are, in order, name, performanceSize and capacitySize. The long
        /// values pass through PrepareParam just as the strings do, so their text form in the path
        /// is whatever PrepareParam produces for a long.
        /// </summary>
        public Uri ResizeStorageTiers(string name, long performanceSize, long capacitySize) => new Uri(_baseUri, "StorageSpaceServices/ResizeStorageTiers/" + PrepareParam(name) + "/" + PrepareParam(performanceSize) + "/" + PrepareParam(capacitySize) + "/");

        /// <summary>
        /// Two segments: the disk name, then the size as formatted by PrepareParam.
        /// </summary>
        public Uri ResizeVirtualDisk(string name, long size) => new Uri(_baseUri, "StorageSpaceServices/ResizeVirtualDisk/" + PrepareParam(name) + "/" + PrepareParam(size) + "/");

        public Uri GetPerformanceInfo => new Uri(_baseUri, "StorageSpaceServices/GetPerformanceInfo");
        public Uri IsFileServer => new Uri(_baseUri, "StorageSpaceServices/IsFileServer");
        public Uri MoveResourceToFileServer => new Uri(_baseUri, "StorageSpaceServices/MoveResourceToFileServer");
        /// <summary>
        /// This yields the same Uri as FileOrDirectoryExist above, since both use the route
        /// StorageSpaceServices/FileOrDirectoryExists.
        /// </summary>
        public Uri FileOrDirectoryExists => new Uri(_baseUri, "StorageSpaceServices/FileOrDirectoryExists");

        /// <summary>
        /// The Api suffix is only in the property name. The route is ServerInfo/GetServerInfo.
        /// </summary>
        public Uri GetServerInfoApi => new Uri(_baseUri, "ServerInfo/GetServerInfo");

        /// <summary>
        /// The message travels as a path segment, so it is subject to the same splicing rule as the
        /// other path arguments. EchoBytes, by contrast, has no path argument.
        /// </summary>
        public Uri Echo(string message) => new Uri(_baseUri, "ServerInfo/Echo/" + PrepareParam(message) + "/");

        public Uri EchoBytes => new Uri(_baseUri, "ServerInfo/EchoBytes");

        public Uri UpgradeServerTo1p1 => new Uri(_baseUri, "ServerInfo/UpgradeServerTo1p1");

        /// <summary>
        /// Same shape as Echo; within this file, only the action segment differs.
        /// </summary>
        public Uri SecureEcho(string message) => new Uri(_baseUri, "ServerInfo/SecureEcho/" + PrepareParam(message) + "/");

        public Uri GetHealth => new Uri(_baseUri, "ServerInfo/GetHealth");

        public Uri ResetEncryptionKey => new Uri(_baseUri, "ServerInfo/ResetEncryptionKey");

        public Uri ResetServerConnectionInfos => new Uri(_baseUri, "ServerInfo/ResetServerConnectionInfos");

        public Uri SetServerBindings => new Uri(_baseUri, "ServerInfo/SetServerBindings");

        public Uri Touch => new Uri(_baseUri, "ServerInfo/Touch");

        /// <summary>
        /// The TimeSpan is handed to PrepareParam like every other argument, so its text in the
        /// path depends on how PrepareParam formats a TimeSpan.
        /// </summary>
        public Uri KeepAlive(TimeSpan keepAlive) => new Uri(_baseUri, "ServerInfo/KeepAlive/" + PrepareParam(keepAlive) + "/");

        /// <summary>
        /// Throughout the VirtualizationServer2016 block, when a vmId is present it is always the
        /// first argument segment.
        /// </summary>
        public Uri GetVirtualMachine(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/GetVirtualMachine/" + PrepareParam(vmId) + "/");

        public Uri GetVirtualMachineEx(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/GetVirtualMachineEx/" + PrepareParam(vmId) + "/");

        public Uri GetVirtualMachines => new Uri(_baseUri, "VirtualizationServer2016/GetVirtualMachines");

        /// <summary>
        /// There are two segments: vmId, then the ThumbnailSize value as formatted by PrepareParam.
        /// </summary>
        public Uri GetVirtualMachineThumbnailImage(string vmId, ThumbnailSize size) => new Uri(_baseUri, "VirtualizationServer2016/GetVirtualMachineThumbnailImage/" + PrepareParam(vmId) + "/" + PrepareParam(size) + "/");

        public Uri CreateVirtualMachine => new Uri(_baseUri, "VirtualizationServer2016/CreateVirtualMachine");

        public Uri SetVirtualNetwork => new Uri(_baseUri, "VirtualizationServer2016/SetVirtualNetwork");

        public Uri UpdateVirtualMachine => new Uri(_baseUri, "VirtualizationServer2016/UpdateVirtualMachine");

        /// <summary>
        /// The requested state is the second segment after vmId. ShutDownVirtualMachine below takes
        /// no path arguments at all.
        /// </summary>
        public Uri ChangeVirtualMachineState(string vmId, VirtualMachineRequestedState newState) => new Uri(_baseUri, "VirtualizationServer2016/ChangeVirtualMachineState/" + PrepareParam(vmId) + "/" + PrepareParam(newState) + "/");

        public Uri ShutDownVirtualMachine => new Uri(_baseUri, "VirtualizationServer2016/ShutDownVirtualMachine");

        public Uri GetVirtualMachineJobs(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/GetVirtualMachineJobs/" + PrepareParam(vmId) + "/");

        public Uri RenameVirtualMachine(string vmId, string name) => new Uri(_baseUri, "VirtualizationServer2016/RenameVirtualMachine/" + PrepareParam(vmId) + "/" + PrepareParam(name) + "/");

        public Uri DeleteVirtualMachine(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/DeleteVirtualMachine/" + PrepareParam(vmId) + "/");

        public Uri DeleteVirtualMachineEx(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/DeleteVirtualMachineEx/" + PrepareParam(vmId) + "/");

        public Uri ExportVirtualMachine => new Uri(_baseUri, "VirtualizationServer2016/ExportVirtualMachine");

        public Uri GetVirtualMachineSnapshots(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/GetVirtualMachineSnapshots/" + PrepareParam(vmId) + "/");

        public Uri GetSnapshot(string vmId, string snapshotId) => new Uri(_baseUri, "VirtualizationServer2016/GetSnapshot/" + PrepareParam(vmId) + "/" + PrepareParam(snapshotId) + "/");

        public Uri CreateSnapshot => new Uri(_baseUri, "VirtualizationServer2016/CreateSnapshot");

        /// <summary>
        /// There are three segments in argument order: vmId, snapshotId, then the new name.
        /// </summary>
        public Uri RenameSnapshot(string vmId, string snapshotId, string name) => new Uri(_baseUri, "VirtualizationServer2016/RenameSnapshot/" + PrepareParam(vmId) + "/" + PrepareParam(snapshotId) + "/" + PrepareParam(name) + "/");

        public Uri ApplySnapshot(string vmId, string snapshotId) => new Uri(_baseUri, "VirtualizationServer2016/ApplySnapshot/" + PrepareParam(vmId) + "/" + PrepareParam(snapshotId) + "/");

        public Uri DeleteSnapshot(string vmId, string snapshotId) => new Uri(_baseUri, "VirtualizationServer2016/DeleteSnapshot/" + PrepareParam(vmId) + "/" + PrepareParam(snapshotId) + "/");

        public Uri DeleteSnapshotSubtree(string vmId, string snapshotId) => new Uri(_baseUri, "VirtualizationServer2016/DeleteSnapshotSubtree/" + PrepareParam(vmId) + "/" + PrepareParam(snapshotId) + "/");

        /// <summary>
        /// The same vmId and snapshotId order as the other snapshot routes, with the ThumbnailSize
        /// segment last.
        /// </summary>
        public Uri GetSnapshotThumbnailImage(string vmId, string snapshotId, ThumbnailSize size) => new Uri(_baseUri, "VirtualizationServer2016/GetSnapshotThumbnailImage/" + PrepareParam(vmId) + "/" + PrepareParam(snapshotId) + "/" + PrepareParam(size) + "/");

        /// <summary>
        /// This is the only switch route with a path argument, and the argument is a computer name
        /// rather than a vmId.
        /// </summary>
        public Uri GetExternalSwitches(string computerName) => new Uri(_baseUri, "VirtualizationServer2016/GetExternalSwitches/" + PrepareParam(computerName) + "/");

        public Uri GetSwitches => new Uri(_baseUri, "VirtualizationServer2016/GetSwitches");

        public Uri SwitchExists => new Uri(_baseUri, "VirtualizationServer2016/SwitchExists");

        public Uri GetVmServer(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/GetVmServer/" + PrepareParam(vmId) + "/");

        public Uri CreateSwitch => new Uri(_baseUri, "VirtualizationServer2016/CreateSwitch");

        public Uri DeleteSwitch => new Uri(_baseUri, "VirtualizationServer2016/DeleteSwitch");

        public Uri GetInsertedDVD(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/GetInsertedDVD/" + PrepareParam(vmId) + "/");

        public Uri InsertDVD => new Uri(_baseUri, "VirtualizationServer2016/InsertDVD");

        public Uri EjectDVD(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/EjectDVD/" + PrepareParam(vmId) + "/");

        public Uri GetKVPItems(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/GetKVPItems/" + PrepareParam(vmId) + "/");

        public Uri GetStandardKVPItems(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/GetStandardKVPItems/" + PrepareParam(vmId) + "/");

        public Uri AddKVPItems => new Uri(_baseUri, "VirtualizationServer2016/AddKVPItems");

        public Uri RemoveKVPItems => new Uri(_baseUri, "VirtualizationServer2016/RemoveKVPItems");

        public Uri ModifyKVPItems => new Uri(_baseUri, "VirtualizationServer2016/ModifyKVPItems");

        public Uri GetVirtualHardDiskInfo => new Uri(_baseUri, "VirtualizationServer2016/GetVirtualHardDiskInfo");

        public Uri MountVirtualHardDisk => new Uri(_baseUri, "VirtualizationServer2016/MountVirtualHardDisk");

        public Uri UnmountVirtualHardDisk => new Uri(_baseUri, "VirtualizationServer2016/UnmountVirtualHardDisk");

        public Uri ExpandVirtualHardDisk => new Uri(_baseUri, "VirtualizationServer2016/ExpandVirtualHardDisk");

        public Uri SetCustomerSubnets => new Uri(_baseUri, "VirtualizationServer2016/SetCustomerSubnets");

        public Uri GetPortProfiles => new Uri(_baseUri, "VirtualizationServer2016/GetPortProfiles");

        public Uri GetVirtualNetworkSubnets => new Uri(_baseUri, "VirtualizationServer2016/GetVirtualNetworkSubnets");

        /// <summary>
        /// Unlike GetVirtualNetworkSubnets above, this variant carries the name as a path segment.
        /// </summary>
        public Uri GetVirtualNetworkSubnetsByName(string name) => new Uri(_baseUri, "VirtualizationServer2016/GetVirtualNetworkSubnetsByName/" + PrepareParam(name) + "/");

        public Uri ConnectToScmmServer => new Uri(_baseUri, "VirtualizationServer2016/ConnectToScmmServer");

        public Uri ConvertVirtualHardDisk => new Uri(_baseUri, "VirtualizationServer2016/ConvertVirtualHardDisk");

        public Uri DeleteRemoteFile => new Uri(_baseUri, "VirtualizationServer2016/DeleteRemoteFile");

        public Uri ExpandDiskVolume => new Uri(_baseUri, "VirtualizationServer2016/ExpandDiskVolume");

        public Uri ReadRemoteFile => new Uri(_baseUri, "VirtualizationServer2016/ReadRemoteFile");

        public Uri WriteRemoteFile => new Uri(_baseUri, "VirtualizationServer2016/WriteRemoteFile");

        /// <summary>
        /// Job routes are keyed by jobId instead of vmId. ChangeJobState below appends the
        /// requested state as a second segment.
        /// </summary>
        public Uri GetJob(string jobId) => new Uri(_baseUri, "VirtualizationServer2016/GetJob/" + PrepareParam(jobId) + "/");

        /// <summary>
        /// There are two segments: vmId, then the PerformanceMetricCounter value as formatted by
        /// PrepareParam.
        /// </summary>
        public Uri GetPerformanceMetrics(string vmId, PerformanceMetricCounter counter) => new Uri(_baseUri, "VirtualizationServer2016/GetPerformanceMetrics/" + PrepareParam(vmId) + "/" + PrepareParam(counter) + "/");

        public Uri GetScvmmTemplates => new Uri(_baseUri, "VirtualizationServer2016/GetScvmmTemplates");

        /// <summary>
        /// This resolves to VirtualizationServer2016/GetServers. The plain GetServers property
        /// points to StatisticsServer instead.
        /// </summary>
        public Uri GetServersVirtualizationServer2016 => new Uri(_baseUri, "VirtualizationServer2016/GetServers");

        public Uri GetAllJobs => new Uri(_baseUri, "VirtualizationServer2016/GetAllJobs");

        public Uri ChangeJobState(string jobId, ConcreteJobRequestedState newState) => new Uri(_baseUri, "VirtualizationServer2016/ChangeJobState/" + PrepareParam(jobId) + "/" + PrepareParam(newState) + "/");

        public Uri GetProcessorCoresNumber => new Uri(_baseUri, "VirtualizationServer2016/GetProcessorCoresNumber");

        public Uri GetCertificates => new Uri(_baseUri, "VirtualizationServer2016/GetCertificates");

        public Uri SetReplicaServer => new Uri(_baseUri, "VirtualizationServer2016/SetReplicaServer");

        public Uri UnsetReplicaServer => new Uri(_baseUri, "VirtualizationServer2016/UnsetReplicaServer");

        public Uri GetReplicaServer => new Uri(_baseUri, "VirtualizationServer2016/GetReplicaServer");

        public Uri EnableVmReplication => new Uri(_baseUri, "VirtualizationServer2016/EnableVmReplication");

        public Uri SetVmReplication => new Uri(_baseUri, "VirtualizationServer2016/SetVmReplication");

        public Uri TestReplicationServer => new Uri(_baseUri, "VirtualizationServer2016/TestReplicationServer");

        /// <summary>
        /// The replication routes keyed by a single VM (StartInitialReplication through
        /// ResumeReplication) take vmId as their only segment. The replica-server and Enable/Set
        /// routes above take none.
        /// </summary>
        public Uri StartInitialReplication(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/StartInitialReplication/" + PrepareParam(vmId) + "/");

        public Uri GetReplication(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/GetReplication/" + PrepareParam(vmId) + "/");

        public Uri DisableVmReplication(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/DisableVmReplication/" + PrepareParam(vmId) + "/");

        public Uri GetReplicationInfo(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/GetReplicationInfo/" + PrepareParam(vmId) + "/");

        public Uri PauseReplication(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/PauseReplication/" + PrepareParam(vmId) + "/");

        public Uri ResumeReplication(string vmId) => new Uri(_baseUri, "VirtualizationServer2016/ResumeReplication/" + PrepareParam(vmId) + "/");

        public Uri GetAvailabilitySets => new Uri(_baseUri, "VirtualizationServer2016/GetAvailabilitySets");

        public Uri SetAvailabilitySet => new Uri(_baseUri, "VirtualizationServer2016/SetAvailabilitySet");

        /// <summary>
        /// The availability-set routes take no path arguments, including the per-VM variant
        /// GetVmAvailabilitySets.
        /// </summary>
        public Uri GetVmAvailabilitySets => new Uri(_baseUri, "VirtualizationServer2016/GetVmAvailabilitySets");

        /// <summary>
        /// The Belnetia routes follow the same rule: siteId is a path segment, and the other actions
        /// take no path arguments.
        /// </summary>
        public Uri TestSettings => new Uri(_baseUri, "Belnetia/TestSettings");

        public Uri GetGSMSite(string siteId) => new Uri(_baseUri, "Belnetia/GetGSMSite/" + PrepareParam(siteId) + "/");

        public Uri GetGSMSites => new Uri(_baseUri, "Belnetia/GetGSMSites");

        /// <summary>
        /// GetGSMSite and GetGSMSiteAdmins differ only in the action segment. For the same siteId,
        /// both carry identical argument text.
        /// </summary>
        public Uri GetGSMSiteAdmins(string siteId) => new Uri(_baseUri, "Belnetia/GetGSMSiteAdmins/" + PrepareParam(siteId) + "/");

        public Uri ChangeSiteAdminAccessLevel => new Uri(_baseUri, "Belnetia/ChangeSiteAdminAccessLevel");

        public Uri CreateGSMSite => new Uri(_baseUri, "Belnetia/CreateGSMSite");

        public Uri EditGSMSite => new Uri(_baseUri, "Belnetia/EditGSMSite");

        public Uri DeactivateGSMSite(string siteId) => new Uri(_baseUri, "Belnetia/DeactivateGSMSite/" + PrepareParam(siteId) + "/");

        /// <summary>
        /// This is the last route in the class, and it takes no path argument, like the other
        /// parameterless Belnetia actions.
        /// </summary>
        public Uri GetAgentsList => new Uri(_baseUri, "Belnetia/GetAgentsList");
    }
}
