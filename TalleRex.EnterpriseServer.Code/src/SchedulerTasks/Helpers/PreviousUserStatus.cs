using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;

/// <summary>
/// A user's compliance status as known on the previous run.
/// </summary>
public sealed class PreviousUserStatus
{
    /// <summary>
    /// Only the previous issues and warning count are required; the persisted fields default to
    /// zero or null for callers that lack them.
    /// </summary>
    public PreviousUserStatus(
        IReadOnlyList<UserRoleIssue> issues,
        int warningCount,
        int issueCount = 0,
        string rawIssues = null,
        string rawWarnings = null,
        DateTime? checkedDate = null)
    {
        Issues = issues;
        WarningCount = warningCount;
        IssueCount = issueCount;
        RawIssues = rawIssues;
        RawWarnings = rawWarnings;
        CheckedDate = checkedDate;
    }

    /// <summary>Issues of the previous run, for computing new issues.</summary>
    public IReadOnlyList<UserRoleIssue> Issues { get; }

    /// <summary>Number of warnings on the previous run.</summary>
    public int WarningCount { get; }

    /// <summary>Persisted issue count.</summary>
    public int IssueCount { get; }

    /// <summary>Persisted issue line.</summary>
    public string RawIssues { get; }

    /// <summary>Persisted warning line.</summary>
    public string RawWarnings { get; }

    /// <summary>When this user was last checked.</summary>
    public DateTime? CheckedDate { get; }
}
