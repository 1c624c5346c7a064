namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// Who a bundle's download link is minted for: the technician who asked for the bundle (Requester), the
/// bundle-ready mail (BundleReady, the only purpose that may carry a PIN), or someone it is shared with (Shared).
/// </summary>
public enum DiagnosticBundleLinkPurpose
{
    Requester,
    BundleReady,
    Shared
}
