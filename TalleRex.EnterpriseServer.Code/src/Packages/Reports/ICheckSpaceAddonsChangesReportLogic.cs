/*
 * Declares one call that takes a parent package id and returns a list of
 * SpaceAddonsHistoryNotificationLetter models for a letter.
 */
namespace TalleRex.EnterpriseServer.Code.Packages.Reports
{
    using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
    using global::System.Collections.Generic;

    public interface ICheckSpaceAddonsChangesReportLogic
    {
        List<SpaceAddonsHistoryNotificationLetter> GetSpaceAddonsChangesFormattedForLetter(int parentPackageId);
    }
}
