using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;

/// <summary>
/// Change analysis for one user: the compliance outcome plus what is
/// new relative to the previous run.
/// </summary>
public sealed class ActiveUserRolesComplianceUserChange
{
    public ActiveUserRolesComplianceUserChange(
        UserRoleComplianceResult result,
        IReadOnlyList<UserRoleIssue> newIssues,
        bool newlyUnverified)
    {
        Result = result;
        // Pending issues are not counted as real issues.
        RealIssues = result.Issues.Where(i => !i.IsPending).ToList();
        NewIssues = newIssues;
        NewlyUnverified = newlyUnverified;
    }

    public UserRoleComplianceResult Result { get; }

    public IReadOnlyList<UserRoleIssue> RealIssues { get; }

    public IReadOnlyList<UserRoleIssue> NewIssues { get; }

    /// <summary>Unverified and not unverified on the previous run.</summary>
    public bool NewlyUnverified { get; }

    /// <summary>
    /// The warning count comes from the current result, not from RealIssues.
    /// </summary>
    public bool HasWarnings => Result.Warnings.Count > 0;

    /// <summary>Only warnings, no real issue.</summary>
    public bool IsUnverified => RealIssues.Count == 0 && HasWarnings;

    /// <summary>Has at least one real issue.</summary>
    public bool IsAffected => RealIssues.Count > 0;
}

/// <summary>
/// Change analysis for one compliance-check run: which monitored users gained new
/// issues or became unverified, with totals and the digest-scheduling decision.
/// </summary>
public sealed class ActiveUserRolesComplianceAnalysis
{
    public ActiveUserRolesComplianceAnalysis(
        IReadOnlyList<ActiveUserRolesComplianceUserChange> users,
        bool isDigestDay)
    {
        Users = users;
        IsDigestDay = isDigestDay;
    }

    /// <summary>Every user checked in this run.</summary>
    public IReadOnlyList<ActiveUserRolesComplianceUserChange> Users { get; }

    public bool IsDigestDay { get; }

    /// <summary>Users checked in this run.</summary>
    public int CheckedUsers => Users.Count;

    /// <summary>Users carrying at least one real compliance issue.</summary>
    public int AffectedUsers => Users.Count(u => u.IsAffected);

    /// <summary>
    /// Users with no real issue but at least one warning.
    /// </summary>
    public int UnverifiedUsers => Users.Count(u => u.IsUnverified);

    /// <summary>
    /// Counts users, not issues: a user with 3 new issues adds 1 here and 3 to NewIssues.
    /// </summary>
    public int UsersWithNewIssues => Users.Count(u => u.NewIssues.Count > 0);

    /// <summary>Count of issues that did not exist on the previous run.</summary>
    public int NewIssues => Users.Sum(u => u.NewIssues.Count);

    /// <summary>
    /// The flag counts only while the user is still unverified now, so it cannot disagree with
    /// IsUnverified.
    /// </summary>
    public int NewlyUnverifiedUsers => Users.Count(u => u.IsUnverified && u.NewlyUnverified);

    /// <summary>Something new since the previous run.</summary>
    public bool HasChanges => UsersWithNewIssues > 0 || NewlyUnverifiedUsers > 0;

    /// <summary>Something still outstanding overall.</summary>
    public bool HasOutstanding => AffectedUsers > 0 || UnverifiedUsers > 0;

    /// <summary>
    /// The send decision is delegated, combining changes, digest day and outstanding work.
    /// </summary>
    public bool ShouldSend => ActiveUserRolesComplianceReportBuilder.ShouldSend(HasChanges, IsDigestDay, HasOutstanding);

    /// <summary>
    /// Null when a notice is sent. Otherwise the text tells apart "outstanding but unchanged" from
    /// "nothing outstanding".
    /// </summary>
    public string SkipReason => ShouldSend ? null : HasOutstanding
        ? "no new or changed issues since the previous check (weekly digest is on Monday)"
        : "nothing outstanding";
}
