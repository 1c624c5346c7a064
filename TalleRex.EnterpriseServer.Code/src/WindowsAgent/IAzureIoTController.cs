/*
 * Declares operations on a device identified by an integer deviceId and extends IController. Twin
 * reads and desired-property updates are synchronous, while Unmap, Remap and GetUpTime return
 * Task. Provisioning starts from a Guid and returns an int.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
using System;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public interface IAzureIoTController : IController

    {
        DeviceTwin GetTwin(int deviceId);

        void UpdateDesiredProperies(int deviceId, global::System.Collections.Generic.List<TwinProperty> desiredProperties);
        global::System.Threading.Tasks.Task Unmap(int deviceId);

        global::System.Threading.Tasks.Task Remap(int deviceId);

        /// <summary>
        /// The TimeSpan is nullable, so the awaited result can be null.
        /// </summary>
        global::System.Threading.Tasks.Task<TimeSpan?> GetUpTime(int deviceId);

        /// <summary>
        /// The command is typed as object; throwOnError defaults to true and expiryTimeUtc to null.
        /// </summary>
        bool SendDeviceCommand(int deviceId, object command, bool throwOnError = true,
            DateTime? expiryTimeUtc = null);

        int ProvisioningIoT(Guid deviceGuid, int? itemId = null);
        string GetIoTDeviceName(int deviceId);

        DeviceRenamedResult DeviceRenamed(int deviceId, string name);
    }
}
