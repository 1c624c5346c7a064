namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// Resolves the <see cref="CloudUpdateModeEnum"/> a device should actually run
    /// based on the configured template mode and the per-device readiness assessment.
    /// Pure function with no I/O.
    /// </summary>
    public static class CloudUpdateModeResolver
    {
        /// <summary>
        /// Returns the effective agent-side mode. When the admin asked the org for a
        /// cloud-managed state but this device isn't ready for it, falls back according
        /// to <see cref="CloudUpdateFallbackModeEnum"/>.
        /// </summary>
        public static CloudUpdateModeEnum GetEffectiveMode(
            CloudUpdateModeEnum templateMode,
            CloudUpdateReadiness readiness,
            CloudUpdateFallbackModeEnum fallbackMode)
        {
            switch (templateMode)
            {
                case CloudUpdateModeEnum.Wufb:
                    // Wufb is kept when the device is ready for Wufb alone or for both modes; any
                    // other readiness falls back.
                    return readiness == CloudUpdateReadiness.ReadyForWufb
                        || readiness == CloudUpdateReadiness.ReadyForWufbAndAutopatch
                            ? templateMode
                            : (CloudUpdateModeEnum)fallbackMode;

                // Autopatch needs the combined readiness. A device ready only for Wufb still falls
                // back, and not to Wufb unless the fallback enum says so.
                case CloudUpdateModeEnum.Autopatch:
                    return readiness == CloudUpdateReadiness.ReadyForWufbAndAutopatch
                        ? templateMode
                        : (CloudUpdateModeEnum)fallbackMode;

                // Modes that are not cloud-managed pass through unchanged whatever the readiness.
                default:
                    return templateMode;
            }
        }

        /// <summary>
        /// True only for Wufb and Autopatch. Every other mode, including any new one, counts as not
        /// cloud-managed.
        /// </summary>
        public static bool IsCloudManaged(CloudUpdateModeEnum mode)
        {
            return mode == CloudUpdateModeEnum.Wufb || mode == CloudUpdateModeEnum.Autopatch;
        }
    }
}
