/*
 * Report model for a user and a manager listing users not checked in. TotalNotCheckedIn and
 * HasNotCheckedInUsers are set apart from the list, which starts empty.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public sealed class UsersNotCheckedInReportLetter : StatementModel
{
    public UserInfo User { get; set; }
    public OrganizationUser Manager { get; set; }
    public DateTimeOffset GenerationTime { get; set; }
    public int TotalNotCheckedIn { get; set; }
    public bool HasNotCheckedInUsers { get; set; }

    public List<NotCheckedInUser> NotCheckedInUsers { get; set; } = [];
}
