/*
 * Turns the per-organization results of one backup protection check into a single alert letter
 * model. GetModel keeps only reports that require an alert, counts them as critical or warning,
 * and maps each one through ToOrganization in a fixed order. ToOrganization flattens a report's
 * current and previous snapshots. It also merges the report's open findings with findings that
 * cleared since the previous check, so both appear in one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

public static class M365BackupProtectionAlertLetterExtension
{
    /// <summary>
    /// Builds a customer letter that covers every org in a run that requires an alert.
    /// </summary>
    /// <param name="userId">Organization user being notified.</param>
    /// <param name="reports">All per-org results from the latest run.</param>
    /// <param name="checkedCount">How many orgs had snapshots in this run.</param>
    /// <param name="userController">Deferred user controller.</param>
    /// <returns>Letter model.</returns>
    public static M365BackupProtectionAlertLetter GetModel(
        int userId,
        IReadOnlyCollection<M365BackupRegressionReport> reports,
        int checkedCount,
        Defer<IUserController> userController)
    {
        // Only alerting reports feed the counts and the organization list; checkedCount is passed
        // through from the caller and is not derived from reports.
        var notable = reports.Where(r => r.RequiresAlert).ToList();

        // An organization with both critical and warning findings counts only as critical, so
        // CriticalCount plus WarningCount cannot exceed the number of alerting reports.
        // OrderByDescending on a bool puts true first, so critical organizations lead and each
        // group is sorted by name.
        return new M365BackupProtectionAlertLetter
        {
            CheckedCount = checkedCount,
            CriticalCount = notable.Count(r => r.HasCritical),
            WarningCount = notable.Count(r => !r.HasCritical && r.HasWarnings),
            CheckedDateTime = DateTime.UtcNow.ToString("u"),

            // Group order is intentional: critical come first.
            Organizations = notable
                .OrderByDescending(r => r.HasCritical)
                .ThenBy(r => r.OrgName)
                .Select(ToOrganization)
                .ToList(),
            User = userController.Value.GetUser(userId),
        };
    }

    private static M365BackupProtectionAlertLetter.M365BackupAlertOrganization ToOrganization(
        M365BackupRegressionReport report)
    {
        // A null Current snapshot yields null status and reason and zero units. Open findings are
        // listed by descending Severity, and cleared keys follow, each with Severity "Cleared" and
        // no Workload.
        return new M365BackupProtectionAlertLetter.M365BackupAlertOrganization
        {
            OrganizationName = report.OrgName,
            OrgItemId = report.OrgItemId,
            ServiceStatus = report.Current?.ServiceStatus,
            DisableReason = report.Current?.DisableReason,
            ProtectedUnits = report.Current?.ProtectedUnits ?? 0,
            TotalUnits = report.Current?.TotalUnits ?? 0,

            PreviousProtection = report.Previous is null
                ? "no previous check"
                : $"{report.Previous.ProtectedUnits}/{report.Previous.TotalUnits} " +
                  $"at {report.Previous.CapturedDateTimeUtc:u}",

            HasCritical = report.HasCritical,

            Findings = report.Findings
                .OrderByDescending(f => f.Severity)
                .Select(f => new M365BackupProtectionAlertLetter.M365BackupAlertFinding
                {
                    Severity = f.Severity.ToString(),
                    Kind = f.Kind.ToString(),
                    Message = f.Message,
                    Workload = f.Workload,
                })
                .Concat(report.ClearedFindingKeys.Select(key =>
                {
                    // A key "A|P1" gives Kind "A" and a message starting "A on policy P1 is no
                    // longer present"; a key without a second part, or with an empty one, drops
                    // the policy clause.
                    var parts = key.Split('|');   // "Kind|Workload"

                    string workload = parts.Length > 1 && !string.IsNullOrEmpty(parts[1])
                        ? $" on policy {parts[1]}"
                        : string.Empty;

                    return new M365BackupProtectionAlertLetter.M365BackupAlertFinding
                    {
                        Severity = "Cleared",
                        Kind = parts[0],
                        Message = $"{parts[0]}{workload} is no longer present - the condition cleared " +
                                  "since the previous check.",
                    };
                }))
                .ToList(),
        };
    }
}
