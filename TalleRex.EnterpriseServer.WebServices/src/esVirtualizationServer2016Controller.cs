using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Http;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.Diagnostics;
using TalleRex.Core.Web;

using TalleRex.Providers.Common;
using TalleRex.Providers.Virtualization;
using TalleRex.Providers.ResultObjects;

using TalleRex.EnterpriseServer;

using TalleRex.EnterpriseServer.Code.VirtualizationServer2016;

namespace TalleRex.EnterpriseServer.WebServices
{
	[ToolboxItem(false)]
	[SecurityPolicy("ServerPolicy")]
    [System.Web.Http.RoutePrefix("esVirtualizationServer2016")]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DebuggerStepThrough()]
    [DesignerCategory("")]
    public class esVirtualizationServer2016Controller : ApiController
    {
        esVirtualizationServer2016 _service = new esVirtualizationServer2016();

        [HttpGet, Route("IsScVmmEnabled/{packageId}")]
        public bool IsScVmmEnabled(int packageId)
        {
            return _service.IsScVmmEnabled(packageId);
        }

        [HttpGet, Route("GetAvailabilitySets/{packageId}")]
        public string[] GetAvailabilitySets(int packageId)
        {
            return _service.GetAvailabilitySets(packageId);
        }

        [HttpPost, Route("ConnectToScmmServer/{serviceId}")]
        public bool ConnectToScmmServer(int serviceId, [FromBody]string server)
        {
            return _service.ConnectToScmmServer(serviceId, server);
        }

        [HttpGet, Route("GetPerformanceMetrics/{itemId}/{vmId}/{counter}")]
        public PerformanceMetric[] GetPerformanceMetrics(int itemId, string vmId, PerformanceMetricCounter counter)
        {
            return _service.GetPerformanceMetrics(itemId, vmId, counter);
        }

        [HttpGet, Route("GetStorageSupportedServices")]
        public ServiceInfo[] GetStorageSupportedServices()
        {
            return _service.GetStorageSupportedServices();
        }

        [HttpGet, Route("GetScVmmTemplates/{packageId}")]
        public ScvmmVmTemplate[] GetScVmmTemplates(int packageId)
        {
            return _service.GetScVmmTemplates(packageId);
        }

        [HttpGet, Route("GetScVmmTemplatesByServiceId/{serviceId}")]
        public ScvmmVmTemplate[] GetScVmmTemplatesByServiceId(int serviceId)
        {
            return _service.GetScVmmTemplatesByServiceId(serviceId);
        }

        [HttpGet, Route("GetVmTemplates")]
        public VmTemplate[] GetVmTemplates()
        {
            return _service.GetVmTemplates();
        }

        [HttpGet, Route("GetVmTemplatesByPackageId/{packageId}")]
        public VmTemplate[] GetVmTemplatesByPackageId(int packageId)
        {
            return _service.GetVmTemplatesByPackageId(packageId);
        }

        [HttpGet, Route("AnyVmTemplate")]
        public bool AnyVmTemplate()
        {
            return _service.AnyVmTemplate();
        }

        [HttpGet, Route("GetVmTemplateById/{id}")]
        public VmTemplate GetVmTemplateById(int id)
        {
            return _service.GetVmTemplateById(id);
        }

        [HttpPatch, Route("SetVmTemplate")]
        public int SetVmTemplate([FromBody]VmTemplate template)
        {
            return _service.SetVmTemplate(template);
        }

        [HttpDelete, Route("DeleteVmTemplate/{id}")]
        public void DeleteVmTemplate(int id)
        {
            _service.DeleteVmTemplate(id);
        }

        [HttpGet, Route("GetServers/{packageId}")]
        public string[] GetServers(int packageId)
        {
            return _service.GetServers(packageId);
        }

        [HttpGet, Route("GetVmServer/{packageId}/{vmId}")]
        public string GetVmServer(int packageId, string vmId)
        {
            return _service.GetVmServer(packageId, vmId);
        }

        [FromBody]
        public class GetVirtualMachinesArgs
        {
            public int packageId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            public bool recursive;
        }

        [HttpPost, Route("GetVirtualMachines")]
        public VirtualMachineMetaItemsPaged GetVirtualMachines([FromBody]GetVirtualMachinesArgs body)
        {
            return _service.GetVirtualMachines(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.recursive);
        }

        [HttpGet, Route("GetVirtualMachinesByServiceId/{serviceId}")]
        public VirtualMachine[] GetVirtualMachinesByServiceId(int serviceId)
        {
            return _service.GetVirtualMachinesByServiceId(serviceId);
        }

        [HttpGet, Route("GetVirtualMachinesBySpaceId/{serviceId}")]
        public VirtualMachineMetaItem[] GetVirtualMachinesBySpaceId(int serviceId)
        {
            return _service.GetVirtualMachinesBySpaceId(serviceId);
        }

        [HttpGet, Route("GetVirtualMachineItem/{itemId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserComplete)]
        public VirtualMachine GetVirtualMachineItem(int itemId)
        {
            return _service.GetVirtualMachineItem(itemId);
        }

        [HttpPost, Route("EvaluateVirtualMachineTemplate/{itemId}")]
        public string EvaluateVirtualMachineTemplate(int itemId, [FromBody]string template)
        {
            return _service.EvaluateVirtualMachineTemplate(itemId, template);
        }

        [HttpGet, Route("GetExternalNetworkDetails/{packageId}")]
        public NetworkAdapterDetails GetExternalNetworkDetails(int packageId)
        {
            return _service.GetExternalNetworkDetails(packageId);
        }

        [FromBody]
        public class GetPackagePrivateIPAddressesPagedArgs
        {
            public int packageId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [HttpPost, Route("GetPackagePrivateIPAddressesPaged")]
        public PrivateIPAddressesPaged GetPackagePrivateIPAddressesPaged([FromBody]GetPackagePrivateIPAddressesPagedArgs body)
        {
            return _service.GetPackagePrivateIPAddressesPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [HttpGet, Route("GetPackagePrivateIPAddresses/{packageId}")]
        public List<PrivateIPAddress> GetPackagePrivateIPAddresses(int packageId)
        {
            return _service.GetPackagePrivateIPAddresses(packageId);
        }

        [HttpGet, Route("GetPrivateNetworkDetails/{packageId}")]
        public NetworkAdapterDetails GetPrivateNetworkDetails(int packageId)
        {
            return _service.GetPrivateNetworkDetails(packageId);
        }

        [HttpGet, Route("GetSpaceUserPermissions/{packageId}")]
        public List<VirtualMachinePermission> GetSpaceUserPermissions(int packageId)
        {
            return _service.GetSpaceUserPermissions(packageId);
        }

        [HttpPatch, Route("UpdateSpaceUserPermissions/{packageId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public int UpdateSpaceUserPermissions(int packageId, [FromBody]VirtualMachinePermission[] permissions)
        {
            return _service.UpdateSpaceUserPermissions(packageId, permissions);
        }

        [FromBody]
        public class GetSpaceAuditLogArgs
        {
            public int packageId;
            public DateTime startPeriod;
            public DateTime endPeriod;
            public int severity;
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [HttpPost, Route("GetSpaceAuditLog")]
        public List<LogRecord> GetSpaceAuditLog([FromBody]GetSpaceAuditLogArgs body)
        {
            return _service.GetSpaceAuditLog(body.packageId, body.startPeriod, body.endPeriod, body.severity, body.sortColumn, body.startRow, body.maximumRows);
        }

        [FromBody]
        public class GetVirtualMachineAuditLogArgs
        {
            public int itemId;
            public DateTime startPeriod;
            public DateTime endPeriod;
            public int severity;
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [HttpPost, Route("GetVirtualMachineAuditLog")]
        public List<LogRecord> GetVirtualMachineAuditLog([FromBody]GetVirtualMachineAuditLogArgs body)
        {
            return _service.GetVirtualMachineAuditLog(body.itemId, body.startPeriod, body.endPeriod, body.severity, body.sortColumn, body.startRow, body.maximumRows);
        }

        [HttpGet, Route("GetOperatingSystemTemplates/{packageId}")]
        public LibraryItem[] GetOperatingSystemTemplates(int packageId)
        {
            return _service.GetOperatingSystemTemplates(packageId);
        }

        [HttpGet, Route("GetOperatingSystemTemplatesByServiceId/{serviceId}")]
        public LibraryItem[] GetOperatingSystemTemplatesByServiceId(int serviceId)
        {
            return _service.GetOperatingSystemTemplatesByServiceId(serviceId);
        }

        [HttpPost, Route("GetMaximumCpuCoresNumber/{packageId}")]
        public int GetMaximumCpuCoresNumber(int packageId, [FromBody]string server)
        {
            return _service.GetMaximumCpuCoresNumber(packageId, server);
        }

        [HttpGet, Route("GetDefaultExportPath/{itemId}")]
        public string GetDefaultExportPath(int itemId)
        {
            return _service.GetDefaultExportPath(itemId);
        }

        [FromBody]
        public class GetOperatingSystemTemplateDiskSizeArgs
        {
            public int packageId;
            public string server { get; set; }
            public string osTemplateFile { get; set; }
        }

        [HttpPost, Route("GetOperatingSystemTemplateDiskSize")]
        public IntResult GetOperatingSystemTemplateDiskSize([FromBody]GetOperatingSystemTemplateDiskSizeArgs body)
        {
            return _service.GetOperatingSystemTemplateDiskSize(body.packageId, body.server, body.osTemplateFile);
        }

        [FromBody]
        public class CreateDefaultVirtualMachineArgs
        {
            public int packageId;
            public string server { get; set; }
            public string hostname { get; set; }
            public string osTemplate { get; set; }
            public string password { get; set; }
            public string summaryLetterEmail { get; set; }
        }

        [HttpPost, Route("CreateDefaultVirtualMachine")]
        public IntResult CreateDefaultVirtualMachine([FromBody]CreateDefaultVirtualMachineArgs body)
        {
            return _service.CreateDefaultVirtualMachine(body.packageId, body.server, body.hostname, body.osTemplate, body.password, body.summaryLetterEmail);
        }

        [FromBody]
        public class CreateVirtualMachineArgs
        {
            public int packageId;
            public int cpuCores;
            public int ramMB;
            public int hddGB;
            public int hddIOPSmin;
            public int hddIOPSmax;
            public int snapshots;
            public bool dvdInstalled;
            public bool bootFromCD;
            public bool numLock;
            public int externalAddressesNumber;
            public bool randomExternalAddresses;
            public int privateAddressesNumber;
            public bool randomPrivateAddresses;
            public VirtualMachine otherSettings;
            public string server { get; set; }
            public string hostname { get; set; }
            public string osTemplateFile { get; set; }
            public string password { get; set; }
            public string summaryLetterEmail { get; set; }
            public int[] externalAddresses { get; set; }
            public string[] privateAddresses { get; set; }
            public string[] availabilitySets { get; set; }
            public string scvmmTemplateId { get; set; }
        }

        [HttpPost, Route("CreateVirtualMachine")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserFull)]
        public IntResult CreateVirtualMachine([FromBody]CreateVirtualMachineArgs body)
        {
            return _service.CreateVirtualMachine(body.packageId, body.server, body.hostname, body.osTemplateFile, body.password, body.summaryLetterEmail, body.cpuCores, body.ramMB, body.hddGB, body.hddIOPSmin, body.hddIOPSmax, body.snapshots, body.dvdInstalled, body.bootFromCD, body.numLock, body.externalAddressesNumber, body.randomExternalAddresses, body.externalAddresses, body.privateAddressesNumber, body.randomPrivateAddresses, body.privateAddresses, body.otherSettings, body.availabilitySets, body.scvmmTemplateId);
        }

        [FromBody]
        public class ImportVirtualMachineArgs
        {
            public int packageId;
            public int serviceId;
            public string vmId { get; set; }
            public string osTemplateFile { get; set; }
            public string adminPassword { get; set; }
            public bool startShutdownAllowed;
            public bool pauseResumeAllowed;
            public bool rebootAllowed;
            public bool resetAllowed;
            public bool reinstallAllowed;
            public string externalNicMacAddress { get; set; }
            public int[] externalAddresses { get; set; }
            public string managementNicMacAddress { get; set; }
            public int managementAddress;
        }

        [HttpPost, Route("ImportVirtualMachine")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserFull)]
        public IntResult ImportVirtualMachine([FromBody]ImportVirtualMachineArgs body)
        {
            return _service.ImportVirtualMachine(body.packageId, body.serviceId, body.vmId, body.osTemplateFile, body.adminPassword, body.startShutdownAllowed, body.pauseResumeAllowed, body.rebootAllowed, body.resetAllowed, body.reinstallAllowed, body.externalNicMacAddress, body.externalAddresses, body.managementNicMacAddress, body.managementAddress);
        }

        [HttpGet, Route("GetVirtualMachineThumbnail/{itemId}/{size}")]
        public byte[] GetVirtualMachineThumbnail(int itemId, ThumbnailSize size)
        {
            return _service.GetVirtualMachineThumbnail(itemId, size);
        }

        [HttpGet, Route("GetVirtualMachineGeneralDetails/{itemId}")]
        public VirtualMachine GetVirtualMachineGeneralDetails(int itemId)
        {
            return _service.GetVirtualMachineGeneralDetails(itemId);
        }

        [HttpGet, Route("GetVirtualMachineExtendedInfo/{serviceId}/{vmId}")]
        public VirtualMachine GetVirtualMachineExtendedInfo(int serviceId, string vmId)
        {
            return _service.GetVirtualMachineExtendedInfo(serviceId, vmId);
        }

        [HttpGet, Route("CancelVirtualMachineJob/{jobId}")]
        public int CancelVirtualMachineJob(string jobId)
        {
            return _service.CancelVirtualMachineJob(jobId);
        }

        [HttpPatch, Route("UpdateVirtualMachineHostName/{itemId}/{hostname}/{updateNetBIOS}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject UpdateVirtualMachineHostName(int itemId, string hostname, bool updateNetBIOS)
        {
            return _service.UpdateVirtualMachineHostName(itemId, hostname, updateNetBIOS);
        }

        [HttpPatch, Route("ChangeVirtualMachineState/{itemId}/{state}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject ChangeVirtualMachineState(int itemId, VirtualMachineRequestedState state)
        {
            return _service.ChangeVirtualMachineState(itemId, state);
        }

        [HttpGet, Route("GetVirtualMachineJobs/{itemId}")]
        public List<ConcreteJob> GetVirtualMachineJobs(int itemId)
        {
            return _service.GetVirtualMachineJobs(itemId);
        }

        [HttpPatch, Route("ChangeAdministratorPassword/{itemId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject ChangeAdministratorPassword(int itemId, [FromBody]string password)
        {
            return _service.ChangeAdministratorPassword(itemId, password);
        }

        [HttpGet, Route("GetVirtualMachineConfigurationDetails/{itemId}")]
        public VirtualMachine GetVirtualMachineConfigurationDetails(int itemId)
        {
            return _service.GetVirtualMachineConfigurationDetails(itemId);
        }

        [FromBody]
        public class UpdateVirtualMachineConfigurationArgs
        {
            public int itemId;
            public int cpuCores;
            public int ramMB;
            public int hddGB;
            public int hddIOPSmin;
            public int hddIOPSmax;
            public int snapshots;
            public bool dvdInstalled;
            public bool bootFromCD;
            public bool numLock;
            public VirtualMachine otherSettings;
        }

        [HttpPost, Route("UpdateVirtualMachineConfiguration")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject UpdateVirtualMachineConfiguration([FromBody]UpdateVirtualMachineConfigurationArgs body)
        {
            return _service.UpdateVirtualMachineConfiguration(body.itemId, body.cpuCores, body.ramMB, body.hddGB, body.hddIOPSmin, body.hddIOPSmax, body.snapshots, body.dvdInstalled, body.bootFromCD, body.numLock, body.otherSettings);
        }

        [HttpGet, Route("GetInsertedDvdDisk/{itemId}")]
        public LibraryItem GetInsertedDvdDisk(int itemId)
        {
            return _service.GetInsertedDvdDisk(itemId);
        }

        [HttpGet, Route("GetLibraryDisks/{itemId}")]
        public LibraryItem[] GetLibraryDisks(int itemId)
        {
            return _service.GetLibraryDisks(itemId);
        }

        [HttpPost, Route("InsertDvdDisk/{itemId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject InsertDvdDisk(int itemId, [FromBody]string isoPath)
        {
            return _service.InsertDvdDisk(itemId, isoPath);
        }

        [HttpGet, Route("EjectDvdDisk/{itemId}")]
        public ResultObject EjectDvdDisk(int itemId)
        {
            return _service.EjectDvdDisk(itemId);
        }

        [HttpGet, Route("GetVirtualMachineSnapshots/{itemId}")]
        public VirtualMachineSnapshot[] GetVirtualMachineSnapshots(int itemId)
        {
            return _service.GetVirtualMachineSnapshots(itemId);
        }

        [HttpGet, Route("GetSnapshot/{itemId}/{snaphostId}")]
        public VirtualMachineSnapshot GetSnapshot(int itemId, string snaphostId)
        {
            return _service.GetSnapshot(itemId, snaphostId);
        }

        [HttpPost, Route("CreateSnapshot/{itemId}")]
        public ResultObject CreateSnapshot(int itemId)
        {
            return _service.CreateSnapshot(itemId);
        }

        [HttpGet, Route("ApplySnapshot/{itemId}/{snapshotId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject ApplySnapshot(int itemId, string snapshotId)
        {
            return _service.ApplySnapshot(itemId, snapshotId);
        }

        [HttpGet, Route("RenameSnapshot/{itemId}/{snapshotId}/{newName}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject RenameSnapshot(int itemId, string snapshotId, string newName)
        {
            return _service.RenameSnapshot(itemId, snapshotId, newName);
        }

        [HttpDelete, Route("DeleteSnapshot/{itemId}/{snapshotId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject DeleteSnapshot(int itemId, string snapshotId)
        {
            return _service.DeleteSnapshot(itemId, snapshotId);
        }

        [HttpDelete, Route("DeleteSnapshotSubtree/{itemId}/{snapshotId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject DeleteSnapshotSubtree(int itemId, string snapshotId)
        {
            return _service.DeleteSnapshotSubtree(itemId, snapshotId);
        }

        [HttpGet, Route("GetSnapshotThumbnail/{itemId}/{snapshotId}/{size}")]
        public byte[] GetSnapshotThumbnail(int itemId, string snapshotId, ThumbnailSize size)
        {
            return _service.GetSnapshotThumbnail(itemId, snapshotId, size);
        }

        [HttpGet, Route("GetExternalNetworkAdapterDetails/{itemId}")]
        public NetworkAdapterDetails GetExternalNetworkAdapterDetails(int itemId)
        {
            return _service.GetExternalNetworkAdapterDetails(itemId);
        }

        [FromBody]
        public class AddVirtualMachineExternalIPAddressesArgs
        {
            public int itemId;
            public bool selectRandom;
            public int addressesNumber;
            public int[] addressId { get; set; }
        }

        [HttpPost, Route("AddVirtualMachineExternalIPAddresses")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserFull)]
        public ResultObject AddVirtualMachineExternalIPAddresses([FromBody]AddVirtualMachineExternalIPAddressesArgs body)
        {
            return _service.AddVirtualMachineExternalIPAddresses(body.itemId, body.selectRandom, body.addressesNumber, body.addressId);
        }

        [HttpPatch, Route("SetVirtualMachinePrimaryExternalIPAddress/{itemId}/{addressId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject SetVirtualMachinePrimaryExternalIPAddress(int itemId, int addressId)
        {
            return _service.SetVirtualMachinePrimaryExternalIPAddress(itemId, addressId);
        }

        [HttpDelete, Route("DeleteVirtualMachineExternalIPAddresses/{itemId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject DeleteVirtualMachineExternalIPAddresses(int itemId, [FromBody]int[] addressId)
        {
            return _service.DeleteVirtualMachineExternalIPAddresses(itemId, addressId);
        }

        [HttpGet, Route("GetPrivateNetworkAdapterDetails/{itemId}")]
        public NetworkAdapterDetails GetPrivateNetworkAdapterDetails(int itemId)
        {
            return _service.GetPrivateNetworkAdapterDetails(itemId);
        }


        [FromBody]
        public class AddVirtualMachinePrivateIPAddressesArgs
        {
            public int itemId;
            public bool selectRandom;
            public int addressesNumber;
            public string[] addresses { get; set; }
        }

        [HttpPost, Route("AddVirtualMachinePrivateIPAddresses")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserFull)]
        public ResultObject AddVirtualMachinePrivateIPAddresses([FromBody]AddVirtualMachinePrivateIPAddressesArgs body)
        {
            return _service.AddVirtualMachinePrivateIPAddresses(body.itemId, body.selectRandom, body.addressesNumber, body.addresses);
        }

        [HttpPatch, Route("SetVirtualMachinePrimaryPrivateIPAddress/{itemId}/{addressId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject SetVirtualMachinePrimaryPrivateIPAddress(int itemId, int addressId)
        {
            return _service.SetVirtualMachinePrimaryPrivateIPAddress(itemId, addressId);
        }

        [HttpDelete, Route("DeleteVirtualMachinePrivateIPAddresses/{itemId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject DeleteVirtualMachinePrivateIPAddresses(int itemId, [FromBody]int[] addressId)
        {
            return _service.DeleteVirtualMachinePrivateIPAddresses(itemId, addressId);
        }

        [HttpGet, Route("GetVirtualMachinePermissions/{itemId}")]
        public List<VirtualMachinePermission> GetVirtualMachinePermissions(int itemId)
        {
            return _service.GetVirtualMachinePermissions(itemId);
        }

        [HttpPatch, Route("UpdateVirtualMachineUserPermissions/{itemId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public int UpdateVirtualMachineUserPermissions(int itemId, [FromBody]VirtualMachinePermission[] permissions)
        {
            return _service.UpdateVirtualMachineUserPermissions(itemId, permissions);
        }

        [HttpGet, Route("GetExternalSwitches/{serviceId}/{computerName}")]
        public VirtualSwitch[] GetExternalSwitches(int serviceId, string computerName)
        {
            return _service.GetExternalSwitches(serviceId, computerName);
        }

        [FromBody]
        public class DeleteVirtualMachineArgs
        {
            public int itemId;
            public bool saveFiles;
            public bool exportVps;
            public string exportPath { get; set; }
        }

        [HttpPost, Route("DeleteVirtualMachine")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserFull)]
        public ResultObject DeleteVirtualMachine([FromBody]DeleteVirtualMachineArgs body)
        {
            return _service.DeleteVirtualMachine(body.itemId, body.saveFiles, body.exportVps, body.exportPath);
        }

        [FromBody]
        public class ReinstallVirtualMachineArgs
        {
            public int itemId;
            public string adminPassword { get; set; }
            public bool preserveVirtualDiskFiles;
            public bool saveVirtualDisk;
            public bool exportVps;
            public string exportPath { get; set; }
        }

        [HttpPost, Route("ReinstallVirtualMachine")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public int ReinstallVirtualMachine([FromBody]ReinstallVirtualMachineArgs body)
        {
            return _service.ReinstallVirtualMachine(body.itemId, body.adminPassword, body.preserveVirtualDiskFiles, body.saveVirtualDisk, body.exportVps, body.exportPath);
        }

        [HttpGet, Route("GetVirtualMachineSummaryText/{itemId}")]
        public string GetVirtualMachineSummaryText(int itemId)
        {
            return _service.GetVirtualMachineSummaryText(itemId);
        }

        [FromBody]
        public class SendVirtualMachineSummaryLetterArgs
        {
            public int itemId;
            public string to { get; set; }
            public string bcc { get; set; }
        }

        [HttpPost, Route("SendVirtualMachineSummaryLetter")]
        public ResultObject SendVirtualMachineSummaryLetter([FromBody]SendVirtualMachineSummaryLetterArgs body)
        {
            return _service.SendVirtualMachineSummaryLetter(body.itemId, body.to, body.bcc);
        }

        [HttpPost, Route("GetCertificates/{serviceId}")]
        public CertificateInfo[] GetCertificates(int serviceId, [FromBody]string remoteServer)
        {
            return _service.GetCertificates(serviceId, remoteServer);
        }

        [FromBody]
        public class SetReplicaServerArgs
        {
            public int serviceId;
            public string remoteServer { get; set; }
            public string thumbprint { get; set; }
            public string storagePath { get; set; }
        }

        [HttpPost, Route("SetReplicaServer")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject SetReplicaServer([FromBody]SetReplicaServerArgs body)
        {
            return _service.SetReplicaServer(body.serviceId, body.remoteServer, body.thumbprint, body.storagePath);
        }

        [HttpPost, Route("UnsetReplicaServer/{serviceId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject UnsetReplicaServer(int serviceId, [FromBody]string remoteServer)
        {
            return _service.UnsetReplicaServer(serviceId, remoteServer);
        }

        [HttpPost, Route("GetReplicaServer/{serviceId}")]
        public ReplicationServerInfo GetReplicaServer(int serviceId, [FromBody]string remoteServer)
        {
            return _service.GetReplicaServer(serviceId, remoteServer);
        }

        [HttpGet, Route("GetReplication/{itemId}")]
        public VmReplication GetReplication(int itemId)
        {
            return _service.GetReplication(itemId);
        }

        [HttpGet, Route("GetReplicationInfo/{itemId}")]
        public ReplicationDetailInfo GetReplicationInfo(int itemId)
        {
            return _service.GetReplicationInfo(itemId);
        }

        [HttpPatch, Route("SetVmReplication/{itemId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject SetVmReplication(int itemId, [FromBody]VmReplication replication)
        {
            return _service.SetVmReplication(itemId, replication);
        }

        [HttpGet, Route("DisableVmReplication/{itemId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject DisableVmReplication(int itemId)
        {
            return _service.DisableVmReplication(itemId);
        }

        [HttpGet, Route("PauseReplication/{itemId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject PauseReplication(int itemId)
        {
            return _service.PauseReplication(itemId);
        }

        [HttpGet, Route("ResumeReplication/{itemId}")]
        [MethodAccess("SpaceVPS2016", RoleAccessType.UserChange)]
        public ResultObject ResumeReplication(int itemId)
        {
            return _service.ResumeReplication(itemId);
        }

        [HttpGet, Route("GetVirtualNetworks/{packageId}")]
        public VirtualNetwork[] GetVirtualNetworks(Nullable<int> packageId)
        {
            return _service.GetVirtualNetworks(packageId);
        }

        [HttpGet, Route("GetVirtualNetworksExtended/{packageId}")]
        public VirtualNetworkExtended[] GetVirtualNetworksExtended(Nullable<int> packageId)
        {
            return _service.GetVirtualNetworksExtended(packageId);
        }

        [HttpGet, Route("GetVirtualNetwork/{id}")]
        public VirtualNetwork GetVirtualNetwork(int id)
        {
            return _service.GetVirtualNetwork(id);
        }

        [HttpPost, Route("CreateOrUpdateVirtualNetwork")]
        public int CreateOrUpdateVirtualNetwork([FromBody]VirtualNetwork network)
        {
            return _service.CreateOrUpdateVirtualNetwork(network);
        }

        [HttpDelete, Route("DeleteVirtualNetwork/{id}")]
        public void DeleteVirtualNetwork(int id)
        {
            _service.DeleteVirtualNetwork(id);
        }

        [HttpGet, Route("AllocateVirtualNetwork/{id}/{packageId}")]
        public void AllocateVirtualNetwork(int id, int packageId)
        {
            _service.AllocateVirtualNetwork(id, packageId);
        }

        [HttpGet, Route("DeallocateVirtualNetwork/{id}/{packageId}")]
        public void DeallocateVirtualNetwork(int id, int packageId)
        {
            _service.DeallocateVirtualNetwork(id, packageId);
        }

        [HttpGet, Route("GetPortProfiles/{serviceId}")]
        public PortProfile[] GetPortProfiles(int serviceId)
        {
            return _service.GetPortProfiles(serviceId);
        }

        [HttpGet, Route("GetAllVirtualNetworkSubnets")]
        public ServiceVirtualNetworkSubnets[] GetAllVirtualNetworkSubnets()
        {
            return _service.GetAllVirtualNetworkSubnets();
        }

        [HttpGet, Route("GetAvailableForImportVirtualNetworkSubnets")]
        public ServiceVirtualNetworkSubnets[] GetAvailableForImportVirtualNetworkSubnets()
        {
            return _service.GetAvailableForImportVirtualNetworkSubnets();
        }

        [HttpGet, Route("GetUsersForImportNetwork/{serviceId}")]
        public UserInfo[] GetUsersForImportNetwork(int serviceId)
        {
            return _service.GetUsersForImportNetwork(serviceId);
        }

        [HttpGet, Route("GetPackagesForImportNetwork/{serviceId}/{userId}")]
        public PackageInfo[] GetPackagesForImportNetwork(int serviceId, int userId)
        {
            return _service.GetPackagesForImportNetwork(serviceId, userId);
        }

        [FromBody]
        public class ImportVirtualNetworkArgs
        {
            public int serviceId;
            public string networkName { get; set; }
            public int userId;
            public int packageId;
        }

        [HttpPost, Route("ImportVirtualNetwork")]
        public void ImportVirtualNetwork([FromBody]ImportVirtualNetworkArgs body)
        {
            _service.ImportVirtualNetwork(body.serviceId, body.networkName, body.userId, body.packageId);
        }

        [HttpGet, Route("IsVirtualNetworkEnabled/{packageId}")]
        public bool IsVirtualNetworkEnabled(int packageId)
        {
            return _service.IsVirtualNetworkEnabled(packageId);
        }

        [HttpGet, Route("IsVirtualNetworkEnabledByServiceId/{serviceId}")]
        public bool IsVirtualNetworkEnabledByServiceId(int serviceId)
        {
            return _service.IsVirtualNetworkEnabledByServiceId(serviceId);
        }
    }
}
