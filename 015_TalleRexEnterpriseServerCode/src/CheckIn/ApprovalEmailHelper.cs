using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

/// <summary>
/// The bulk approval mails' entry lists (CheckInApprovalService.3, s16chk2). Their templates' entry models
/// (BulkChangeRequestApprovalEmailForAuthorizer's #entry.*#, the weekly overtime ones) are built nowhere in this
/// generation, so both refuse, as the mailer that would render them does.
/// </summary>
public static class ApprovalEmailHelper
{
    public static void AddBulkDecisionResultParamSets<TOwner>(ParamSet paramSets, Dictionary<int, TOwner> requestOwners, int[] headRequestIds, EnterpriseServerContext db) =>
        throw new NotSupportedException("BulkChangeRequestApprovalEmailForAuthorizer: no builder of its entry model exists in this generation.");

    public static void AddBulkWeeklyOvertimeResultParamSets<TOwner>(ParamSet paramSets, Dictionary<int, TOwner> requestOwners, int[] headRequestIds, EnterpriseServerContext db) =>
        throw new NotSupportedException("BulkChangeRequestWeeklyOvertimeApprovalEmail: no builder of its entry model exists in this generation.");
}
