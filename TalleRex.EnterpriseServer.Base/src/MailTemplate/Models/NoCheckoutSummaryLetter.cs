using System;
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

/// <summary>
/// Letter sent to administrators summarizing all users who checked in but didn't check out.
/// </summary>
[Serializable]
public class NoCheckoutSummaryLetter : StatementModel
{
    /// <summary>
    /// Gets or sets the threshold hours used to determine non-compliance.
    /// </summary>
    public int HoursThreshold { get; set; }

    /// <summary>
    /// Gets or sets the date of the check-out sweep.
    /// </summary>
    public string RunDate { get; set; }

    /// <summary>
    /// Gets or sets the date of the check-out sweep.
    /// </summary>
    public string RunDateTime { get; set; }

    /// <summary>
    /// Gets or sets the work mode string.
    /// </summary>
    public string WorkMode { get; set; }

    /// <summary>
    /// Gets or sets the list of users who didn't check out.
    /// </summary>
    [ForeachStatement(Variable = "User")]
    public IList<UserNoCheckoutInfo> Users { get; set; }
}

/// <summary>
/// Contains information about a user who didn't check out.
/// </summary>
[Serializable]
public class UserNoCheckoutInfo
{
    /// <summary>
    /// Gets or sets the user's full name.
    /// </summary>
    public string FullName { get; set; }

    /// <summary>
    /// Gets or sets the user's email address.
    /// </summary>
    public string Email { get; set; }

    /// <summary>
    /// Gets or sets the check-in date.
    /// </summary>
    public string CheckInTime { get; set; }

    /// <summary>
    /// Gets or sets how many hours the user was checked in.
    /// </summary>
    public string HoursCheckedIn { get; set; }
}
