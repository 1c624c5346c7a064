using System;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    /// <summary>
    /// Reads, from the tenant, the facts about what an approved action would
    /// affect - message metadata for a quarantine release, the current
    /// sender of a campaign - and never writes anywhere.
    /// </summary>
    public sealed class EmailActionApprovalFacts : IEmailActionApprovalFacts
    {
        /// <summary>
        /// Resolved only on first use through Value, so building this reader opens no tenant
        /// connection; a failure to resolve lands in the catch blocks below and becomes
        /// Unavailable.
        /// </summary>
        private readonly Defer<IExchangeOnlineController> exchangeOnlineController;
        private readonly Defer<IEmailRemediationService> remediationService;
        private readonly ITaskManager taskManager;

        /// <summary>
        /// Builds the facts reader.
        /// </summary>
        /// <param name="exchangeOnlineController">Defer of the Exchange Online controller.</param>
        /// <param name="remediationService">Defer of the remediation service.</param>
        /// <param name="taskManager">Task manager for warnings.</param>
        public EmailActionApprovalFacts(Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<IEmailRemediationService> remediationService, ITaskManager taskManager)
        {
            this.exchangeOnlineController = exchangeOnlineController;
            this.remediationService = remediationService;
            this.taskManager = taskManager;
        }

        /// <summary>
        /// Reads a quarantine message's sender, subject, recipients and
        /// quarantine type through the organization's own Exchange Online
        /// account by Identity.
        /// </summary>
        /// <param name="itemId">Composite service id of the organization.</param>
        /// <param name="identity">Quarantine message Identity, GUID\GUID.</param>
        /// <returns>The lookup; never throws.</returns>
        public ApprovalLookup QuarantineMessage(Int32 itemId, String identity)
        {
            try
            {
                // Any exception from the controller, including a failed resolution of the Defer,
                // is turned into Unavailable by the catch, so callers never see a throw from here.
                ExchangeOnlineQuarantineMessage quarantineMessage = this.exchangeOnlineController.Value.GetQuarantineMessageByIdentity(itemId, identity);

                // Null is the only signal for NotFound; the builder refuses the request on it, so
                // an exception must not be mapped here.
                if (quarantineMessage == null)
                {
                    // The message is no longer in the quarantine.
                    return new ApprovalLookup(ApprovalLookupOutcome.NotFound, null);
                }

                // Type wins when it has text; otherwise QuarantineTypes is used as is, and may
                // itself be null, which FactsLine then skips.
                String messageType = !String.IsNullOrWhiteSpace(quarantineMessage.Type) ? quarantineMessage.Type : quarantineMessage.QuarantineTypes;

                // A null recipient list counts as empty, and blank entries are dropped before
                // counting, so RecipientCount matches the list shown.
                var recipients = (quarantineMessage.RecipientAddress ?? new global::System.Collections.Generic.List<String>()).Where(r => !String.IsNullOrWhiteSpace(r)).ToList();

                return new ApprovalLookup(ApprovalLookupOutcome.Found,
                    new ApprovalMessageFacts(quarantineMessage.SenderAddress, quarantineMessage.Subject,
                        recipients.Count, messageType, recipients));
            }
            catch (Exception ex)
            {
                // Degradation, logged; the lookup reports Unavailable.
                this.taskManager.WriteWarning("The quarantine message of an approval " +
                    $"request for organization {itemId} could not be read: " + ex.Message);

                // Unavailable, unlike NotFound, lets the builder keep the request with a facts
                // line saying the details could not be read.
                return new ApprovalLookup(ApprovalLookupOutcome.Unavailable, null);
            }
        }

        /// <summary>
        /// Reads the first message of a campaign from the remediation purview
        /// endpoint, to show who sent it and how many recipients it has.
        /// </summary>
        /// <param name="itemId">Composite service id of the organization.</param>
        /// <param name="networkMessageId">GUID of the campaign's first message.</param>
        /// <returns>The lookup; never throws.</returns>
        public ApprovalLookup CampaignMessage(Int32 itemId, String networkMessageId)
        {
            try
            {
                // Only the first NetworkMessageId is ever passed here, so the facts describe one
                // message even when the campaign lists several.
                AnalyzedEmailResult analyzed = this.remediationService.Value.GetAnalyzedEmail(itemId, networkMessageId);

                // Unavailable or no data found: reported as Unavailable, not logged.
                if (analyzed == null || !analyzed.Available || !analyzed.DataFound)
                {
                    // This path never returns NotFound, so a campaign removal is never refused by
                    // its lookup.
                    return new ApprovalLookup(ApprovalLookupOutcome.Unavailable, null);
                }

                // Recipients are only counted: null or blank addresses are dropped, and the list
                // itself is not passed on, so FactsLine prints a count rather than names.
                var recipients = (analyzed.Recipients ?? new global::System.Collections.Generic.List<AnalyzedEmailRecipientInfo>())
                    .Select(r => r.Recipient).Where(r => !String.IsNullOrWhiteSpace(r)).Select(r => r).ToList();

                return new ApprovalLookup(ApprovalLookupOutcome.Found,
                    new ApprovalMessageFacts(analyzed.SenderAddress, analyzed.Subject, recipients.Count, null, null));
            }
            catch (Exception ex)
            {
                // Degradation, logged; the lookup reports Unavailable.
                this.taskManager.WriteWarning("The first message of a campaign approval " +
                    $"request for organization {itemId} could not be read: " + ex.Message);

                return new ApprovalLookup(ApprovalLookupOutcome.Unavailable, null);
            }
        }
    }
}
