/*
 * Declares an immutable positional record pairing a host name with three optional integer ids.
 */
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
#pragma warning restore IDE0130 // Namespace does not match folder structure

/// <summary>
/// Record equality is by value, so targets with identical fields compare equal.
/// </summary>
public sealed record RdsHostTarget(int? ItemId, string HostName, int? ServerId, int? AzureServiceId);
