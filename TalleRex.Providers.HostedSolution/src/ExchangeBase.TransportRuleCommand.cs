/*
 * Builds, but does not run, a shell command that creates or updates an Exchange transport rule
 * from an ExchangeTransportRule object. Before setting any parameter, the method makes sure the
 * organization's shared dynamic distribution group exists. On update it also switches the rule's
 * enabled state through separate calls, so both side effects happen before the caller invokes the
 * returned command. Conditions, actions and exceptions are then copied into named cmdlet
 * parameters, mostly by one pattern: add the value when set, otherwise add null only on update, so
 * Set-TransportRule clears what the stored rule held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TalleRex.Providers.Base;
using Microsoft.Exchange.Data;
using System.DirectoryServices;
using System.Dynamic;
using System.Web;

namespace TalleRex.Providers.HostedSolution
{
    public abstract partial class ExchangeBase : HostingServiceProviderBase, IExchangeServer
    {

        #region Private methods

        /// <summary>
        /// Turns one ExchangeTransportRule into a New-TransportRule command when isUpdate is false,
        /// or a Set-TransportRule command when it is true. The caller still has to execute the
        /// result. organizationId names the shared dynamic distribution group and is passed to the
        /// enable and disable calls. organizationDistinguishedName is used only to create that
        /// group if it is missing. The same rule object gives different commands in the two modes,
        /// because unset values are omitted on create but sent as null on update.
        /// </summary>
        private Command CreateUpdateTransportRuleCommand(string organizationId, string organizationDistinguishedName, ExchangeTransportRule rule, bool isUpdate = false)
        {
            //Create the common dynamic distribution group for transport rules if not exist
            var dynamicDistributionGroupName = ExchangeTransportRuleHelper.BuildDynamicDistributionGroupName(organizationId);
            // Runs first, before any parameter is built, because FromMemberOf further down always
            // names this group. If the group were missing, the cmdlet would be given a
            // FromMemberOf entry that cannot be resolved. The call runs on both create and update,
            // so an update also recreates the group if it has been removed since the rule was
            // made.
            AddCommonDynamicDistributionGroupForTransportRulesIfNotExist(organizationId, organizationDistinguishedName, dynamicDistributionGroupName);

            // Declared without a value because each branch below builds a different cmdlet. The
            // compiler's definite-assignment check makes sure both branches set it before the
            // shared parameters are added.
            Command cmd;

            // Create path. Only here is the enabled state passed as a cmdlet parameter.
            if (!isUpdate)
            {
                cmd = new Command("New-TransportRule");
                // On create, the enabled flag travels inside the command itself, so nothing
                // changes on the server until the caller runs it.
                cmd.Parameters.Add("Enabled", rule.Enabled);
            }            
            else
            {
                // Update path. The existing rule is found by Identity, which is the rule's Id
                // turned into a string.
                cmd = new Command("Set-TransportRule");
                cmd.Parameters.Add("Identity", rule.Id.ToString());
                // Enabling or disabling runs straight away as its own call rather than as a
                // parameter of Set-TransportRule. The enabled state is therefore already changed
                // even if the returned command is never executed or later fails. For example, a
                // rule with Enabled false is disabled at once, and its other settings stay as they
                // were until the caller runs the command.
                if (rule.Enabled)
                    EnableTransportRule(organizationId, rule.Id.ToString());
                else
                    DisableTransportRule(organizationId, rule.Id.ToString());
            }

            // Name and Comments are added in both modes, so an update always overwrites them with
            // the object's current values, including a null Comments.
            cmd.Parameters.Add("Name", rule.Name);
            cmd.Parameters.Add("Comments", rule.Comments);
            // Passing Confirm as false stops the cmdlet from asking for interactive confirmation,
            // which a command run from code could not answer.
            cmd.Parameters.Add("Confirm", false);

            // The null-conditional ToString gives null when no severity is set. The parameter is
            // still added in both modes, unlike the condition parameters below, which are skipped
            // on create when unset.
            cmd.Parameters.Add("SetAuditSeverity", rule.SetAuditSeverity?.ToString());

            // Mode is handled the same way: an unset value is sent as null, not left out.
            cmd.Parameters.Add("Mode", rule.Mode?.ToString());

            // Both dates are sent as whatever text their ToString produces, or as null when unset.
            // The cmdlet has to parse that text back into a date.
            cmd.Parameters.Add("ActivationDate", rule.ActivationDate?.ToString());
            cmd.Parameters.Add("ExpiryDate", rule.ExpiryDate?.ToString());

            // A plain bool is added in both modes, so an update always writes the object's current
            // true or false.
            cmd.Parameters.Add("StopRuleProcessing", rule.StopRuleProcessing);
            // RuleErrorAction and SenderAddressLocation follow the same always-added,
            // null-when-unset pattern as SetAuditSeverity.
            cmd.Parameters.Add("RuleErrorAction", rule.RuleErrorAction?.ToString());
            cmd.Parameters.Add("SenderAddressLocation", rule.SenderAddressLocation?.ToString());

            // Condition: Apply physical rules
            #region If rules
            if (rule.ApplyIfFrom != null && rule.ApplyIfFrom.Count > 0)
                cmd.Parameters.Add("From", rule.ApplyIfFrom.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("From", null);

            // Like the From block just above, this is the shape most conditions follow. A set
            // value is added. An unset value is left out on create, so the cmdlet default applies.
            // On update it is sent as null, so Set-TransportRule clears whatever the stored rule
            // had. For example, removing all senders from a rule and saving it sends From as null.
            // For enums, Enum.GetName turns the value into its member name.
            if (rule.ApplyIfFromScope != null)
                cmd.Parameters.Add("FromScope", Enum.GetName(typeof(ExchangeTransportRuleFromScopeEnum), rule.ApplyIfFromScope.Value));
            else if (isUpdate)
                cmd.Parameters.Add("FromScope", null);

            // The list is seeded with the shared dynamic distribution group, so FromMemberOf
            // always has at least one entry.
            var fromMemberOf = new List<string> { dynamicDistributionGroupName };
            // Groups the user picked are added after the shared group, in the order the rule holds
            // them.
            if (rule.ApplyIfFromMemberOf != null && rule.ApplyIfFromMemberOf.Count > 0)
                fromMemberOf.AddRange(rule.ApplyIfFromMemberOf.Select(x => x.AccountName));
            // Unlike its neighbours, this parameter is added in both modes and is never cleared.
            // For example, with no user groups it is just the shared group's name, and with one
            // chosen group it is the shared name followed by that group's account name. An update
            // therefore cannot leave the rule without the shared group.
            cmd.Parameters.Add("FromMemberOf", fromMemberOf.ToArray());

            // BuildWordArrayProperty returns an array, so emptiness is judged by Length. An empty
            // result counts as "unset" in the same way as a null list does elsewhere.
            var fromAddressContainsWords = BuildWordArrayProperty(rule.ApplyIfFromAddressContainsWords, true);
            if (fromAddressContainsWords.Length > 0)
                cmd.Parameters.Add("FromAddressContainsWords", fromAddressContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("FromAddressContainsWords", null);

            // Pattern lists go through BuildMultiValuedParameter instead, but are tested the same
            // way: an empty array means omit on create and clear on update.
            var fromAddressMatchesPatterns = BuildMultiValuedParameter(rule.ApplyIfFromAddressMatchesPatterns, true);
            if (fromAddressMatchesPatterns.Length > 0)
                cmd.Parameters.Add("FromAddressMatchesPatterns", fromAddressMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("FromAddressMatchesPatterns", null);

            // AD attribute conditions come back as a list, so Count is checked here and ToArray is
            // called only when the list is sent.
            var senderADAttributeContainsWords = BuildTransportRulePropertiesListParameter(rule.ApplyIfSenderADAttributeContainsWords);
            if (senderADAttributeContainsWords.Count > 0)
                cmd.Parameters.Add("SenderADAttributeContainsWords", senderADAttributeContainsWords.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("SenderADAttributeContainsWords", null);

            // The matching-patterns form of the sender AD attribute condition is built and cleared
            // the same way as the contains-words form above.
            var senderADAttributeMatchesPatterns = BuildTransportRulePropertiesListParameter(rule.ApplyIfSenderADAttributeMatchesPatterns);
            if (senderADAttributeMatchesPatterns.Count > 0)
                cmd.Parameters.Add("SenderADAttributeMatchesPatterns", senderADAttributeMatchesPatterns.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("SenderADAttributeMatchesPatterns", null);

            // Added in both modes, like every other bool condition, so there is no separate
            // "unset" state for it.
            cmd.Parameters.Add("HasSenderOverride", rule.ApplyIfHasSenderOverride);

            // IP ranges use the multi-valued builder, and on update they are cleared when the
            // builder returns nothing.
            var senderIpRanges = BuildMultiValuedParameter(rule.ApplyIfSenderIpRanges, true);
            if (senderIpRanges.Length > 0)
                cmd.Parameters.Add("SenderIpRanges", senderIpRanges);
            else if (isUpdate)
                cmd.Parameters.Add("SenderIpRanges", null);

            // Sender domains use the word-array builder, so an empty list on update removes any
            // domain filter stored on the rule.
            var senderDomainIs = BuildWordArrayProperty(rule.ApplyIfSenderDomainIs, true);
            if (senderDomainIs.Length > 0)
                cmd.Parameters.Add("SenderDomainIs", senderDomainIs);
            else if (isUpdate)
                cmd.Parameters.Add("SenderDomainIs", null);

            // Recipients are sent by AccountName. An empty list is handled like null: it is left
            // out on create and cleared on update.
            if (rule.ApplyIfSentTo != null && rule.ApplyIfSentTo.Count > 0)
                cmd.Parameters.Add("SentTo", rule.ApplyIfSentTo.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("SentTo", null);

            // The scope enum is converted to its member name, because the cmdlet parameter takes
            // text.
            if (rule.ApplyIfSentToScope != null)
                cmd.Parameters.Add("SentToScope", Enum.GetName(typeof(ExchangeTransportRuleSentToScopeEnum), rule.ApplyIfSentToScope.Value));
            else if (isUpdate)
                cmd.Parameters.Add("SentToScope", null);

            // Unlike FromMemberOf, no shared group is added here, so this parameter is cleared on
            // update when the list is empty.
            if (rule.ApplyIfSentToMemberOf != null && rule.ApplyIfSentToMemberOf.Count > 0)
                cmd.Parameters.Add("SentToMemberOf", rule.ApplyIfSentToMemberOf.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("SentToMemberOf", null);

            // Recipient address words use the word-array builder with the same omit-on-create,
            // clear-on-update rule.
            var recipientAddressContainsWords = BuildWordArrayProperty(rule.ApplyIfRecipientAddressContainsWords, true);
            if (recipientAddressContainsWords.Length > 0)
                cmd.Parameters.Add("RecipientAddressContainsWords", recipientAddressContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("RecipientAddressContainsWords", null);

            // Recipient address patterns use the multi-valued builder under the same rule.
            var recipientAddressMatchesPatterns = BuildMultiValuedParameter(rule.ApplyIfRecipientAddressMatchesPatterns, true);
            if (recipientAddressMatchesPatterns.Length > 0)
                cmd.Parameters.Add("RecipientAddressMatchesPatterns", recipientAddressMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("RecipientAddressMatchesPatterns", null);

            // A nullable enum: only a missing value counts as unset, so every defined member,
            // including its first one, is sent.
            if (rule.ApplyIfRecipientInSenderList != null)
                cmd.Parameters.Add("RecipientInSenderList", Enum.GetName(typeof(ExchangeTransportRuleSenderRecipientSupervisionListEnum), rule.ApplyIfRecipientInSenderList.Value));
            else if (isUpdate)
                cmd.Parameters.Add("RecipientInSenderList", null);

            // The recipient AD attribute lists reuse the helper used for the sender AD attribute
            // lists, with the same Count check.
            var recipientADAttributeContainsWords = BuildTransportRulePropertiesListParameter(rule.ApplyIfRecipientADAttributeContainsWords);
            if (recipientADAttributeContainsWords.Count > 0)
                cmd.Parameters.Add("RecipientADAttributeContainsWords", recipientADAttributeContainsWords.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("RecipientADAttributeContainsWords", null);

            // The pattern form is converted with the same helper and follows the same
            // clear-on-update rule as the contains-words form.
            var recipientADAttributeMatchesPatterns = BuildTransportRulePropertiesListParameter(rule.ApplyIfRecipientADAttributeMatchesPatterns);
            if (recipientADAttributeMatchesPatterns.Count > 0)
                cmd.Parameters.Add("RecipientADAttributeMatchesPatterns", recipientADAttributeMatchesPatterns.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("RecipientADAttributeMatchesPatterns", null);

            // Recipient domains follow the same pattern as sender domains.
            var recipientDomainIs = BuildWordArrayProperty(rule.ApplyIfRecipientDomainIs, true);
            if (recipientDomainIs.Length > 0)
                cmd.Parameters.Add("RecipientDomainIs", recipientDomainIs);
            else if (isUpdate)
                cmd.Parameters.Add("RecipientDomainIs", null);

            // Subject words and patterns are handled separately, so one can be cleared on update
            // while the other keeps its values.
            var subjectContainsWords = BuildWordArrayProperty(rule.ApplyIfSubjectContainsWords, true);
            if (subjectContainsWords.Length > 0)
                cmd.Parameters.Add("SubjectContainsWords", subjectContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("SubjectContainsWords", null);

            // The subject patterns use the multi-valued builder.
            var subjectMatchesPatterns = BuildMultiValuedParameter(rule.ApplyIfSubjectMatchesPatterns, true);
            if (subjectMatchesPatterns.Length > 0)
                cmd.Parameters.Add("SubjectMatchesPatterns", subjectMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("SubjectMatchesPatterns", null);

            // The subject-or-body pair follows the subject pair exactly, with its own words and
            // patterns parameters.
            var subjectOrBodyContainsWords = BuildWordArrayProperty(rule.ApplyIfSubjectOrBodyContainsWords, true);
            if (subjectOrBodyContainsWords.Length > 0)
                cmd.Parameters.Add("SubjectOrBodyContainsWords", subjectOrBodyContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("SubjectOrBodyContainsWords", null);

            // Subject-or-body patterns use the multi-valued builder.
            var subjectOrBodyMatchesPatterns = BuildMultiValuedParameter(rule.ApplyIfSubjectOrBodyMatchesPatterns, true);
            if (subjectOrBodyMatchesPatterns.Length > 0)
                cmd.Parameters.Add("SubjectOrBodyMatchesPatterns", subjectOrBodyMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("SubjectOrBodyMatchesPatterns", null);

            // Attachment content words and patterns are built and cleared in the same way.
            var attachmentContainsWords = BuildWordArrayProperty(rule.ApplyIfAttachmentContainsWords, true);
            if (attachmentContainsWords.Length > 0)
                cmd.Parameters.Add("AttachmentContainsWords", attachmentContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("AttachmentContainsWords", null);

            // Attachment content patterns use the multi-valued builder.
            var attachmentMatchesPatterns = BuildMultiValuedParameter(rule.ApplyIfAttachmentMatchesPatterns, true);
            if (attachmentMatchesPatterns.Length > 0)
                cmd.Parameters.Add("AttachmentMatchesPatterns", attachmentMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("AttachmentMatchesPatterns", null);

            // Added in both modes, like every other bool condition.
            cmd.Parameters.Add("AttachmentIsUnsupported", rule.ApplyIfAttachmentIsUnsupported);

            // Despite its generic variable name, this array feeds only
            // AttachmentNameMatchesPatterns.
            var matchesPatterns = BuildMultiValuedParameter(rule.ApplyIfAttachmentNameMatchesPatterns, true);
            if (matchesPatterns.Length > 0)
                cmd.Parameters.Add("AttachmentNameMatchesPatterns", matchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("AttachmentNameMatchesPatterns", null);

            // Attachment extensions use the word-array builder, so an empty result on update
            // clears them.
            var attachmentExtensionMatchesWords = BuildWordArrayProperty(rule.ApplyIfAttachmentExtensionMatchesWords, true);
            if (attachmentExtensionMatchesWords.Length > 0)
                cmd.Parameters.Add("AttachmentExtensionMatchesWords", attachmentExtensionMatchesWords);
            else if (isUpdate)
                cmd.Parameters.Add("AttachmentExtensionMatchesWords", null);

            // The nullable size is passed as it is, not through .Value. A set value arrives at the
            // cmdlet as its boxed underlying value.
            if (rule.ApplyIfAttachmentSizeOver != null)
                cmd.Parameters.Add("AttachmentSizeOver", rule.ApplyIfAttachmentSizeOver);
            else if (isUpdate)
                cmd.Parameters.Add("AttachmentSizeOver", null);

            // These three attachment flags are plain bools, added in both modes and never nulled.
            cmd.Parameters.Add("AttachmentProcessingLimitExceeded", rule.ApplyIfAttachmentProcessingLimitExceeded);

            cmd.Parameters.Add("AttachmentHasExecutableContent", rule.ApplyIfAttachmentHasExecutableContent);
            cmd.Parameters.Add("AttachmentIsPasswordProtected", rule.ApplyIfAttachmentIsPasswordProtected);

            // Attachment property words reuse the AD-attribute list helper, and Count decides
            // whether the parameter is sent.
            var attachmentPropertyContainsWords = BuildTransportRulePropertiesListParameter(rule.ApplyIfAttachmentPropertyContainsWords);
            if (attachmentPropertyContainsWords.Count > 0)
                cmd.Parameters.Add("AttachmentPropertyContainsWords", attachmentPropertyContainsWords.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("AttachmentPropertyContainsWords", null);

            // The any-of-recipient words and patterns mirror the recipient address pair above,
            // under their own parameter names.
            var anyOfRecipientAddressContainsWords = BuildWordArrayProperty(rule.ApplyIfAnyOfRecipientAddressContainsWords, true);
            if (anyOfRecipientAddressContainsWords.Length > 0)
                cmd.Parameters.Add("AnyOfRecipientAddressContainsWords", anyOfRecipientAddressContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("AnyOfRecipientAddressContainsWords", null);

            // Any-of-recipient patterns use the multi-valued builder.
            var anyOfRecipientAddressMatchesPatterns = BuildMultiValuedParameter(rule.ApplyIfAnyOfRecipientAddressMatchesPatterns, true);
            if (anyOfRecipientAddressMatchesPatterns.Length > 0)
                cmd.Parameters.Add("AnyOfRecipientAddressMatchesPatterns", anyOfRecipientAddressMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("AnyOfRecipientAddressMatchesPatterns", null);

            // Data classifications have their own list builder. Count decides whether to send,
            // skip or clear, as for the other list conditions.
            var messageContainsDataClassifications = BuildTransportRuleSensitiveInfoListParameter(rule.ApplyIfMessageContainsDataClassifications);
            if (messageContainsDataClassifications.Count > 0)
                cmd.Parameters.Add("MessageContainsDataClassifications", messageContainsDataClassifications.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("MessageContainsDataClassifications", null);

            // The To, Cc and To-or-Cc header conditions each come as a recipients list and a
            // member-of list. They are sent by AccountName and cleared one at a time, so clearing
            // one does not touch the others.
            if (rule.ApplyIfAnyOfToHeader != null && rule.ApplyIfAnyOfToHeader.Count > 0)
                cmd.Parameters.Add("AnyOfToHeader", rule.ApplyIfAnyOfToHeader.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("AnyOfToHeader", null);

            // The member-of list for To headers is independent of the To recipients list above it.
            if (rule.ApplyIfAnyOfToHeaderMemberOf != null && rule.ApplyIfAnyOfToHeaderMemberOf.Count > 0)
                cmd.Parameters.Add("AnyOfToHeaderMemberOf", rule.ApplyIfAnyOfToHeaderMemberOf.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("AnyOfToHeaderMemberOf", null);

            // The Cc header conditions follow the same shape as the To header pair.
            if (rule.ApplyIfAnyOfCcHeader != null && rule.ApplyIfAnyOfCcHeader.Count > 0)
                cmd.Parameters.Add("AnyOfCcHeader", rule.ApplyIfAnyOfCcHeader.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("AnyOfCcHeader", null);

            // The member-of list for Cc headers is cleared on its own when empty.
            if (rule.ApplyIfAnyOfCcHeaderMemberOf != null && rule.ApplyIfAnyOfCcHeaderMemberOf.Count > 0)
                cmd.Parameters.Add("AnyOfCcHeaderMemberOf", rule.ApplyIfAnyOfCcHeaderMemberOf.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("AnyOfCcHeaderMemberOf", null);

            // The To-or-Cc header conditions follow the same shape as the other header pairs.
            if (rule.ApplyIfAnyOfToCcHeader != null && rule.ApplyIfAnyOfToCcHeader.Count > 0)
                cmd.Parameters.Add("AnyOfToCcHeader", rule.ApplyIfAnyOfToCcHeader.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("AnyOfToCcHeader", null);

            // The member-of list for To-or-Cc headers is cleared on its own when empty.
            if (rule.ApplyIfAnyOfToCcHeaderMemberOf != null && rule.ApplyIfAnyOfToCcHeaderMemberOf.Count > 0)
                cmd.Parameters.Add("AnyOfToCcHeaderMemberOf", rule.ApplyIfAnyOfToCcHeaderMemberOf.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("AnyOfToCcHeaderMemberOf", null);

            // As with AttachmentSizeOver, the nullable value is passed without unwrapping.
            if (rule.ApplyIfMessageSizeOver != null)
                cmd.Parameters.Add("MessageSizeOver", rule.ApplyIfMessageSizeOver);
            else if (isUpdate)
                cmd.Parameters.Add("MessageSizeOver", null);

            // Character sets use the word-array builder.
            var contentCharacterSetContainsWords = BuildWordArrayProperty(rule.ApplyIfContentCharacterSetContainsWords, true);
            if (contentCharacterSetContainsWords.Length > 0)
                cmd.Parameters.Add("ContentCharacterSetContainsWords", contentCharacterSetContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("ContentCharacterSetContainsWords", null);

            // The relationship enum is sent by its member name, or cleared on update when unset.
            if (rule.ApplyIfSenderManagementRelationship != null)
                cmd.Parameters.Add("SenderManagementRelationship", Enum.GetName(typeof(ExchangeTransportRuleSenderManagementRelationshipEnum), rule.ApplyIfSenderManagementRelationship.Value));
            else if (isUpdate)
                cmd.Parameters.Add("SenderManagementRelationship", null);

            // The two group lists are a pair. Both are sent only when both are non-empty. If
            // either is missing, neither is sent on create, and on update both are cleared. For
            // example, a first list with two groups and an empty second list creates a rule with
            // no between-groups condition at all, and on update it removes an existing one.
            if (rule.ApplyIfBetweenMemberOf1 != null && rule.ApplyIfBetweenMemberOf1.Count > 0 && rule.ApplyIfBetweenMemberOf2 != null && rule.ApplyIfBetweenMemberOf2.Count > 0)
            {
                cmd.Parameters.Add("BetweenMemberOf1", rule.ApplyIfBetweenMemberOf1.Select(x => x.AccountName).ToArray());
                cmd.Parameters.Add("BetweenMemberOf2", rule.ApplyIfBetweenMemberOf2.Select(x => x.AccountName).ToArray());
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("BetweenMemberOf1", null);
                cmd.Parameters.Add("BetweenMemberOf2", null);
            }

            // Also paired: the evaluated-user enum is only sent together with at least one manager
            // address. An enum with an empty address list is treated as wholly unset.
            if (rule.ApplyIfManagerForEvaluatedUser != null && rule.ApplyIfManagerAddresses != null && rule.ApplyIfManagerAddresses.Count > 0)
            {
                cmd.Parameters.Add("ManagerForEvaluatedUser", Enum.GetName(typeof(ExchangeTransportRuleManagerForEvaluatedUserEnum), rule.ApplyIfManagerForEvaluatedUser.Value));
                cmd.Parameters.Add("ManagerAddresses", rule.ApplyIfManagerAddresses.Select(x => x.AccountName).ToArray());
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("ManagerForEvaluatedUser", null);
                cmd.Parameters.Add("ManagerAddresses", null);
            }

            // Attribute and operator go together. If only one of them is set, the pair is dropped
            // on create or cleared on update.
            if (rule.ApplyIfADComparisonAttribute != null && rule.ApplyIfADComparisonOperator != null)
            {
                cmd.Parameters.Add("ADComparisonAttribute", Enum.GetName(typeof(ExchangeTransportRuleADComparisonAttributeEnum), rule.ApplyIfADComparisonAttribute.Value));
                cmd.Parameters.Add("ADComparisonOperator", Enum.GetName(typeof(ExchangeTransportRuleADComparisonOperatorEnum), rule.ApplyIfADComparisonOperator.Value));
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("ADComparisonAttribute", null);
                cmd.Parameters.Add("ADComparisonOperator", null);
            }

            // The message type is sent by enum member name, or cleared on update when unset.
            if (rule.ApplyIfMessageTypeMatches != null)
                cmd.Parameters.Add("MessageTypeMatches", Enum.GetName(typeof(ExchangeTransportRuleMessageTypeMatchesEnum), rule.ApplyIfMessageTypeMatches.Value));
            else if (isUpdate)
                cmd.Parameters.Add("MessageTypeMatches", null);

            // Whitespace-only text counts as unset, so a classification of just spaces is cleared
            // on update rather than sent.
            if (!string.IsNullOrWhiteSpace(rule.ApplyIfHasClassification))
                cmd.Parameters.Add("HasClassification", rule.ApplyIfHasClassification);
            else if (isUpdate)
                cmd.Parameters.Add("HasClassification", null);

            // Added in both modes as a plain bool.
            cmd.Parameters.Add("HasNoClassification", rule.ApplyIfHasNoClassification);

            // Unlike the size conditions, .Value unwraps the nullable, so the underlying number is
            // sent.
            if (rule.ApplyIfSCLOver != null)
                cmd.Parameters.Add("SCLOver", rule.ApplyIfSCLOver.Value);
            else if (isUpdate)
                cmd.Parameters.Add("SCLOver", null);

            // Importance is sent by enum member name, or cleared on update when unset.
            if (rule.ApplyIfWithImportance != null)
                cmd.Parameters.Add("WithImportance", Enum.GetName(typeof(ExchangeTransportRuleWithImportanceEnum), rule.ApplyIfWithImportance.Value));
            else if (isUpdate)
                cmd.Parameters.Add("WithImportance", null);

            // The words are built before the check because the header name and its words are a
            // pair. Both are needed, or neither is sent.
            var headerContainsWords = BuildWordArrayProperty(rule.ApplyIfHeaderContainsWords, true);
            // For example, a header name with an empty word list is treated as unset: it is
            // skipped on create and cleared, together with the words, on update.
            if (!string.IsNullOrWhiteSpace(rule.ApplyIfHeaderContainsMessageHeader) && headerContainsWords.Length > 0)
            {
                cmd.Parameters.Add("HeaderContainsMessageHeader", rule.ApplyIfHeaderContainsMessageHeader);
                cmd.Parameters.Add("HeaderContainsWords", headerContainsWords);
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("HeaderContainsMessageHeader", null);
                cmd.Parameters.Add("HeaderContainsWords", null);
            }

            // Same pairing rule as the header-contains condition, with patterns built by the
            // multi-valued builder.
            var headerMatchesPatterns = BuildMultiValuedParameter(rule.ApplyIfHeaderMatchesPatterns, true);
            // A header name with no patterns, or patterns with a blank header name, results in
            // neither parameter being sent on create and both being cleared on update.
            if (!string.IsNullOrWhiteSpace(rule.ApplyIfHeaderMatchesMessageHeader) && headerMatchesPatterns.Length > 0)
            {
                cmd.Parameters.Add("HeaderMatchesMessageHeader", rule.ApplyIfHeaderMatchesMessageHeader);
                cmd.Parameters.Add("HeaderMatchesPatterns", headerMatchesPatterns);
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("HeaderMatchesMessageHeader", null);
                cmd.Parameters.Add("HeaderMatchesPatterns", null);
            }
            #endregion

            // Action: Apply physical rules
            #region Action rules
            if (rule.ActionModerateMessageByUser != null && rule.ActionModerateMessageByUser.Count > 0)
                cmd.Parameters.Add("ModerateMessageByUser", rule.ActionModerateMessageByUser.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ModerateMessageByUser", null);

            // Added in both modes as a plain bool.
            cmd.Parameters.Add("ModerateMessageByManager", rule.ActionModerateMessageByManager);

            // The redirect targets are sent by AccountName, and an empty list clears them on
            // update.
            if (rule.ActionRedirectMessageTo != null && rule.ActionRedirectMessageTo.Count > 0)
                cmd.Parameters.Add("RedirectMessageTo", rule.ActionRedirectMessageTo.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("RedirectMessageTo", null);

            // The reject reason and the enhanced status code are checked separately, so one can be
            // sent while the other is cleared.
            if (!string.IsNullOrWhiteSpace(rule.ActionRejectMessageReasonText))
                cmd.Parameters.Add("RejectMessageReasonText", rule.ActionRejectMessageReasonText);
            else if (isUpdate)
                cmd.Parameters.Add("RejectMessageReasonText", null);

            // Whitespace-only text counts as unset here too.
            if (!string.IsNullOrWhiteSpace(rule.ActionRejectMessageEnhancedStatusCode))
                cmd.Parameters.Add("RejectMessageEnhancedStatusCode", rule.ActionRejectMessageEnhancedStatusCode);
            else if (isUpdate)
                cmd.Parameters.Add("RejectMessageEnhancedStatusCode", null);

            // Added in both modes as a plain bool.
            cmd.Parameters.Add("DeleteMessage", rule.ActionDeleteMessage);

            // The blind copy, add-to and copy recipient lists each go through the same AccountName
            // projection and the same independent clear-on-update rule.
            if (rule.ActionBlindCopyTo != null && rule.ActionBlindCopyTo.Count > 0)
                cmd.Parameters.Add("BlindCopyTo", rule.ActionBlindCopyTo.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("BlindCopyTo", null);

            // The add-to recipients list is sent or cleared on its own.
            if (rule.ActionAddToRecipients != null && rule.ActionAddToRecipients.Count > 0)
                cmd.Parameters.Add("AddToRecipients", rule.ActionAddToRecipients.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("AddToRecipients", null);

            // The copy-to recipients list is sent or cleared on its own.
            if (rule.ActionCopyTo != null && rule.ActionCopyTo.Count > 0)
                cmd.Parameters.Add("CopyTo", rule.ActionCopyTo.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("CopyTo", null);

            // The recipient type for adding a manager is sent by enum member name.
            if (rule.ActionAddManagerAsRecipientType != null)
                cmd.Parameters.Add("AddManagerAsRecipientType", Enum.GetName(typeof(ExchangeTransportRuleAddManagerAsRecipientTypeEnum), rule.ActionAddManagerAsRecipientType.Value));
            else if (isUpdate)
                cmd.Parameters.Add("AddManagerAsRecipientType", null);

            // Whitespace-only header text counts as unset, so it is cleared on update.
            if (!string.IsNullOrWhiteSpace(rule.ActionRemoveHeader))
                cmd.Parameters.Add("RemoveHeader", rule.ActionRemoveHeader);
            else if (isUpdate)
                cmd.Parameters.Add("RemoveHeader", null);

            // Header name and value are a pair. Both must be non-blank, otherwise neither is sent
            // on create and both are cleared on update.
            if (!string.IsNullOrWhiteSpace(rule.ActionSetHeaderName) && !string.IsNullOrWhiteSpace(rule.ActionSetHeaderValue))
            {
                cmd.Parameters.Add("SetHeaderName", rule.ActionSetHeaderName);
                cmd.Parameters.Add("SetHeaderValue", rule.ActionSetHeaderValue);
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("SetHeaderName", null);
                cmd.Parameters.Add("SetHeaderValue", null);
            }

            // A blank classification name is treated as unset.
            if (!string.IsNullOrWhiteSpace(rule.ActionApplyClassification))
                cmd.Parameters.Add("ApplyClassification", rule.ActionApplyClassification);
            else if (isUpdate)
                cmd.Parameters.Add("ApplyClassification", null);

            // .Value unwraps the nullable, so the underlying number is sent.
            if (rule.ActionSetSCL != null)
                cmd.Parameters.Add("SetSCL", rule.ActionSetSCL.Value);
            else if (isUpdate)
                cmd.Parameters.Add("SetSCL", null);

            // A blank template name is treated as unset.
            if (!string.IsNullOrWhiteSpace(rule.ActionApplyRightsProtectionTemplate))
                cmd.Parameters.Add("ApplyRightsProtectionTemplate", rule.ActionApplyRightsProtectionTemplate);
            else if (isUpdate)
                cmd.Parameters.Add("ApplyRightsProtectionTemplate", null);

            // Added in both modes as a plain bool.
            cmd.Parameters.Add("RouteMessageOutboundRequireTls", rule.ActionRouteMessageOutboundRequireTls);

            // The object's prefix property is sent under the cmdlet's PrependSubject parameter
            // name.
            if (!string.IsNullOrWhiteSpace(rule.ActionPrependSubjectPrefix))
                cmd.Parameters.Add("PrependSubject", rule.ActionPrependSubjectPrefix);
            else if (isUpdate)
                cmd.Parameters.Add("PrependSubject", null);

            // The disclaimer needs all three parts: a fallback action, a location and non-blank
            // text. If any one is missing, the whole disclaimer is left out on create and all
            // three parameters are cleared on update.
            if (rule.ActionHtmlDisclaimerFallbackAction != null && rule.ActionHtmlDisclaimerLocation != null && !string.IsNullOrWhiteSpace(rule.ActionHtmlDisclaimerText))
            {
                // Both enums are sent by member name, while the text is sent as given.
                cmd.Parameters.Add("ApplyHtmlDisclaimerFallbackAction", Enum.GetName(typeof(ExchangeTransportRuleDisclaimerFallbackActionEnum), rule.ActionHtmlDisclaimerFallbackAction.Value));
                cmd.Parameters.Add("ApplyHtmlDisclaimerLocation", Enum.GetName(typeof(ExchangeTransportRuleDisclaimerLocationEnum), rule.ActionHtmlDisclaimerLocation.Value));
                cmd.Parameters.Add("ApplyHtmlDisclaimerText", rule.ActionHtmlDisclaimerText);
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("ApplyHtmlDisclaimerFallbackAction", null);
                cmd.Parameters.Add("ApplyHtmlDisclaimerLocation", null);
                cmd.Parameters.Add("ApplyHtmlDisclaimerText", null);
            }

            // The notify-sender setting is sent by enum member name, or cleared on update when
            // unset.
            if (rule.ActionNotifySender != null)
                cmd.Parameters.Add("NotifySender", Enum.GetName(typeof(ExchangeTransportRuleNotifySenderEnum), rule.ActionNotifySender.Value));
            else if (isUpdate)
                cmd.Parameters.Add("NotifySender", null);

            // An incident report needs both a target and at least one content item. A target with
            // an empty content list counts as unset.
            if (rule.ActionGenerateIncidentReport != null && rule.ActionIncidentReportContent != null && rule.ActionIncidentReportContent.Count > 0)
            {
                // Only the target's AccountName is sent, not the whole object.
                cmd.Parameters.Add("GenerateIncidentReport", rule.ActionGenerateIncidentReport.AccountName);
                // The content list is turned into an array as it is, without any change to its
                // items.
                cmd.Parameters.Add("IncidentReportContent", rule.ActionIncidentReportContent.ToArray());
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("GenerateIncidentReport", null);
                cmd.Parameters.Add("IncidentReportContent", null);
            }

            // A blank notification value is treated as unset.
            if (!string.IsNullOrWhiteSpace(rule.ActionGenerateNotification))
                cmd.Parameters.Add("GenerateNotification", rule.ActionGenerateNotification);
            else if (isUpdate)
                cmd.Parameters.Add("GenerateNotification", null);
            #endregion

            // Action: Apply exception rules
            #region If exception rules
            if (rule.ExceptIfFrom != null && rule.ExceptIfFrom.Count > 0)
                cmd.Parameters.Add("ExceptIfFrom", rule.ExceptIfFrom.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfFrom", null);

            // The exception scope is sent by enum member name.
            if (rule.ExceptIfFromScope != null)
                cmd.Parameters.Add("ExceptIfFromScope", Enum.GetName(typeof(ExchangeTransportRuleFromScopeEnum), rule.ExceptIfFromScope.Value));
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfFromScope", null);

            // Unlike the FromMemberOf condition, the exception list gets no shared group, so an
            // empty list clears it on update.
            if (rule.ExceptIfFromMemberOf != null && rule.ExceptIfFromMemberOf.Count > 0)
                cmd.Parameters.Add("ExceptIfFromMemberOf", rule.ExceptIfFromMemberOf.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfFromMemberOf", null);

            // Exception from-address words use the word-array builder.
            var exceptIfFromAddressContainsWords = BuildWordArrayProperty(rule.ExceptIfFromAddressContainsWords, true);
            if (exceptIfFromAddressContainsWords.Length > 0)
                cmd.Parameters.Add("ExceptIfFromAddressContainsWords", exceptIfFromAddressContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfFromAddressContainsWords", null);

            // Exception from-address patterns use the multi-valued builder.
            var exceptIfFromAddressMatchesPatterns = BuildMultiValuedParameter(rule.ExceptIfFromAddressMatchesPatterns, true);
            if (exceptIfFromAddressMatchesPatterns.Length > 0)
                cmd.Parameters.Add("ExceptIfFromAddressMatchesPatterns", exceptIfFromAddressMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfFromAddressMatchesPatterns", null);

            // The exception AD attribute lists reuse the same list helper as the condition
            // versions.
            var exceptIfSenderADAttributeContainsWords = BuildTransportRulePropertiesListParameter(rule.ExceptIfSenderADAttributeContainsWords);
            if (exceptIfSenderADAttributeContainsWords.Count > 0)
                cmd.Parameters.Add("ExceptIfSenderADAttributeContainsWords", exceptIfSenderADAttributeContainsWords.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSenderADAttributeContainsWords", null);

            // The pattern form follows the same Count check and clear-on-update rule.
            var exceptIfSenderADAttributeMatchesPatterns = BuildTransportRulePropertiesListParameter(rule.ExceptIfSenderADAttributeMatchesPatterns);
            if (exceptIfSenderADAttributeMatchesPatterns.Count > 0)
                cmd.Parameters.Add("ExceptIfSenderADAttributeMatchesPatterns", exceptIfSenderADAttributeMatchesPatterns.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSenderADAttributeMatchesPatterns", null);

            // Added in both modes as a plain bool.
            cmd.Parameters.Add("ExceptIfHasSenderOverride", rule.ExceptIfHasSenderOverride);

            // Exception IP ranges are cleared on update when the builder returns nothing.
            var exceptIfSenderIpRanges = BuildMultiValuedParameter(rule.ExceptIfSenderIpRanges, true);
            if (exceptIfSenderIpRanges.Length > 0)
                cmd.Parameters.Add("ExceptIfSenderIpRanges", exceptIfSenderIpRanges);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSenderIpRanges", null);

            // Exception sender domains use the word-array builder.
            var exceptIfSenderDomainIs = BuildWordArrayProperty(rule.ExceptIfSenderDomainIs, true);
            if (exceptIfSenderDomainIs.Length > 0)
                cmd.Parameters.Add("ExceptIfSenderDomainIs", exceptIfSenderDomainIs);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSenderDomainIs", null);

            // Exception recipients are sent by AccountName.
            if (rule.ExceptIfSentTo != null && rule.ExceptIfSentTo.Count > 0)
                cmd.Parameters.Add("ExceptIfSentTo", rule.ExceptIfSentTo.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSentTo", null);

            // The exception recipient scope is sent by enum member name.
            if (rule.ExceptIfSentToScope != null)
                cmd.Parameters.Add("ExceptIfSentToScope", Enum.GetName(typeof(ExchangeTransportRuleSentToScopeEnum), rule.ExceptIfSentToScope.Value));
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSentToScope", null);

            // As with the other exception member-of lists, no shared group is added.
            if (rule.ExceptIfSentToMemberOf != null && rule.ExceptIfSentToMemberOf.Count > 0)
                cmd.Parameters.Add("ExceptIfSentToMemberOf", rule.ExceptIfSentToMemberOf.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSentToMemberOf", null);

            // The exception recipient address words and patterns follow their condition
            // counterparts.
            var exceptIfRecipientAddressContainsWords = BuildWordArrayProperty(rule.ExceptIfRecipientAddressContainsWords, true);
            if (exceptIfRecipientAddressContainsWords.Length > 0)
                cmd.Parameters.Add("ExceptIfRecipientAddressContainsWords", exceptIfRecipientAddressContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfRecipientAddressContainsWords", null);

            // The exception recipient patterns use the multi-valued builder.
            var exceptIfRecipientAddressMatchesPatterns = BuildMultiValuedParameter(rule.ExceptIfRecipientAddressMatchesPatterns, true);
            if (exceptIfRecipientAddressMatchesPatterns.Length > 0)
                cmd.Parameters.Add("ExceptIfRecipientAddressMatchesPatterns", exceptIfRecipientAddressMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfRecipientAddressMatchesPatterns", null);

            // The nullable enum is sent by member name, and only a missing value counts as unset.
            if (rule.ExceptIfRecipientInSenderList != null)
                cmd.Parameters.Add("ExceptIfRecipientInSenderList", Enum.GetName(typeof(ExchangeTransportRuleSenderRecipientSupervisionListEnum), rule.ExceptIfRecipientInSenderList.Value));
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfRecipientInSenderList", null);

            // The exception recipient AD attribute lists follow the sender lists above.
            var exceptIfRecipientADAttributeContainsWords = BuildTransportRulePropertiesListParameter(rule.ExceptIfRecipientADAttributeContainsWords);
            if (exceptIfRecipientADAttributeContainsWords.Count > 0)
                cmd.Parameters.Add("ExceptIfRecipientADAttributeContainsWords", exceptIfRecipientADAttributeContainsWords.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfRecipientADAttributeContainsWords", null);

            // The pattern form uses the same helper and clear-on-update rule.
            var exceptIfRecipientADAttributeMatchesPatterns = BuildTransportRulePropertiesListParameter(rule.ExceptIfRecipientADAttributeMatchesPatterns);
            if (exceptIfRecipientADAttributeMatchesPatterns.Count > 0)
                cmd.Parameters.Add("ExceptIfRecipientADAttributeMatchesPatterns", exceptIfRecipientADAttributeMatchesPatterns.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfRecipientADAttributeMatchesPatterns", null);

            // Exception recipient domains use the word-array builder.
            var exceptIfRecipientDomainIs = BuildWordArrayProperty(rule.ExceptIfRecipientDomainIs, true);
            if (exceptIfRecipientDomainIs.Length > 0)
                cmd.Parameters.Add("ExceptIfRecipientDomainIs", exceptIfRecipientDomainIs);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfRecipientDomainIs", null);

            // The exception subject words and patterns are independent of each other.
            var exceptIfSubjectContainsWords = BuildWordArrayProperty(rule.ExceptIfSubjectContainsWords, true);
            if (exceptIfSubjectContainsWords.Length > 0)
                cmd.Parameters.Add("ExceptIfSubjectContainsWords", exceptIfSubjectContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSubjectContainsWords", null);

            // The exception subject patterns use the multi-valued builder.
            var exceptIfSubjectMatchesPatterns = BuildMultiValuedParameter(rule.ExceptIfSubjectMatchesPatterns, true);
            if (exceptIfSubjectMatchesPatterns.Length > 0)
                cmd.Parameters.Add("ExceptIfSubjectMatchesPatterns", exceptIfSubjectMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSubjectMatchesPatterns", null);

            // The subject-or-body exceptions follow the same split into words and patterns.
            var exceptIfSubjectOrBodyContainsWords = BuildWordArrayProperty(rule.ExceptIfSubjectOrBodyContainsWords, true);
            if (exceptIfSubjectOrBodyContainsWords.Length > 0)
                cmd.Parameters.Add("ExceptIfSubjectOrBodyContainsWords", exceptIfSubjectOrBodyContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSubjectOrBodyContainsWords", null);

            // The subject-or-body exception patterns use the multi-valued builder.
            var exceptIfSubjectOrBodyMatchesPatterns = BuildMultiValuedParameter(rule.ExceptIfSubjectOrBodyMatchesPatterns, true);
            if (exceptIfSubjectOrBodyMatchesPatterns.Length > 0)
                cmd.Parameters.Add("ExceptIfSubjectOrBodyMatchesPatterns", exceptIfSubjectOrBodyMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSubjectOrBodyMatchesPatterns", null);

            // The attachment content exceptions are handled as words and patterns.
            var exceptIfAttachmentContainsWords = BuildWordArrayProperty(rule.ExceptIfAttachmentContainsWords, true);
            if (exceptIfAttachmentContainsWords.Length > 0)
                cmd.Parameters.Add("ExceptIfAttachmentContainsWords", exceptIfAttachmentContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAttachmentContainsWords", null);

            // The attachment content exception patterns use the multi-valued builder.
            var exceptIfAttachmentMatchesPatterns = BuildMultiValuedParameter(rule.ExceptIfAttachmentMatchesPatterns, true);
            if (exceptIfAttachmentMatchesPatterns.Length > 0)
                cmd.Parameters.Add("ExceptIfAttachmentMatchesPatterns", exceptIfAttachmentMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAttachmentMatchesPatterns", null);

            // Added in both modes as a plain bool.
            cmd.Parameters.Add("ExceptIfAttachmentIsUnsupported", rule.ExceptIfAttachmentIsUnsupported);

            // Attachment name exception patterns use the multi-valued builder.
            var exceptIfAttachmentNameMatchesPatterns = BuildMultiValuedParameter(rule.ExceptIfAttachmentNameMatchesPatterns, true);
            if (exceptIfAttachmentNameMatchesPatterns.Length > 0)
                cmd.Parameters.Add("ExceptIfAttachmentNameMatchesPatterns", exceptIfAttachmentNameMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAttachmentNameMatchesPatterns", null);

            // Attachment extension exceptions use the word-array builder.
            var exceptIfAttachmentExtensionMatchesWords = BuildWordArrayProperty(rule.ExceptIfAttachmentExtensionMatchesWords, true);
            if (exceptIfAttachmentExtensionMatchesWords.Length > 0)
                cmd.Parameters.Add("ExceptIfAttachmentExtensionMatchesWords", exceptIfAttachmentExtensionMatchesWords);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAttachmentExtensionMatchesWords", null);

            // The nullable size is passed without unwrapping, as in the condition version.
            if (rule.ExceptIfAttachmentSizeOver != null)
                cmd.Parameters.Add("ExceptIfAttachmentSizeOver", rule.ExceptIfAttachmentSizeOver);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAttachmentSizeOver", null);

            // These three attachment exception flags are plain bools, added in both modes.
            cmd.Parameters.Add("ExceptIfAttachmentProcessingLimitExceeded", rule.ExceptIfAttachmentProcessingLimitExceeded);

            cmd.Parameters.Add("ExceptIfAttachmentHasExecutableContent", rule.ExceptIfAttachmentHasExecutableContent);
            cmd.Parameters.Add("ExceptIfAttachmentIsPasswordProtected", rule.ExceptIfAttachmentIsPasswordProtected);

            // The attachment property exception list reuses the AD-attribute list helper.
            var exceptIfAttachmentPropertyContainsWords = BuildTransportRulePropertiesListParameter(rule.ExceptIfAttachmentPropertyContainsWords);
            if (exceptIfAttachmentPropertyContainsWords.Count > 0)
                cmd.Parameters.Add("ExceptIfAttachmentPropertyContainsWords", exceptIfAttachmentPropertyContainsWords.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAttachmentPropertyContainsWords", null);

            // The any-of-recipient exception words and patterns mirror the conditions.
            var exceptIfAnyOfRecipientAddressContainsWords = BuildWordArrayProperty(rule.ExceptIfAnyOfRecipientAddressContainsWords, true);
            if (exceptIfAnyOfRecipientAddressContainsWords.Length > 0)
                cmd.Parameters.Add("ExceptIfAnyOfRecipientAddressContainsWords", exceptIfAnyOfRecipientAddressContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAnyOfRecipientAddressContainsWords", null);

            // The any-of-recipient exception patterns use the multi-valued builder.
            var exceptIfAnyOfRecipientAddressMatchesPatterns = BuildMultiValuedParameter(rule.ExceptIfAnyOfRecipientAddressMatchesPatterns, true);
            if (exceptIfAnyOfRecipientAddressMatchesPatterns.Length > 0)
                cmd.Parameters.Add("ExceptIfAnyOfRecipientAddressMatchesPatterns", exceptIfAnyOfRecipientAddressMatchesPatterns);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAnyOfRecipientAddressMatchesPatterns", null);

            // Exception data classifications use the same dedicated list builder as the condition.
            var exceptIfMessageContainsDataClassifications = BuildTransportRuleSensitiveInfoListParameter(rule.ExceptIfMessageContainsDataClassifications);
            if (exceptIfMessageContainsDataClassifications.Count > 0)
                cmd.Parameters.Add("ExceptIfMessageContainsDataClassifications", exceptIfMessageContainsDataClassifications.ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfMessageContainsDataClassifications", null);

            // The header-recipient exceptions are sent by AccountName and cleared one list at a
            // time.
            if (rule.ExceptIfAnyOfToHeader != null && rule.ExceptIfAnyOfToHeader.Count > 0)
                cmd.Parameters.Add("ExceptIfAnyOfToHeader", rule.ExceptIfAnyOfToHeader.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAnyOfToHeader", null);

            // The To header member-of exception is independent of the To header recipients
            // exception.
            if (rule.ExceptIfAnyOfToHeaderMemberOf != null && rule.ExceptIfAnyOfToHeaderMemberOf.Count > 0)
                cmd.Parameters.Add("ExceptIfAnyOfToHeaderMemberOf", rule.ExceptIfAnyOfToHeaderMemberOf.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAnyOfToHeaderMemberOf", null);

            // The Cc header exceptions follow the same shape.
            if (rule.ExceptIfAnyOfCcHeader != null && rule.ExceptIfAnyOfCcHeader.Count > 0)
                cmd.Parameters.Add("ExceptIfAnyOfCcHeader", rule.ExceptIfAnyOfCcHeader.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAnyOfCcHeader", null);

            // The Cc header member-of exception is cleared on its own when empty.
            if (rule.ExceptIfAnyOfCcHeaderMemberOf != null && rule.ExceptIfAnyOfCcHeaderMemberOf.Count > 0)
                cmd.Parameters.Add("ExceptIfAnyOfCcHeaderMemberOf", rule.ExceptIfAnyOfCcHeaderMemberOf.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAnyOfCcHeaderMemberOf", null);

            // The To-or-Cc header exceptions follow the same shape.
            if (rule.ExceptIfAnyOfToCcHeader != null && rule.ExceptIfAnyOfToCcHeader.Count > 0)
                cmd.Parameters.Add("ExceptIfAnyOfToCcHeader", rule.ExceptIfAnyOfToCcHeader.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAnyOfToCcHeader", null);

            // The To-or-Cc header member-of exception is cleared on its own when empty.
            if (rule.ExceptIfAnyOfToCcHeaderMemberOf != null && rule.ExceptIfAnyOfToCcHeaderMemberOf.Count > 0)
                cmd.Parameters.Add("ExceptIfAnyOfToCcHeaderMemberOf", rule.ExceptIfAnyOfToCcHeaderMemberOf.Select(x => x.AccountName).ToArray());
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfAnyOfToCcHeaderMemberOf", null);

            // The nullable message size is passed without unwrapping.
            if (rule.ExceptIfMessageSizeOver != null)
                cmd.Parameters.Add("ExceptIfMessageSizeOver", rule.ExceptIfMessageSizeOver);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfMessageSizeOver", null);

            // Exception character sets use the word-array builder.
            var exceptIfContentCharacterSetContainsWords = BuildWordArrayProperty(rule.ExceptIfContentCharacterSetContainsWords, true);
            if (exceptIfContentCharacterSetContainsWords.Length > 0)
                cmd.Parameters.Add("ExceptIfContentCharacterSetContainsWords", exceptIfContentCharacterSetContainsWords);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfContentCharacterSetContainsWords", null);

            // The relationship exception is sent by enum member name.
            if (rule.ExceptIfSenderManagementRelationship != null)
                cmd.Parameters.Add("ExceptIfSenderManagementRelationship", Enum.GetName(typeof(ExchangeTransportRuleSenderManagementRelationshipEnum), rule.ExceptIfSenderManagementRelationship.Value));
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSenderManagementRelationship", null);

            // Same pairing rule as the condition version: both group lists must be non-empty,
            // otherwise neither is sent on create and both are cleared on update.
            if (rule.ExceptIfBetweenMemberOf1 != null && rule.ExceptIfBetweenMemberOf1.Count > 0 && rule.ExceptIfBetweenMemberOf2 != null && rule.ExceptIfBetweenMemberOf2.Count > 0)
            {
                cmd.Parameters.Add("ExceptIfBetweenMemberOf1", rule.ExceptIfBetweenMemberOf1.Select(x => x.AccountName).ToArray());
                cmd.Parameters.Add("ExceptIfBetweenMemberOf2", rule.ExceptIfBetweenMemberOf2.Select(x => x.AccountName).ToArray());
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("ExceptIfBetweenMemberOf1", null);
                cmd.Parameters.Add("ExceptIfBetweenMemberOf2", null);
            }

            // The exception enum is sent only together with at least one manager address.
            if (rule.ExceptIfManagerForEvaluatedUser != null && rule.ExceptIfManagerAddresses != null && rule.ExceptIfManagerAddresses.Count > 0)
            {
                cmd.Parameters.Add("ExceptIfManagerForEvaluatedUser", Enum.GetName(typeof(ExchangeTransportRuleManagerForEvaluatedUserEnum), rule.ExceptIfManagerForEvaluatedUser.Value));
                cmd.Parameters.Add("ExceptIfManagerAddresses", rule.ExceptIfManagerAddresses.Select(x => x.AccountName).ToArray());
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("ExceptIfManagerForEvaluatedUser", null);
                cmd.Parameters.Add("ExceptIfManagerAddresses", null);
            }

            // The exception attribute and operator must both be set to be sent.
            if (rule.ExceptIfADComparisonAttribute != null && rule.ExceptIfADComparisonOperator != null)
            {
                cmd.Parameters.Add("ExceptIfADComparisonAttribute", Enum.GetName(typeof(ExchangeTransportRuleADComparisonAttributeEnum), rule.ExceptIfADComparisonAttribute.Value));
                cmd.Parameters.Add("ExceptIfADComparisonOperator", Enum.GetName(typeof(ExchangeTransportRuleADComparisonOperatorEnum), rule.ExceptIfADComparisonOperator.Value));
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("ExceptIfADComparisonAttribute", null);
                cmd.Parameters.Add("ExceptIfADComparisonOperator", null);
            }

            // The exception message type is sent by enum member name.
            if (rule.ExceptIfMessageTypeMatches != null)
                cmd.Parameters.Add("ExceptIfMessageTypeMatches", Enum.GetName(typeof(ExchangeTransportRuleMessageTypeMatchesEnum), rule.ExceptIfMessageTypeMatches.Value));
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfMessageTypeMatches", null);

            // Whitespace-only classification text counts as unset.
            if (!string.IsNullOrWhiteSpace(rule.ExceptIfHasClassification))
                cmd.Parameters.Add("ExceptIfHasClassification", rule.ExceptIfHasClassification);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfHasClassification", null);

            // Added in both modes as a plain bool.
            cmd.Parameters.Add("ExceptIfHasNoClassification", rule.ExceptIfHasNoClassification);

            // .Value unwraps the nullable, so the underlying number is sent.
            if (rule.ExceptIfSCLOver != null)
                cmd.Parameters.Add("ExceptIfSCLOver", rule.ExceptIfSCLOver.Value);
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfSCLOver", null);

            // The importance exception is sent by enum member name.
            if (rule.ExceptIfWithImportance != null)
                cmd.Parameters.Add("ExceptIfWithImportance", Enum.GetName(typeof(ExchangeTransportRuleWithImportanceEnum), rule.ExceptIfWithImportance.Value));
            else if (isUpdate)
                cmd.Parameters.Add("ExceptIfWithImportance", null);

            // The words are built before the check because the exception header name and its words
            // must both be present.
            var exceptIfHeaderContainsWords = BuildWordArrayProperty(rule.ExceptIfHeaderContainsWords, true);
            // A blank header name or an empty word list drops both parameters on create and clears
            // both on update.
            if (!string.IsNullOrWhiteSpace(rule.ExceptIfHeaderContainsMessageHeader) && exceptIfHeaderContainsWords.Length > 0)
            {
                cmd.Parameters.Add("ExceptIfHeaderContainsMessageHeader", rule.ExceptIfHeaderContainsMessageHeader);
                cmd.Parameters.Add("ExceptIfHeaderContainsWords", exceptIfHeaderContainsWords);
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("ExceptIfHeaderContainsMessageHeader", null);
                cmd.Parameters.Add("ExceptIfHeaderContainsWords", null);
            }

            // The exception header patterns use the multi-valued builder and the same pairing
            // rule.
            var exceptIfHeaderMatchesPatterns = BuildMultiValuedParameter(rule.ExceptIfHeaderMatchesPatterns, true);
            // Both the header name and at least one pattern are needed, otherwise the pair is
            // skipped or cleared together.
            if (!string.IsNullOrWhiteSpace(rule.ExceptIfHeaderMatchesMessageHeader) && exceptIfHeaderMatchesPatterns.Length > 0)
            {
                cmd.Parameters.Add("ExceptIfHeaderMatchesMessageHeader", rule.ExceptIfHeaderMatchesMessageHeader);
                cmd.Parameters.Add("ExceptIfHeaderMatchesPatterns", exceptIfHeaderMatchesPatterns);
            }
            else if (isUpdate)
            {
                cmd.Parameters.Add("ExceptIfHeaderMatchesMessageHeader", null);
                cmd.Parameters.Add("ExceptIfHeaderMatchesPatterns", null);
            }
            #endregion

            // The command is returned without being run. The group creation and, on update, the
            // enable or disable call have already taken effect by this point.
            return cmd;
        }
        #endregion
    }
}
