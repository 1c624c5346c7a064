using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The rows of MissedMailboxItemClasses (TalleRex.EnterpriseServer.DataBase Migration3222) and MissedMailboxItemContents (Migration3247), which
    // MailboxArchiveServiceEws counts and samples the item classes it cannot archive in; their columns are those of
    // MissedMailboxItemClass and MissedMailboxItemContent.
    [PrimaryKey(nameof(ClassName))]
    public class MissedMailboxItemClassesEntity : MissedMailboxItemClass
    {
    }

    public class MissedMailboxItemContentsEntity : MissedMailboxItemContent
    {
    }
}
