using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Xml.Serialization;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Virtualization;

namespace TalleRex.EnterpriseServer.Code.Virtualization;

/// <summary>
/// The rest of the virtualization members: provisioning, addresses, the VPS policy's OS templates and DVD library,
/// summaries, audit logs and the SCVMM network import.
/// </summary>
public partial class VirtualizationServerController
{
    private const string VpsPolicySettings = "VpsPolicy";

    private const long BytesInGB = 1024L * 1024 * 1024;

    #region Services

    /// <summary>The VPS2016 services whose settings keep machines on storage spaces (setting UseStorageSpaces).</summary>
    public ServiceInfo[] GetStorageSupportedServices()
        => GetAllVPSServices().Where(service => Utils.ParseBool(_serverController.Value.GetServiceSettings(service.ServiceId)?["UseStorageSpaces"], false))
            .ToArray();

    // The SCVMM DVD library of the VPS policy (DvdLibrarySCVMM): the SCVMM services are the ones with extended DVDs.
    public ServiceInfo[] GetServicesWithExtendedDvdSupport()
        => GetAllVPSServices().Where(service => string.Equals(service.ProviderName, UserSettings.SCVMM, StringComparison.OrdinalIgnoreCase)).ToArray();

    /// <summary>Where an exported machine goes: the ExportedVpsPath setting of the machine's service.</summary>
    public string GetDefaultExportPath(int itemId)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        return vm == null ? null : _serverController.Value.GetServiceSettings(vm.ServiceId)?["ExportedVpsPath"];
    }

    /// <summary>Stops the job on the VPS2016 service that runs it; -1 when no service knows the job.</summary>
    public int CancelVirtualMachineJob(string jobId)
    {
        foreach (ServiceInfo service in GetAllVPSServices())
        {
            VirtualizationServerProxy proxy = GetProxy(service.ServiceId);
            if (proxy.GetJob(jobId) != null)
                return (int)proxy.ChangeJobState(jobId, ConcreteJobRequestedState.Terminate);
        }

        return -1;
    }

    // The argument is a space id: the space's machines as GetVirtualMachines lists them, not recursive.
    public VirtualMachineMetaItem[] GetVirtualMachinesBySpaceId(int serviceId)
        => GetVirtualMachines(serviceId, null, null, null, 0, int.MaxValue, false).Items;

    // The single-argument form; the dispatched server and cluster names only tell TalleRex.EnterpriseServer where the call went,
    // and VirtualMachine has no member for them.
    public VirtualMachine GetVirtualMachineGeneralDetails(int itemId, string dispatchedServerName, string dispatchedClusterName)
        => GetVirtualMachineGeneralDetails(itemId);

    #endregion

    #region OS templates and DVD library (VPS policy)

    /// <summary>The OS templates of the VPS policy of the space's owner.</summary>
    public LibraryItem[] GetOperatingSystemTemplates(int packageId)
    {
        PackageInfo package = _packageController.Value.GetPackage(packageId);
        return package == null ? null : GetPolicyLibrary(package.UserId, UserSettings.VPS_POLICY_OS_TEMPLATES);
    }

    // The caller's VPS policy (SettingsVpsPolicy); a service has no policy of its own.
    public LibraryItem[] GetOperatingSystemTemplatesByServiceId(int serviceId)
        => GetPolicyLibrary(_securityContext.User.UserId, UserSettings.VPS_POLICY_OS_TEMPLATES);

    /// <summary>The size (GB) of the template's virtual disk, the file under the policy's OsTemplatesPath, as the host reads it.</summary>
    public IntResult GetOperatingSystemTemplateDiskSize(int packageId, string server, string osTemplateFile)
    {
        var result = new IntResult { IsSuccess = true };
        PackageInfo package = _packageController.Value.GetPackage(packageId);
        if (package == null)
        {
            result.AddError("VPS_PACKAGE_NOT_FOUND");
            return result;
        }

        try
        {
            string path = Path.Combine(GetPolicy(package.UserId)[UserSettings.VPS_POLICY_OS_TEMPLATES_PATH] ?? string.Empty, osTemplateFile);
            VirtualHardDiskInfo disk = GetPackageProxy(packageId).GetVirtualHardDiskInfo(server, path);
            result.Value = disk == null ? 0 : (int)(disk.MaxInternalSize / BytesInGB);
        }
        catch (Exception ex)
        {
            result.AddError("VPS_GET_TEMPLATE_DISK_SIZE", ex);
        }

        return result;
    }

    /// <summary>The DVD library of the VPS policy of the machine's space owner.</summary>
    public LibraryItem[] GetLibraryDisks(int itemId)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        PackageInfo package = vm == null ? null : _packageController.Value.GetPackage(vm.PackageId);
        return package == null ? null : GetPolicyLibrary(package.UserId, UserSettings.VPS_POLICY_DVD_LIBRARY);
    }

    // The caller's VPS policy (SettingsVpsPolicy), as GetOperatingSystemTemplatesByServiceId.
    public LibraryItem[] GetLibraryDisksForPolicyEditor(int serviceId)
        => GetPolicyLibrary(_securityContext.User.UserId, UserSettings.VPS_POLICY_DVD_LIBRARY);

    /// <summary>The DVD in the machine's drive: the library's item of that path, else one named after the file; null when empty.</summary>
    public LibraryItem GetInsertedDvdDisk(int itemId)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        string path = vm == null ? null : GetProxy(vm.ServiceId).GetInsertedDVD(vm.VirtualMachineId);
        if (string.IsNullOrEmpty(path))
            return null;

        return GetLibraryDisks(itemId)?.FirstOrDefault(disk => !string.IsNullOrEmpty(disk.Path)
                   && path.EndsWith(disk.Path, StringComparison.OrdinalIgnoreCase))
               ?? new LibraryItem { Name = Path.GetFileName(path), Path = path };
    }

    #endregion

    #region Provisioning

    public IntResult CreateVirtualMachine(int packageId, string server, string hostname, string osTemplateFile, string password,
        string summaryLetterEmail, int cpuCores, int ramMB, int hddGB, int hddIOPSmin, int hddIOPSmax, int snapshots, bool dvdInstalled,
        bool bootFromCD, bool numLock, int externalAddressesNumber, bool randomExternalAddresses, int[] externalAddresses,
        int privateAddressesNumber, bool randomPrivateAddresses, string[] privateAddresses, bool skipAddManagementNetwork,
        VirtualMachine otherSettings, string[] availabilitySets, string scvmmTemplateId)
    {
        // The agent's CreateVirtualMachine(server, vm) with what VirtualMachine carries (name, cores, RAM,
        // availability sets, SCVMM template). Its disk is the OS template (the file under the VPS policy's OsTemplatesPath)
        // converted (ConvertVirtualHardDisk, the policy's VirtualDiskType, else dynamic) to hostname\hostname.<ext> under the
        // service's RootFolder and grown to hddGB (ExpandVirtualHardDisk); dvdInstalled gives it an empty DVD drive
        // (InsertDVD without an ISO). The model and the agent hold no IOPS/snapshot/boot/NumLock/password members, so
        // those arguments are not sent.
        var result = new IntResult { IsSuccess = true };
        if (!_securityContext.CheckAccount(result, DemandAccount.NotDemo)
            || !_securityContext.CheckPackage(result, packageId, DemandPackage.IsActive))
            return result;

        int serviceId = GetPackageServiceId(packageId);
        if (serviceId <= 0)
        {
            result.AddError("VPS_CREATE_SERVICE_NOT_FOUND");
            return result;
        }

        try
        {
            VirtualMachine vm = otherSettings ?? new VirtualMachine();
            vm.Name = hostname;
            vm.PackageId = packageId;
            vm.ServiceId = serviceId;
            vm.ProcessorCount = cpuCores;
            vm.RamSize = ramMB;
            vm.AvailabilitySets = availabilitySets;
            vm.ScvmmTemplateId = scvmmTemplateId;

            var proxy = GetProxy(serviceId);
            if (!string.IsNullOrEmpty(osTemplateFile))
            {
                UserSettings policy = GetPolicy(_packageController.Value.GetPackage(packageId).UserId);
                string disk = Path.Combine(_serverController.Value.GetServiceSettings(serviceId)?["RootFolder"] ?? string.Empty, hostname,
                    hostname + Path.GetExtension(osTemplateFile));
                proxy.ConvertVirtualHardDisk(server, Path.Combine(policy[UserSettings.VPS_POLICY_OS_TEMPLATES_PATH] ?? string.Empty, osTemplateFile), disk,
                    Enum.TryParse(policy[UserSettings.VPS_POLICY_VIRTUAL_DISK_TYPE], out VirtualHardDiskType diskType) ? diskType : VirtualHardDiskType.Dynamic);
                if (hddGB > 0)
                    proxy.ExpandVirtualHardDisk(server, disk, (ulong)hddGB);
                vm.VirtualHardDrivePath = new[] { disk };
            }

            VirtualMachine created = proxy.CreateVirtualMachine(server, vm);
            if (dvdInstalled)
                proxy.InsertDVD(created.VirtualMachineId, null);
            created.Name = hostname;
            created.PackageId = packageId;
            created.ServiceId = serviceId;
            int itemId = _packageController.Value.AddPackageItem(created);
            result.Value = itemId;

            if (externalAddressesNumber > 0 || externalAddresses?.Length > 0)
                AddErrorsOf(result, AddVirtualMachineExternalIPAddresses(itemId, randomExternalAddresses, externalAddressesNumber, externalAddresses, false));
            if (privateAddressesNumber > 0 || privateAddresses?.Length > 0)
                AddErrorsOf(result, AddVirtualMachinePrivateIPAddresses(itemId, randomPrivateAddresses, privateAddressesNumber, privateAddresses, false));
            if (!string.IsNullOrEmpty(summaryLetterEmail))
                AddErrorsOf(result, SendVirtualMachineSummaryLetter(itemId, summaryLetterEmail, null, true));
        }
        catch (Exception ex)
        {
            result.AddError("VPS_CREATE_VM", ex);
        }

        return result;
    }

    // CreateVirtualMachine with the smallest machine (1 core, 1 GB RAM, no addresses).
    public IntResult CreateDefaultVirtualMachine(int packageId, string server, string hostname, string osTemplate, string password,
        string summaryLetterEmail)
        => CreateVirtualMachine(packageId, server, hostname, osTemplate, password, summaryLetterEmail, 1, 1024, 0, 0, 0, 0, false, false,
            false, 0, false, null, 0, false, null, false, null, null, null);

    /// <summary>
    /// Takes an existing machine of the service into the space as its item, with the given external and management
    /// addresses of the space.
    /// </summary>
    public IntResult ImportVirtualMachine(int packageId, int serviceId, string vmId, string osTemplateFile, string adminPassword,
        bool startShutdownAllowed, bool pauseResumeAllowed, bool rebootAllowed, bool resetAllowed, bool reinstallAllowed,
        string externalNicMacAddress, int[] externalAddresses, string managementNicMacAddress, int managementAddress)
    {
        // The agent's GetVirtualMachineEx and the item tables; VirtualMachine keeps no allowed-action flags,
        // template file, password or NIC MACs, so those arguments are not stored.
        var result = new IntResult { IsSuccess = true };
        if (!_securityContext.CheckAccount(result, DemandAccount.NotDemo | DemandAccount.IsAdmin)
            || !_securityContext.CheckPackage(result, packageId, DemandPackage.IsActive))
            return result;

        try
        {
            VirtualMachine vm = GetProxy(serviceId).GetVirtualMachineEx(vmId);
            if (vm == null)
            {
                result.AddError("VPS_VM_NOT_FOUND");
                return result;
            }

            vm.PackageId = packageId;
            vm.ServiceId = serviceId;
            int itemId = _packageController.Value.AddPackageItem(vm);
            result.Value = itemId;

            foreach (int addressId in externalAddresses ?? [])
                _dataProvider.AddItemIPAddress(_securityContext.User.UserId, itemId, addressId);
            if (managementAddress > 0)
                _dataProvider.AddItemIPAddress(_securityContext.User.UserId, itemId, managementAddress);
        }
        catch (Exception ex)
        {
            result.AddError("VPS_IMPORT_VM", ex);
        }

        return result;
    }

    /// <summary>Sets the machine's cores and RAM on its host, grows its first disk to hddGB, and keeps the change on the item.</summary>
    public ResultObject UpdateVirtualMachineConfiguration(int itemId, int cpuCores, int ramMB, int hddGB, int hddIOPSmin, int hddIOPSmax,
        int snapshots, bool dvdInstalled, bool bootFromCD, bool numLock, VirtualMachine otherSettings)
    {
        // The agent's UpdateVirtualMachine/ExpandVirtualHardDisk; IOPS, snapshots, DVD, boot and NumLock have no
        // VirtualMachine member.
        return OnMachine(itemId, (vm, proxy) =>
        {
            VirtualMachine live = proxy.GetVirtualMachine(vm.VirtualMachineId) ?? vm;
            live.ProcessorCount = cpuCores;
            live.RamSize = ramMB;
            if (otherSettings?.AvailabilitySets != null)
                live.AvailabilitySets = otherSettings.AvailabilitySets;
            proxy.UpdateVirtualMachine(live);

            string disk = live.VirtualHardDrivePath?.FirstOrDefault();
            if (hddGB > 0 && !string.IsNullOrEmpty(disk))
            {
                string server = proxy.GetVmServer(vm.VirtualMachineId);
                VirtualHardDiskInfo info = proxy.GetVirtualHardDiskInfo(server, disk);
                if (info == null || info.MaxInternalSize < hddGB * BytesInGB)
                    proxy.ExpandVirtualHardDisk(server, disk, (ulong)hddGB);
            }

            vm.ProcessorCount = cpuCores;
            vm.RamSize = ramMB;
            vm.AvailabilitySets = live.AvailabilitySets;
            _packageController.Value.UpdatePackageItem(vm);
        }, "VPS_UPDATE_CONFIGURATION");
    }

    // The agent's RenameVirtualMachine and the item's name; updateNetBIOS is not acted on (no KVP item names the NetBIOS
    // name inside the guest).
    public ResultObject UpdateVirtualMachineHostName(int itemId, string hostname, bool updateNetBIOS)
        => OnMachine(itemId, (vm, proxy) =>
        {
            proxy.RenameVirtualMachine(vm.VirtualMachineId, hostname);
            vm.Name = hostname;
            _packageController.Value.UpdatePackageItem(vm);
        }, "VPS_CHANGE_HOSTNAME");

    // Refuses: the agent has no call that sets a guest's administrator password (no KVP item name for it is given).
    public ResultObject ChangeAdministratorPassword(int itemId, string password)
        => OnMachine(itemId, (vm, proxy) => throw new NotSupportedException(
            "The administrator password of a machine cannot be changed: the server agent has no call for it."), "VPS_CHANGE_ADMIN_PASSWORD");

    // Refuses: the agent has no network-adapter call and VirtualMachine holds no adapters.
    public void UpdateMacAddress(int itemId, string adapter, string mac)
        => throw new NotSupportedException("The MAC address of a machine's adapter cannot be set: the server agent has no call for it.");

    /// <summary>
    /// Exports the machine first when asked (to exportPath, else the service's export path), deletes it on its host
    /// (its files kept when saveFiles), frees its addresses and removes its item.
    /// </summary>
    public ResultObject DeleteVirtualMachine(int itemId, bool saveFiles, bool exportVps, string exportPath)
        => OnMachine(itemId, (vm, proxy) =>
        {
            if (exportVps)
                proxy.ExportVirtualMachine(vm.VirtualMachineId, string.IsNullOrEmpty(exportPath) ? GetDefaultExportPath(itemId) : exportPath);

            // DeleteVirtualMachineEx is the agent's delete that also removes the machine's files.
            if (saveFiles)
                proxy.DeleteVirtualMachine(vm.VirtualMachineId);
            else
                proxy.DeleteVirtualMachineEx(vm.VirtualMachineId);

            _dataProvider.DeleteItemIPAddresses(_securityContext.User.UserId, itemId);
            _dataProvider.DeleteItemPrivateIPAddresses(_securityContext.User.UserId, itemId);
            _packageController.Value.DeletePackageItem(itemId);
        }, "VPS_DELETE_VM");

    // Refuses: a reinstall needs the machine's OS template, which neither the item (VirtualMachine) nor the agent keeps.
    public int ReinstallVirtualMachine(int itemId, string adminPassword, bool preserveVirtualDiskFiles, bool saveVirtualDisk, bool exportVps,
        string exportPath)
        => throw new NotSupportedException("A machine cannot be reinstalled: its OS template is kept nowhere.");

    #endregion

    #region Networking

    // The space's addresses of the VPS external pool.
    public NetworkAdapterDetails GetExternalNetworkDetails(int packageId)
    {
        var addresses = _serverController.Value.GetPackageIPAddresses(packageId, 0, IPAddressPool.VpsExternalNetwork, null, null, null, 0,
            int.MaxValue, false)?.Items ?? [];
        return ToDetails(addresses.Select(ToAdapterAddress).ToArray());
    }

    // The space's private addresses.
    public NetworkAdapterDetails GetPrivateNetworkDetails(int packageId)
        => ToDetails(GetPackagePrivateIPAddresses(packageId).Select(ToAdapterAddress).ToArray());

    /// <summary>The machine's addresses of the VPS external pool.</summary>
    public NetworkAdapterDetails GetExternalNetworkAdapterDetails(int itemId)
        => ToDetails(GetItemExternalAddresses(itemId).Select(ToAdapterAddress).ToArray());

    /// <summary>The machine's private addresses.</summary>
    public NetworkAdapterDetails GetPrivateNetworkAdapterDetails(int itemId)
        => ToDetails(GetItemPrivateAddresses(itemId).Select(ToAdapterAddress).ToArray());

    // Refuses: the agent has no call that lists a machine's network adapters and VirtualMachine holds none.
    public VirtualMachineNetworkAdapter[] GetVirtualMachineNetworkingDetails(int itemId)
        => throw new NotSupportedException("The network adapters of a machine cannot be read: the server agent has no call for them.");

    /// <summary>
    /// Gives the machine the space's external addresses: addressesNumber random unassigned ones, or the listed ones. With
    /// provisionKvp the addresses are only assigned to the item (no guest network KVP items are set).
    /// </summary>
    public ResultObject AddVirtualMachineExternalIPAddresses(int itemId, bool selectRandom, int addressesNumber, int[] addressId,
        bool provisionKvp)
        => OnMachine(itemId, (vm, proxy) =>
        {
            int[] ids = selectRandom
                ? _serverController.Value.GetPackageUnassignedIPAddresses(vm.PackageId, IPAddressPool.VpsExternalNetwork)
                    .OrderBy(_ => Random.Shared.Next()).Take(addressesNumber).Select(address => address.PackageAddressID).ToArray()
                : addressId ?? [];
            foreach (int id in ids)
                _dataProvider.AddItemIPAddress(_securityContext.User.UserId, itemId, id);
        }, "VPS_ADD_EXTERNAL_IP");

    public ResultObject SetVirtualMachinePrimaryExternalIPAddress(int itemId, int addressId, bool provisionKvp)
        => OnMachine(itemId, (vm, proxy) => _dataProvider.SetItemPrimaryIPAddress(_securityContext.User.UserId, itemId, addressId),
            "VPS_SET_PRIMARY_EXTERNAL_IP");

    public ResultObject DeleteVirtualMachineExternalIPAddresses(int itemId, int[] addressId, bool provisionKvp)
        => OnMachine(itemId, (vm, proxy) =>
        {
            foreach (int id in addressId ?? [])
                _dataProvider.DeleteItemIPAddress(_securityContext.User.UserId, itemId, id);
        }, "VPS_DELETE_EXTERNAL_IP");

    /// <summary>
    /// Gives the machine the listed private addresses, or (selectRandom) the first addressesNumber ones of the VPS service's
    /// private network that no machine of the space holds: from its PrivateIPAddress setting up to the last host of the
    /// network its PrivateSubnetMask setting gives.
    /// </summary>
    public ResultObject AddVirtualMachinePrivateIPAddresses(int itemId, bool selectRandom, int addressesNumber, string[] addresses,
        bool provisionKvp)
        => OnMachine(itemId, (vm, proxy) =>
        {
            if (selectRandom)
            {
                var settings = _serverController.Value.GetServiceSettings(vm.ServiceId);
                if (!global::System.Net.IPAddress.TryParse(settings?["PrivateIPAddress"], out _) || !global::System.Net.IPAddress.TryParse(settings?["PrivateSubnetMask"], out _))
                    throw new InvalidOperationException("The VPS service's PrivateIPAddress and PrivateSubnetMask settings give no private network.");
                uint start = ServerController.ToUInt32(settings["PrivateIPAddress"]), mask = ServerController.ToUInt32(settings["PrivateSubnetMask"]), last = (start & mask) | ~mask;
                var taken = GetPackagePrivateIPAddresses(vm.PackageId).Select(a => a.IPAddress).ToHashSet();
                addresses = Enumerable.Range(0, (int)Math.Min(last - start, int.MaxValue)).Select(i => ServerController.ToIPString(start + (uint)i))
                    .Where(a => !taken.Contains(a)).Take(addressesNumber).ToArray();
            }
            foreach (string address in addresses ?? [])
                _dataProvider.AddItemPrivateIPAddress(_securityContext.User.UserId, itemId, address);
        }, "VPS_ADD_PRIVATE_IP");

    public ResultObject SetVirtualMachinePrimaryPrivateIPAddress(int itemId, int addressId, bool provisionKvp)
        => OnMachine(itemId, (vm, proxy) => _dataProvider.SetItemPrivatePrimaryIPAddress(_securityContext.User.UserId, itemId, addressId),
            "VPS_SET_PRIMARY_PRIVATE_IP");

    public ResultObject DeleteVirtualMachinePrivateIPAddresses(int itemId, int[] addressId, bool provisionKvp)
        => OnMachine(itemId, (vm, proxy) =>
        {
            foreach (int id in addressId ?? [])
                _dataProvider.DeleteItemPrivateIPAddress(_securityContext.User.UserId, itemId, id);
        }, "VPS_DELETE_PRIVATE_IP");

    #endregion

    #region Summary letter

    /// <summary>Fills the template with the machine (VM), its space (space), the space's owner (user) and the flags.</summary>
    public string EvaluateVirtualMachineTemplate(int itemId, bool emailMode, bool creation, string template)
    {
        // EvaluateTemplate as the other letters use it.
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        PackageInfo package = vm == null ? null : _packageController.Value.GetPackage(vm.PackageId);
        if (package == null || string.IsNullOrEmpty(template))
            return null;

        var items = new Hashtable
        {
            ["VM"] = vm,
            ["space"] = package,
            ["user"] = _userController.Value.GetUser(package.UserId),
            ["Email"] = emailMode,
            ["Creation"] = creation,
            ["ExternalAddresses"] = GetItemExternalAddresses(itemId),
            ["PrivateAddresses"] = GetItemPrivateAddresses(itemId)
        };
        return _packageController.Value.EvaluateTemplate(template, items);
    }

    /// <summary>The VPS summary letter of the space's owner, filled for the machine (text body in e-mail mode for a text-mail owner).</summary>
    public string GetVirtualMachineSummaryText(int itemId, bool emailMode, bool creation)
    {
        UserInfo owner = GetMachineOwner(itemId);
        if (owner == null)
            return null;

        var template = _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.VPS_SUMMARY_LETTER);
        string body = emailMode && !owner.HtmlMail ? template?.TextBody : template?.HtmlBody;
        return EvaluateVirtualMachineTemplate(itemId, emailMode, creation, body);
    }

    public ResultObject SendVirtualMachineSummaryLetter(int itemId, string to, string bcc, bool creation)
    {
        var result = new ResultObject { IsSuccess = true };
        UserInfo owner = GetMachineOwner(itemId);
        var template = owner == null ? null : _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.VPS_SUMMARY_LETTER);
        string body = GetVirtualMachineSummaryText(itemId, true, creation);
        if (template == null || string.IsNullOrEmpty(body))
        {
            result.AddError("VPS_SUMMARY_TEMPLATE_IS_EMPTY");
            return result;
        }

        string subject = EvaluateVirtualMachineTemplate(itemId, true, creation, template.Subject);
        int sent = _mailHelper.Value.SendMessage(template.From, to, template.CC, bcc, subject, body, null,
            global::System.Net.Mail.MailPriority.Normal, owner.HtmlMail, null, null);
        if (sent != 0)
            result.AddError("VPS_SEND_SUMMARY_LETTER_CODE:" + sent);
        return result;
    }

    #endregion

    #region Permissions and audit log

    // Refuses (the four permission members): VirtualMachinePermission carries no state and no table or procedure keeps
    // machine permissions.
    public List<VirtualMachinePermission> GetSpaceUserPermissions(int packageId) => throw PermissionsNotKept();

    public int UpdateSpaceUserPermissions(int packageId, VirtualMachinePermission[] permissions) => throw PermissionsNotKept();

    public List<VirtualMachinePermission> GetVirtualMachinePermissions(int itemId) => throw PermissionsNotKept();

    public int UpdateVirtualMachineUserPermissions(int itemId, VirtualMachinePermission[] permissions) => throw PermissionsNotKept();

    /// <summary>The space's audit-log records of the period; severity -1 takes every severity.</summary>
    public List<LogRecord> GetSpaceAuditLog(int packageId, DateTime startPeriod, DateTime endPeriod, int severity, string sortColumn,
        int startRow, int maximumRows)
        => GetAuditLog(packageId, 0, startPeriod, endPeriod, severity, sortColumn, startRow, maximumRows);

    /// <summary>The machine's audit-log records of the period; severity -1 takes every severity.</summary>
    public List<LogRecord> GetVirtualMachineAuditLog(int itemId, DateTime startPeriod, DateTime endPeriod, int severity, string sortColumn,
        int startRow, int maximumRows)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        return vm == null ? null : GetAuditLog(vm.PackageId, itemId, startPeriod, endPeriod, severity, sortColumn, startRow, maximumRows);
    }

    #endregion

    #region SCVMM virtual networks

    /// <summary>The virtual networks (with their subnets) of every SCVMM VPS2016 service.</summary>
    public ServiceVirtualNetworkSubnets[] GetAllVirtualNetworkSubnets()
        => GetServicesWithExtendedDvdSupport()
            .SelectMany(service => (GetProxy(service.ServiceId).GetVirtualNetworkSubnets() ?? [])
                .Select(network => new ServiceVirtualNetworkSubnets { ServiceId = service.ServiceId, Name = network.Name, Subnets = network.Subnets }))
            .ToArray();

    /// <summary>The SCVMM networks that no customer of their service uses yet (VirtualizationServerDataProvider.GetServiceVmNetworks).</summary>
    public ServiceVirtualNetworkSubnets[] GetAvailableForImportVirtualNetworkSubnets()
    {
        ILookup<int, string> used = _virtualizationDataProvider.GetServiceVmNetworks();
        return GetAllVirtualNetworkSubnets()
            .Where(network => !used[network.ServiceId].Contains(network.Name, StringComparer.OrdinalIgnoreCase))
            .ToArray();
    }

    // As the import listings (GetUsersForImportNetwork/GetPackagesForImportNetwork), which count a user as holding a
    // network through the user setting SCVMM/VmNetworkName; the space must use the service.
    public void ImportVirtualNetwork(int serviceId, string networkName, int userId, int packageId)
    {
        if (_securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin) < 0)
            throw new UnauthorizedAccessException("Only an administrator may import a virtual network.");
        if (GetPackageServiceId(packageId) != serviceId)
            throw new ArgumentException("The space does not use the service.", nameof(packageId));

        UserSettings settings = _userController.Value.GetUserSettings(userId, UserSettings.SCVMM);
        settings["VmNetworkName"] = networkName;
        _userController.Value.UpdateUserSettings(settings);
    }

    // As ImportVirtualNetwork: the space's service is SCVMM and its owner holds a network (SCVMM/VmNetworkName).
    public bool IsVirtualNetworkEnabled(int packageId)
    {
        PackageInfo package = _packageController.Value.GetPackage(packageId);
        return package != null && IsScVmmEnabled(packageId)
               && !string.IsNullOrEmpty(_userController.Value.GetUserSettings(package.UserId, UserSettings.SCVMM)?["VmNetworkName"]);
    }

    // The same rule for a service: it is an SCVMM service.
    public bool IsVirtualNetworkEnabledByServiceId(int serviceId)
        => string.Equals(_serverController.Value.GetServiceInfo(serviceId)?.ProviderName, UserSettings.SCVMM, StringComparison.OrdinalIgnoreCase);

    #endregion

    private static void AddErrorsOf(ResultObject result, ResultObject step)
    {
        foreach (string code in step.ErrorCodes ?? [])
            result.AddError(code);
    }

    private static NotSupportedException PermissionsNotKept()
        => new("Virtual machine permissions cannot be kept: VirtualMachinePermission has no members and no table holds them.");

    private UserSettings GetPolicy(int userId) => _userController.Value.GetUserSettings(userId, VpsPolicySettings);

    // The policy editor stores the library as XML of its LibraryItem list (SettingsVpsPolicy.GetConfigXml);
    // read here as the serialized LibraryItem array.
    private LibraryItem[] GetPolicyLibrary(int userId, string settingName)
    {
        string xml = GetPolicy(userId)?[settingName];
        if (string.IsNullOrWhiteSpace(xml))
            return [];

        using var reader = new StringReader(xml);
        return (LibraryItem[])new XmlSerializer(typeof(LibraryItem[])).Deserialize(reader);
    }

    private UserInfo GetMachineOwner(int itemId)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        PackageInfo package = vm == null ? null : _packageController.Value.GetPackage(vm.PackageId);
        return package == null ? null : _userController.Value.GetUser(package.UserId);
    }

    private List<PackageIPAddress> GetItemExternalAddresses(int itemId)
    {
        using IDataReader reader = _dataProvider.GetItemIPAddresses(_securityContext.User.UserId, itemId, (int)IPAddressPool.VpsExternalNetwork);
        return reader.CreateListFromDataReader<PackageIPAddress>();
    }

    private List<PrivateIPAddress> GetItemPrivateAddresses(int itemId)
    {
        using IDataReader reader = _dataProvider.GetItemPrivateIPAddresses(_securityContext.User.UserId, itemId);
        return reader.CreateListFromDataReader<PrivateIPAddress>();
    }

    private static NetworkAdapterIPAddress ToAdapterAddress(PackageIPAddress address) => new()
    {
        AddressId = address.PackageAddressID,
        IPAddress = address.ExternalIP,
        SubnetMask = address.SubnetMask,
        DefaultGateway = address.DefaultGateway,
        IsPrimary = address.IsPrimary
    };

    private static NetworkAdapterIPAddress ToAdapterAddress(PrivateIPAddress address) => new()
    {
        AddressId = address.PrivateAddressID,
        IPAddress = address.IPAddress,
        IsPrimary = address.IsPrimary
    };

    private static NetworkAdapterDetails ToDetails(NetworkAdapterIPAddress[] addresses) => new()
    {
        IPAddresses = addresses,
        SubnetMask = addresses.FirstOrDefault(address => !string.IsNullOrEmpty(address.SubnetMask))?.SubnetMask
    };

    private List<LogRecord> GetAuditLog(int packageId, int itemId, DateTime startPeriod, DateTime endPeriod, int severity, string sortColumn,
        int startRow, int maximumRows)
    {
        bool all = severity < 0;
        var filter = new AuditLogTablePagedFilter
        {
            UserId = _securityContext.User.UserId,
            PackageId = packageId,
            ItemId = itemId,
            StartDate = startPeriod,
            EndDate = endPeriod,
            IsInformation = all || severity == (int)AuditLogSeverity.Info,
            IsWarning = all || severity == (int)AuditLogSeverity.Warning,
            IsError = all || severity == (int)AuditLogSeverity.Error,
            PageSize = maximumRows > 0 ? maximumRows : int.MaxValue,
            PageIndex = maximumRows > 0 ? startRow / maximumRows : 0
        };
        if (!string.IsNullOrEmpty(sortColumn))
        {
            string[] parts = sortColumn.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (Enum.TryParse(parts[0], true, out AuditLogViewColumns column))
                filter.SortColumn = column;
            filter.SortDirection = parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)
                ? OrderDirection.Desc
                : OrderDirection.Asc;
        }

        return _auditLogController.Value.GetAuditLogRecordsPaged(filter).Records.ToList();
    }
}
