/*
 * Declares Azure IoT operations on devices by int id: reading the twin, updating desired
 * properties, unmapping, remapping, sending commands and naming, plus provisioning by device GUID.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.AzureIoT;

namespace TalleRex.CoreEnterpriseServer
{
    public interface IAzureIoTController : IController
    {
        DeviceTwin GetTwin(int deviceId);

        void UpdateDesiredProperies(int deviceId, List<TwinProperty> desiredProperties);

        void Unmap(int deviceId);

        void Remap(int deviceId);

        bool SendDeviceCommand(int deviceId, object command);

        void ProvisioningIoT(Guid deviceGuid);

        string GetIoTDeviceName(int deviceId);
    }
}
