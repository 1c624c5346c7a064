/*
 * Builds, without running it, the Exchange Online PowerShell command that creates a transport rule
 * (New-TransportRule) or updates one (Set-TransportRule) from an ExchangeOnlineTransportRule. Each
 * property becomes a named cmdlet parameter, grouped as general settings, ApplyIf conditions,
 * Action settings and ExceptIf exceptions. The helpers BuildMultiValuedParameter,
 * BuildTransportRulePropertiesListParameter and BuildTransportRuleSensitiveInfoListParameter
 * flatten list-valued properties into arrays. Most optional parameters follow one pattern: a
 * populated value is sent, while an empty one is left out on create and sent as an explicit null
 * on update. On update, the rule's enabled state is set at once through EnableTransportRule or
 * DisableTransportRule rather than through the returned command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using TalleRex.Providers.Base.Common.Runspace;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
        /// <summary>
        /// Building command to create or update transport rule at server
        /// </summary>
        private EoRunspaceCommand CreateUpdateTransportRuleCommand(ExchangeOnlineCredentials credentials,
            ExchangeOnlineTransportRule rule, bool isUpdate = false)
        {
            // Left unassigned here because exactly one of the two branches below creates it,
            // choosing the cmdlet name; every later AddParameter call works on whichever command
            // was picked.
            EoRunspaceCommand command;
            // isUpdate defaults to false, so callers that create a rule can omit it. The flag
            // picks the cmdlet and, further down, decides whether an empty property is omitted or
            // sent as null.
            if (!isUpdate)
            {
                // Create path: a new rule has no Identity yet, so the server identifies it only by
                // the Name added below.
                command = new EoRunspaceCommand("New-TransportRule");
                // Enabled is a command parameter only when creating. On update the enabled state
                // goes through a separate call instead, so this parameter never appears on
                // Set-TransportRule.
                command.AddParameter("Enabled", rule.Enabled);
            }
            else
            {
                // Update path: the rule to change is found by its Id, converted to a string for
                // the Identity parameter.
                command = new EoRunspaceCommand("Set-TransportRule");
                // Identity uses rule.Id.ToString(), the same string passed to the enable or
                // disable call just below, so both act on the same rule.
                command.AddParameter("Identity", rule.Id.ToString());
                // The enable or disable call runs now, while the command is still being built and
                // before the caller runs the returned Set-TransportRule. The enabled state is
                // therefore applied first, whatever later happens to the returned command.
                if (rule.Enabled)
                {
                    EnableTransportRule(credentials, rule.Id.ToString());
                }
                else
                {
                    DisableTransportRule(credentials, rule.Id.ToString());
                }
            }
            // Name, Comments and Priority are added on both paths with no emptiness check, so a
            // null or empty value is passed as it stands on create as well as on update.
            command.AddParameter("Name", rule.Name);

            command.AddParameter("Comments", rule.Comments);
            command.AddParameter("Priority", rule.Priority);
            // Confirm set to false is the standard PowerShell switch value that stops the cmdlet
            // from asking for confirmation, which a non-interactive runspace could not answer.
            command.AddParameter("Confirm", false);
            // Nullable enum settings are sent as the member name from ToString(), or as null when
            // unset. Unlike the conditions further down, these general settings are added on both
            // paths, so create also receives null for an unset value.
            command.AddParameter("SetAuditSeverity",
                (rule.SetAuditSeverity.HasValue
                    ? rule.SetAuditSeverity.Value.ToString()
                    : null));
            command.AddParameter("Mode", (rule.Mode.HasValue ? rule.Mode.Value.ToString() : null));
            // ActivationDate and ExpiryDate are nullable; when present they are converted to text
            // with the value's parameterless ToString() before being passed, and otherwise null is
            // passed on both paths.
            command.AddParameter("ActivationDate",
                (rule.ActivationDate.HasValue ? rule.ActivationDate.Value.ToString() : null));
            command.AddParameter("ExpiryDate",
                (rule.ExpiryDate.HasValue ? rule.ExpiryDate.Value.ToString() : null));
            // StopRuleProcessing is passed on both paths with no check, so its current value is
            // always sent.
            command.AddParameter("StopRuleProcessing", rule.StopRuleProcessing);
            command.AddParameter("RuleErrorAction",
                (rule.RuleErrorAction.HasValue ? rule.RuleErrorAction.Value.ToString() : null));
            // SenderAddressLocation follows the same nullable-enum pattern as SetAuditSeverity,
            // Mode and RuleErrorAction: member name when set, null otherwise.
            command.AddParameter("SenderAddressLocation",
                (rule.SenderAddressLocation.HasValue ? rule.SenderAddressLocation.Value.ToString() : null));

            // Recipient-list conditions treat a null list and an empty list alike. Only a list
            // with at least one entry is sent, projected to the entries' Id values. For example, a
            // list of two recipients becomes a two-element Id array, and an empty list on create
            // adds nothing at all.
            if ((rule.ApplyIfFrom != null) && (rule.ApplyIfFrom.Count > 0))
            {
                command.AddParameter("From", rule.ApplyIfFrom.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                // On update an empty condition is sent as null instead of being left out. Leaving
                // the parameter out of Set-TransportRule would keep whatever the stored rule
                // already has, so the null is what removes a condition the caller cleared.
                command.AddParameter("From", null);
            }
            // Scope conditions are nullable enums. Enum.GetName turns the value into its member
            // name, for example InOrganization, and returns null for a number that names no
            // member.
            if (rule.ApplyIfFromScope != null)
            {
                command.AddParameter("FromScope",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleFromScopeEnum), rule.ApplyIfFromScope.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("FromScope", null);
            }
            // FromMemberOf follows the same null-or-empty rule as From: entries are sent as an Id
            // array, and an empty list becomes null on update.
            if ((rule.ApplyIfFromMemberOf != null) && (rule.ApplyIfFromMemberOf.Count > 0))
            {
                command.AddParameter("FromMemberOf", rule.ApplyIfFromMemberOf.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("FromMemberOf", null);
            }
            // Word and pattern lists go through BuildMultiValuedParameter with true as the second
            // argument, and the resulting array is judged only by its Length. A result with zero
            // elements is handled like an unset condition.
            string[] fromAddressContainsWords = this.BuildMultiValuedParameter(rule.ApplyIfFromAddressContainsWords, true);
            if (fromAddressContainsWords.Length > 0)
            {
                command.AddParameter("FromAddressContainsWords", fromAddressContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("FromAddressContainsWords", null);
            }
            string[] fromAddressMatchesPatterns = this.BuildMultiValuedParameter(rule.ApplyIfFromAddressMatchesPatterns, true);
            if (fromAddressMatchesPatterns.Length > 0)
            {
                command.AddParameter("FromAddressMatchesPatterns", fromAddressMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("FromAddressMatchesPatterns", null);
            }
            // SenderInRecipientList and RecipientInSenderList share one enum type, so a change to
            // that enum affects both the condition and its ExceptIf counterpart.
            if (rule.ApplyIfSenderInRecipientList != null)
            {
                command.AddParameter("SenderInRecipientList",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum),
                        rule.ApplyIfSenderInRecipientList.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("SenderInRecipientList", null);
            }
            // Active Directory attribute conditions are flattened by
            // BuildTransportRulePropertiesListParameter into a List of strings. The list is tested
            // by Count and converted with ToArray, so the cmdlet receives a string array.
            List<string> senderADAttributeContainsWords =
                this.BuildTransportRulePropertiesListParameter(rule.ApplyIfSenderADAttributeContainsWords);
            if (senderADAttributeContainsWords.Count > 0)
            {
                command.AddParameter("SenderADAttributeContainsWords", senderADAttributeContainsWords.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("SenderADAttributeContainsWords", null);
            }
            List<string> senderADAttributeMatchesPatterns =
                this.BuildTransportRulePropertiesListParameter(rule.ApplyIfSenderADAttributeMatchesPatterns);
            if (senderADAttributeMatchesPatterns.Count > 0)
            {
                command.AddParameter("SenderADAttributeMatchesPatterns", senderADAttributeMatchesPatterns.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("SenderADAttributeMatchesPatterns", null);
            }
            // HasSenderOverride is a plain value sent on both paths without a check, so a false
            // value is also sent explicitly.
            command.AddParameter("HasSenderOverride", rule.ApplyIfHasSenderOverride);
            // Sender IP ranges go through the same multi-valued helper as the word lists. Zero
            // resulting elements means nothing is sent on create and null is sent on update.
            string[] senderIpRanges = this.BuildMultiValuedParameter(rule.ApplyIfSenderIpRanges, true);
            if (senderIpRanges.Length > 0)
            {
                command.AddParameter("SenderIpRanges", senderIpRanges);
            }
            else if (isUpdate)
            {
                command.AddParameter("SenderIpRanges", null);
            }
            // SenderDomainIs follows the same array pattern; the helper's output array is passed
            // to the cmdlet unchanged.
            string[] senderDomainIs = this.BuildMultiValuedParameter(rule.ApplyIfSenderDomainIs, true);
            if (senderDomainIs.Length > 0)
            {
                command.AddParameter("SenderDomainIs", senderDomainIs);
            }
            else if (isUpdate)
            {
                command.AddParameter("SenderDomainIs", null);
            }
            // SentTo mirrors From on the recipient side: the recipients' Id values when the list
            // has entries, otherwise null on update only.
            if ((rule.ApplyIfSentTo != null) && (rule.ApplyIfSentTo.Count > 0))
            {
                command.AddParameter("SentTo", rule.ApplyIfSentTo.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("SentTo", null);
            }
            // SentToScope uses its own enum type, separate from the FromScope enum, and is
            // converted to a member name the same way.
            if (rule.ApplyIfSentToScope != null)
            {
                command.AddParameter("SentToScope",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleSentToScopeEnum), rule.ApplyIfSentToScope.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("SentToScope", null);
            }
            // SentToMemberOf follows the same rule: group entries are sent as Ids, and an empty or
            // null list becomes null on update.
            if ((rule.ApplyIfSentToMemberOf != null) && (rule.ApplyIfSentToMemberOf.Count > 0))
            {
                command.AddParameter("SentToMemberOf", rule.ApplyIfSentToMemberOf.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("SentToMemberOf", null);
            }
            // Recipient address words and patterns are built the same way as the sender address
            // lists above, each checked separately, so one can be set while the other is cleared.
            string[] recipientAddressContainsWords = this.BuildMultiValuedParameter(rule.ApplyIfRecipientAddressContainsWords, true);
            if (recipientAddressContainsWords.Length > 0)
            {
                command.AddParameter("RecipientAddressContainsWords", recipientAddressContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("RecipientAddressContainsWords", null);
            }
            string[] recipientAddressMatchesPatterns = this.BuildMultiValuedParameter(rule.ApplyIfRecipientAddressMatchesPatterns, true);
            if (recipientAddressMatchesPatterns.Length > 0)
            {
                command.AddParameter("RecipientAddressMatchesPatterns", recipientAddressMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("RecipientAddressMatchesPatterns", null);
            }
            // RecipientInSenderList reuses the supervision-list enum also used by
            // SenderInRecipientList.
            if (rule.ApplyIfRecipientInSenderList != null)
            {
                command.AddParameter("RecipientInSenderList",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum),
                        rule.ApplyIfRecipientInSenderList.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("RecipientInSenderList", null);
            }
            // Recipient Active Directory attribute conditions use the same string-list helper as
            // the sender ones, tested by Count before ToArray.
            List<string> recipientADAttributeContainsWords =
                this.BuildTransportRulePropertiesListParameter(rule.ApplyIfRecipientADAttributeContainsWords);
            if (recipientADAttributeContainsWords.Count > 0)
            {
                command.AddParameter("RecipientADAttributeContainsWords", recipientADAttributeContainsWords.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("RecipientADAttributeContainsWords", null);
            }
            List<string> recipientADAttributeMatchesPatterns =
                this.BuildTransportRulePropertiesListParameter(rule.ApplyIfRecipientADAttributeMatchesPatterns);
            if (recipientADAttributeMatchesPatterns.Count > 0)
            {
                command.AddParameter("RecipientADAttributeMatchesPatterns", recipientADAttributeMatchesPatterns.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("RecipientADAttributeMatchesPatterns", null);
            }
            // RecipientDomainIs mirrors SenderDomainIs: a non-empty array is sent, and on update
            // an empty one becomes null.
            string[] recipientDomainIs = this.BuildMultiValuedParameter(rule.ApplyIfRecipientDomainIs, true);
            if (recipientDomainIs.Length > 0)
            {
                command.AddParameter("RecipientDomainIs", recipientDomainIs);
            }
            else if (isUpdate)
            {
                command.AddParameter("RecipientDomainIs", null);
            }
            // The four subject and subject-or-body conditions are independent: each one's array is
            // checked on its own, so any mix of set and cleared lists is possible.
            string[] subjectContainsWords = this.BuildMultiValuedParameter(rule.ApplyIfSubjectContainsWords, true);
            if (subjectContainsWords.Length > 0)
            {
                command.AddParameter("SubjectContainsWords", subjectContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("SubjectContainsWords", null);
            }
            string[] subjectMatchesPatterns = this.BuildMultiValuedParameter(rule.ApplyIfSubjectMatchesPatterns, true);
            if (subjectMatchesPatterns.Length > 0)
            {
                command.AddParameter("SubjectMatchesPatterns", subjectMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("SubjectMatchesPatterns", null);
            }
            string[] subjectOrBodyContainsWords = this.BuildMultiValuedParameter(rule.ApplyIfSubjectOrBodyContainsWords, true);
            if (subjectOrBodyContainsWords.Length > 0)
            {
                command.AddParameter("SubjectOrBodyContainsWords", subjectOrBodyContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("SubjectOrBodyContainsWords", null);
            }
            string[] subjectOrBodyMatchesPatterns = this.BuildMultiValuedParameter(rule.ApplyIfSubjectOrBodyMatchesPatterns, true);
            if (subjectOrBodyMatchesPatterns.Length > 0)
            {
                command.AddParameter("SubjectOrBodyMatchesPatterns", subjectOrBodyMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("SubjectOrBodyMatchesPatterns", null);
            }
            // Attachment content conditions start here. Words and patterns are separate arrays,
            // each sent only when it has elements.
            string[] attachmentContainsWords = this.BuildMultiValuedParameter(rule.ApplyIfAttachmentContainsWords, true);
            if (attachmentContainsWords.Length > 0)
            {
                command.AddParameter("AttachmentContainsWords", attachmentContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("AttachmentContainsWords", null);
            }
            string[] attachmentMatchesPatterns = this.BuildMultiValuedParameter(rule.ApplyIfAttachmentMatchesPatterns, true);
            if (attachmentMatchesPatterns.Length > 0)
            {
                command.AddParameter("AttachmentMatchesPatterns", attachmentMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("AttachmentMatchesPatterns", null);
            }
            // AttachmentIsUnsupported is a plain value added with no check, so it reaches the
            // cmdlet on both create and update.
            command.AddParameter("AttachmentIsUnsupported", rule.ApplyIfAttachmentIsUnsupported);
            // Attachment name patterns and extension words are separate multi-valued conditions,
            // built and checked in the same way.
            string[] attachmentNameMatchesPatterns = this.BuildMultiValuedParameter(rule.ApplyIfAttachmentNameMatchesPatterns, true);
            if (attachmentNameMatchesPatterns.Length > 0)
            {
                command.AddParameter("AttachmentNameMatchesPatterns", attachmentNameMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("AttachmentNameMatchesPatterns", null);
            }
            string[] attachmentExtensionMatchesWords = this.BuildMultiValuedParameter(rule.ApplyIfAttachmentExtensionMatchesWords, true);
            if (attachmentExtensionMatchesWords.Length > 0)
            {
                command.AddParameter("AttachmentExtensionMatchesWords", attachmentExtensionMatchesWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("AttachmentExtensionMatchesWords", null);
            }
            // AttachmentSizeOver is passed as the property object itself after the null check, not
            // through .Value, unlike SCLOver and SetSCL further down.
            if (rule.ApplyIfAttachmentSizeOver != null)
            {
                command.AddParameter("AttachmentSizeOver", rule.ApplyIfAttachmentSizeOver);
            }
            else if (isUpdate)
            {
                command.AddParameter("AttachmentSizeOver", null);
            }
            // The three attachment flags are sent on every call in their current state, so a false
            // value is sent explicitly as well.
            command.AddParameter("AttachmentProcessingLimitExceeded", rule.ApplyIfAttachmentProcessingLimitExceeded);
            command.AddParameter("AttachmentHasExecutableContent", rule.ApplyIfAttachmentHasExecutableContent);
            command.AddParameter("AttachmentIsPasswordProtected", rule.ApplyIfAttachmentIsPasswordProtected);
            // Attachment property words are built by the same string-list helper used for the
            // Active Directory attribute conditions.
            List<string> attachmentPropertyContainsWords = this.BuildTransportRulePropertiesListParameter(rule.ApplyIfAttachmentPropertyContainsWords);
            if (attachmentPropertyContainsWords.Count > 0)
            {
                command.AddParameter("AttachmentPropertyContainsWords", attachmentPropertyContainsWords.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("AttachmentPropertyContainsWords", null);
            }
            // The AnyOfRecipient conditions are separate parameters from the RecipientAddress ones
            // above, even though their arrays are built the same way.
            string[] anyOfRecipientAddressContainsWords = this.BuildMultiValuedParameter(rule.ApplyIfAnyOfRecipientAddressContainsWords, true);
            if (anyOfRecipientAddressContainsWords.Length > 0)
            {
                command.AddParameter("AnyOfRecipientAddressContainsWords", anyOfRecipientAddressContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("AnyOfRecipientAddressContainsWords", null);
            }
            string[] anyOfRecipientAddressMatchesPatterns = this.BuildMultiValuedParameter(rule.ApplyIfAnyOfRecipientAddressMatchesPatterns, true);
            if (anyOfRecipientAddressMatchesPatterns.Length > 0)
            {
                command.AddParameter("AnyOfRecipientAddressMatchesPatterns", anyOfRecipientAddressMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("AnyOfRecipientAddressMatchesPatterns", null);
            }
            // Sensitive-information conditions are built by
            // BuildTransportRuleSensitiveInfoListParameter as a list of Hashtables. The list is
            // turned into a Hashtable array, one table per classification entry, and is sent only
            // when it holds at least one.
            List<Hashtable> messageContainsDataClassifications =
                this.BuildTransportRuleSensitiveInfoListParameter(rule.ApplyIfMessageContainsDataClassifications);
            if (messageContainsDataClassifications.Count > 0)
            {
                command.AddParameter("MessageContainsDataClassifications", messageContainsDataClassifications.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("MessageContainsDataClassifications", null);
            }
            // The six header-recipient conditions below (To, Cc, To-or-Cc, each with a MemberOf
            // form) are independent parameters that all follow the Id-array rule.
            if ((rule.ApplyIfAnyOfToHeader != null) && (rule.ApplyIfAnyOfToHeader.Count > 0))
            {
                command.AddParameter("AnyOfToHeader", rule.ApplyIfAnyOfToHeader.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("AnyOfToHeader", null);
            }
            if ((rule.ApplyIfAnyOfToHeaderMemberOf != null) && (rule.ApplyIfAnyOfToHeaderMemberOf.Count > 0))
            {
                command.AddParameter("AnyOfToHeaderMemberOf",
                    rule.ApplyIfAnyOfToHeaderMemberOf.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("AnyOfToHeaderMemberOf", null);
            }
            if ((rule.ApplyIfAnyOfCcHeader != null) && (rule.ApplyIfAnyOfCcHeader.Count > 0))
            {
                command.AddParameter("AnyOfCcHeader", rule.ApplyIfAnyOfCcHeader.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("AnyOfCcHeader", null);
            }
            if ((rule.ApplyIfAnyOfCcHeaderMemberOf != null) && (rule.ApplyIfAnyOfCcHeaderMemberOf.Count > 0))
            {
                command.AddParameter("AnyOfCcHeaderMemberOf",
                    rule.ApplyIfAnyOfCcHeaderMemberOf.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("AnyOfCcHeaderMemberOf", null);
            }
            if ((rule.ApplyIfAnyOfToCcHeader != null) && (rule.ApplyIfAnyOfToCcHeader.Count > 0))
            {
                command.AddParameter("AnyOfToCcHeader", rule.ApplyIfAnyOfToCcHeader.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("AnyOfToCcHeader", null);
            }
            if ((rule.ApplyIfAnyOfToCcHeaderMemberOf != null)
                && (rule.ApplyIfAnyOfToCcHeaderMemberOf.Count > 0))
            {
                command.AddParameter("AnyOfToCcHeaderMemberOf",
                    rule.ApplyIfAnyOfToCcHeaderMemberOf.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("AnyOfToCcHeaderMemberOf", null);
            }
            // MessageSizeOver, like AttachmentSizeOver, is passed as the property object itself
            // once it is known to be non-null.
            if (rule.ApplyIfMessageSizeOver != null)
            {
                command.AddParameter("MessageSizeOver", rule.ApplyIfMessageSizeOver);
            }
            else if (isUpdate)
            {
                command.AddParameter("MessageSizeOver", null);
            }
            // Character-set words use the multi-valued helper; an empty array on create adds
            // nothing.
            string[] contentCharacterSetContainsWords = this.BuildMultiValuedParameter(rule.ApplyIfContentCharacterSetContainsWords, true);
            if (contentCharacterSetContainsWords.Length > 0)
            {
                command.AddParameter("ContentCharacterSetContainsWords", contentCharacterSetContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("ContentCharacterSetContainsWords", null);
            }
            // SenderManagementRelationship is a nullable enum sent as its member name, or as null
            // on update when unset.
            if (rule.ApplyIfSenderManagementRelationship != null)
            {
                command.AddParameter("SenderManagementRelationship",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleSenderManagementRelationshipEnum),
                        rule.ApplyIfSenderManagementRelationship.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("SenderManagementRelationship", null);
            }
            // BetweenMemberOf1 and BetweenMemberOf2 are sent only as a pair, and only when both
            // lists have entries. For example, with two groups in MemberOf1 but an empty
            // MemberOf2, create sends neither parameter and update sends null for both.
            if ((rule.ApplyIfBetweenMemberOf1 != null) && (rule.ApplyIfBetweenMemberOf1.Count > 0)
                && (rule.ApplyIfBetweenMemberOf2 != null) && (rule.ApplyIfBetweenMemberOf2.Count > 0))
            {
                command.AddParameter("BetweenMemberOf1", rule.ApplyIfBetweenMemberOf1.Select(x => x.Id).ToArray());
                command.AddParameter("BetweenMemberOf2", rule.ApplyIfBetweenMemberOf2.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                // Both halves of the pair are cleared together on update, so a half-filled pair in
                // the model removes the whole condition.
                command.AddParameter("BetweenMemberOf1", null);
                command.AddParameter("BetweenMemberOf2", null);
            }
            // ManagerForEvaluatedUser needs a value and a non-empty ManagerAddresses list
            // together. If either is missing, both are left out on create and both are nulled on
            // update.
            if ((rule.ApplyIfManagerForEvaluatedUser != null) && (rule.ApplyIfManagerAddresses != null)
                && (rule.ApplyIfManagerAddresses.Count > 0))
            {
                command.AddParameter("ManagerForEvaluatedUser",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum),
                        rule.ApplyIfManagerForEvaluatedUser.Value));
                // Manager addresses are projected to Id values just like the other recipient
                // lists.
                command.AddParameter("ManagerAddresses", rule.ApplyIfManagerAddresses.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ManagerForEvaluatedUser", null);
                command.AddParameter("ManagerAddresses", null);
            }
            // ADComparisonAttribute and ADComparisonOperator form a pair: both must be set for
            // either to be sent, and both are cleared together on update.
            if ((rule.ApplyIfADComparisonAttribute != null) && (rule.ApplyIfADComparisonOperator != null))
            {
                command.AddParameter("ADComparisonAttribute",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleADComparisonAttributeEnum),
                        rule.ApplyIfADComparisonAttribute.Value));
                command.AddParameter("ADComparisonOperator",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleADComparisonOperatorEnum),
                        rule.ApplyIfADComparisonOperator.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("ADComparisonAttribute", null);
                command.AddParameter("ADComparisonOperator", null);
            }
            // MessageTypeMatches is a nullable enum sent by member name.
            if (rule.ApplyIfMessageTypeMatches != null)
            {
                command.AddParameter("MessageTypeMatches",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleMessageTypeMatchesEnum),
                        rule.ApplyIfMessageTypeMatches.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("MessageTypeMatches", null);
            }
            // Classification strings are checked with IsNullOrWhiteSpace, so a value made only of
            // spaces counts as unset and becomes null on update.
            if (!string.IsNullOrWhiteSpace(rule.ApplyIfHasClassification))
            {
                command.AddParameter("HasClassification", rule.ApplyIfHasClassification);
            }
            else if (isUpdate)
            {
                command.AddParameter("HasClassification", null);
            }
            // HasNoClassification is sent on both paths with no check.
            command.AddParameter("HasNoClassification", rule.ApplyIfHasNoClassification);
            // SCLOver passes the unwrapped .Value rather than the nullable property, once the null
            // check has passed.
            if (rule.ApplyIfSCLOver != null)
            {
                command.AddParameter("SCLOver", rule.ApplyIfSCLOver.Value);
            }
            else if (isUpdate)
            {
                command.AddParameter("SCLOver", null);
            }
            // WithImportance is converted to its enum member name; when unset on update it is
            // nulled.
            if (rule.ApplyIfWithImportance != null)
            {
                command.AddParameter("WithImportance",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleWithImportanceEnum),
                        rule.ApplyIfWithImportance.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("WithImportance", null);
            }
            // The header words are built before the check because the condition needs both a
            // header name and at least one word. A header name with no words, or words with a
            // blank header name, is handled like an unset condition and clears both on update.
            string[] headerContainsWords = this.BuildMultiValuedParameter(rule.ApplyIfHeaderContainsWords, true);
            if (!string.IsNullOrWhiteSpace(rule.ApplyIfHeaderContainsMessageHeader) && (headerContainsWords.Length > 0))
            {
                command.AddParameter("HeaderContainsMessageHeader", rule.ApplyIfHeaderContainsMessageHeader);
                command.AddParameter("HeaderContainsWords", headerContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("HeaderContainsMessageHeader", null);
                command.AddParameter("HeaderContainsWords", null);
            }
            // Header patterns follow the same pairing rule: a non-blank header name and at least
            // one pattern, or neither is sent.
            string[] headerMatchesPatterns = this.BuildMultiValuedParameter(rule.ApplyIfHeaderMatchesPatterns, true);
            if (!string.IsNullOrWhiteSpace(rule.ApplyIfHeaderMatchesMessageHeader) && (headerMatchesPatterns.Length > 0))
            {
                command.AddParameter("HeaderMatchesMessageHeader", rule.ApplyIfHeaderMatchesMessageHeader);
                command.AddParameter("HeaderMatchesPatterns", headerMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("HeaderMatchesMessageHeader", null);
                command.AddParameter("HeaderMatchesPatterns", null);
            }
            // Actions start here. ModerateMessageByUser takes the moderators' Ids when the list
            // has entries.
            if ((rule.ActionModerateMessageByUser != null) && (rule.ActionModerateMessageByUser.Count > 0))
            {
                command.AddParameter("ModerateMessageByUser",
                    rule.ActionModerateMessageByUser.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ModerateMessageByUser", null);
            }
            // ModerateMessageByManager is sent as it stands on both paths.
            command.AddParameter("ModerateMessageByManager", rule.ActionModerateMessageByManager);
            // RedirectMessageTo uses the same Id-array rule as the condition recipient lists.
            if ((rule.ActionRedirectMessageTo != null) && (rule.ActionRedirectMessageTo.Count > 0))
            {
                command.AddParameter("RedirectMessageTo", rule.ActionRedirectMessageTo.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("RedirectMessageTo", null);
            }
            // Quarantine is added with no check, so its value is always sent.
            command.AddParameter("Quarantine", rule.ActionQuarantine);
            // Text-valued actions such as the outbound connector and the reject text and status
            // code count as unset when null, empty or whitespace.
            if (!string.IsNullOrWhiteSpace(rule.ActionRouteMessageOutboundConnector))
            {
                command.AddParameter("RouteMessageOutboundConnector", rule.ActionRouteMessageOutboundConnector);
            }
            else if (isUpdate)
            {
                command.AddParameter("RouteMessageOutboundConnector", null);
            }
            if (!string.IsNullOrWhiteSpace(rule.ActionRejectMessageReasonText))
            {
                command.AddParameter("RejectMessageReasonText", rule.ActionRejectMessageReasonText);
            }
            else if (isUpdate)
            {
                command.AddParameter("RejectMessageReasonText", null);
            }
            // RejectMessageEnhancedStatusCode is checked on its own, separate from the reason
            // text, so either can be set without the other.
            if (!string.IsNullOrWhiteSpace(rule.ActionRejectMessageEnhancedStatusCode))
            {
                command.AddParameter("RejectMessageEnhancedStatusCode", rule.ActionRejectMessageEnhancedStatusCode);
            }
            else if (isUpdate)
            {
                command.AddParameter("RejectMessageEnhancedStatusCode", null);
            }
            // DeleteMessage is added with no check on both paths.
            command.AddParameter("DeleteMessage", rule.ActionDeleteMessage);
            // BlindCopyTo, AddToRecipients and CopyTo are independent recipient actions, each sent
            // as an Id array only when it has entries.
            if ((rule.ActionBlindCopyTo != null) && (rule.ActionBlindCopyTo.Count > 0))
            {
                command.AddParameter("BlindCopyTo", rule.ActionBlindCopyTo.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("BlindCopyTo", null);
            }
            if ((rule.ActionAddToRecipients != null) && (rule.ActionAddToRecipients.Count > 0))
            {
                command.AddParameter("AddToRecipients", rule.ActionAddToRecipients.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("AddToRecipients", null);
            }
            if ((rule.ActionCopyTo != null) && (rule.ActionCopyTo.Count > 0))
            {
                command.AddParameter("CopyTo", rule.ActionCopyTo.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("CopyTo", null);
            }
            // AddManagerAsRecipientType is a nullable enum converted to its member name.
            if (rule.ActionAddManagerAsRecipientType != null)
            {
                command.AddParameter("AddManagerAsRecipientType",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum),
                        rule.ActionAddManagerAsRecipientType.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("AddManagerAsRecipientType", null);
            }
            // RemoveHeader is a single header name string, sent when not blank.
            if (!string.IsNullOrWhiteSpace(rule.ActionRemoveHeader))
            {
                command.AddParameter("RemoveHeader", rule.ActionRemoveHeader);
            }
            else if (isUpdate)
            {
                command.AddParameter("RemoveHeader", null);
            }
            // SetHeaderName and SetHeaderValue are sent only when both are non-blank. A name with
            // a blank value sends neither on create and nulls both on update.
            if (!string.IsNullOrWhiteSpace(rule.ActionSetHeaderName)
                && !string.IsNullOrWhiteSpace(rule.ActionSetHeaderValue))
            {
                command.AddParameter("SetHeaderName", rule.ActionSetHeaderName);
                command.AddParameter("SetHeaderValue", rule.ActionSetHeaderValue);
            }
            else if (isUpdate)
            {
                command.AddParameter("SetHeaderName", null);
                command.AddParameter("SetHeaderValue", null);
            }
            // ApplyClassification takes the classification string as it stands when it is not
            // blank.
            if (!string.IsNullOrWhiteSpace(rule.ActionApplyClassification))
            {
                command.AddParameter("ApplyClassification", rule.ActionApplyClassification);
            }
            else if (isUpdate)
            {
                command.AddParameter("ApplyClassification", null);
            }
            // SetSCL passes the unwrapped numeric value once the null check passes.
            if (rule.ActionSetSCL != null)
            {
                command.AddParameter("SetSCL", rule.ActionSetSCL.Value);
            }
            else if (isUpdate)
            {
                command.AddParameter("SetSCL", null);
            }
            // ApplyRightsProtectionTemplate is a plain non-blank string check.
            if (!string.IsNullOrWhiteSpace(rule.ActionApplyRightsProtectionTemplate))
            {
                command.AddParameter("ApplyRightsProtectionTemplate", rule.ActionApplyRightsProtectionTemplate);
            }
            else if (isUpdate)
            {
                command.AddParameter("ApplyRightsProtectionTemplate", null);
            }
            // The customization template is handled only when ApplyIfFromScope equals
            // InOrganization. A null scope compares as not equal, so with no scope, or any other
            // scope, nothing is sent for this parameter on either path, not even the null that
            // clears it on update.
            if (rule.ApplyIfFromScope == ExchangeOnlineTransportRuleFromScopeEnum.InOrganization)
            {
                if (!string.IsNullOrWhiteSpace(rule.ActionApplyRightsProtectionCustomizationTemplate))
                {
                    command.AddParameter("ApplyRightsProtectionCustomizationTemplate",
                        rule.ActionApplyRightsProtectionCustomizationTemplate);
                }
                else if (isUpdate)
                {
                    command.AddParameter("ApplyRightsProtectionCustomizationTemplate", null);
                }
            }
            // These four flags are sent on both paths with no check, so their current values,
            // false included, always reach the cmdlet.
            command.AddParameter("RouteMessageOutboundRequireTls", rule.ActionRouteMessageOutboundRequireTls);
            command.AddParameter("ApplyOME", rule.ActionApplyOME);
            command.AddParameter("RemoveOME", rule.ActionRemoveOME);
            command.AddParameter("RemoveOMEv2", rule.ActionRemoveOMEv2);
            // The model's ActionPrependSubjectPrefix feeds the PrependSubject parameter. The
            // property and parameter names differ, so a search by one name does not find the
            // other.
            if (!string.IsNullOrWhiteSpace(rule.ActionPrependSubjectPrefix))
            {
                command.AddParameter("PrependSubject", rule.ActionPrependSubjectPrefix);
            }
            else if (isUpdate)
            {
                command.AddParameter("PrependSubject", null);
            }
            // The HTML disclaimer needs all three parts: a fallback action, a location and
            // non-blank text. For example, text and location with no fallback action sends none of
            // them on create and nulls all three on update.
            if ((rule.ActionHtmlDisclaimerFallbackAction != null)
                && ((rule.ActionHtmlDisclaimerLocation != null)
                    && !string.IsNullOrWhiteSpace(rule.ActionHtmlDisclaimerText)))
            {
                // The fallback action and location are nullable enums converted to member names
                // before being passed.
                command.AddParameter("ApplyHtmlDisclaimerFallbackAction",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum),
                        rule.ActionHtmlDisclaimerFallbackAction.Value));
                command.AddParameter("ApplyHtmlDisclaimerLocation",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleDisclaimerLocationEnum),
                        rule.ActionHtmlDisclaimerLocation.Value));
                command.AddParameter("ApplyHtmlDisclaimerText", rule.ActionHtmlDisclaimerText);
            }
            else if (isUpdate)
            {
                command.AddParameter("ApplyHtmlDisclaimerFallbackAction", null);
                command.AddParameter("ApplyHtmlDisclaimerLocation", null);
                command.AddParameter("ApplyHtmlDisclaimerText", null);
            }
            // NotifySender is a nullable enum sent by member name.
            if (rule.ActionNotifySender != null)
            {
                command.AddParameter("NotifySender",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleNotifySenderEnum),
                        rule.ActionNotifySender.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("NotifySender", null);
            }
            // An incident report needs both a target and at least one content entry. Only the
            // target's single Id is sent, and the content list is converted to an array without
            // further transformation.
            if ((rule.ActionGenerateIncidentReport != null) && (rule.ActionIncidentReportContent != null)
                && (rule.ActionIncidentReportContent.Count > 0))
            {
                command.AddParameter("GenerateIncidentReport", rule.ActionGenerateIncidentReport.Id);
                command.AddParameter("IncidentReportContent", rule.ActionIncidentReportContent.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("GenerateIncidentReport", null);
                command.AddParameter("IncidentReportContent", null);
            }
            // GenerateNotification is a text action that counts as unset when blank.
            if (!string.IsNullOrWhiteSpace(rule.ActionGenerateNotification))
            {
                command.AddParameter("GenerateNotification", rule.ActionGenerateNotification);
            }
            else if (isUpdate)
            {
                command.AddParameter("GenerateNotification", null);
            }
            // Exceptions start here and mirror the ApplyIf conditions one for one, with each
            // parameter name prefixed ExceptIf and the same null-on-update rule.
            if ((rule.ExceptIfFrom != null) && (rule.ExceptIfFrom.Count > 0))
            {
                command.AddParameter("ExceptIfFrom", rule.ExceptIfFrom.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfFrom", null);
            }
            // ExceptIfFromScope reuses the FromScope enum and is converted to a member name the
            // same way.
            if (rule.ExceptIfFromScope != null)
            {
                command.AddParameter("ExceptIfFromScope",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleFromScopeEnum), rule.ExceptIfFromScope.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfFromScope", null);
            }
            if ((rule.ExceptIfFromMemberOf != null) && (rule.ExceptIfFromMemberOf.Count > 0))
            {
                command.AddParameter("ExceptIfFromMemberOf", rule.ExceptIfFromMemberOf.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfFromMemberOf", null);
            }
            // Exception address words and patterns use the multi-valued helper just like the
            // matching conditions.
            string[] exceptIfFromAddressContainsWords = this.BuildMultiValuedParameter(rule.ExceptIfFromAddressContainsWords, true);
            if (exceptIfFromAddressContainsWords.Length > 0)
            {
                command.AddParameter("ExceptIfFromAddressContainsWords", exceptIfFromAddressContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfFromAddressContainsWords", null);
            }
            string[] exceptIfFromAddressMatchesPatterns = this.BuildMultiValuedParameter(rule.ExceptIfFromAddressMatchesPatterns, true);
            if (exceptIfFromAddressMatchesPatterns.Length > 0)
            {
                command.AddParameter("ExceptIfFromAddressMatchesPatterns", exceptIfFromAddressMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfFromAddressMatchesPatterns", null);
            }
            // ExceptIfSenderInRecipientList uses the same supervision-list enum as its condition
            // counterpart.
            if (rule.ExceptIfSenderInRecipientList != null)
            {
                command.AddParameter("ExceptIfSenderInRecipientList",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum),
                        rule.ExceptIfSenderInRecipientList.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSenderInRecipientList", null);
            }
            // Exception Active Directory attribute lists are flattened by the same string-list
            // helper, tested by Count.
            List<string> exceptIfSenderADAttributeContainsWords =
                this.BuildTransportRulePropertiesListParameter(rule.ExceptIfSenderADAttributeContainsWords);
            if (exceptIfSenderADAttributeContainsWords.Count > 0)
            {
                command.AddParameter("ExceptIfSenderADAttributeContainsWords", exceptIfSenderADAttributeContainsWords.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSenderADAttributeContainsWords", null);
            }
            List<string> exceptIfSenderADAttributeMatchesPatterns =
                this.BuildTransportRulePropertiesListParameter(
                    rule.ExceptIfSenderADAttributeMatchesPatterns);
            if (exceptIfSenderADAttributeMatchesPatterns.Count > 0)
            {
                command.AddParameter("ExceptIfSenderADAttributeMatchesPatterns", exceptIfSenderADAttributeMatchesPatterns.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSenderADAttributeMatchesPatterns", null);
            }
            // ExceptIfHasSenderOverride is sent on both paths with no check.
            command.AddParameter("ExceptIfHasSenderOverride", rule.ExceptIfHasSenderOverride);
            // Exception IP ranges and sender domains follow the array-Length rule.
            string[] exceptIfSenderIpRanges = this.BuildMultiValuedParameter(rule.ExceptIfSenderIpRanges, true);
            if (exceptIfSenderIpRanges.Length > 0)
            {
                command.AddParameter("ExceptIfSenderIpRanges", exceptIfSenderIpRanges);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSenderIpRanges", null);
            }
            string[] exceptIfSenderDomainIs = this.BuildMultiValuedParameter(rule.ExceptIfSenderDomainIs, true);
            if (exceptIfSenderDomainIs.Length > 0)
            {
                command.AddParameter("ExceptIfSenderDomainIs", exceptIfSenderDomainIs);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSenderDomainIs", null);
            }
            // Exception recipient lists take recipient Ids when the list has entries.
            if ((rule.ExceptIfSentTo != null) && (rule.ExceptIfSentTo.Count > 0))
            {
                command.AddParameter("ExceptIfSentTo", rule.ExceptIfSentTo.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSentTo", null);
            }
            // ExceptIfSentToScope uses the SentToScope enum.
            if (rule.ExceptIfSentToScope != null)
            {
                command.AddParameter("ExceptIfSentToScope",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleSentToScopeEnum), rule.ExceptIfSentToScope.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSentToScope", null);
            }
            if ((rule.ExceptIfSentToMemberOf != null) && (rule.ExceptIfSentToMemberOf.Count > 0))
            {
                command.AddParameter("ExceptIfSentToMemberOf", rule.ExceptIfSentToMemberOf.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSentToMemberOf", null);
            }
            // Exception recipient address words and patterns are checked independently.
            string[] exceptIfRecipientAddressContainsWords = this.BuildMultiValuedParameter(rule.ExceptIfRecipientAddressContainsWords, true);
            if (exceptIfRecipientAddressContainsWords.Length > 0)
            {
                command.AddParameter("ExceptIfRecipientAddressContainsWords", exceptIfRecipientAddressContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfRecipientAddressContainsWords", null);
            }
            string[] exceptIfRecipientAddressMatchesPatterns = this.BuildMultiValuedParameter(rule.ExceptIfRecipientAddressMatchesPatterns, true);
            if (exceptIfRecipientAddressMatchesPatterns.Length > 0)
            {
                command.AddParameter("ExceptIfRecipientAddressMatchesPatterns", exceptIfRecipientAddressMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfRecipientAddressMatchesPatterns", null);
            }
            // ExceptIfRecipientInSenderList shares the supervision-list enum.
            if (rule.ExceptIfRecipientInSenderList != null)
            {
                command.AddParameter("ExceptIfRecipientInSenderList",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum),
                        rule.ExceptIfRecipientInSenderList.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfRecipientInSenderList", null);
            }
            // Exception recipient Active Directory attribute conditions go through the same
            // string-list helper.
            List<string> exceptIfRecipientADAttributeContainsWords =
                this.BuildTransportRulePropertiesListParameter(
                    rule.ExceptIfRecipientADAttributeContainsWords);
            if (exceptIfRecipientADAttributeContainsWords.Count > 0)
            {
                command.AddParameter("ExceptIfRecipientADAttributeContainsWords", exceptIfRecipientADAttributeContainsWords.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfRecipientADAttributeContainsWords", null);
            }
            List<string> exceptIfRecipientADAttributeMatchesPatterns =
                this.BuildTransportRulePropertiesListParameter(
                    rule.ExceptIfRecipientADAttributeMatchesPatterns);
            if (exceptIfRecipientADAttributeMatchesPatterns.Count > 0)
            {
                command.AddParameter("ExceptIfRecipientADAttributeMatchesPatterns", exceptIfRecipientADAttributeMatchesPatterns.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfRecipientADAttributeMatchesPatterns", null);
            }
            // Exception domain, subject and body lists below each follow the array-Length rule on
            // their own.
            string[] exceptIfRecipientDomainIs = this.BuildMultiValuedParameter(rule.ExceptIfRecipientDomainIs, true);
            if (exceptIfRecipientDomainIs.Length > 0)
            {
                command.AddParameter("ExceptIfRecipientDomainIs", exceptIfRecipientDomainIs);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfRecipientDomainIs", null);
            }
            string[] exceptIfSubjectContainsWords = this.BuildMultiValuedParameter(rule.ExceptIfSubjectContainsWords, true);
            if (exceptIfSubjectContainsWords.Length > 0)
            {
                command.AddParameter("ExceptIfSubjectContainsWords", exceptIfSubjectContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSubjectContainsWords", null);
            }
            string[] exceptIfSubjectMatchesPatterns = this.BuildMultiValuedParameter(rule.ExceptIfSubjectMatchesPatterns, true);
            if (exceptIfSubjectMatchesPatterns.Length > 0)
            {
                command.AddParameter("ExceptIfSubjectMatchesPatterns", exceptIfSubjectMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSubjectMatchesPatterns", null);
            }
            string[] exceptIfSubjectOrBodyContainsWords = this.BuildMultiValuedParameter(rule.ExceptIfSubjectOrBodyContainsWords, true);
            if (exceptIfSubjectOrBodyContainsWords.Length > 0)
            {
                command.AddParameter("ExceptIfSubjectOrBodyContainsWords", exceptIfSubjectOrBodyContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSubjectOrBodyContainsWords", null);
            }
            string[] exceptIfSubjectOrBodyMatchesPatterns = this.BuildMultiValuedParameter(rule.ExceptIfSubjectOrBodyMatchesPatterns, true);
            if (exceptIfSubjectOrBodyMatchesPatterns.Length > 0)
            {
                command.AddParameter("ExceptIfSubjectOrBodyMatchesPatterns", exceptIfSubjectOrBodyMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSubjectOrBodyMatchesPatterns", null);
            }
            // Exception attachment conditions mirror the attachment conditions above, parameter
            // for parameter.
            string[] exceptIfAttachmentContainsWords = this.BuildMultiValuedParameter(rule.ExceptIfAttachmentContainsWords, true);
            if (exceptIfAttachmentContainsWords.Length > 0)
            {
                command.AddParameter("ExceptIfAttachmentContainsWords", exceptIfAttachmentContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAttachmentContainsWords", null);
            }
            string[] exceptIfAttachmentMatchesPatterns = this.BuildMultiValuedParameter(rule.ExceptIfAttachmentMatchesPatterns, true);
            if (exceptIfAttachmentMatchesPatterns.Length > 0)
            {
                command.AddParameter("ExceptIfAttachmentMatchesPatterns", exceptIfAttachmentMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAttachmentMatchesPatterns", null);
            }
            // ExceptIfAttachmentIsUnsupported is sent on every call in its current state.
            command.AddParameter("ExceptIfAttachmentIsUnsupported", rule.ExceptIfAttachmentIsUnsupported);
            string[] exceptIfAttachmentNameMatchesPatterns = this.BuildMultiValuedParameter(rule.ExceptIfAttachmentNameMatchesPatterns, true);
            if (exceptIfAttachmentNameMatchesPatterns.Length > 0)
            {
                command.AddParameter("ExceptIfAttachmentNameMatchesPatterns", exceptIfAttachmentNameMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAttachmentNameMatchesPatterns", null);
            }
            string[] exceptIfAttachmentExtensionMatchesWords = this.BuildMultiValuedParameter(rule.ExceptIfAttachmentExtensionMatchesWords, true);
            if (exceptIfAttachmentExtensionMatchesWords.Length > 0)
            {
                command.AddParameter("ExceptIfAttachmentExtensionMatchesWords", exceptIfAttachmentExtensionMatchesWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAttachmentExtensionMatchesWords", null);
            }
            // ExceptIfAttachmentSizeOver is passed as the property object itself once it is
            // non-null.
            if (rule.ExceptIfAttachmentSizeOver != null)
            {
                command.AddParameter("ExceptIfAttachmentSizeOver", rule.ExceptIfAttachmentSizeOver);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAttachmentSizeOver", null);
            }
            // These three exception attachment flags are sent on both paths with no check.
            command.AddParameter("ExceptIfAttachmentProcessingLimitExceeded",
                rule.ExceptIfAttachmentProcessingLimitExceeded);
            command.AddParameter("ExceptIfAttachmentHasExecutableContent", rule.ExceptIfAttachmentHasExecutableContent);
            command.AddParameter("ExceptIfAttachmentIsPasswordProtected", rule.ExceptIfAttachmentIsPasswordProtected);
            // Exception attachment property words use the string-list helper, tested by Count.
            List<string> exceptIfAttachmentPropertyContainsWords =
                this.BuildTransportRulePropertiesListParameter(rule.ExceptIfAttachmentPropertyContainsWords);
            if (exceptIfAttachmentPropertyContainsWords.Count > 0)
            {
                command.AddParameter("ExceptIfAttachmentPropertyContainsWords", exceptIfAttachmentPropertyContainsWords.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAttachmentPropertyContainsWords", null);
            }
            // ExceptIf AnyOfRecipient word and pattern arrays are independent parameters.
            string[] exceptIfAnyOfRecipientAddressContainsWords = this.BuildMultiValuedParameter(rule.ExceptIfAnyOfRecipientAddressContainsWords, true);
            if (exceptIfAnyOfRecipientAddressContainsWords.Length > 0)
            {
                command.AddParameter("ExceptIfAnyOfRecipientAddressContainsWords", exceptIfAnyOfRecipientAddressContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAnyOfRecipientAddressContainsWords", null);
            }
            string[] exceptIfAnyOfRecipientAddressMatchesPatterns = this.BuildMultiValuedParameter(rule.ExceptIfAnyOfRecipientAddressMatchesPatterns, true);
            if (exceptIfAnyOfRecipientAddressMatchesPatterns.Length > 0)
            {
                command.AddParameter("ExceptIfAnyOfRecipientAddressMatchesPatterns", exceptIfAnyOfRecipientAddressMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAnyOfRecipientAddressMatchesPatterns", null);
            }
            // Exception data classifications are built into Hashtables by the same
            // sensitive-information helper and sent as an array when it has entries.
            List<Hashtable> exceptIfMessageContainsDataClassifications =
                this.BuildTransportRuleSensitiveInfoListParameter(
                    rule.ExceptIfMessageContainsDataClassifications);
            if (exceptIfMessageContainsDataClassifications.Count > 0)
            {
                command.AddParameter("ExceptIfMessageContainsDataClassifications", exceptIfMessageContainsDataClassifications.ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfMessageContainsDataClassifications", null);
            }
            // Exception header-recipient lists use the Id-array rule, one parameter per header and
            // membership form.
            if ((rule.ExceptIfAnyOfToHeader != null) && (rule.ExceptIfAnyOfToHeader.Count > 0))
            {
                command.AddParameter("ExceptIfAnyOfToHeader", rule.ExceptIfAnyOfToHeader.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAnyOfToHeader", null);
            }
            if ((rule.ExceptIfAnyOfToHeaderMemberOf != null) && (rule.ExceptIfAnyOfToHeaderMemberOf.Count > 0))
            {
                command.AddParameter("ExceptIfAnyOfToHeaderMemberOf",
                    rule.ExceptIfAnyOfToHeaderMemberOf.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAnyOfToHeaderMemberOf", null);
            }
            if ((rule.ExceptIfAnyOfCcHeader != null) && (rule.ExceptIfAnyOfCcHeader.Count > 0))
            {
                command.AddParameter("ExceptIfAnyOfCcHeader", rule.ExceptIfAnyOfCcHeader.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAnyOfCcHeader", null);
            }
            if ((rule.ExceptIfAnyOfCcHeaderMemberOf != null) && (rule.ExceptIfAnyOfCcHeaderMemberOf.Count > 0))
            {
                command.AddParameter("ExceptIfAnyOfCcHeaderMemberOf",
                    rule.ExceptIfAnyOfCcHeaderMemberOf.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAnyOfCcHeaderMemberOf", null);
            }
            if ((rule.ExceptIfAnyOfToCcHeader != null) && (rule.ExceptIfAnyOfToCcHeader.Count > 0))
            {
                command.AddParameter("ExceptIfAnyOfToCcHeader", rule.ExceptIfAnyOfToCcHeader.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAnyOfToCcHeader", null);
            }
            if ((rule.ExceptIfAnyOfToCcHeaderMemberOf != null) && (rule.ExceptIfAnyOfToCcHeaderMemberOf.Count > 0))
            {
                command.AddParameter("ExceptIfAnyOfToCcHeaderMemberOf",
                    rule.ExceptIfAnyOfToCcHeaderMemberOf.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfAnyOfToCcHeaderMemberOf", null);
            }
            // ExceptIfMessageSizeOver is passed as the property object after the null check.
            if (rule.ExceptIfMessageSizeOver != null)
            {
                command.AddParameter("ExceptIfMessageSizeOver", rule.ExceptIfMessageSizeOver);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfMessageSizeOver", null);
            }
            // Exception character-set words follow the array-Length rule.
            string[] exceptIfContentCharacterSetContainsWords = this.BuildMultiValuedParameter(rule.ExceptIfContentCharacterSetContainsWords, true);
            if (exceptIfContentCharacterSetContainsWords.Length > 0)
            {
                command.AddParameter("ExceptIfContentCharacterSetContainsWords", exceptIfContentCharacterSetContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfContentCharacterSetContainsWords", null);
            }
            // ExceptIfSenderManagementRelationship is a nullable enum sent by member name.
            if (rule.ExceptIfSenderManagementRelationship != null)
            {
                command.AddParameter("ExceptIfSenderManagementRelationship",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleSenderManagementRelationshipEnum),
                        rule.ExceptIfSenderManagementRelationship.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSenderManagementRelationship", null);
            }
            // The exception member-of pair is sent only when both lists have entries, and both are
            // nulled together on update.
            if ((rule.ExceptIfBetweenMemberOf1 != null) && (rule.ExceptIfBetweenMemberOf1.Count > 0)
                && (rule.ExceptIfBetweenMemberOf2 != null) && (rule.ExceptIfBetweenMemberOf2.Count > 0))
            {
                command.AddParameter("ExceptIfBetweenMemberOf1",
                    rule.ExceptIfBetweenMemberOf1.Select(x => x.Id).ToArray());
                command.AddParameter("ExceptIfBetweenMemberOf2",
                    rule.ExceptIfBetweenMemberOf2.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfBetweenMemberOf1", null);
                command.AddParameter("ExceptIfBetweenMemberOf2", null);
            }
            // The exception manager condition needs both the relation value and a non-empty
            // address list, or neither is sent.
            if ((rule.ExceptIfManagerForEvaluatedUser != null) && (rule.ExceptIfManagerAddresses != null)
                && (rule.ExceptIfManagerAddresses.Count > 0))
            {
                command.AddParameter("ExceptIfManagerForEvaluatedUser",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum),
                        rule.ExceptIfManagerForEvaluatedUser.Value));
                command.AddParameter("ExceptIfManagerAddresses",
                    rule.ExceptIfManagerAddresses.Select(x => x.Id).ToArray());
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfManagerForEvaluatedUser", null);
                command.AddParameter("ExceptIfManagerAddresses", null);
            }
            // The exception Active Directory comparison is sent only when both attribute and
            // operator are set.
            if ((rule.ExceptIfADComparisonAttribute != null) && (rule.ExceptIfADComparisonOperator != null))
            {
                command.AddParameter("ExceptIfADComparisonAttribute",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleADComparisonAttributeEnum),
                        rule.ExceptIfADComparisonAttribute.Value));
                command.AddParameter("ExceptIfADComparisonOperator",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleADComparisonOperatorEnum),
                        rule.ExceptIfADComparisonOperator.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfADComparisonAttribute", null);
                command.AddParameter("ExceptIfADComparisonOperator", null);
            }
            // ExceptIfMessageTypeMatches is converted to its enum member name.
            if (rule.ExceptIfMessageTypeMatches != null)
            {
                command.AddParameter("ExceptIfMessageTypeMatches",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleMessageTypeMatchesEnum),
                        rule.ExceptIfMessageTypeMatches.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfMessageTypeMatches", null);
            }
            // ExceptIfHasClassification counts as unset when blank, so whitespace clears it on
            // update.
            if (!string.IsNullOrWhiteSpace(rule.ExceptIfHasClassification))
            {
                command.AddParameter("ExceptIfHasClassification", rule.ExceptIfHasClassification);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfHasClassification", null);
            }
            // ExceptIfHasNoClassification is sent on both paths with no check.
            command.AddParameter("ExceptIfHasNoClassification", rule.ExceptIfHasNoClassification);
            // ExceptIfSCLOver passes the unwrapped value once the null check passes.
            if (rule.ExceptIfSCLOver != null)
            {
                command.AddParameter("ExceptIfSCLOver", rule.ExceptIfSCLOver.Value);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfSCLOver", null);
            }
            // ExceptIfWithImportance is converted to its enum member name.
            if (rule.ExceptIfWithImportance != null)
            {
                command.AddParameter("ExceptIfWithImportance",
                    Enum.GetName(typeof (ExchangeOnlineTransportRuleWithImportanceEnum),
                        rule.ExceptIfWithImportance.Value));
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfWithImportance", null);
            }
            // Like the header condition, the exception header needs a non-blank header name and at
            // least one word, otherwise both parts are left out on create and nulled on update.
            string[] exceptIfHeaderContainsWords = this.BuildMultiValuedParameter(rule.ExceptIfHeaderContainsWords, true);
            if (!string.IsNullOrWhiteSpace(rule.ExceptIfHeaderContainsMessageHeader) && (exceptIfHeaderContainsWords.Length > 0))
            {
                command.AddParameter("ExceptIfHeaderContainsMessageHeader", rule.ExceptIfHeaderContainsMessageHeader);
                command.AddParameter("ExceptIfHeaderContainsWords", exceptIfHeaderContainsWords);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfHeaderContainsMessageHeader", null);
                command.AddParameter("ExceptIfHeaderContainsWords", null);
            }
            // Exception header patterns follow the same pairing rule as exception header words.
            string[] exceptIfHeaderMatchesPatterns = this.BuildMultiValuedParameter(rule.ExceptIfHeaderMatchesPatterns, true);
            if (!string.IsNullOrWhiteSpace(rule.ExceptIfHeaderMatchesMessageHeader) && (exceptIfHeaderMatchesPatterns.Length > 0))
            {
                command.AddParameter("ExceptIfHeaderMatchesMessageHeader", rule.ExceptIfHeaderMatchesMessageHeader);
                command.AddParameter("ExceptIfHeaderMatchesPatterns", exceptIfHeaderMatchesPatterns);
            }
            else if (isUpdate)
            {
                command.AddParameter("ExceptIfHeaderMatchesMessageHeader", null);
                command.AddParameter("ExceptIfHeaderMatchesPatterns", null);
            }
            // The command is returned unexecuted, and running it is left to the caller. On update,
            // the enabled state has already been applied by this point.
            return command;
        }
    }
}
