/*
 * Holds the data for a Microsoft 365 backup protection alert letter: a recipient, a list of
 * organizations each with its own list of findings, and summary counts. The constructors start
 * both lists empty, so callers can add to them at once. The counts, HasCritical and the protected
 * and total unit figures are set by the caller and are not computed from the lists here.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;
public class M365BackupProtectionAlertLetter: StatementModel
{
    public M365BackupProtectionAlertLetter()
    {
        Organizations = [];
    }

    public UserInfoInternal User { get; set; }

    /// <summary>
    /// Tagged with ForeachStatement so that each element is named Organization.
    /// </summary>
    [ForeachStatement(Variable = "Organization")]
    public List<M365BackupAlertOrganization> Organizations { get; set; }

    public int CriticalCount { get; set; }
    public int WarningCount { get; set; }
    public int CheckedCount { get; set; }
    public string CheckedDateTime { get; set; }

    public class M365BackupAlertOrganization
    {
        public M365BackupAlertOrganization()
        {
            Findings = [];
        }
        public string OrganizationName { get; set; }
        public int OrgItemId { get; set; }
        public string ServiceStatus { get; set; }
        public string DisableReason { get; set; }
        public int ProtectedUnits { get; set; }
        public int TotalUnits { get; set; }
        public string PreviousProtection { get; set; }
        public bool HasCritical { get; set; }

        /// <summary>
        /// Each element is named Finding, and the constructor starts the list empty.
        /// </summary>
        [ForeachStatement(Variable = "Finding")]
        public List<M365BackupAlertFinding> Findings { get; set; }
    }

    public class M365BackupAlertFinding
    {
        public string Severity { get; set; }
        public string Kind { get; set; }
        public string Message { get; set; }
        public string Workload { get; set; }
    }
}
