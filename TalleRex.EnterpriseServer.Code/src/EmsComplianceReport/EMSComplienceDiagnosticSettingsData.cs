/*
 * Holds the result of one workspace's diagnostic-settings check: its name, a pass flag and a
 * status message.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSComplienceDiagnosticSettingsData
    {
        public string WorkspaceName { get; set; }
        public bool MeetRequirements { get; set; }
        public string StatusInfoMessage { get; set; }
    }
}
