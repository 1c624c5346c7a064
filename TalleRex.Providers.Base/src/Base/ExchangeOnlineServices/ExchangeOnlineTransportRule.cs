/*
 * Holds the settings of one mail transport rule as a serializable set of public properties, in
 * three groups: conditions the rule applies on (ApplyIf*), exceptions that exclude a message
 * (ExceptIf*), and actions (Action*), plus rule-level settings such as priority, mode and dates.
 * AnyCondition, AnyExceptCondition and AnyAction each read one group in a fixed order and return
 * true at the first setting that counts as set. A blank or whitespace-only string, an empty list
 * or a null nullable value counts as unset, and some settings count only together with a partner.
 * RemoveMailboxFromAllLists edits the account lists in place and removes at most one entry per
 * call. The methods share no state beyond these properties, and no call order is required.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices;

/// <summary>
/// The class has an empty parameter list, so instances are created with a parameterless constructor
/// and filled through the setters. Because the account lists start empty rather than null, the Any*
/// methods can read their Count right after construction.
/// </summary>
[Serializable]
public class ExchangeOnlineTransportRule()
{
    // Apply rules based on message properties
    public bool ApplyIfHasSenderOverride { get; set; } = false;

    /// <summary>
    /// This flag and the ones after it, up to ApplyIfHasNoClassification, default to false, which
    /// counts as unset. AnyCondition returns true as soon as any one of them is true; no other
    /// setting is needed with it.
    /// </summary>
    public bool ApplyIfAttachmentIsUnsupported { get; set; } = false;

    public bool ApplyIfAttachmentProcessingLimitExceeded { get; set; } = false;

    public bool ApplyIfAttachmentHasExecutableContent { get; set; } = false;

    public bool ApplyIfAttachmentIsPasswordProtected { get; set; } = false;

    public bool ApplyIfHasNoClassification { get; set; } = false;

    // Apply rules lists of recipients, groups, users, ...
    public List<ExchangeOnlineAccount> ApplyIfFrom { get; set; } = new List<ExchangeOnlineAccount>();

    /// <summary>
    /// The member-of lists are read by AnyCondition, but RemoveMailboxFromAllLists does not search
    /// them. A removed mailbox can therefore still appear in these lists.
    /// </summary>
    public List<ExchangeOnlineAccount> ApplyIfFromMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

    /// <summary>
    /// This list is one of those RemoveMailboxFromAllLists searches, so it can shrink as a side
    /// effect of that call. Like the other account lists, it is read with Count and no null check,
    /// so it must not be set to null.
    /// </summary>
    public List<ExchangeOnlineAccount> ApplyIfSentTo { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ApplyIfSentToMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ApplyIfAnyOfToHeader { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ApplyIfAnyOfToHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ApplyIfAnyOfCcHeader { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ApplyIfAnyOfCcHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ApplyIfAnyOfToCcHeader { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ApplyIfAnyOfToCcHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

    /// <summary>
    /// This list counts as a condition only when ApplyIfBetweenMemberOf2 is also non-empty. For
    /// example, 3 entries here and 0 in the second list still leave AnyCondition false unless some
    /// other condition is set.
    /// </summary>
    public List<ExchangeOnlineAccount> ApplyIfBetweenMemberOf1 { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ApplyIfBetweenMemberOf2 { get; set; } = new List<ExchangeOnlineAccount>();

    /// <summary>
    /// This list is paired with ApplyIfManagerForEvaluatedUser. AnyCondition counts the two only
    /// when the enum has a value and this list holds at least one account.
    /// </summary>
    public List<ExchangeOnlineAccount> ApplyIfManagerAddresses { get; set; } = new List<ExchangeOnlineAccount>();

    /// <summary>
    /// Unlike the account lists, the attribute-parameter lists are null-checked in AnyCondition.
    /// Setting one of them to null is treated like an empty list and does not throw.
    /// </summary>
    public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfSenderADAttributeContainsWords { get; set; } =
        new List<ExchangeOnlineTransportRulePropertyParameter>();

    public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfSenderADAttributeMatchesPatterns { get; set; } =
        new List<ExchangeOnlineTransportRulePropertyParameter>();

    public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfRecipientADAttributeContainsWords { get; set; } =
        new List<ExchangeOnlineTransportRulePropertyParameter>();

    public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfRecipientADAttributeMatchesPatterns { get; set; } =
        new List<ExchangeOnlineTransportRulePropertyParameter>();

    public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfAttachmentPropertyContainsWords { get; set; } =
        new List<ExchangeOnlineTransportRulePropertyParameter>();

    /// <summary>
    /// The data-classification list is also null-checked. Any one entry is enough to make
    /// AnyCondition true.
    /// </summary>
    public List<ExchangeOnlineTransportSensitiveInfoParameter> ApplyIfMessageContainsDataClassifications { get; set; } =
        new List<ExchangeOnlineTransportSensitiveInfoParameter>();

    // Except rules based on message properties
    public bool ExceptIfHasSenderOverride { get; set; } = false;

    /// <summary>
    /// This flag and the following ExceptIf* flags are the exception counterparts of the ApplyIf*
    /// flags above. A true value alone makes AnyExceptCondition return true.
    /// </summary>
    public bool ExceptIfAttachmentIsUnsupported { get; set; } = false;

    public bool ExceptIfAttachmentProcessingLimitExceeded { get; set; } = false;

    public bool ExceptIfAttachmentHasExecutableContent { get; set; } = false;

    public bool ExceptIfAttachmentIsPasswordProtected { get; set; } = false;

    public bool ExceptIfHasNoClassification { get; set; } = false;

    // Except rules lists of recipients, groups, users, ...
    public List<ExchangeOnlineAccount> ExceptIfFrom { get; set; } = new List<ExchangeOnlineAccount>();

    /// <summary>
    /// As on the apply side, RemoveMailboxFromAllLists does not search the ExceptIf member-of
    /// lists.
    /// </summary>
    public List<ExchangeOnlineAccount> ExceptIfFromMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ExceptIfSentTo { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ExceptIfSentToMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ExceptIfAnyOfToHeader { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ExceptIfAnyOfToHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ExceptIfAnyOfCcHeader { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ExceptIfAnyOfCcHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ExceptIfAnyOfToCcHeader { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ExceptIfAnyOfToCcHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

    /// <summary>
    /// This list counts in AnyExceptCondition only together with a non-empty
    /// ExceptIfBetweenMemberOf2. RemoveMailboxFromAllLists searches both lists.
    /// </summary>
    public List<ExchangeOnlineAccount> ExceptIfBetweenMemberOf1 { get; set; } = new List<ExchangeOnlineAccount>();

    public List<ExchangeOnlineAccount> ExceptIfBetweenMemberOf2 { get; set; } = new List<ExchangeOnlineAccount>();

    /// <summary>
    /// This list is paired with ExceptIfManagerForEvaluatedUser. AnyExceptCondition counts the pair
    /// only when both parts are set.
    /// </summary>
    public List<ExchangeOnlineAccount> ExceptIfManagerAddresses { get; set; } = new List<ExchangeOnlineAccount>();

    /// <summary>
    /// The exception attribute-parameter lists are null-checked in AnyExceptCondition, the same way
    /// as their apply-side counterparts.
    /// </summary>
    public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfSenderADAttributeContainsWords { get; set; } =
        new List<ExchangeOnlineTransportRulePropertyParameter>();

    public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfSenderADAttributeMatchesPatterns { get; set; } =
        new List<ExchangeOnlineTransportRulePropertyParameter>();

    public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfRecipientADAttributeContainsWords { get; set; } =
        new List<ExchangeOnlineTransportRulePropertyParameter>();

    public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfRecipientADAttributeMatchesPatterns { get; set; } =
        new List<ExchangeOnlineTransportRulePropertyParameter>();

    public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfAttachmentPropertyContainsWords { get; set; } =
        new List<ExchangeOnlineTransportRulePropertyParameter>();

    public List<ExchangeOnlineTransportSensitiveInfoParameter> ExceptIfMessageContainsDataClassifications { get; set; } =
        new List<ExchangeOnlineTransportSensitiveInfoParameter>();

    // Action rules lists of recipients, groups, users, ...
    public List<ExchangeOnlineAccount> ActionModerateMessageByUser { get; set; } = new List<ExchangeOnlineAccount>();

    /// <summary>
    /// Each action account list counts in AnyAction as soon as it holds one entry. Each is also
    /// searched by RemoveMailboxFromAllLists, so removing a mailbox can leave a rule with no
    /// action.
    /// </summary>
    public List<ExchangeOnlineAccount> ActionRedirectMessageTo { get; set; } = new List<ExchangeOnlineAccount>();
    public List<ExchangeOnlineAccount> ActionBlindCopyTo { get; set; } = new List<ExchangeOnlineAccount>();
    public List<ExchangeOnlineAccount> ActionAddToRecipients { get; set; } = new List<ExchangeOnlineAccount>();
    public List<ExchangeOnlineAccount> ActionCopyTo { get; set; } = new List<ExchangeOnlineAccount>();
    /// <summary>
    /// This property starts as null even though its type is non-nullable. AnyAction checks it for
    /// null and counts it only together with a non-empty ActionIncidentReportContent.
    /// RemoveMailboxFromAllLists never clears it.
    /// </summary>
    public ExchangeOnlineAccount ActionGenerateIncidentReport { get; set; } = null!;

    /// <summary>
    /// Removes a mailbox email address from the first list that contains it
    /// </summary>
    public bool RemoveMailboxFromAllLists(string emailAddress)
    {
        // The lists are tried in a fixed order: apply lists, then except lists, then action lists.
        // The method returns at the first list that had the address, so each call removes one
        // entry at most. To clear an address everywhere, call it until it returns false. For
        // example, with the address in ApplyIfFrom and in ActionCopyTo, the first call removes it
        // from ApplyIfFrom, the second from ActionCopyTo, and the third returns false.
        if (RemoveMailboxFromList(ApplyIfFrom, emailAddress)) return true;
        if (RemoveMailboxFromList(ApplyIfSentTo, emailAddress)) return true;

        if (RemoveMailboxFromList(ApplyIfAnyOfToHeader, emailAddress)) return true;
        if (RemoveMailboxFromList(ApplyIfAnyOfCcHeader, emailAddress)) return true;
        if (RemoveMailboxFromList(ApplyIfAnyOfToCcHeader, emailAddress)) return true;

        // Both between lists are searched. Removing the last entry from either one turns that pair
        // off in AnyCondition.
        if (RemoveMailboxFromList(ApplyIfBetweenMemberOf1, emailAddress)) return true;
        if (RemoveMailboxFromList(ApplyIfBetweenMemberOf2, emailAddress)) return true;

        if (RemoveMailboxFromList(ApplyIfManagerAddresses, emailAddress)) return true;

        // The same scan is repeated for the exception lists, again without the member-of lists.
        if (RemoveMailboxFromList(ExceptIfFrom, emailAddress)) return true;
        if (RemoveMailboxFromList(ExceptIfSentTo, emailAddress)) return true;

        if (RemoveMailboxFromList(ExceptIfAnyOfToHeader, emailAddress)) return true;
        if (RemoveMailboxFromList(ExceptIfAnyOfCcHeader, emailAddress)) return true;
        if (RemoveMailboxFromList(ExceptIfAnyOfToCcHeader, emailAddress)) return true;

        if (RemoveMailboxFromList(ExceptIfBetweenMemberOf1, emailAddress)) return true;
        if (RemoveMailboxFromList(ExceptIfBetweenMemberOf2, emailAddress)) return true;

        if (RemoveMailboxFromList(ExceptIfManagerAddresses, emailAddress)) return true;

        // The action lists come last. A mailbox listed both as a condition and as an action target
        // is removed from the condition list first.
        if (RemoveMailboxFromList(ActionModerateMessageByUser, emailAddress)) return true;
        if (RemoveMailboxFromList(ActionRedirectMessageTo, emailAddress)) return true;
        if (RemoveMailboxFromList(ActionBlindCopyTo, emailAddress)) return true;
        if (RemoveMailboxFromList(ActionAddToRecipients, emailAddress)) return true;
        if (RemoveMailboxFromList(ActionCopyTo, emailAddress)) return true;
        
        // False means no searched list contained an entry whose PrimaryEmailAddress equals the
        // argument.
        return false;
    }

    /// <summary>
    /// Finds the first entry whose PrimaryEmailAddress equals the given address and removes it. It
    /// returns whether anything was removed, which lets the caller stop after one removal.
    /// </summary>
    private static bool RemoveMailboxFromList(List<ExchangeOnlineAccount> list, string emailAddress)
    {
        // A null list gives a null result through the null-conditional operator and then false.
        // The comparison uses string equality, which is ordinal and case-sensitive, so addresses
        // that differ only in letter case do not match. Each entry is dereferenced, so entries
        // must not be null.
        ExchangeOnlineAccount? foundAccount = list?.Find(x => x.PrimaryEmailAddress == emailAddress);
        if (foundAccount != null)
        {
            // The list is known to be non-null here, because a match could only have come from a
            // non-null list. If a list holds the same address twice, only one entry goes per call.
            list!.Remove(foundAccount);
            return true;
        }

        return false;
    }

    /// <summary>
    /// This list starts as null rather than empty. AnyAction checks it for null before reading
    /// Count.
    /// </summary>
    public List<string> ActionIncidentReportContent { get; set; } = null!;
    /// <summary>
    /// A Guid defaults to Guid.Empty until it is assigned.
    /// </summary>
    public Guid Id { get; set; }
    public string Identity { get; set; } = null!;
    public string Name { get; set; } = null!;
    /// <summary>
    /// An int defaults to 0 when no priority is assigned.
    /// </summary>
    public int Priority { get; set; }
    /// <summary>
    /// Rules start disabled until Enabled is set to true.
    /// </summary>
    public bool Enabled { get; set; } = false;
    public string Comments { get; set; } = null!;
    public ExchangeOnlineTransportRuleSetAuditSeverityEnum? SetAuditSeverity { get; set; } = null;
    /// <summary>
    /// Mode starts as Enforce rather than null. Clearing it to null is possible because the type is
    /// nullable.
    /// </summary>
    public ExchangeOnlineTransportRuleModeEnum? Mode { get; set; } = ExchangeOnlineTransportRuleModeEnum.Enforce;
    /// <summary>
    /// The null! on a nullable DateTime just stores null, meaning no activation date is set.
    /// </summary>
    public DateTime? ActivationDate { get; set; } = null!;
    public DateTime? ExpiryDate { get; set; } = null!;
    public bool StopRuleProcessing { get; set; } = false;
    /// <summary>
    /// The error action starts as Ignore, and the sender address location starts as Header.
    /// </summary>
    public ExchangeOnlineTransportRuleErrorActionModeEnum? RuleErrorAction { get; set; } = ExchangeOnlineTransportRuleErrorActionModeEnum.Ignore;
    public ExchangeOnlineTransportRuleSenderAddressLocationEnum? SenderAddressLocation { get; set; } = ExchangeOnlineTransportRuleSenderAddressLocationEnum.Header;

    /// <summary>
    /// For this and the other nullable enum conditions, null means unset. AnyCondition counts the
    /// setting as soon as HasValue is true, whatever the value.
    /// </summary>
    public ExchangeOnlineTransportRuleFromScopeEnum? ApplyIfFromScope { get; set; } = null!;

    /// <summary>
    /// String conditions start as null. AnyCondition treats null, empty and whitespace-only strings
    /// alike as unset.
    /// </summary>
    public string ApplyIfFromAddressContainsWords { get; set; } = null!;

    public string ApplyIfFromAddressMatchesPatterns { get; set; } = null!;

    public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ApplyIfSenderInRecipientList { get; set; } =
        null!;

    /// <summary>
    /// The IP ranges are held as one string, not a list. Any non-blank text counts as a condition.
    /// </summary>
    public string ApplyIfSenderIpRanges { get; set; } = null!;

    public string ApplyIfSenderDomainIs { get; set; } = null!;

    public ExchangeOnlineTransportRuleSentToScopeEnum? ApplyIfSentToScope { get; set; } = null!;


    public string ApplyIfRecipientAddressContainsWords { get; set; } = null!;

    public string ApplyIfRecipientAddressMatchesPatterns { get; set; } = null!;

    public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ApplyIfRecipientInSenderList { get; set; } =
        null!;

    public string ApplyIfRecipientDomainIs { get; set; } = null!;

    public string ApplyIfSubjectContainsWords { get; set; } = null!;

    public string ApplyIfSubjectMatchesPatterns { get; set; } = null!;

    public string ApplyIfSubjectOrBodyContainsWords { get; set; } = null!;

    public string ApplyIfSubjectOrBodyMatchesPatterns { get; set; } = null!;

    public string ApplyIfAttachmentContainsWords { get; set; } = null!;

    public string ApplyIfAttachmentMatchesPatterns { get; set; } = null!;

    public string ApplyIfAttachmentNameMatchesPatterns { get; set; } = null!;

    public string ApplyIfAttachmentExtensionMatchesWords { get; set; } = null!;

    /// <summary>
    /// Any value counts as set through HasValue, including 0. Only null means no size condition.
    /// </summary>
    public long? ApplyIfAttachmentSizeOver { get; set; } = null!;


    public string ApplyIfAnyOfRecipientAddressContainsWords { get; set; } = null!;

    public string ApplyIfAnyOfRecipientAddressMatchesPatterns { get; set; } = null!;


    /// <summary>
    /// The message size condition works the same way: HasValue alone decides, so 0 is a set value.
    /// </summary>
    public long? ApplyIfMessageSizeOver { get; set; } = null!;

    public string ApplyIfContentCharacterSetContainsWords { get; set; } = null!;

    public ExchangeOnlineTransportRuleSenderManagementRelationshipEnum?
        ApplyIfSenderManagementRelationship { get; set; } = null!;

    public ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum? ApplyIfManagerForEvaluatedUser { get; set; } = null!;

    /// <summary>
    /// The comparison attribute counts only together with ApplyIfADComparisonOperator. Setting only
    /// one of the two adds no condition.
    /// </summary>
    public ExchangeOnlineTransportRuleADComparisonAttributeEnum? ApplyIfADComparisonAttribute { get; set; } = null!;

    public ExchangeOnlineTransportRuleADComparisonOperatorEnum? ApplyIfADComparisonOperator { get; set; } = null!;

    public ExchangeOnlineTransportRuleMessageTypeMatchesEnum? ApplyIfMessageTypeMatches { get; set; } = null!;

    public string ApplyIfHasClassification { get; set; } = null!;

    /// <summary>
    /// This is a nullable int read by HasValue, so any number, including 0 or a negative one,
    /// counts as set.
    /// </summary>
    public int? ApplyIfSCLOver { get; set; } = null!;

    public ExchangeOnlineTransportRuleWithImportanceEnum? ApplyIfWithImportance { get; set; } = null!;

    /// <summary>
    /// This header name counts only together with non-blank ApplyIfHeaderContainsWords. A name with
    /// blank words is ignored by AnyCondition.
    /// </summary>
    public string ApplyIfHeaderContainsMessageHeader { get; set; } = null!;

    public string ApplyIfHeaderContainsWords { get; set; } = null!;

    /// <summary>
    /// This header name is likewise paired with ApplyIfHeaderMatchesPatterns, and both must be
    /// non-blank.
    /// </summary>
    public string ApplyIfHeaderMatchesMessageHeader { get; set; } = null!;

    public string ApplyIfHeaderMatchesPatterns { get; set; } = null!;


    /// <summary>
    /// Setting this flag to true is enough for AnyAction; no manager account list is needed with
    /// it.
    /// </summary>
    public bool ActionModerateMessageByManager { get; set; } = false;


    public bool ActionQuarantine { get; set; } = false;

    public string ActionRouteMessageOutboundConnector { get; set; } = null!;

    public string ActionRejectMessageReasonText { get; set; } = null!;

    /// <summary>
    /// The reject reason text and the enhanced status code each count alone. Either one non-blank
    /// makes AnyAction true.
    /// </summary>
    public string ActionRejectMessageEnhancedStatusCode { get; set; } = null!;

    public bool ActionDeleteMessage { get; set; } = false;

    public ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum? ActionAddManagerAsRecipientType { get; set; } = null!;


    public string ActionRemoveHeader { get; set; } = null!;

    /// <summary>
    /// ActionRemoveHeader counts alone, but this header name counts only with non-blank
    /// ActionSetHeaderValue. For example, a name with a value of whitespace leaves AnyAction false
    /// unless another action is set.
    /// </summary>
    public string ActionSetHeaderName { get; set; } = null!;

    public string ActionSetHeaderValue { get; set; } = null!;

    public string ActionApplyClassification { get; set; } = null!;

    /// <summary>
    /// Any value of this nullable int, including 0, counts as an action through HasValue.
    /// </summary>
    public int? ActionSetSCL { get; set; } = null!;

    public string ActionApplyRightsProtectionTemplate { get; set; } = null!;

    public string ActionApplyRightsProtectionCustomizationTemplate { get; set; } = null!;

    public bool ActionRouteMessageOutboundRequireTls { get; set; } = false;

    /// <summary>
    /// Each of these message-encryption flags counts as an action by itself when true.
    /// </summary>
    public bool ActionApplyOME { get; set; } = false;

    public bool ActionRemoveOME { get; set; } = false;

    public bool ActionRemoveOMEv2 { get; set; } = false;

    public string ActionPrependSubjectPrefix { get; set; } = null!;

    /// <summary>
    /// The disclaimer counts in AnyAction only when the location, the fallback action and non-blank
    /// text are all set. Missing any one of the three disables it.
    /// </summary>
    public ExchangeOnlineTransportRuleDisclaimerLocationEnum? ActionHtmlDisclaimerLocation { get; set; } = null!;

    public ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum? ActionHtmlDisclaimerFallbackAction { get; set; } = null!;

    public string ActionHtmlDisclaimerText { get; set; } = null!;

    public ExchangeOnlineTransportRuleNotifySenderEnum? ActionNotifySender { get; set; } = null!;


    /// <summary>
    /// Any non-blank notification text is enough for AnyAction.
    /// </summary>
    public string ActionGenerateNotification { get; set; } = null!;

    /// <summary>
    /// The ExceptIf scalar settings mirror the ApplyIf ones, with the same unset rules and the same
    /// pairings in AnyExceptCondition.
    /// </summary>
    public ExchangeOnlineTransportRuleFromScopeEnum? ExceptIfFromScope { get; set; } = null!;

    public string ExceptIfFromAddressContainsWords { get; set; } = null!;

    public string ExceptIfFromAddressMatchesPatterns { get; set; } = null!;

    public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ExceptIfSenderInRecipientList { get; set; } =
        null!;

    public string ExceptIfSenderIpRanges { get; set; } = null!;

    public string ExceptIfSenderDomainIs { get; set; } = null!;

    public ExchangeOnlineTransportRuleSentToScopeEnum? ExceptIfSentToScope { get; set; } = null!;


    public string ExceptIfRecipientAddressContainsWords { get; set; } = null!;

    public string ExceptIfRecipientAddressMatchesPatterns { get; set; } = null!;

    public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ExceptIfRecipientInSenderList { get; set; } =
        null!;

    public string ExceptIfRecipientDomainIs { get; set; } = null!;

    public string ExceptIfSubjectContainsWords { get; set; } = null!;

    public string ExceptIfSubjectMatchesPatterns { get; set; } = null!;

    public string ExceptIfSubjectOrBodyContainsWords { get; set; } = null!;

    public string ExceptIfSubjectOrBodyMatchesPatterns { get; set; } = null!;

    public string ExceptIfAttachmentContainsWords { get; set; } = null!;

    public string ExceptIfAttachmentMatchesPatterns { get; set; } = null!;

    public string ExceptIfAttachmentNameMatchesPatterns { get; set; } = null!;

    public string ExceptIfAttachmentExtensionMatchesWords { get; set; } = null!;

    /// <summary>
    /// As on the apply side, HasValue alone decides, so a value of 0 counts as a set exception.
    /// </summary>
    public long? ExceptIfAttachmentSizeOver { get; set; } = null!;

    public string ExceptIfAnyOfRecipientAddressContainsWords { get; set; } = null!;

    public string ExceptIfAnyOfRecipientAddressMatchesPatterns { get; set; } = null!;


    public long? ExceptIfMessageSizeOver { get; set; } = null!;

    public string ExceptIfContentCharacterSetContainsWords { get; set; } = null!;

    public ExchangeOnlineTransportRuleSenderManagementRelationshipEnum?
        ExceptIfSenderManagementRelationship { get; set; } = null!;

    public ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum? ExceptIfManagerForEvaluatedUser { get; set; } = null!;

    /// <summary>
    /// The attribute and the operator must both have values before AnyExceptCondition counts this
    /// exception.
    /// </summary>
    public ExchangeOnlineTransportRuleADComparisonAttributeEnum? ExceptIfADComparisonAttribute { get; set; } = null!;

    public ExchangeOnlineTransportRuleADComparisonOperatorEnum? ExceptIfADComparisonOperator { get; set; } = null!;

    public ExchangeOnlineTransportRuleMessageTypeMatchesEnum? ExceptIfMessageTypeMatches { get; set; } = null!;

    public string ExceptIfHasClassification { get; set; } = null!;

    public int? ExceptIfSCLOver { get; set; } = null!;

    public ExchangeOnlineTransportRuleWithImportanceEnum? ExceptIfWithImportance { get; set; } = null!;

    /// <summary>
    /// The header name must be paired with non-blank ExceptIfHeaderContainsWords. Likewise,
    /// ExceptIfHeaderMatchesMessageHeader must be paired with non-blank
    /// ExceptIfHeaderMatchesPatterns.
    /// </summary>
    public string ExceptIfHeaderContainsMessageHeader { get; set; } = null!;

    public string ExceptIfHeaderContainsWords { get; set; } = null!;

    public string ExceptIfHeaderMatchesMessageHeader { get; set; } = null!;

    public string ExceptIfHeaderMatchesPatterns { get; set; } = null!;

    /// <summary>
    /// Reports whether the rule has at least one usable action. It returns at the first action that
    /// counts, so the order of the checks affects only speed, not the result. The action account
    /// lists are read without a null check.
    /// </summary>
    public bool AnyAction()
    {
        if (ActionModerateMessageByUser.Count > 0) return true;
        if (ActionModerateMessageByManager) return true;

        if (ActionRedirectMessageTo.Count > 0) return true;
        if (ActionQuarantine) return true;
        // IsNullOrWhiteSpace makes a null, empty or whitespace-only connector count as no action.
        if (!string.IsNullOrWhiteSpace(ActionRouteMessageOutboundConnector)) return true;

        if (!string.IsNullOrWhiteSpace(ActionRejectMessageReasonText)) return true;
        if (!string.IsNullOrWhiteSpace(ActionRejectMessageEnhancedStatusCode)) return true;
        if (ActionDeleteMessage) return true;

        if (ActionBlindCopyTo.Count > 0) return true;
        if (ActionAddToRecipients.Count > 0) return true;
        if (ActionCopyTo.Count > 0) return true;
        if (ActionAddManagerAsRecipientType.HasValue) return true;

        if (!string.IsNullOrWhiteSpace(ActionRemoveHeader)) return true;
        // Both parts of the header pair are needed. For example, name "X" with value "v" counts,
        // but name "X" with a blank value does not.
        if (!string.IsNullOrWhiteSpace(ActionSetHeaderName) && !string.IsNullOrWhiteSpace(ActionSetHeaderValue)) return true;
        if (!string.IsNullOrWhiteSpace(ActionApplyClassification)) return true;

        if (ActionSetSCL.HasValue) return true;
        if (!string.IsNullOrWhiteSpace(ActionApplyRightsProtectionTemplate)) return true;
        if (!string.IsNullOrWhiteSpace(ActionApplyRightsProtectionCustomizationTemplate)) return true;
        if (ActionRouteMessageOutboundRequireTls) return true;
        if (ActionApplyOME) return true;
        if (ActionRemoveOME) return true;
        if (ActionRemoveOMEv2) return true;

        if (!string.IsNullOrWhiteSpace(ActionPrependSubjectPrefix)) return true;

        // All three disclaimer settings must be present for the disclaimer to count.
        if (ActionHtmlDisclaimerLocation.HasValue && ActionHtmlDisclaimerFallbackAction.HasValue && !string.IsNullOrWhiteSpace(ActionHtmlDisclaimerText)) return true;

        // The report target and its content list must both be set, and the list must contain at
        // least one item.
        if (ActionGenerateIncidentReport != null && ActionIncidentReportContent != null && ActionIncidentReportContent.Count > 0) return true;

        if (!string.IsNullOrWhiteSpace(ActionGenerateNotification)) return true;

        return false; // No action found
    } // AnyAction()

    /// <summary>
    /// Reports whether the rule has at least one apply condition, returning at the first one that
    /// counts. Account lists are read directly through Count, so a null account list would throw
    /// here.
    /// </summary>
    public bool AnyCondition()
    {
        // ApplyIfFromScope counts on HasValue alone, so any scope value is a condition even with
        // an empty ApplyIfFrom.
        if (ApplyIfFrom.Count > 0) return true;
        if (ApplyIfFromScope.HasValue) return true;
        if (ApplyIfFromMemberOf.Count > 0) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfFromAddressContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfFromAddressMatchesPatterns)) return true;

        if (ApplyIfSenderInRecipientList.HasValue) return true;

        // The null checks let the attribute-parameter lists be null without throwing.
        if (ApplyIfSenderADAttributeContainsWords != null && ApplyIfSenderADAttributeContainsWords.Count > 0) return true;

        if (ApplyIfSenderADAttributeMatchesPatterns != null && ApplyIfSenderADAttributeMatchesPatterns.Count > 0) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfSenderIpRanges)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfSenderDomainIs)) return true;
        if (ApplyIfSentTo.Count > 0) return true;
        if (ApplyIfSentToScope.HasValue) return true;
        if (ApplyIfSentToMemberOf.Count > 0) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfRecipientAddressContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfRecipientAddressMatchesPatterns)) return true;

        if (ApplyIfRecipientInSenderList.HasValue) return true;

        if (ApplyIfRecipientADAttributeContainsWords != null && ApplyIfRecipientADAttributeContainsWords.Count > 0) return true;

        if (ApplyIfRecipientADAttributeMatchesPatterns != null && ApplyIfRecipientADAttributeMatchesPatterns.Count > 0) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfRecipientDomainIs)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfSubjectContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfSubjectMatchesPatterns)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfSubjectOrBodyContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfSubjectOrBodyMatchesPatterns)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfAttachmentContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfAttachmentMatchesPatterns)) return true;
        if (ApplyIfAttachmentIsUnsupported) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfAttachmentNameMatchesPatterns)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfAttachmentExtensionMatchesWords)) return true;
        if (ApplyIfAttachmentSizeOver.HasValue) return true;
        if (ApplyIfAttachmentProcessingLimitExceeded) return true;
        if (ApplyIfAttachmentHasExecutableContent) return true;
        if (ApplyIfAttachmentIsPasswordProtected) return true;

        if (ApplyIfAttachmentPropertyContainsWords != null && ApplyIfAttachmentPropertyContainsWords.Count > 0) return true;

        if (ApplyIfMessageContainsDataClassifications != null && ApplyIfMessageContainsDataClassifications.Count > 0) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfAnyOfRecipientAddressContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfAnyOfRecipientAddressMatchesPatterns)) return true;
        if (ApplyIfAnyOfToHeader.Count > 0) return true;
        if (ApplyIfAnyOfToHeaderMemberOf.Count > 0) return true;
        if (ApplyIfAnyOfCcHeader.Count > 0) return true;
        if (ApplyIfAnyOfCcHeaderMemberOf.Count > 0) return true;
        if (ApplyIfAnyOfToCcHeader.Count > 0) return true;
        if (ApplyIfAnyOfToCcHeaderMemberOf.Count > 0) return true;
        if (ApplyIfMessageSizeOver.HasValue) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfContentCharacterSetContainsWords)) return true;

        if (ApplyIfSenderManagementRelationship.HasValue) return true;
        // Both between lists must be non-empty. For example, 2 entries and 0 entries give no
        // condition.
        if (ApplyIfBetweenMemberOf1.Count > 0 && ApplyIfBetweenMemberOf2.Count > 0) return true;
        // The manager relation needs both the enum value and at least one manager address.
        if (ApplyIfManagerForEvaluatedUser.HasValue && ApplyIfManagerAddresses.Count > 0) return true;
        // The attribute comparison needs both the attribute and the operator to have values.
        if (ApplyIfADComparisonAttribute.HasValue && ApplyIfADComparisonOperator.HasValue) return true;
        if (ApplyIfMessageTypeMatches.HasValue) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfHasClassification)) return true;
        if (ApplyIfHasNoClassification) return true;
        if (ApplyIfSCLOver.HasValue) return true;
        if (ApplyIfWithImportance.HasValue) return true;

        // A header name counts only with its words or patterns. A name alone adds nothing.
        if (!string.IsNullOrWhiteSpace(ApplyIfHeaderContainsMessageHeader) && !string.IsNullOrWhiteSpace(ApplyIfHeaderContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ApplyIfHeaderMatchesMessageHeader) && !string.IsNullOrWhiteSpace(ApplyIfHeaderMatchesPatterns)) return true;

        return false; // No condition found
    } // AnyCondition()

    /// <summary>
    /// This is the exception-side twin of AnyCondition: the same order, the same pairing rules, and
    /// the same treatment of blank and null values applied to the ExceptIf* properties.
    /// </summary>
    public bool AnyExceptCondition()
    {
        // The except account lists are read without null checks, so they must stay non-null.
        if (ExceptIfFrom.Count > 0) return true;
        if (ExceptIfFromScope.HasValue) return true;
        if (ExceptIfFromMemberOf.Count > 0) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfFromAddressContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfFromAddressMatchesPatterns)) return true;

        if (ExceptIfSenderInRecipientList.HasValue) return true;

        if (ExceptIfSenderADAttributeContainsWords != null && ExceptIfSenderADAttributeContainsWords.Count > 0) return true;

        if (ExceptIfSenderADAttributeMatchesPatterns != null && ExceptIfSenderADAttributeMatchesPatterns.Count > 0) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfSenderIpRanges)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfSenderDomainIs)) return true;
        if (ExceptIfSentTo.Count > 0) return true;
        if (ExceptIfSentToScope.HasValue) return true;
        if (ExceptIfSentToMemberOf.Count > 0) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfRecipientAddressContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfRecipientAddressMatchesPatterns)) return true;

        if (ExceptIfRecipientInSenderList.HasValue) return true;

        if (ExceptIfRecipientADAttributeContainsWords != null && ExceptIfRecipientADAttributeContainsWords.Count > 0) return true;

        if (ExceptIfRecipientADAttributeMatchesPatterns != null && ExceptIfRecipientADAttributeMatchesPatterns.Count > 0) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfRecipientDomainIs)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfSubjectContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfSubjectMatchesPatterns)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfSubjectOrBodyContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfSubjectOrBodyMatchesPatterns)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfAttachmentContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfAttachmentMatchesPatterns)) return true;
        if (ExceptIfAttachmentIsUnsupported) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfAttachmentNameMatchesPatterns)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfAttachmentExtensionMatchesWords)) return true;
        if (ExceptIfAttachmentSizeOver.HasValue) return true;
        if (ExceptIfAttachmentProcessingLimitExceeded) return true;
        if (ExceptIfAttachmentHasExecutableContent) return true;
        if (ExceptIfAttachmentIsPasswordProtected) return true;

        if (ExceptIfAttachmentPropertyContainsWords != null && ExceptIfAttachmentPropertyContainsWords.Count > 0) return true;

        if (ExceptIfMessageContainsDataClassifications != null && ExceptIfMessageContainsDataClassifications.Count > 0) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfAnyOfRecipientAddressContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfAnyOfRecipientAddressMatchesPatterns)) return true;
        if (ExceptIfAnyOfToHeader.Count > 0) return true;
        if (ExceptIfAnyOfToHeaderMemberOf.Count > 0) return true;
        if (ExceptIfAnyOfCcHeader.Count > 0) return true;
        if (ExceptIfAnyOfCcHeaderMemberOf.Count > 0) return true;
        if (ExceptIfAnyOfToCcHeader.Count > 0) return true;
        if (ExceptIfAnyOfToCcHeaderMemberOf.Count > 0) return true;
        if (ExceptIfMessageSizeOver.HasValue) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfContentCharacterSetContainsWords)) return true;

        if (ExceptIfSenderManagementRelationship.HasValue) return true;

        // Both between lists must be non-empty before they count as an exception.
        if (ExceptIfBetweenMemberOf1.Count > 0 && ExceptIfBetweenMemberOf2.Count > 0) return true;

        if (ExceptIfManagerForEvaluatedUser.HasValue && ExceptIfManagerAddresses.Count > 0) return true;

        if (ExceptIfADComparisonAttribute.HasValue && ExceptIfADComparisonOperator.HasValue) return true;

        if (ExceptIfMessageTypeMatches.HasValue) return true;
        if (!string.IsNullOrWhiteSpace(ExceptIfHasClassification)) return true;
        if (ExceptIfHasNoClassification) return true;
        if (ExceptIfSCLOver.HasValue) return true;
        if (ExceptIfWithImportance.HasValue) return true;

        // Each header exception needs a non-blank header name plus non-blank words or patterns.
        if (!string.IsNullOrWhiteSpace(ExceptIfHeaderContainsMessageHeader) && !string.IsNullOrWhiteSpace(ExceptIfHeaderContainsWords)) return true;

        if (!string.IsNullOrWhiteSpace(ExceptIfHeaderMatchesMessageHeader) && !string.IsNullOrWhiteSpace(ExceptIfHeaderMatchesPatterns)) return true;

        // False means every ExceptIf setting read above was unset or incomplete.
        return false; // No except condition found
    }
}
