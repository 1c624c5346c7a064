using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// Resolves the process ring setting for a device: the organization's setting is the default and a
/// per-device setting overrides it.
/// </summary>
public static class DiagnosticsProcessRingResolver
{
    /// <summary>
    /// The ring size is only used when the resolved mode is Enabled; any other mode yields a size
    /// of 0.
    /// </summary>
    public const int WorkstationRingSize = 10_000;

    public const int ServerRingSize = 50_000;

    /// <summary>
    /// Resolves the mode and size the agent will run against, and writes the reason in the words the
    /// device record shows.
    /// </summary>
    public static DeviceProcessRingInfo Resolve(
        ProcessRingMode organizationMode,
        DexBand threshold,
        ProcessRingMode? deviceOverride,
        DexBand? deviceBand,
        bool serviceLevelCovered,
        bool isServer)
    {
        // Defensive: 0 is "never stored", and should resolve rather than disable the setting.
        DexBand effectiveThreshold = threshold == 0 ? DexBand.Healthy : threshold;

        // The inherited mode is worked out even when a device override exists, because the device
        // record shows both values.
        ProcessRingMode inherited = Apply(organizationMode, effectiveThreshold, deviceBand, serviceLevelCovered, out string inheritedReason);

        ProcessRingMode resolved;
        string reason;
        if (deviceOverride is { } mode)
        {
            // An override is run through the same rules as the organization setting, so an
            // EnabledFromBand override still depends on service level and band.
            resolved = Apply(mode, effectiveThreshold, deviceBand, serviceLevelCovered, out string overrideReason);
            reason = "Set on this device: " + overrideReason;
        }
        else
        {
            resolved = inherited;
            reason = "Inherited from the organization: " + inheritedReason;
        }

        return new DeviceProcessRingInfo
        {
            OrganizationMode = organizationMode,
            HealthBandThreshold = effectiveThreshold,
            DeviceOverride = deviceOverride,
            InheritedMode = inherited,
            ResolvedMode = resolved,
            RingSize = resolved == ProcessRingMode.Enabled
                ? (isServer ? ServerRingSize : WorkstationRingSize)
                : 0,
            Reason = reason,
        };
    }

    /// <summary>A device whose OS caption names a server edition.</summary>
    public static bool IsServer(string osCaption) =>
        osCaption is not null && osCaption.IndexOf("Server", StringComparison.OrdinalIgnoreCase) >= 0;

    private static ProcessRingMode Apply(
        ProcessRingMode mode, DexBand threshold, DexBand? band, bool covered, out string reason)
    {
        switch (mode)
        {
            case ProcessRingMode.Enabled:
                reason = "on.";
                return ProcessRingMode.Enabled;

            case ProcessRingMode.EnabledFromBand:
                // Bands are compared by number, not by name.
                if (!covered)
                {
                    // Service level is checked first, so a device without coverage is off whatever
                    // its band is.
                    reason = "by health band, but the organization's service level does not include it, so off.";
                    return ProcessRingMode.Disabled;
                }
                if (band is not { } b)
                {
                    reason = "by health band, and the device has no health score yet, so off.";
                    return ProcessRingMode.Disabled;
                }
                // A higher band number means worse health: a band numerically at or above the
                // threshold turns the ring on.
                if ((int)b >= (int)threshold)
                {
                    reason = $"by health band: {b} is at or below {threshold}, so on.";
                    return ProcessRingMode.Enabled;
                }
                reason = $"by health band: {b} is better than {threshold}, so off.";
                return ProcessRingMode.Disabled;

            default:
                // Every mode other than Enabled and EnabledFromBand, including unknown values,
                // resolves to off.
                reason = "off.";
                return ProcessRingMode.Disabled;
        }
    }
}
