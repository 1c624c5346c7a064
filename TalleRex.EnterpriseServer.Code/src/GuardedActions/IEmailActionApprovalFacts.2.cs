/*
 * Looks up approval facts for a quarantined message or a campaign message within one item.
 */
namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public interface IEmailActionApprovalFacts
    {
        ApprovalLookup QuarantineMessage(int itemId, string identity);
        ApprovalLookup CampaignMessage(int itemId, string networkMessageId);
    }
}
