using TalleRex.Base.Access;
using TalleRex.Base.Extensions;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Virtualization;
using TalleRex.EnterpriseServer.DataBase;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Virtualization;
using TalleRex.Providers.Virtualization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user before its Access attribute is checked. The route
    /// template builds each URL from the controller name and the method name, so renaming a method
    /// changes its public address. Every action is marked HttpPost, so none of them answers a GET.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize]
	[Microsoft.AspNetCore.Mvc.Route("[controller]/[action]")]
    public class esVirtualizationServerController : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        private readonly Code.Virtualization.IVirtualizationServerController _virtualizationServerController;

        public esVirtualizationServerController(Code.Virtualization.IVirtualizationServerController virtualizationServerController)
        {
            // Every action forwards to this injected inner controller. This class adds only
            // routing, access attributes, fixed flags and the settings masking.
            _virtualizationServerController = virtualizationServerController;
        }

        /// <summary>
        /// Returns storage external network general details
        /// </summary>
        /// <param name="packageId">The package ID</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public NetworkAdapterDetails GetExternalNetworkDetails([PackageId] int packageId)
        {
            return _virtualizationServerController.GetExternalNetworkDetails(packageId);
        }

        /// <summary>
        /// Imports virtual machine from external source having all required info
        /// </summary>
        /// <param name="packageId">the package ID to which virtual machine belongs</param>
        /// <param name="serviceId"></param>
        /// <param name="vmId"></param>
        /// <param name="osTemplateFile">OS template</param>
        /// <param name="adminPassword"></param>
        /// <param name="startShutdownAllowed"></param>
        /// <param name="pauseResumeAllowed"></param>
        /// <param name="rebootAllowed"></param>
        /// <param name="resetAllowed"></param>
        /// <param name="reinstallAllowed"></param>
        /// <param name="externalNicMacAddress"></param>
        /// <param name="externalAddresses"></param>
        /// <param name="managementNicMacAddress"></param>
        /// <param name="managementAddress"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.BundleAdmin)]
        public IntResult ImportVirtualMachine([PackageId] int packageId, int serviceId, string vmId, string osTemplateFile, string adminPassword,
            bool startShutdownAllowed, bool pauseResumeAllowed, bool rebootAllowed, bool resetAllowed, bool reinstallAllowed,
            string externalNicMacAddress, int[] externalAddresses, string managementNicMacAddress, int managementAddress)
        {
            // Arguments are passed on by position. Five bools in a row and several adjacent
            // strings make a silent swap easy, such as rebootAllowed with resetAllowed or the two
            // MAC address strings. Keep this list in the same order as the parameters.
            return _virtualizationServerController.ImportVirtualMachine(packageId, serviceId, vmId, osTemplateFile, adminPassword,
            startShutdownAllowed, pauseResumeAllowed, rebootAllowed, resetAllowed, reinstallAllowed,
            externalNicMacAddress, externalAddresses, managementNicMacAddress, managementAddress);
        }

        /// <summary>
        /// Updates virtual machine configuration
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="cpuCores"></param>
        /// <param name="ramMB"></param>
        /// <param name="hddGB"></param>
        /// <param name="hddIOPSmin"></param>
        /// <param name="hddIOPSmax"></param>
        /// <param name="snapshots"></param>
        /// <param name="dvdInstalled"></param>
        /// <param name="bootFromCD"></param>
        /// <param name="numLock"></param>
        /// <param name="otherSettings"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject UpdateVirtualMachineConfiguration([OrgItemId] int itemId, int cpuCores,
            int ramMB, int hddGB, int hddIOPSmin, int hddIOPSmax, int snapshots, bool dvdInstalled,
            bool bootFromCD, bool numLock, VirtualMachine otherSettings)
        {
            // The same positional risk applies here. hddIOPSmin and hddIOPSmax sit among six ints
            // in a row, and three bools follow, so a swap compiles without warning.
            return _virtualizationServerController.UpdateVirtualMachineConfiguration(itemId, cpuCores, ramMB, hddGB, hddIOPSmin,
                hddIOPSmax, snapshots, dvdInstalled, bootFromCD, numLock, otherSettings);
        }

        /// <summary>
        /// Gets external switches list
        /// </summary>
        /// <param name="serviceId">service id</param>
        /// <param name="computerName">hyper-v computer name</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public VirtualSwitch[] GetExternalSwitches(int serviceId, string computerName)
        {
            // No parameter carries [PackageId] or [OrgItemId], so the Access check is set to the
            // caller's own context. Every action below that takes only a serviceId uses the same
            // pairing.
            return _virtualizationServerController.GetExternalSwitches(serviceId, computerName);
        }

        /// <summary>
        /// Returns performance metrics
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="vmId"></param>
        /// <param name="counter"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public PerformanceMetric[] GetPerformanceMetrics([OrgItemId] int itemId, string vmId, PerformanceMetricCounter counter)
        {
            return _virtualizationServerController.GetPerformanceMetrics(itemId, vmId, counter);
        }

        /// <summary>
        /// Returns services which supports storage
        /// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public ServiceInfo[] GetStorageSupportedServices()
        {
            return _virtualizationServerController.GetStorageSupportedServices();
        }

        /// <summary>
        /// Returns SCVMM templates available for the specified hosting package
        /// </summary>
        /// <param name="packageId">the package ID</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public ScvmmVmTemplate[] GetScVmmTemplates([PackageId] int packageId)
        {
            return _virtualizationServerController.GetScVmmTemplates(packageId);
        }

        /// <summary>
        /// Returns SCVMM templates available for the specified service
        /// </summary>
        /// <param name="serviceId">the service id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public ScvmmVmTemplate[] GetScVmmTemplatesByServiceId(int serviceId)
        {
            return _virtualizationServerController.GetScVmmTemplatesByServiceId(serviceId);
        }

        /// <summary>
        /// Returns service settings for appliad storage service by package id and group name
        /// </summary>
        /// <param name="packageId">the package ID to which virtual machine belongs</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public List<KeyValue> GetServiceSettingsByPackageId([PackageId] int packageId)
        {
            var result = _virtualizationServerController.GetServiceSettingsByPackageId(packageId);
            // Settings go through ServiceSettingSecretNames.Mask before they leave the API. This
            // action is open to User-level callers and the AI assistant, so returning the raw
            // result would skip that masking step. A null result stays null instead of becoming an
            // empty list, so clients must handle both.
            return result == null ? null : ServiceSettingSecretNames.Mask(result).ToList();
        }

        /// <summary>
        /// Returns service settings for appliad storage service by package id and group name
        /// </summary>
        /// <param name="serviceId">the serlvice id for which virtual machine belongs</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public List<KeyValue> GetServiceSettingsByServiceId(int serviceId)
        {
            var result = _virtualizationServerController.GetServiceSettingsByServiceId(serviceId);
            // This follows the same rule as the package-based overload: the list is masked before
            // it is returned, and a null result comes back as null rather than an empty list.
            return result == null ? null : ServiceSettingSecretNames.Mask(result).ToList();
        }

        /// <summary>
        /// Returns the list of Hyper-V server host names available for the specified hosting package
        /// </summary>
        /// <param name="packageId">the package ID to which virtual machine belongs</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed("Virtualization (VPS) hosts — Returns the Hyper-V server host names available for the specified hosting package.")]
		public string[] GetServers([PackageId] int packageId)
        {
            return _virtualizationServerController.GetServers(packageId);
        }

        /// <summary>
        /// Returns the Hyper-V server hostname where the virtual machine exists
        /// </summary>
        /// <param name="packageId">the package ID to which virtual machine belongs</param>
        /// <param name="vmId">Hyper-V virtual machine GUID</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public string GetVmServer([PackageId] int packageId, string vmId)
        {
            return _virtualizationServerController.GetVmServer(packageId, vmId);
        }

        /// <summary>
        /// Returns the list of virtual machines available for the specified space
        /// </summary>
        /// <param name="packageId">the package ID to which virtual machine belongs</param>
        /// <param name="filterColumn">Filter column</param>
        /// <param name="filterValue">Filter value</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">First row number</param>
        /// <param name="maximumRows">Maximum number or rows to retrieve</param>
        /// <param name="recursive">Returns resusrive containers</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VirtualMachineMetaItemsPaged GetVirtualMachines([PackageId] int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
        {
            // startRow and maximumRows are passed on untouched. This layer checks neither bounds
            // nor sign, so zero or negative values reach the inner controller.
            return _virtualizationServerController.GetVirtualMachines(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive);
        }

        /// <summary>
        /// Returns list of virtual machines within specified service
        /// </summary>
        /// <param name="serviceId">service id to which virtual machine belongs</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public VirtualMachine[] GetVirtualMachinesByServiceId(int serviceId)
        {
            return _virtualizationServerController.GetVirtualMachinesByServiceId(serviceId);
        }

        /// <summary>
        /// Returns list of virtual machines within specified service
        /// </summary>
        /// <param name="serviceId">space item id to which virtual machine belongs</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public VirtualMachineMetaItem[] GetVirtualMachinesBySpaceId(int serviceId)
        {
            return _virtualizationServerController.GetVirtualMachinesBySpaceId(serviceId);
        }

        /// <summary>
        /// Returns virtual machine general info
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VirtualMachine GetVirtualMachineItem([OrgItemId] int itemId)
        {
            // The public action is named GetVirtualMachineItem, while the inner call is
            // GetVirtualMachineByItemId, so searching by one name will not find the other.
            return _virtualizationServerController.GetVirtualMachineByItemId(itemId);
        }

		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
        public string EvaluateVirtualMachineTemplate([OrgItemId] int itemId, string template)
        {
            // Both flags are fixed to false on this route, so callers cannot set them. Only the
            // item id and the template text come from the request.
            return _virtualizationServerController.EvaluateVirtualMachineTemplate(itemId, false, false, template);
        }

        /// <summary>
        /// Returns portion of package IP addresses
        /// </summary>
        /// <param name="packageId">the package ID to which virtual machine belongs</param>
        /// <param name="filterColumn">Filter column</param>
        /// <param name="filterValue">Filter value</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">First row number</param>
        /// <param name="maximumRows">Maximum number or rows to retrieve</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public PrivateIPAddressesPaged GetPackagePrivateIPAddressesPaged([PackageId] int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // The paging and filter values are passed on untouched, with no bounds check in this
            // layer.
            return _virtualizationServerController.GetPackagePrivateIPAddressesPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Returns list of package IP addresses
        /// </summary>
        /// <param name="packageId">the package ID </param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public List<PrivateIPAddress> GetPackagePrivateIPAddresses([PackageId] int packageId)
        {
            return _virtualizationServerController.GetPackagePrivateIPAddresses(packageId);
        }

        /// <summary>
        /// Returns storage private network general details
        /// </summary>
        /// <param name="packageId">The package ID</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public NetworkAdapterDetails GetPrivateNetworkDetails([PackageId] int packageId)
        {
            return _virtualizationServerController.GetPrivateNetworkDetails(packageId);
        }

        /// <summary>
        /// Returns space user permissions
        /// </summary>
        /// <param name="packageId">the package ID</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public List<VirtualMachinePermission> GetSpaceUserPermissions([PackageId] int packageId)
        {
            return _virtualizationServerController.GetSpaceUserPermissions(packageId);
        }

        /// <summary>
        /// Updates space permissions for users
        /// </summary>
        /// <param name="packageId">the package ID</param>
        ///  <param name="permissions">permissions for users</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public int UpdateSpaceUserPermissions([PackageId] int packageId, VirtualMachinePermission[] permissions)
        {
            return _virtualizationServerController.UpdateSpaceUserPermissions(packageId, permissions);
        }

        /// <summary>
        /// Retrieves space audit log.
        /// </summary>
        /// <param name="packageId">the package ID</param>
        /// <param name="startPeriod">Start period</param>
        /// <param name="endPeriod">End period</param>
        /// <param name="severity">Severity</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">First row number</param>
        /// <param name="maximumRows">Maximum number or rows to retrieve</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public List<LogRecord> GetSpaceAuditLog([PackageId] int packageId, DateTime startPeriod, DateTime endPeriod, int severity, string sortColumn, int startRow, int maximumRows)
        {
            // The period bounds, severity and paging values are not checked here. An end before
            // the start, or a negative row count, reaches the inner controller as given.
            return _virtualizationServerController.GetSpaceAuditLog(packageId, startPeriod, endPeriod, severity, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Retrieves virtual machine audit log.
        /// </summary>
        /// <param name="itemId">the item ID</param>
        /// <param name="startPeriod">Start period</param>
        /// <param name="endPeriod">End period</param>
        /// <param name="severity">Severity</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">First row number</param>
        /// <param name="maximumRows">Maximum number or rows to retrieve</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public List<LogRecord> GetVirtualMachineAuditLog([OrgItemId] int itemId, DateTime startPeriod, DateTime endPeriod, int severity, string sortColumn, int startRow, int maximumRows)
        {
            // The same applies here as for the space audit log: the dates, severity and paging
            // values are passed on unchecked.
            return _virtualizationServerController.GetVirtualMachineAuditLog(itemId, startPeriod, endPeriod, severity, sortColumn, startRow, maximumRows);
        }
        #region Create VM

        /// <summary>
        /// Returns Operating system templates available for the specified hosting package
        /// </summary>
        /// <param name="packageId">the package ID to which virtual machine belongs</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public LibraryItem[] GetOperatingSystemTemplates([PackageId] int packageId)
        {
            return _virtualizationServerController.GetOperatingSystemTemplates(packageId);
        }

        /// <summary>
        /// Returns Operating system templates available for the specified hosting package
        /// </summary>
        /// <param name="serviceId">the service id to which virtual machine belongs</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public LibraryItem[] GetOperatingSystemTemplatesByServiceId(int serviceId)
        {
            return _virtualizationServerController.GetOperatingSystemTemplatesByServiceId(serviceId);
        }

        /// <summary>
        /// Gets maximum cpu core number that can be applied for Hyper-V server
        /// </summary>
        /// <param name="packageId">the package ID to which virtual machine belongs</param>
        /// <param name="server">Server name</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public int GetMaximumCpuCoresNumber([PackageId] int packageId, string server)
        {
            return _virtualizationServerController.GetMaximumCpuCoresNumber(packageId, server);
        }

        /// <summary>
        /// Gets virtual machine default export path
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public string GetDefaultExportPath([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetDefaultExportPath(itemId);
        }

        /// <summary>
        /// Gets OS template disk size
        /// </summary>
        /// <param name="packageId">the package ID to which virtual machine belongs</param>
        /// <param name="server">Server name</param>
        /// <param name="osTemplateFile">OS template disk file</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public IntResult GetOperatingSystemTemplateDiskSize([PackageId] int packageId, string server, string osTemplateFile)
        {
            return _virtualizationServerController.GetOperatingSystemTemplateDiskSize(packageId, server, osTemplateFile);
        }

        /// <summary>
        /// Creates virtual machine using predefined configuration
        /// </summary>
        /// <param name="packageId">the package ID to which virtual machine belongs</param>
        /// <param name="server">Server name</param>
        /// <param name="hostname">Hostname</param>
        /// <param name="osTemplate">OS template</param>
        /// <param name="password">Password</param>
        /// <param name="summaryLetterEmail">Summary letter email</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.BundleAdmin)]
        public IntResult CreateDefaultVirtualMachine([PackageId] int packageId, string server, string hostname,
            string osTemplate, string password, string summaryLetterEmail)
        {
            return _virtualizationServerController.CreateDefaultVirtualMachine(packageId, server, hostname, osTemplate, password, summaryLetterEmail);
        }

        /// <summary>
        /// Creates virtual machine
        /// </summary>
        /// <param name="packageId">the package ID</param>
        /// <param name="server">Server name</param>
        /// <param name="hostname">Hostname</param>
        /// <param name="osTemplateFile">OS template</param>
        /// <param name="password">Password</param>
        /// <param name="summaryLetterEmail">Summary letter email</param>
        /// <param name="cpuCores">Virtual machine CPU cores number</param>
        /// <param name="ramMB">RAM, MB</param>
        /// <param name="hddGB">HDD, GB</param>
        /// <param name="hddIOPSmin">HDD IOPs Minimum</param>
        /// <param name="hddIOPSmax">HDD IOPs Maximum</param>
        /// <param name="snapshots">Number of snapshots</param>
        /// <param name="dvdInstalled">Indicates that DVD drive has ISO disk inserted.</param>
        /// <param name="bootFromCD"></param>
        /// <param name="numLock"></param>
        /// <param name="externalAddressesNumber">Number of external IP addresses</param>
        /// <param name="randomExternalAddresses">Indicates that random IP addresses shoud be assigned</param>
        /// <param name="externalAddresses">List of external IP addresses in specified order to assign them to the virtual machine.</param>
        /// <param name="privateAddressesNumber">Number of private IP addresses</param>
        /// <param name="randomPrivateAddresses">Indicates that random IP addresses shoud be assigned</param>
        /// <param name="privateAddresses">List of private IP addresses in specified order to assign them to the virtual machine.</param>
        /// <param name="skipAddManagementNetwork">Skip management network</param>
        /// <param name="otherSettings">Other settings</param>
        /// <param name="availabilitySets"></param>
        /// <param name="scvmmTemplateId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.BundleAdmin)]
        public IntResult CreateVirtualMachine([PackageId] int packageId, string server, string hostname,
            string osTemplateFile, string password, string summaryLetterEmail, int cpuCores, int ramMB, int hddGB,
            int hddIOPSmin, int hddIOPSmax, int snapshots, bool dvdInstalled, bool bootFromCD, bool numLock,
            int externalAddressesNumber, bool randomExternalAddresses, int[] externalAddresses,
            int privateAddressesNumber, bool randomPrivateAddresses, string[] privateAddresses,
            bool skipAddManagementNetwork, VirtualMachine otherSettings,
            string[] availabilitySets, string scvmmTemplateId)
        {
            // Twenty-five arguments are passed on by position, and neighbours often share a type:
            // five strings from server to summaryLetterEmail, six ints from cpuCores to snapshots,
            // then three bools. A swapped pair still compiles, so this list must stay in exactly
            // the inner method's parameter order.
            return _virtualizationServerController.CreateVirtualMachine(packageId, server, hostname, osTemplateFile, password, summaryLetterEmail,
                cpuCores, ramMB, hddGB, hddIOPSmin, hddIOPSmax, snapshots, dvdInstalled, bootFromCD, numLock, externalAddressesNumber, randomExternalAddresses, externalAddresses,
                privateAddressesNumber, randomPrivateAddresses, privateAddresses, skipAddManagementNetwork, otherSettings, availabilitySets, scvmmTemplateId);
        }

        #endregion

        #region Virtual Machine Management

        /// <summary>
        /// Gets virtual machine thumbnail picture
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="size"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
        public byte[] GetVirtualMachineThumbnail([OrgItemId] int itemId, ThumbnailSize size)
        {
            // The thumbnail comes back as raw image bytes. This action and GetSnapshotThumbnail
            // are not marked AiExposed, while the detail reads around them are.
            return _virtualizationServerController.GetVirtualMachineThumbnail(itemId, size);
        }

        /// <summary>
        /// Gets virtual machine general details
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VirtualMachine GetVirtualMachineGeneralDetails([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetVirtualMachineGeneralDetails(itemId);
        }

        /// <summary>
        /// Gets virtual machine general details with server and cluster details
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="dispatchedServerName"></param>
        /// <param name="dispatchedClusterName"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VirtualMachine GetVirtualMachineWithServerAndClusterName([OrgItemId] int itemId, string dispatchedServerName, string dispatchedClusterName)
        {
            // This uses the same inner method as GetVirtualMachineGeneralDetails, through the
            // overload that also takes server and cluster names. Both names are passed on
            // unchanged, including null.
            return _virtualizationServerController.GetVirtualMachineGeneralDetails(itemId, dispatchedServerName, dispatchedClusterName);
        }

        /// <summary>
        /// Gets virtual machine networking details
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VirtualMachineNetworkAdapter[] GetVirtualMachineNetworkingDetails([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetVirtualMachineNetworkingDetails(itemId);
        }

        /// <summary>
        /// Gets virtual machine extended info
        /// </summary>
        /// <param name="serviceId">Service id to which VM belongs</param>
        /// <param name="vmId">Hyper-V Virtual Machine GUID</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public VirtualMachine GetVirtualMachineExtendedInfo(int serviceId, string vmId)
        {
            return _virtualizationServerController.GetVirtualMachineExtendedInfo(serviceId, vmId);
        }

        /// <summary>
        /// Cancels VPS job
        /// </summary>
        /// <returns>integer o indicate wether jobhas been canceled</returns>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin, AccountTypes = PeerPermContext.Caller)]
        public int CancelVirtualMachineJob(string jobId)
        {
            // The job is identified by jobId alone, with no item or package id. The check
            // therefore runs in the caller's context at AccountAdmin level.
            return _virtualizationServerController.CancelVirtualMachineJob(jobId);
        }

        /// <summary>
        /// Updates virtual machine hostname
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="hostname"></param>
        /// <param name="updateNetBIOS"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject UpdateVirtualMachineHostName([OrgItemId] int itemId, string hostname, bool updateNetBIOS)
        {
            return _virtualizationServerController.UpdateVirtualMachineHostName(itemId, hostname, updateNetBIOS);
        }

        /// <summary>
        /// Changes virtual machine state
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="state"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public ResultObject ChangeVirtualMachineState([OrgItemId] int itemId, VirtualMachineRequestedState state)
        {
            // The route is named ChangeVirtualMachineState, but it calls the External variant of
            // the inner method. Keep that pairing if the call is rewired.
            return _virtualizationServerController.ChangeVirtualMachineStateExternal(itemId, state);
        }

        /// <summary>
        /// Gets virtual machine jobs
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public List<ConcreteJob> GetVirtualMachineJobs([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetVirtualMachineJobs(itemId);
        }

        /// <summary>
        /// Updates MAC address of the virtual machine network adapter
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="adapter"></param>
        /// <param name="mac"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public void UpdateMacAddress([OrgItemId]int itemId, string adapter, string mac)
        {
            // Nothing is returned, so the client gets no result object. An exception from the
            // inner call is the only way a failure reaches it.
            _virtualizationServerController.UpdateMacAddress(itemId, adapter, mac);
        }

        /// <summary>
        /// Changes Administrator password for the specified virtual machine
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="password"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject ChangeAdministratorPassword([OrgItemId] int itemId, string password)
        {
            return _virtualizationServerController.ChangeAdministratorPassword(itemId, password);
        }

        /// <summary>
        /// Gets virtual machine configuration details
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VirtualMachine GetVirtualMachineConfigurationDetails([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetVirtualMachineConfigurationDetails(itemId);
        }

        /// <summary>
        /// Gets inserted DVD disk location
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public LibraryItem GetInsertedDvdDisk([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetInsertedDvdDisk(itemId);
        }

        /// <summary>
        /// Gets library disks
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public LibraryItem[] GetLibraryDisks([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetLibraryDisks(itemId);
        }

        /// <summary>
        /// Returns services which supports extended dvd
        /// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public ServiceInfo[] GetServicesWithExtendedDvdSupport()
        {
            return _virtualizationServerController.GetServicesWithExtendedDvdSupport();
        }

        /// <summary>
        /// Returns all VPS services
        /// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public List<ServiceInfo> GetAllVPSServices()
        {
            return _virtualizationServerController.GetAllVPSServices();
        }

        /// <summary>
        /// Gets library disks
        /// </summary>
        /// <param name="serviceId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public LibraryItem[] GetLibraryDisksForPolicyEditor(int serviceId)
        {
            return _virtualizationServerController.GetLibraryDisksForPolicyEditor(serviceId);
        }

        /// <summary>
        /// Inserts DVD disk
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="isoPath"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject InsertDvdDisk([OrgItemId] int itemId, string isoPath)
        {
            return _virtualizationServerController.InsertDvdDisk(itemId, isoPath);
        }

        /// <summary>
        /// Ejects DVD disk
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject EjectDvdDisk([OrgItemId] int itemId)
        {
            return _virtualizationServerController.EjectDvdDisk(itemId);
        }

        /// <summary>
        /// Gets virtual machine snapshots
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VirtualMachineSnapshot[] GetVirtualMachineSnapshots([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetVirtualMachineSnapshots(itemId);
        }

        /// <summary>
        /// Gets virtual machine snapshot info
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="snaphostId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VirtualMachineSnapshot GetSnapshot([OrgItemId] int itemId, string snaphostId)
        {
            return _virtualizationServerController.GetSnapshot(itemId, snaphostId);
        }

        /// <summary>
        /// Creates snapshot
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.BundleAdmin)]
        public ResultObject CreateSnapshot([OrgItemId] int itemId)
        {
            return _virtualizationServerController.CreateSnapshot(itemId);
        }

        /// <summary>
        /// Applies snapshot
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="snapshotId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject ApplySnapshot([OrgItemId] int itemId, string snapshotId)
        {
            return _virtualizationServerController.ApplySnapshot(itemId, snapshotId);
        }

        /// <summary>
        /// Renames snapshot
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="snapshotId"></param>
        /// <param name="newName"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject RenameSnapshot([OrgItemId] int itemId, string snapshotId, string newName)
        {
            return _virtualizationServerController.RenameSnapshot(itemId, snapshotId, newName);
        }

        /// <summary>
        /// Deletes snapshot
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="snapshotId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject DeleteSnapshot([OrgItemId] int itemId, string snapshotId)
        {
            return _virtualizationServerController.DeleteSnapshot(itemId, snapshotId);
        }

        /// <summary>
        /// Deletes snapshot subtree
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="snapshotId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject DeleteSnapshotSubtree([OrgItemId] int itemId, string snapshotId)
        {
            return _virtualizationServerController.DeleteSnapshotSubtree(itemId, snapshotId);
        }

        /// <summary>
        /// Gets snapshot thumbnail
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="snapshotId"></param>
        /// <param name="size"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		public byte[] GetSnapshotThumbnail([OrgItemId] int itemId, string snapshotId, ThumbnailSize size)
        {
            return _virtualizationServerController.GetSnapshotThumbnail(itemId, snapshotId, size);
        }

        /// <summary>
        /// Returns external network adapter details
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public NetworkAdapterDetails GetExternalNetworkAdapterDetails([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetExternalNetworkAdapterDetails(itemId);
        }

        /// <summary>
        /// Assigns external IP addresses to the VM
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="selectRandom"></param>
        /// <param name="addressesNumber"></param>
        /// <param name="addressId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.BundleAdmin)]
		public ResultObject AddVirtualMachineExternalIPAddresses([OrgItemId] int itemId, bool selectRandom, int addressesNumber, int[] addressId)
        {
            // The trailing argument is always true from this route, so a caller cannot turn it
            // off. selectRandom, addressesNumber and addressId all reach the inner controller
            // unchanged, and the inner controller decides which of them it uses.
            return _virtualizationServerController.AddVirtualMachineExternalIPAddresses(itemId, selectRandom, addressesNumber, addressId, true);
        }

        /// <summary>
        /// Sets primary external IP address
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="addressId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject SetVirtualMachinePrimaryExternalIPAddress([OrgItemId] int itemId, int addressId)
        {
            // The trailing true is fixed here, as in the other address actions.
            return _virtualizationServerController.SetVirtualMachinePrimaryExternalIPAddress(itemId, addressId, true);
        }

        /// <summary>
        /// Deletes external IP addresses
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="addressId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject DeleteVirtualMachineExternalIPAddresses([OrgItemId] int itemId, int[] addressId)
        {
            // The trailing true is fixed here. The addressId array is passed on as received,
            // including when it is null or empty.
            return _virtualizationServerController.DeleteVirtualMachineExternalIPAddresses(itemId, addressId, true);
        }

        /// <summary>
        /// Returns private network adapter details
        /// </summary>
        /// <param name="itemId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public NetworkAdapterDetails GetPrivateNetworkAdapterDetails([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetPrivateNetworkAdapterDetails(itemId);
        }

        /// <summary>
        /// Assigns private IP addresses to the VM
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="selectRandom"></param>
        /// <param name="addressesNumber"></param>
        /// <param name="addresses"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.BundleAdmin)]
		public ResultObject AddVirtualMachinePrivateIPAddresses([OrgItemId] int itemId, bool selectRandom, int addressesNumber, string[] addresses)
        {
            // The trailing true is fixed here. Private addresses arrive as strings, while external
            // ones arrive as integer ids.
            return _virtualizationServerController.AddVirtualMachinePrivateIPAddresses(itemId, selectRandom, addressesNumber, addresses, true);
        }

        /// <summary>
        /// Sets primary private IP address
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="addressId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public ResultObject SetVirtualMachinePrimaryPrivateIPAddress([OrgItemId] int itemId, int addressId)
        {
            // The trailing true is fixed here, as in SetVirtualMachinePrimaryExternalIPAddress.
            return _virtualizationServerController.SetVirtualMachinePrimaryPrivateIPAddress(itemId, addressId, true);
        }

        /// <summary>
        /// Deletes private IP addresses
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="addressId"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public ResultObject DeleteVirtualMachinePrivateIPAddresses([OrgItemId] int itemId, int[] addressId)
        {
            // The trailing true is fixed here. Deletion takes integer ids, even though adding
            // private addresses takes strings.
            return _virtualizationServerController.DeleteVirtualMachinePrivateIPAddresses(itemId, addressId, true);
        }

        /// <summary>
        /// Gets user permissions of the virtual machine
        /// </summary>
        /// <param name="itemId">The item ID</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public List<VirtualMachinePermission> GetVirtualMachinePermissions([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetVirtualMachinePermissions(itemId);
        }

        /// <summary>
        /// Sets user permissions of the virtual machine.
        /// </summary>
        /// <param name="itemId">The item ID</param>
        /// <param name="permissions">Permissions for users</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public int UpdateVirtualMachineUserPermissions([OrgItemId] int itemId, VirtualMachinePermission[] permissions)
        {
            return _virtualizationServerController.UpdateVirtualMachineUserPermissions(itemId, permissions);
        }

        /// <summary>
        /// Deletes virtual machine
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="saveFiles"></param>
        /// <param name="exportVps"></param>
        /// <param name="exportPath"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.Delete)]
		public ResultObject DeleteVirtualMachine([OrgItemId] int itemId, bool saveFiles, bool exportVps, string exportPath)
        {
            // This action is guarded by the Delete access type rather than AccountAdmin.
            // saveFiles, exportVps and exportPath are passed on unchanged.
            return _virtualizationServerController.DeleteVirtualMachine(itemId, saveFiles, exportVps, exportPath);
        }

        /// <summary>
        /// Reinstalls VPS
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="adminPassword"></param>
        /// <param name="preserveVirtualDiskFiles"></param>
        /// <param name="saveVirtualDisk"></param>
        /// <param name="exportVps"></param>
        /// <param name="exportPath"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
        public int ReinstallVirtualMachine([OrgItemId] int itemId, string adminPassword, bool preserveVirtualDiskFiles,
            bool saveVirtualDisk, bool exportVps, string exportPath)
        {
            // This returns a plain int rather than a ResultObject, unlike most of the other VM
            // actions here.
            return _virtualizationServerController.ReinstallVirtualMachine(itemId, adminPassword,
                preserveVirtualDiskFiles, saveVirtualDisk, exportVps, exportPath);
        }

        /// <summary>
        /// Gets virtual machine summary text.
        /// </summary>
        /// <param name="itemId">Virtual machine system id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
        public string GetVirtualMachineSummaryText([OrgItemId] int itemId)
        {
            // The two flags are fixed to false, so every caller gets the summary text produced
            // with that setting.
            return _virtualizationServerController.GetVirtualMachineSummaryText(itemId, false, false);
        }

        /// <summary>
        /// Sends virtual machine summary letter.
        /// </summary>
        /// <param name="itemId">Virtual machine system id</param>
        /// <param name="to">To e-mail</param>
        /// <param name="bcc">Blind carbon copy recipients</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		public ResultObject SendVirtualMachineSummaryLetter([OrgItemId] int itemId, string to, string bcc)
        {
            // The last argument is fixed to false, so callers choose only the item and the To and
            // Bcc recipients.
            return _virtualizationServerController.SendVirtualMachineSummaryLetter(itemId, to, bcc, false);
        }

        /// <summary>
        /// Returns list of certificates that installed on server
        /// </summary>
        /// <param name="serviceId">Service Id</param>
        /// <param name="remoteServer">specific remote server</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public CertificateInfo[] GetCertificates(int serviceId, string remoteServer)
        {
            return _virtualizationServerController.GetCertificates(serviceId, remoteServer);
        }

        /// <summary>
        /// Sets replica server
        /// </summary>
        /// <param name="serviceId">Service Id</param>
        /// <param name="remoteServer">Remote server name</param>
        /// <param name="thumbprint">thumbprint of the certificate presetn on the specified server</param>
        /// <param name="storagePath">Storage Path</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin, AccountTypes = PeerPermContext.Caller)]
		public ResultObject SetReplicaServer(int serviceId, string remoteServer, string thumbprint, string storagePath)
        {
            return _virtualizationServerController.SetReplicaServer(serviceId, remoteServer, thumbprint, storagePath);
        }

        /// <summary>
        /// Unset replica server
        /// </summary>
        /// <param name="serviceId">Service Id</param>
        /// <param name="remoteServer">Remote server name</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin, AccountTypes = PeerPermContext.Caller)]
		public ResultObject UnsetReplicaServer(int serviceId, string remoteServer)
        {
            return _virtualizationServerController.UnsetReplicaServer(serviceId, remoteServer);
        }

        /// <summary>
        /// Gets replica server info
        /// </summary>
        /// <param name="serviceId">Service Id</param>
        /// <param name="remoteServer">Remote server name</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public ReplicationServerInfo GetReplicaServer(int serviceId, string remoteServer)
        {
            return _virtualizationServerController.GetReplicaServer(serviceId, remoteServer);
        }

        /// <summary>
        /// Gets VM replication info.
        /// </summary>
        /// <param name="itemId">Virtual machine system id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VmReplication GetReplication([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetReplication(itemId);
        }

        /// <summary>
        /// Gets VM replication info.
        /// </summary>
        /// <param name="itemId">Virtual machine system id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public ReplicationDetailInfo GetReplicationInfo([OrgItemId] int itemId)
        {
            return _virtualizationServerController.GetReplicationInfo(itemId);
        }

        /// <summary>
        /// Sets virtual machine replication options.
        /// </summary>
        /// <param name="itemId">Virtual machine system id</param>
        /// <param name="replication">The replication.</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public ResultObject SetVmReplication([OrgItemId] int itemId, VmReplication replication)
        {
            return _virtualizationServerController.SetVmReplication(itemId, replication);
        }

        /// <summary>
        /// Disables virtual machine replication.
        /// </summary>
        /// <param name="itemId">Virtual machine system id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public ResultObject DisableVmReplication([OrgItemId] int itemId)
        {
            return _virtualizationServerController.DisableVmReplication(itemId);
        }

        /// <summary>
        /// Pauses virtual machine replication.
        /// </summary>
        /// <param name="itemId">Virtual machine system id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public ResultObject PauseReplication([OrgItemId] int itemId)
        {
            return _virtualizationServerController.PauseReplication(itemId);
        }

        /// <summary>
        /// Resumes virtual machine replication.
        /// </summary>
        /// <param name="itemId">Virtual machine system id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public ResultObject ResumeReplication([OrgItemId] int itemId)
        {
            return _virtualizationServerController.ResumeReplication(itemId);
        }

        /// <summary>
        /// Returns list of virtual networks
        /// </summary>
        /// <param name="packageId">Package Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VirtualNetwork[] GetVirtualNetworks([PackageId] int? packageId)
        {
            // Unlike most actions here, packageId is nullable, so a request may leave it out. The
            // null is passed on as is.
            return _virtualizationServerController.GetVirtualNetworks(packageId);
        }

        /// <summary>
        /// Returns list of virtual networks
        /// </summary>
        /// <param name="packageId">Package Id</param>
        /// <param name="filterColumn">Filter column</param>
        /// <param name="filterValue">Filter value</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">First row number</param>
        /// <param name="maximumRows">Maximum number or rows to retrieve</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VirtualNetworkExtended[] GetVirtualNetworksExtended([PackageId] int? packageId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {
            // packageId is nullable, as in GetVirtualNetworks. Filter, sort and paging values are
            // passed on unchanged, with no range check in this layer.
            return _virtualizationServerController.GetVirtualNetworksExtended(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Returns virtual network
        /// </summary>
        /// <param name="id">Service Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VirtualNetwork GetVirtualNetwork(int id)
        {
            return _virtualizationServerController.GetVirtualNetwork(id);
        }

        /// <summary>
        /// Create or update virtual network
        /// </summary>
        /// <param name="network"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule,
			RoleAccessType.BundleAdmin,
			AccountTypes = PeerPermContext.Caller)]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public int CreateOrUpdateVirtualNetwork(VirtualNetwork network)
        {
            // This is the only action in the class with two Access attributes. One is at
            // BundleAdmin level in the caller's own context, and the other is at AccountAdmin
            // level. Creating and updating both go through this one call, so changing either
            // attribute changes who can do both.
            return _virtualizationServerController.CreateOrUpdateVirtualNetwork(network);
        }

        /// <summary>
        /// Delete virtual network
        /// </summary>
        /// <param name="id"></param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.Delete, AccountTypes = PeerPermContext.Caller)]
		public void DeleteVirtualNetwork(int id)
        {
            // Nothing is returned, so a failure reaches the client only as an exception. This
            // action is guarded by the Delete access type in the caller's context.
            _virtualizationServerController.DeleteVirtualNetwork(id);
        }

        /// <summary>
        /// Allocates virtual network to the specified package and its child packages
        /// </summary>
        /// <param name="id">Virtual network service Id</param>
        /// <param name="packageId">Package Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public void AllocateVirtualNetwork(int id, [PackageId] int packageId)
        {
            // Nothing is returned, so a failure reaches the client only as an exception. The id is
            // not tagged; only packageId carries the [PackageId] tag.
            _virtualizationServerController.AllocateVirtualNetwork(id, packageId);
        }

        /// <summary>
        /// Deallocates virtual network from specified package and its child packages
        /// </summary>
        /// <param name="id">Virtual network service Id</param>
        /// <param name="packageId">Package Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin)]
		public void DeallocateVirtualNetwork(int id, [PackageId] int packageId)
        {
            // Nothing is returned, so a failure reaches the client only as an exception. The
            // tagging matches AllocateVirtualNetwork.
            _virtualizationServerController.DeallocateVirtualNetwork(id, packageId);
        }

        /// <summary>
        /// Returns list of port profiles for the specified service context
        /// </summary>
        /// <param name="serviceId">Service Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public PortProfile[] GetPortProfiles(int serviceId)
        {
            return _virtualizationServerController.GetPortProfiles(serviceId);
        }

        /// <summary>
        ///  Gets list of existing networks on hoster's side
        /// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public ServiceVirtualNetworkSubnets[] GetAllVirtualNetworkSubnets()
        {
            return _virtualizationServerController.GetAllVirtualNetworkSubnets();
        }

        /// <summary>
        /// Gets list of existing networks on hoster's side that can be imported from
        /// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public ServiceVirtualNetworkSubnets[] GetAvailableForImportVirtualNetworkSubnets()
        {
            return _virtualizationServerController.GetAvailableForImportVirtualNetworkSubnets();
        }

        /// <summary>
        /// Returns list of users available for importing virtual network
        /// </summary>
        /// <param name="serviceId">Service Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public UserInfo[] GetUsersForImportNetwork(int serviceId)
        {
            return _virtualizationServerController.GetUsersForImportNetwork(serviceId);
        }

        /// <summary>
        /// Returns list of packages available for importing virtual network
        /// </summary>
        /// <param name="serviceId">Service Id</param>
        /// <param name="userId">User Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public PackageInfo[] GetPackagesForImportNetwork(int serviceId, [UserId] int userId)
        {
            // userId is tagged [UserId], but the Access check still runs in the caller's context.
            return _virtualizationServerController.GetPackagesForImportNetwork(serviceId, userId);
        }

        /// <summary>
        ///  Imports existing network
        /// </summary>
        /// <param name="networkName">Network name</param>
        /// <param name="serviceId">Service Id</param>
        /// <param name="userId">User Id</param>
        /// <param name="packageId">Package Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin, AccountTypes = PeerPermContext.Caller)]
		public void ImportVirtualNetwork(int serviceId, string networkName, [UserId] int userId, [PackageId] int packageId)
        {
            // The signature takes serviceId first, although the parameter docs list networkName
            // first. Arguments are passed on in signature order. Nothing is returned, so a failure
            // reaches the client only as an exception.
            _virtualizationServerController.ImportVirtualNetwork(serviceId, networkName, userId, packageId);
        }

        /// <summary>
        /// Determines if virtual networking is enabled at service
        /// </summary>
        /// <param name="packageId">Package Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public bool IsVirtualNetworkEnabled([PackageId] int packageId)
        {
            return _virtualizationServerController.IsVirtualNetworkEnabled(packageId);
        }

        /// <summary>
        /// Determines if virtual networking is enabled at service
        /// </summary>
        /// <param name="serviceId">Service Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public bool IsVirtualNetworkEnabledByServiceId(int serviceId)
        {
            return _virtualizationServerController.IsVirtualNetworkEnabledByServiceId(serviceId);
        }

        /// <summary>
        /// Determines if schvmm networking is enabled at service
        /// </summary>
        /// <param name="packageId">Package Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public bool IsScVmmEnabled([PackageId] int packageId)
        {
            return _virtualizationServerController.IsScVmmEnabled(packageId);
        }

        /// <summary>
        /// Gets availability sets that are available for the specified service context
        /// </summary>
        /// <param name="packageId">Package Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public string[] GetAvailabilitySets([PackageId] int packageId)
        {
            return _virtualizationServerController.GetAvailabilitySets(packageId);
        }
        #endregion

        /// <summary>
        /// Connects to SCVMM server
        /// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		public bool ConnectToScmmServer(int serviceId, string server)
        {
            // This action is User level but, unlike most read actions, is not marked AiExposed.
            return _virtualizationServerController.ConnectToScmmServer(serviceId, server);
        }

        /// <summary>
        /// Gets list of templates
        /// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User, AccountTypes = PeerPermContext.Caller)]
		[AiExposed]
        public VmTemplate[] GetVmTemplates()
        {
            return _virtualizationServerController.GetVmTemplates();
        }

        /// <summary>
        /// Gets list of templates avalilable to the specified package
        /// </summary>
        /// <param name="packageId">Package Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VmTemplate[] GetVmTemplatesByPackageId([PackageId] int packageId)
        {
            return _virtualizationServerController.GetVmTemplatesByPackageId(packageId);
        }

        /// <summary>
        /// Checks if at least one VM template exists
        /// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
        public bool AnyVmTemplate()
        {
            // No package or service id is taken, so the answer covers whatever the inner
            // controller counts for this request.
            return _virtualizationServerController.AnyVmTemplate();
        }

        /// <summary>
        /// Gets VM template by Id
        /// </summary>
        /// <param name="id">Template Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.User)]
		[AiExposed]
        public VmTemplate GetVmTemplateById(int id)
        {
            // This calls the ForCaller variant rather than a plain lookup by id, so the result
            // depends on who is calling as well as on the id.
            return _virtualizationServerController.GetVmTemplateByIdForCaller(id);
        }

        /// <summary>
        /// Sets new changes of the specified template
        /// </summary>
        /// <param name="template">Template</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.AccountAdmin, AccountTypes = PeerPermContext.Caller)]
		public int SetVmTemplate(VmTemplate template)
        {
            return _virtualizationServerController.SetVmTemplate(template);
        }

        /// <summary>
        /// Deletes template by specified Id
        /// </summary>
        /// <param name="id">Template Id</param>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Access(PeerPerm.StorageModule, RoleAccessType.Delete, AccountTypes = PeerPermContext.Caller)]
		public void DeleteVmTemplate(int id)
        {
            // Nothing is returned, so a failure reaches the client only as an exception. This
            // action is guarded by the Delete access type in the caller's context.
            _virtualizationServerController.DeleteVmTemplate(id);
        }
    }
}
