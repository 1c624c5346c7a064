/*
 * Holds the settings of one mail transport rule as a serializable data object: identity and timing
 * options, then the "apply if" conditions, the actions, and the "except if" exceptions. The
 * condition and exception groups mirror each other field for field. Most recipient and sender
 * fields are lists of ExchangeAccount that start as empty lists, so the three Any* checks can read
 * their Count without a null test. RemoveMailboxFromAllLists changes those lists in place, and the
 * Any* checks read the current state. A removal can therefore turn a rule that reported a
 * condition or action into one that reports none.
 */
namespace TalleRex.Providers.Base.HostedSolution
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Marks the type for runtime serialization; binary serialization of an instance also needs
    /// every field type reachable from here, such as ExchangeAccount and the enum and parameter
    /// types, to be serializable.
    /// </summary>
    [Serializable]
    public class ExchangeTransportRule
    {
        // Identity
        public Guid Id { get; set; }
        public string Identity { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
        public bool Enabled { get; set; }
        public string Comments { get; set; }

        // Timings
        public ExchangeTransportRuleSetAuditSeverityEnum? SetAuditSeverity { get; set; }
        /// <summary>
        /// Starts as Enforce, but the nullable type still lets callers assign null; no member here
        /// treats null as a fallback to Enforce.
        /// </summary>
        public ExchangeTransportRuleModeEnum? Mode { get; set; } = ExchangeTransportRuleModeEnum.Enforce;
        /// <summary>
        /// Both dates are null until set, and nothing in this class checks that ActivationDate
        /// comes before ExpiryDate.
        /// </summary>
        public DateTime? ActivationDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public bool StopRuleProcessing { get; set; }
        /// <summary>
        /// Starts as Ignore; like Mode, it may later be set to null.
        /// </summary>
        public ExchangeTransportRuleErrorActionModeEnum? RuleErrorAction { get; set; } = ExchangeTransportRuleErrorActionModeEnum.Ignore;
        public ExchangeTransportRuleSenderAddressLocationEnum? SenderAddressLocation { get; set; } = ExchangeTransportRuleSenderAddressLocationEnum.Header;

        /// <summary>
        /// Strips one address from twenty-one account lists: eight condition lists, the eight
        /// matching exception lists and five action lists. The MemberOf lists, such as
        /// ApplyIfFromMemberOf, are not among them and keep the address. Returns true when at least
        /// one list lost an entry. For example, if the address sits in ApplyIfFrom and
        /// ActionCopyTo, both lose it and the result is true. If it is in none of the lists, the
        /// result is false and nothing changes.
        /// </summary>
        public bool RemoveMailboxFromAllLists(string emailAddress)
        {
            // The non-short-circuit | makes every call run even after one has returned true; with
            // || the lists after the first match would keep the address.
            return
               RemoveMailboxFromList(ApplyIfFrom, emailAddress)
             | RemoveMailboxFromList(ApplyIfSentTo, emailAddress)
             | RemoveMailboxFromList(ApplyIfAnyOfToHeader, emailAddress)
             | RemoveMailboxFromList(ApplyIfAnyOfCcHeader, emailAddress)
             | RemoveMailboxFromList(ApplyIfAnyOfToCcHeader, emailAddress)
             | RemoveMailboxFromList(ApplyIfBetweenMemberOf1, emailAddress)
             | RemoveMailboxFromList(ApplyIfBetweenMemberOf2, emailAddress)
             | RemoveMailboxFromList(ApplyIfManagerAddresses, emailAddress)
             | RemoveMailboxFromList(ExceptIfFrom, emailAddress)
             | RemoveMailboxFromList(ExceptIfSentTo, emailAddress)
             | RemoveMailboxFromList(ExceptIfAnyOfToHeader, emailAddress)
             | RemoveMailboxFromList(ExceptIfAnyOfCcHeader, emailAddress)
             | RemoveMailboxFromList(ExceptIfAnyOfToCcHeader, emailAddress)
             | RemoveMailboxFromList(ExceptIfBetweenMemberOf1, emailAddress)
             | RemoveMailboxFromList(ExceptIfBetweenMemberOf2, emailAddress)
             | RemoveMailboxFromList(ExceptIfManagerAddresses, emailAddress)
             | RemoveMailboxFromList(ActionModerateMessageByUser, emailAddress)
             | RemoveMailboxFromList(ActionRedirectMessageTo, emailAddress)
             | RemoveMailboxFromList(ActionBlindCopyTo, emailAddress)
             | RemoveMailboxFromList(ActionAddToRecipients, emailAddress)
             | RemoveMailboxFromList(ActionCopyTo, emailAddress);
        }

        /// <summary>
        /// Removes at most one entry per call, because Find returns only the first match. If a list
        /// holds the same address twice, one copy is left behind. A null list yields false and is
        /// left as null.
        /// </summary>
        private static bool RemoveMailboxFromList(List<ExchangeAccount> list, string emailAddress)
        {
            ExchangeAccount account = list?.Find(x => x.PrimaryEmailAddress == emailAddress);
            if (account != null)
            {
                // Remove uses the list's default equality for ExchangeAccount to pick the entry
                // that Find returned.
                list.Remove(account);

                return true;
            }

            return false;
        }

        // Apply If
        public List<ExchangeAccount> ApplyIfFrom { get; set; } = new List<ExchangeAccount>();
        /// <summary>
        /// Any non-null value counts as a condition in AnyCondition, even when ApplyIfFrom is
        /// empty.
        /// </summary>
        public ExchangeTransportRuleFromScopeEnum? ApplyIfFromScope { get; set; }
        /// <summary>
        /// Counts as a condition when non-empty, but RemoveMailboxFromAllLists never removes
        /// addresses from it.
        /// </summary>
        public List<ExchangeAccount> ApplyIfFromMemberOf { get; set; } = new List<ExchangeAccount>();
        /// <summary>
        /// For these string conditions, null, empty and whitespace-only all mean unset, because
        /// AnyCondition tests them with IsNullOrWhiteSpace.
        /// </summary>
        public string ApplyIfFromAddressContainsWords { get; set; }
        public string ApplyIfFromAddressMatchesPatterns { get; set; }
        /// <summary>
        /// AnyCondition null-checks this list before reading Count, so unlike the ExchangeAccount
        /// lists it may be set to null safely.
        /// </summary>
        public List<ExchangeTransportRulePropertyParameter> ApplyIfSenderADAttributeContainsWords { get; set; } = new List<ExchangeTransportRulePropertyParameter>();
        public List<ExchangeTransportRulePropertyParameter> ApplyIfSenderADAttributeMatchesPatterns { get; set; } = new List<ExchangeTransportRulePropertyParameter>();
        /// <summary>
        /// Only true counts as a condition; the default false is the unset state.
        /// </summary>
        public bool ApplyIfHasSenderOverride { get; set; } = false;
        /// <summary>
        /// Kept as one raw string; AnyCondition only checks that it is not blank and does no range
        /// parsing.
        /// </summary>
        public string ApplyIfSenderIpRanges { get; set; }
        public string ApplyIfSenderDomainIs { get; set; }
        /// <summary>
        /// One of the lists RemoveMailboxFromAllLists edits; the MemberOf list below is not.
        /// </summary>
        public List<ExchangeAccount> ApplyIfSentTo { get; set; } = new List<ExchangeAccount>();
        public ExchangeTransportRuleSentToScopeEnum? ApplyIfSentToScope { get; set; }
        public List<ExchangeAccount> ApplyIfSentToMemberOf { get; set; } = new List<ExchangeAccount>();
        public string ApplyIfRecipientAddressContainsWords { get; set; }
        public string ApplyIfRecipientAddressMatchesPatterns { get; set; }
        /// <summary>
        /// Any non-null enum value counts as a condition on its own.
        /// </summary>
        public ExchangeTransportRuleSenderRecipientSupervisionListEnum? ApplyIfRecipientInSenderList { get; set; }
        public List<ExchangeTransportRulePropertyParameter> ApplyIfRecipientADAttributeContainsWords { get; set; } = new List<ExchangeTransportRulePropertyParameter>();
        public List<ExchangeTransportRulePropertyParameter> ApplyIfRecipientADAttributeMatchesPatterns { get; set; } = new List<ExchangeTransportRulePropertyParameter>();
        public string ApplyIfRecipientDomainIs { get; set; }
        public string ApplyIfSubjectContainsWords { get; set; }
        public string ApplyIfSubjectMatchesPatterns { get; set; }
        public string ApplyIfSubjectOrBodyContainsWords { get; set; }
        public string ApplyIfSubjectOrBodyMatchesPatterns { get; set; }
        public string ApplyIfAttachmentContainsWords { get; set; }
        public string ApplyIfAttachmentMatchesPatterns { get; set; }
        public bool ApplyIfAttachmentIsUnsupported { get; set; } = false;
        public string ApplyIfAttachmentNameMatchesPatterns { get; set; }
        public string ApplyIfAttachmentExtensionMatchesWords { get; set; }
        /// <summary>
        /// A non-null value counts as a condition even when it is 0, so a size of 0 still makes
        /// AnyCondition return true.
        /// </summary>
        public Int64? ApplyIfAttachmentSizeOver { get; set; }
        public bool ApplyIfAttachmentProcessingLimitExceeded { get; set; } = false;
        public bool ApplyIfAttachmentHasExecutableContent { get; set; } = false;
        public bool ApplyIfAttachmentIsPasswordProtected { get; set; } = false;
        public List<ExchangeTransportRulePropertyParameter> ApplyIfAttachmentPropertyContainsWords { get; set; } = new List<ExchangeTransportRulePropertyParameter>();
        public string ApplyIfAnyOfRecipientAddressContainsWords { get; set; }
        public string ApplyIfAnyOfRecipientAddressMatchesPatterns { get; set; }
        /// <summary>
        /// Null-checked in AnyCondition, so null and empty both mean no data-classification
        /// condition.
        /// </summary>
        public List<ExchangeTransportSensitiveInfoParameter> ApplyIfMessageContainsDataClassifications { get; set; } = new List<ExchangeTransportSensitiveInfoParameter>();
        /// <summary>
        /// The To, Cc and To-or-Cc header lists are edited by RemoveMailboxFromAllLists, while
        /// their MemberOf partners are not; any of the six counts alone when non-empty.
        /// </summary>
        public List<ExchangeAccount> ApplyIfAnyOfToHeader { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ApplyIfAnyOfToHeaderMemberOf { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ApplyIfAnyOfCcHeader { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ApplyIfAnyOfCcHeaderMemberOf { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ApplyIfAnyOfToCcHeader { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ApplyIfAnyOfToCcHeaderMemberOf { get; set; } = new List<ExchangeAccount>();
        public Int64? ApplyIfMessageSizeOver { get; set; }
        public string ApplyIfContentCharacterSetContainsWords { get; set; }
        public ExchangeTransportRuleSenderManagementRelationshipEnum? ApplyIfSenderManagementRelationship { get; set; }
        /// <summary>
        /// Counts only together with ApplyIfBetweenMemberOf2, and both must be non-empty. If
        /// RemoveMailboxFromAllLists takes the only account out of either list, the pair stops
        /// counting even though the other list still has entries.
        /// </summary>
        public List<ExchangeAccount> ApplyIfBetweenMemberOf1 { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ApplyIfBetweenMemberOf2 { get; set; } = new List<ExchangeAccount>();
        /// <summary>
        /// Counts only when ApplyIfManagerAddresses is also non-empty; a set enum with an empty
        /// list adds nothing in AnyCondition.
        /// </summary>
        public ExchangeTransportRuleManagerForEvaluatedUserEnum? ApplyIfManagerForEvaluatedUser { get; set; }
        public List<ExchangeAccount> ApplyIfManagerAddresses { get; set; } = new List<ExchangeAccount>();
        /// <summary>
        /// Counts only when ApplyIfADComparisonOperator is also set; either one alone adds nothing.
        /// </summary>
        public ExchangeTransportRuleADComparisonAttributeEnum? ApplyIfADComparisonAttribute { get; set; }
        public ExchangeTransportRuleADComparisonOperatorEnum? ApplyIfADComparisonOperator { get; set; }
        public ExchangeTransportRuleMessageTypeMatchesEnum? ApplyIfMessageTypeMatches { get; set; }
        public string ApplyIfHasClassification { get; set; }
        public bool ApplyIfHasNoClassification { get; set; } = false;
        /// <summary>
        /// Any non-null value counts, including 0 or negative numbers; no range is checked here.
        /// </summary>
        public int? ApplyIfSCLOver { get; set; }
        public ExchangeTransportRuleWithImportanceEnum? ApplyIfWithImportance { get; set; }
        /// <summary>
        /// The header name and the words are a pair: AnyCondition counts them only when both are
        /// non-blank. The same holds for the MatchesMessageHeader and MatchesPatterns pair.
        /// </summary>
        public string ApplyIfHeaderContainsMessageHeader { get; set; }
        public string ApplyIfHeaderContainsWords { get; set; }
        public string ApplyIfHeaderMatchesMessageHeader { get; set; }
        public string ApplyIfHeaderMatchesPatterns { get; set; }

        // Do The Following
        public List<ExchangeAccount> ActionModerateMessageByUser { get; set; } = new List<ExchangeAccount>();
        /// <summary>
        /// True alone counts as an action, with no account list needed.
        /// </summary>
        public bool ActionModerateMessageByManager { get; set; }
        public List<ExchangeAccount> ActionRedirectMessageTo { get; set; } = new List<ExchangeAccount>();
        /// <summary>
        /// The reason text and the status code each count as an action on their own; neither needs
        /// the other.
        /// </summary>
        public string ActionRejectMessageReasonText { get; set; }
        public string ActionRejectMessageEnhancedStatusCode { get; set; }
        /// <summary>
        /// True alone is enough for AnyAction to report an action.
        /// </summary>
        public bool ActionDeleteMessage { get; set; }
        public List<ExchangeAccount> ActionBlindCopyTo { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ActionAddToRecipients { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ActionCopyTo { get; set; } = new List<ExchangeAccount>();
        /// <summary>
        /// Any non-null value counts as an action.
        /// </summary>
        public ExchangeTransportRuleAddManagerAsRecipientTypeEnum? ActionAddManagerAsRecipientType { get; set; }
        public string ActionRemoveHeader { get; set; }
        /// <summary>
        /// Name and value are a pair: AnyAction counts them only when both are non-blank, so a name
        /// with a null value adds nothing.
        /// </summary>
        public string ActionSetHeaderName { get; set; }
        public string ActionSetHeaderValue { get; set; }
        public string ActionApplyClassification { get; set; }
        /// <summary>
        /// Any non-null value counts, with no range check here.
        /// </summary>
        public int? ActionSetSCL { get; set; }
        public string ActionApplyRightsProtectionTemplate { get; set; }
        public bool ActionRouteMessageOutboundRequireTls { get; set; }
        public string ActionPrependSubjectPrefix { get; set; }
        /// <summary>
        /// Location, fallback action and text form a trio, and AnyAction counts them only when all
        /// three are set; any two alone add nothing.
        /// </summary>
        public ExchangeTransportRuleDisclaimerLocationEnum? ActionHtmlDisclaimerLocation { get; set; }
        public ExchangeTransportRuleDisclaimerFallbackActionEnum? ActionHtmlDisclaimerFallbackAction { get; set; }
        public string ActionHtmlDisclaimerText { get; set; }
        /// <summary>
        /// A non-null value counts as an action by itself.
        /// </summary>
        public ExchangeTransportRuleNotifySenderEnum? ActionNotifySender { get; set; }
        /// <summary>
        /// Null by default and counts only with a non-empty ActionIncidentReportContent; a set
        /// account with no content entries adds nothing.
        /// </summary>
        public ExchangeAccount ActionGenerateIncidentReport { get; set; } = null;
        /// <summary>
        /// Unlike the other lists, this has no initializer and starts as null; AnyAction
        /// null-checks it before reading Count.
        /// </summary>
        public List<string> ActionIncidentReportContent { get; set; }
        public string ActionGenerateNotification { get; set; }

        // Except If
        public List<ExchangeAccount> ExceptIfFrom { get; set; } = new List<ExchangeAccount>();
        public ExchangeTransportRuleFromScopeEnum? ExceptIfFromScope { get; set; }
        public List<ExchangeAccount> ExceptIfFromMemberOf { get; set; } = new List<ExchangeAccount>();
        public string ExceptIfFromAddressContainsWords { get; set; }
        public string ExceptIfFromAddressMatchesPatterns { get; set; }
        public List<ExchangeTransportRulePropertyParameter> ExceptIfSenderADAttributeContainsWords { get; set; } = new List<ExchangeTransportRulePropertyParameter>();
        public List<ExchangeTransportRulePropertyParameter> ExceptIfSenderADAttributeMatchesPatterns { get; set; } = new List<ExchangeTransportRulePropertyParameter>();
        public bool ExceptIfHasSenderOverride { get; set; } = false;
        public string ExceptIfSenderIpRanges { get; set; }
        public string ExceptIfSenderDomainIs { get; set; }
        public List<ExchangeAccount> ExceptIfSentTo { get; set; } = new List<ExchangeAccount>();
        public ExchangeTransportRuleSentToScopeEnum? ExceptIfSentToScope { get; set; }
        public List<ExchangeAccount> ExceptIfSentToMemberOf { get; set; } = new List<ExchangeAccount>();
        public string ExceptIfRecipientAddressContainsWords { get; set; }
        public string ExceptIfRecipientAddressMatchesPatterns { get; set; }
        public ExchangeTransportRuleSenderRecipientSupervisionListEnum? ExceptIfRecipientInSenderList { get; set; }
        public List<ExchangeTransportRulePropertyParameter> ExceptIfRecipientADAttributeContainsWords { get; set; } = new List<ExchangeTransportRulePropertyParameter>();
        public List<ExchangeTransportRulePropertyParameter> ExceptIfRecipientADAttributeMatchesPatterns { get; set; } = new List<ExchangeTransportRulePropertyParameter>();
        public string ExceptIfRecipientDomainIs { get; set; }
        public string ExceptIfSubjectContainsWords { get; set; }
        public string ExceptIfSubjectMatchesPatterns { get; set; }
        public string ExceptIfSubjectOrBodyContainsWords { get; set; }
        public string ExceptIfSubjectOrBodyMatchesPatterns { get; set; }
        public string ExceptIfAttachmentContainsWords { get; set; }
        public string ExceptIfAttachmentMatchesPatterns { get; set; }
        public bool ExceptIfAttachmentIsUnsupported { get; set; } = false;
        public string ExceptIfAttachmentNameMatchesPatterns { get; set; }
        public string ExceptIfAttachmentExtensionMatchesWords { get; set; }
        /// <summary>
        /// As with the condition copy, any non-null size, including 0, counts as an exception.
        /// </summary>
        public Int64? ExceptIfAttachmentSizeOver { get; set; }
        public bool ExceptIfAttachmentProcessingLimitExceeded { get; set; } = false;
        public bool ExceptIfAttachmentHasExecutableContent { get; set; } = false;
        public bool ExceptIfAttachmentIsPasswordProtected { get; set; } = false;
        public List<ExchangeTransportRulePropertyParameter> ExceptIfAttachmentPropertyContainsWords { get; set; } = new List<ExchangeTransportRulePropertyParameter>();
        public string ExceptIfAnyOfRecipientAddressContainsWords { get; set; }
        public string ExceptIfAnyOfRecipientAddressMatchesPatterns { get; set; }
        public List<ExchangeTransportSensitiveInfoParameter> ExceptIfMessageContainsDataClassifications { get; set; } = new List<ExchangeTransportSensitiveInfoParameter>();
        public List<ExchangeAccount> ExceptIfAnyOfToHeader { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ExceptIfAnyOfToHeaderMemberOf { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ExceptIfAnyOfCcHeader { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ExceptIfAnyOfCcHeaderMemberOf { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ExceptIfAnyOfToCcHeader { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ExceptIfAnyOfToCcHeaderMemberOf { get; set; } = new List<ExchangeAccount>();
        public Int64? ExceptIfMessageSizeOver { get; set; }
        public string ExceptIfContentCharacterSetContainsWords { get; set; }
        public ExchangeTransportRuleSenderManagementRelationshipEnum? ExceptIfSenderManagementRelationship { get; set; }
        /// <summary>
        /// Counts only together with a non-empty ExceptIfBetweenMemberOf2, so emptying either list
        /// through RemoveMailboxFromAllLists drops the pair.
        /// </summary>
        public List<ExchangeAccount> ExceptIfBetweenMemberOf1 { get; set; } = new List<ExchangeAccount>();
        public List<ExchangeAccount> ExceptIfBetweenMemberOf2 { get; set; } = new List<ExchangeAccount>();
        /// <summary>
        /// Counts only when ExceptIfManagerAddresses is non-empty as well.
        /// </summary>
        public ExchangeTransportRuleManagerForEvaluatedUserEnum? ExceptIfManagerForEvaluatedUser { get; set; }
        public List<ExchangeAccount> ExceptIfManagerAddresses { get; set; } = new List<ExchangeAccount>();
        public ExchangeTransportRuleADComparisonAttributeEnum? ExceptIfADComparisonAttribute { get; set; }
        public ExchangeTransportRuleADComparisonOperatorEnum? ExceptIfADComparisonOperator { get; set; }
        public ExchangeTransportRuleMessageTypeMatchesEnum? ExceptIfMessageTypeMatches { get; set; }
        public string ExceptIfHasClassification { get; set; }
        public bool ExceptIfHasNoClassification { get; set; } = false;
        public int? ExceptIfSCLOver { get; set; }
        public ExchangeTransportRuleWithImportanceEnum? ExceptIfWithImportance { get; set; }
        /// <summary>
        /// Counts only when ExceptIfHeaderContainsWords is also non-blank; the Matches pair below
        /// works the same way.
        /// </summary>
        public string ExceptIfHeaderContainsMessageHeader { get; set; }
        public string ExceptIfHeaderContainsWords { get; set; }
        public string ExceptIfHeaderMatchesMessageHeader { get; set; }
        public string ExceptIfHeaderMatchesPatterns { get; set; }

        /// <summary>
        /// Reports whether at least one action is configured, reading only the action fields. Some
        /// fields count on their own, while header setting, the disclaimer and the incident report
        /// need all of their parts. For example, with ActionSetHeaderName set to "X-Tag" and
        /// ActionSetHeaderValue null, and nothing else set, the result is false. Strings made only
        /// of whitespace count as unset.
        /// </summary>
        public bool AnyAction()
        {
            // The || chain stops at the first true term. The ExchangeAccount action lists are read
            // without null tests, so a null list throws only if no earlier term was already true.
            return (ActionModerateMessageByUser.Count > 0
                             || ActionModerateMessageByManager
                             || ActionRedirectMessageTo.Count > 0
                             || !string.IsNullOrWhiteSpace(ActionRejectMessageReasonText)
                             || !string.IsNullOrWhiteSpace(ActionRejectMessageEnhancedStatusCode)
                             || ActionDeleteMessage
                             || ActionBlindCopyTo.Count > 0
                             || ActionAddToRecipients.Count > 0
                             || ActionCopyTo.Count > 0
                             || ActionAddManagerAsRecipientType != null
                             || !string.IsNullOrWhiteSpace(ActionRemoveHeader)
                             || (!string.IsNullOrWhiteSpace(ActionSetHeaderName) && !string.IsNullOrWhiteSpace(ActionSetHeaderValue))
                             || !string.IsNullOrWhiteSpace(ActionApplyClassification)
                             || ActionSetSCL != null
                             || !string.IsNullOrWhiteSpace(ActionApplyRightsProtectionTemplate)
                             || ActionRouteMessageOutboundRequireTls
                             || !string.IsNullOrWhiteSpace(ActionPrependSubjectPrefix)
                             || (ActionHtmlDisclaimerLocation != null && ActionHtmlDisclaimerFallbackAction != null && !string.IsNullOrWhiteSpace(ActionHtmlDisclaimerText))
                             || ActionNotifySender != null
                             || (ActionGenerateIncidentReport != null && ActionIncidentReportContent != null && ActionIncidentReportContent.Count > 0)
                             || !string.IsNullOrWhiteSpace(ActionGenerateNotification));
        }

        /// <summary>
        /// Reports whether at least one "apply if" condition is configured. Most fields count on
        /// their own, but the BetweenMemberOf lists, the manager settings, the AD comparison and
        /// the two header tests count only as complete pairs. For example, a rule with only
        /// ApplyIfBetweenMemberOf1 filled returns false, while one with only
        /// ApplyIfAttachmentSizeOver set to 0 returns true.
        /// </summary>
        public bool AnyCondition()
        {
            // The ExchangeAccount lists are read with no null test, while the parameter and
            // classification lists are null-checked. Setting an account list to null throws here
            // unless an earlier term already made the chain true.
            return (ApplyIfFrom.Count > 0
                             || ApplyIfFromScope != null
                             || ApplyIfFromMemberOf.Count > 0
                             || !string.IsNullOrWhiteSpace(ApplyIfFromAddressContainsWords)
                             || !string.IsNullOrWhiteSpace(ApplyIfFromAddressMatchesPatterns)
                             || (ApplyIfSenderADAttributeContainsWords != null && ApplyIfSenderADAttributeContainsWords.Count > 0)
                             || (ApplyIfSenderADAttributeMatchesPatterns != null && ApplyIfSenderADAttributeMatchesPatterns.Count > 0)
                             || ApplyIfHasSenderOverride
                             || !string.IsNullOrWhiteSpace(ApplyIfSenderIpRanges)
                             || !string.IsNullOrWhiteSpace(ApplyIfSenderDomainIs)
                             || ApplyIfSentTo.Count > 0
                             || ApplyIfSentToScope != null
                             || ApplyIfSentToMemberOf.Count > 0
                             || !string.IsNullOrWhiteSpace(ApplyIfRecipientAddressContainsWords)
                             || !string.IsNullOrWhiteSpace(ApplyIfRecipientAddressMatchesPatterns)
                             || ApplyIfRecipientInSenderList != null
                             || (ApplyIfRecipientADAttributeContainsWords != null && ApplyIfRecipientADAttributeContainsWords.Count > 0)
                             || (ApplyIfRecipientADAttributeMatchesPatterns != null && ApplyIfRecipientADAttributeMatchesPatterns.Count > 0)
                             || !string.IsNullOrWhiteSpace(ApplyIfRecipientDomainIs)
                             || !string.IsNullOrWhiteSpace(ApplyIfSubjectContainsWords)
                             || !string.IsNullOrWhiteSpace(ApplyIfSubjectMatchesPatterns)
                             || !string.IsNullOrWhiteSpace(ApplyIfSubjectOrBodyContainsWords)
                             || !string.IsNullOrWhiteSpace(ApplyIfSubjectOrBodyMatchesPatterns)
                             || !string.IsNullOrWhiteSpace(ApplyIfAttachmentContainsWords)
                             || !string.IsNullOrWhiteSpace(ApplyIfAttachmentMatchesPatterns)
                             || ApplyIfAttachmentIsUnsupported
                             || !string.IsNullOrWhiteSpace(ApplyIfAttachmentNameMatchesPatterns)
                             || !string.IsNullOrWhiteSpace(ApplyIfAttachmentExtensionMatchesWords)
                             || ApplyIfAttachmentSizeOver != null
                             || ApplyIfAttachmentProcessingLimitExceeded
                             || ApplyIfAttachmentHasExecutableContent
                             || ApplyIfAttachmentIsPasswordProtected
                             || (ApplyIfAttachmentPropertyContainsWords != null && ApplyIfAttachmentPropertyContainsWords.Count > 0)
                             || !string.IsNullOrWhiteSpace(ApplyIfAnyOfRecipientAddressContainsWords)
                             || !string.IsNullOrWhiteSpace(ApplyIfAnyOfRecipientAddressMatchesPatterns)
                             || (ApplyIfMessageContainsDataClassifications != null && ApplyIfMessageContainsDataClassifications.Count > 0)
                             || ApplyIfAnyOfToHeader.Count > 0
                             || ApplyIfAnyOfToHeaderMemberOf.Count > 0
                             || ApplyIfAnyOfCcHeader.Count > 0
                             || ApplyIfAnyOfCcHeaderMemberOf.Count > 0
                             || ApplyIfAnyOfToCcHeader.Count > 0
                             || ApplyIfAnyOfToCcHeaderMemberOf.Count > 0
                             || ApplyIfMessageSizeOver != null
                             || !string.IsNullOrWhiteSpace(ApplyIfContentCharacterSetContainsWords)
                             || ApplyIfSenderManagementRelationship != null
                             || (ApplyIfBetweenMemberOf1.Count > 0 && ApplyIfBetweenMemberOf2.Count > 0)
                             || (ApplyIfManagerForEvaluatedUser != null && ApplyIfManagerAddresses.Count > 0)
                             || (ApplyIfADComparisonAttribute != null && ApplyIfADComparisonOperator != null)
                             || ApplyIfMessageTypeMatches != null
                             || !string.IsNullOrWhiteSpace(ApplyIfHasClassification)
                             || ApplyIfHasNoClassification
                             || ApplyIfSCLOver != null
                             || ApplyIfWithImportance != null
                             || (!string.IsNullOrWhiteSpace(ApplyIfHeaderContainsMessageHeader) && !string.IsNullOrWhiteSpace(ApplyIfHeaderContainsWords))
                             || (!string.IsNullOrWhiteSpace(ApplyIfHeaderMatchesMessageHeader) && !string.IsNullOrWhiteSpace(ApplyIfHeaderMatchesPatterns)));
        }

        /// <summary>
        /// Same test as AnyCondition, applied to the "except if" fields. It is independent of
        /// AnyCondition, so a rule can report exceptions while reporting no conditions.
        /// </summary>
        public bool AnyExceptCondition()
        {
            // Uses the same pairing and null-handling rules as the condition check. Removing an
            // address through RemoveMailboxFromAllLists can change the result, for example by
            // emptying ExceptIfFrom when it was the only exception set.
            return (ExceptIfFrom.Count > 0
                             || ExceptIfFromScope != null
                             || ExceptIfFromMemberOf.Count > 0
                             || !string.IsNullOrWhiteSpace(ExceptIfFromAddressContainsWords)
                             || !string.IsNullOrWhiteSpace(ExceptIfFromAddressMatchesPatterns)
                             || (ExceptIfSenderADAttributeContainsWords != null && ExceptIfSenderADAttributeContainsWords.Count > 0)
                             || (ExceptIfSenderADAttributeMatchesPatterns != null && ExceptIfSenderADAttributeMatchesPatterns.Count > 0)
                             || ExceptIfHasSenderOverride
                             || !string.IsNullOrWhiteSpace(ExceptIfSenderIpRanges)
                             || !string.IsNullOrWhiteSpace(ExceptIfSenderDomainIs)
                             || ExceptIfSentTo.Count > 0
                             || ExceptIfSentToScope != null
                             || ExceptIfSentToMemberOf.Count > 0
                             || !string.IsNullOrWhiteSpace(ExceptIfRecipientAddressContainsWords)
                             || !string.IsNullOrWhiteSpace(ExceptIfRecipientAddressMatchesPatterns)
                             || ExceptIfRecipientInSenderList != null
                             || (ExceptIfRecipientADAttributeContainsWords != null && ExceptIfRecipientADAttributeContainsWords.Count > 0)
                             || (ExceptIfRecipientADAttributeMatchesPatterns != null && ExceptIfRecipientADAttributeMatchesPatterns.Count > 0)
                             || !string.IsNullOrWhiteSpace(ExceptIfRecipientDomainIs)
                             || !string.IsNullOrWhiteSpace(ExceptIfSubjectContainsWords)
                             || !string.IsNullOrWhiteSpace(ExceptIfSubjectMatchesPatterns)
                             || !string.IsNullOrWhiteSpace(ExceptIfSubjectOrBodyContainsWords)
                             || !string.IsNullOrWhiteSpace(ExceptIfSubjectOrBodyMatchesPatterns)
                             || !string.IsNullOrWhiteSpace(ExceptIfAttachmentContainsWords)
                             || !string.IsNullOrWhiteSpace(ExceptIfAttachmentMatchesPatterns)
                             || ExceptIfAttachmentIsUnsupported
                             || !string.IsNullOrWhiteSpace(ExceptIfAttachmentNameMatchesPatterns)
                             || !string.IsNullOrWhiteSpace(ExceptIfAttachmentExtensionMatchesWords)
                             || ExceptIfAttachmentSizeOver != null
                             || ExceptIfAttachmentProcessingLimitExceeded
                             || ExceptIfAttachmentHasExecutableContent
                             || ExceptIfAttachmentIsPasswordProtected
                             || (ExceptIfAttachmentPropertyContainsWords != null && ExceptIfAttachmentPropertyContainsWords.Count > 0)
                             || !string.IsNullOrWhiteSpace(ExceptIfAnyOfRecipientAddressContainsWords)
                             || !string.IsNullOrWhiteSpace(ExceptIfAnyOfRecipientAddressMatchesPatterns)
                             || (ExceptIfMessageContainsDataClassifications != null && ExceptIfMessageContainsDataClassifications.Count > 0)
                             || ExceptIfAnyOfToHeader.Count > 0
                             || ExceptIfAnyOfToHeaderMemberOf.Count > 0
                             || ExceptIfAnyOfCcHeader.Count > 0
                             || ExceptIfAnyOfCcHeaderMemberOf.Count > 0
                             || ExceptIfAnyOfToCcHeader.Count > 0
                             || ExceptIfAnyOfToCcHeaderMemberOf.Count > 0
                             || ExceptIfMessageSizeOver != null
                             || !string.IsNullOrWhiteSpace(ExceptIfContentCharacterSetContainsWords)
                             || ExceptIfSenderManagementRelationship != null
                             || (ExceptIfBetweenMemberOf1.Count > 0 && ExceptIfBetweenMemberOf2.Count > 0)
                             || (ExceptIfManagerForEvaluatedUser != null && ExceptIfManagerAddresses.Count > 0)
                             || (ExceptIfADComparisonAttribute != null && ExceptIfADComparisonOperator != null)
                             || ExceptIfMessageTypeMatches != null
                             || !string.IsNullOrWhiteSpace(ExceptIfHasClassification)
                             || ExceptIfHasNoClassification
                             || ExceptIfSCLOver != null
                             || ExceptIfWithImportance != null
                             || (!string.IsNullOrWhiteSpace(ExceptIfHeaderContainsMessageHeader) && !string.IsNullOrWhiteSpace(ExceptIfHeaderContainsWords))
                             || (!string.IsNullOrWhiteSpace(ExceptIfHeaderMatchesMessageHeader) && !string.IsNullOrWhiteSpace(ExceptIfHeaderMatchesPatterns)));
        }
    }
}
