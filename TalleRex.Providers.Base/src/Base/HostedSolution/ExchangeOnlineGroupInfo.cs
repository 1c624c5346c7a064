/*
 * Dynamic distribution group settings: moderation notification modes numbered implicitly from 0,
 * and recipient types with explicit values where None is 0.
 */
namespace TalleRex.Providers.Base.HostedSolution
{
    public enum ExchangeDynamicDistributionGroupTransportModerationNotificationFlags
    {
        Always,
        Internal,
        Never
    }

    public enum ExchangeDynamicDistributionGroupRecipientsType
    {
        None = 0,
        MailboxUsers = 1,
        Resources = 2,
        MailContacts = 3,
        MailGroups = 4,
        MailUsers = 5,
        AllRecipients = 6
    }
}
