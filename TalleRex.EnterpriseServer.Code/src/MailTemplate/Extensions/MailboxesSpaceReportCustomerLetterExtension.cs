/*
 * Builds the mailbox space report letter model, which carries only the organization name passed
 * in; nothing is looked up.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

public static class MailboxesSpaceReportCustomerLetterExtension
{
    public static MailboxesSpaceReportCustomerLetter GetModel(string organizationName)
    {
        return new MailboxesSpaceReportCustomerLetter()
        {
            OrganizationName = organizationName
        };
    }
}
