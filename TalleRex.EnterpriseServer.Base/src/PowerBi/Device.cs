/*
 * Describes a customer's device with its type, an optional Guid and the time of its last
 * heartbeat.
 */
using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.PowerBi;

public class Device
{
    public int Id { get; set; }
    public int CustomerId { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Nullable, so a device can exist with no Guid.
    /// </summary>
    public Guid? Guid { get; set; }
    public string Info { get; set; }
    public string FriendlyName { get; set; }
    public DeviceType DeviceType { get; set; }
    public DateTime? LastHeartbeat { get; set; }
}
