using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    /// <summary>
    /// Narrows a signature's fleet to what the caller may see (WindowsAgentController.GetDiagnosticSignatureFleet):
    /// FleetDeviceCount counts every device that showed the signature; Devices and VisibleDeviceCount hold those of the
    /// organizations the caller can see (all for an administrator), only the one organization when it is given.
    /// </summary>
    public static class DiagnosisFleetScope
    {
        public static DiagnosticSignatureFleet Build(string signature, int days,
            IReadOnlyList<DiagnosticSignatureFleetDevice> devices, int? orgItemId, bool isAdministrator,
            Func<int, bool> canSeeOrganization)
        {
            devices ??= Array.Empty<DiagnosticSignatureFleetDevice>();
            var visible = devices
                .Where(d => orgItemId == null || d.OrgItemId == orgItemId)
                .Where(d => isAdministrator || (d.OrgItemId.HasValue && canSeeOrganization(d.OrgItemId.Value)))
                .OrderByDescending(d => d.LastSeenUtc)
                .ToList();
            return new DiagnosticSignatureFleet
            {
                Signature = signature,
                Days = days,
                FleetDeviceCount = devices.Count,
                VisibleDeviceCount = visible.Count,
                Devices = visible
            };
        }
    }
}
