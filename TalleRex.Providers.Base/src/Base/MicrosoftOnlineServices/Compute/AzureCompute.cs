/*
 * Declares Newtonsoft.Json shapes for compute responses: managed disk lists and settings, VM
 * extension lists and settings, and VM lists whose properties nest hardware, storage, network and
 * diagnostics profiles. Deserialization fills the nested objects from camelCase fields and leaves
 * absent ones null. JsonIgnore getters on the disk and VM property classes flatten nested values
 * that are read often. They use null-conditional chains, so a missing link yields null instead of
 * throwing. The network profile refers to interfaces through a reference type from the Network
 * namespace.
 */
using System;
using Newtonsoft.Json;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Network;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Compute
{
    /// <summary>
    /// Class for AzureManagedDisks
    /// </summary>
    public class AzureManagedDisks
    {
        /// <summary>
        /// Items is null, not empty, when the payload has no "value" field.
        /// </summary>
        [JsonProperty("value")]
        public AzureManagedDiskItem[] Items { get; set; }
    }

    /// <summary>
    /// Class for AzureManagedDiskSku
    /// </summary>
    public class AzureManagedDiskSku
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
    /// <summary>
    /// Properties strongly typed class for AzureManagedDiskProperties
    /// </summary>
    public class AzureManagedDiskProperties
    {
        /// <summary>
        /// Nullable int, so a missing diskSizeGB stays null rather than reading as zero.
        /// </summary>
        [JsonProperty("diskSizeGB")]
        public int? DiskSizeGB { get; set; }

        [JsonProperty("osType")]
        public string OsType { get; set; }

        [JsonProperty("diskState")]
        public string DiskState { get; set; }

        [JsonProperty("encryption")]
        public AzureManagedDiskEncryption Encryption { get; set; }

        [JsonProperty("publicNetworkAccess")]
        public string PublicNetworkAccess { get; set; }

        [JsonProperty("networkAccessPolicy")]
        public string NetworkAccessPolicy { get; set; }

        /// <summary>
        /// JsonIgnore keeps this derived getter out of serialized output; it returns null when
        /// Encryption is null, otherwise Encryption.Type.
        /// </summary>
        [JsonIgnore]
        public string EncryptionType => Encryption?.Type;
    }
    /// <summary>
    /// Class for AzureManagedDiskEncryption
    /// </summary>
    public class AzureManagedDiskEncryption
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("diskEncryptionSetId")]
        public string DiskEncryptionSetId { get; set; }
    }

    /// <summary>
    /// Class for AzureVirtualMachineExtensions
    /// </summary>
    public class AzureVirtualMachineExtensions
    {
        [JsonProperty("value")]
        public AzureVmExtensionItem[] Items { get; set; }
    }
    /// <summary>
    /// Properties strongly typed class for AzureVmExtensionProperties
    /// </summary>
    public class AzureVmExtensionProperties
    {
        [JsonProperty("publisher")]
        public string Publisher { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("typeHandlerVersion")]
        public string TypeHandlerVersion { get; set; }

        /// <summary>
        /// Null marks an absent field, which is distinct from false.
        /// </summary>
        [JsonProperty("enableAutomaticUpgrade")]
        public bool? EnableAutomaticUpgrade { get; set; }

        [JsonProperty("provisioningState")]
        public string ProvisioningState { get; set; }
    }

    /// <summary>
    /// Class for AzureVirtualMachines
    /// </summary>
    public class AzureVirtualMachines
    {
        [JsonProperty("value")]
        public AzureVirtualMachineItem[] Items { get; set; }
    }
    /// <summary>
    /// Properties strongly typed class for AzureVirtualMachineProperties
    /// </summary>
    public class AzureVirtualMachineProperties
    {
        [JsonProperty("vmId")]
        public string VmId { get; set; }

        [JsonProperty("hardwareProfile")]
        public AzureVmHardwareProfile HardwareProfile { get; set; }

        [JsonProperty("storageProfile")]
        public AzureVmStorageProfile StorageProfile { get; set; }

        [JsonProperty("networkProfile")]
        public AzureVmNetworkProfile NetworkProfile { get; set; }

        [JsonProperty("diagnosticsProfile")]
        public AzureVmDiagnosticsProfile DiagnosticsProfile { get; set; }

        [JsonProperty("provisioningState")]
        public string ProvisioningState { get; set; }

        /// <summary>
        /// The four JsonIgnore getters below read through nested profiles without being serialized,
        /// and each null-conditional chain stops at the first null. For example, a StorageProfile
        /// whose OsDisk is null makes both OsType and OsDiskManagedDiskId null.
        /// </summary>
        [JsonIgnore]
        public string VmSize => HardwareProfile?.VmSize;

        [JsonIgnore]
        public string OsType => StorageProfile?.OsDisk?.OsType;

        [JsonIgnore]
        public string OsDiskManagedDiskId => StorageProfile?.OsDisk?.ManagedDisk?.Id;

        /// <summary>
        /// Stays nullable because a missing profile and a missing enabled field both produce null,
        /// while only an explicit value gives true or false.
        /// </summary>
        [JsonIgnore]
        public bool? BootDiagnosticsEnabled => DiagnosticsProfile?.BootDiagnostics?.Enabled;
    }
    /// <summary>
    /// Class for AzureVmHardwareProfile
    /// </summary>
    public class AzureVmHardwareProfile
    {
        [JsonProperty("vmSize")]
        public string VmSize { get; set; }
    }
    /// <summary>
    /// Class for AzureVmStorageProfile
    /// </summary>
    public class AzureVmStorageProfile
    {
        [JsonProperty("osDisk")]
        public AzureVmOsDisk OsDisk { get; set; }
    }
    /// <summary>
    /// Class for AzureVmNetworkProfile
    /// </summary>
    public class AzureVmNetworkProfile
    {
        /// <summary>
        /// Null when the field is absent, and each element is a reference object rather than a full
        /// interface description.
        /// </summary>
        [JsonProperty("networkInterfaces")]
        public AzureResourceReference[] NetworkInterfaces { get; set; }
    }
    /// <summary>
    /// Class for AzureVmDiagnosticsProfile
    /// </summary>
    public class AzureVmDiagnosticsProfile
    {
        [JsonProperty("bootDiagnostics")]
        public AzureVmBootDiagnostics BootDiagnostics { get; set; }
    }
    /// <summary>
    /// Class for AzureVmBootDiagnostics
    /// </summary>
    public class AzureVmBootDiagnostics
    {
        [JsonProperty("enabled")]
        public bool? Enabled { get; set; }

        [JsonProperty("storageUri")]
        public string StorageUri { get; set; }
    }
    /// <summary>
    /// Class for AzureVmIdentity
    /// </summary>
    public class AzureVmIdentity
    {
        /// <summary>
        /// Type and PrincipalId both stay as raw strings, and either is null when missing.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("principalId")]
        public string PrincipalId { get; set; }
    }
}
