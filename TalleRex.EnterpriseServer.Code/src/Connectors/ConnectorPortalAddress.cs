using TalleRex.EnterpriseServer.Code.System;

namespace TalleRex.EnterpriseServer.Code.Connectors
{
    /// <summary>
    /// Resolves the public portal endpoint from the account system settings.
    /// </summary>
    public static class ConnectorPortalAddress
    {
        /// <summary>
        /// Reads PortalUrl from the AccountSettings system setting.
        /// Returns an empty string when the value cannot be resolved.
        /// </summary>
        public static string Resolve(ISystemController systemController)
        {
            try
            {
                string? portalUrl = systemController.GetSystemSettings("AccountSettings")?["PortalUrl"];

                return string.IsNullOrWhiteSpace(portalUrl) ? string.Empty : portalUrl.Trim().TrimEnd('/');
            }
            catch (global::System.Exception )
            {
                // Any failure reading the settings yields an empty string, so callers never see an
                // exception.
                return string.Empty;
            }
        }
    }
}
