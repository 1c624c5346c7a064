/*
 * Holds one transport rule's settings as a serializable data object: general settings, "ApplyIf"
 * conditions, mirror-image "ExceptIf" exceptions, and "Action" settings. The constructor fills
 * most list properties with empty lists and sets defaults for mode, error action and sender
 * address location. AnyCondition, AnyAction and AnyExceptCondition each scan one group and return
 * true as soon as one member holds a value. A blank string, an empty list, a null nullable value
 * or a false flag counts as unset. A few paired settings count only when every part of the pair is
 * filled in.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// Each property carries [DataMember], so DataContractSerializer carries the whole rule. That
    /// serializer does not run the constructor, so a deserialized instance gets the constructor's
    /// empty lists and defaults only where the payload supplies them. Members missing from the
    /// payload stay null or default.
    /// </summary>
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeTransportRule
    {
        #region General Transport Rule Properties

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Identity { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Priority { get; set; }

        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public string Comments { get; set; }

        /// <summary>
        /// Null means no audit severity is set; the constructor assigns null explicitly.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleSetAuditSeverityEnum? SetAuditSeverity { get; set; }

        /// <summary>
        /// Nullable, but the constructor sets it to Enforce, so a new rule has a mode unless a
        /// caller clears it.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleModeEnum? Mode { get; set; }

        /// <summary>
        /// Both dates start as null in the constructor. Nothing in this class compares them with
        /// each other or with the current time.
        /// </summary>
        [DataMember]
        public DateTime? ActivationDate { get; set; }

        [DataMember]
        public DateTime? ExpiryDate { get; set; }
        /// <summary>
        /// Defaults to false in the constructor. No method here reads it.
        /// </summary>
        [DataMember]
        public bool StopRuleProcessing { get; set; }

        /// <summary>
        /// The constructor sets this to Ignore rather than leaving it null.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleErrorActionModeEnum? RuleErrorAction { get; set; }

        /// <summary>
        /// The constructor sets this to Header rather than leaving it null.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleSenderAddressLocationEnum? SenderAddressLocation { get; set; }
        #endregion

        #region Rule Conditions

        #region CommonConditions
        /// <summary>
        /// The constructor starts this as an empty list. AnyCondition reads its Count with no null
        /// check, so it must stay non-null whenever that method runs.
        /// </summary>
        [DataMember]
        public List<ExchangeAccount> ApplyIfFrom { get; set; }

        /// <summary>
        /// AnyCondition counts a non-null scope as a condition on its own, even when ApplyIfFrom is
        /// empty.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleFromScopeEnum? ApplyIfFromScope { get; set; }

        [DataMember]
        public List<ExchangeAccount> ApplyIfFromMemberOf { get; set; }

        /// <summary>
        /// String conditions count as set only when they hold a non-whitespace character.
        /// AnyCondition uses String.IsNullOrWhiteSpace, so null, "" and "   " are all unset.
        /// </summary>
        [DataMember]
        public string ApplyIfFromAddressContainsWords { get; set; }

        [DataMember]
        public string ApplyIfFromAddressMatchesPatterns { get; set; }

        /// <summary>
        /// AnyCondition null-checks this list before reading Count, so either null or an empty list
        /// leaves this condition unset.
        /// </summary>
        [DataMember]
        public List<ExchangeTransportRulePropertyParameter> ApplyIfSenderADAttributeContainsWords { get; set; }

        [DataMember]
        public List<ExchangeTransportRulePropertyParameter> ApplyIfSenderADAttributeMatchesPatterns { get; set; }

        /// <summary>
        /// A plain bool, so only true counts as a condition. The constructor sets it to false.
        /// </summary>
        [DataMember]
        public bool ApplyIfHasSenderOverride { get; set; }

        [DataMember]
        public string ApplyIfSenderIpRanges { get; set; }

        [DataMember]
        public string ApplyIfSenderDomainIs { get; set; }

        /// <summary>
        /// The constructor gives an empty list, and AnyCondition reads Count directly, so this must
        /// not be null when AnyCondition runs.
        /// </summary>
        [DataMember]
        public List<ExchangeAccount> ApplyIfSentTo { get; set; }

        [DataMember]
        public ExchangeTransportRuleSentToScopeEnum? ApplyIfSentToScope { get; set; }

        [DataMember]
        public List<ExchangeAccount> ApplyIfSentToMemberOf { get; set; }

        [DataMember]
        public string ApplyIfRecipientAddressContainsWords { get; set; }

        [DataMember]
        public string ApplyIfRecipientAddressMatchesPatterns { get; set; }

        /// <summary>
        /// Any non-null value counts as a condition in AnyCondition, whichever enum member it is.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleSenderRecipientSupervisionListEnum? ApplyIfRecipientInSenderList { get; set; }

        [DataMember]
        public List<ExchangeTransportRulePropertyParameter> ApplyIfRecipientADAttributeContainsWords { get; set; }

        [DataMember]
        public List<ExchangeTransportRulePropertyParameter> ApplyIfRecipientADAttributeMatchesPatterns { get; set; }

        [DataMember]
        public string ApplyIfRecipientDomainIs { get; set; }

        [DataMember]
        public string ApplyIfSubjectContainsWords { get; set; }

        [DataMember]
        public string ApplyIfSubjectMatchesPatterns { get; set; }

        [DataMember]
        public string ApplyIfSubjectOrBodyContainsWords { get; set; }

        [DataMember]
        public string ApplyIfSubjectOrBodyMatchesPatterns { get; set; }

        [DataMember]
        public string ApplyIfAnyOfRecipientAddressContainsWords { get; set; }

        [DataMember]
        public string ApplyIfAnyOfRecipientAddressMatchesPatterns { get; set; }

        /// <summary>
        /// AnyCondition null-checks this list too, so null and empty are treated alike.
        /// </summary>
        [DataMember]
        public List<ExchangeTransportSensitiveInfoParameter> ApplyIfMessageContainsDataClassifications { get; set; }

        /// <summary>
        /// The six To/Cc header lists start empty. Each one counts on its own when it has at least
        /// one account, and each is read without a null check.
        /// </summary>
        [DataMember]
        public List<ExchangeAccount> ApplyIfAnyOfToHeader { get; set; }

        [DataMember]
        public List<ExchangeAccount> ApplyIfAnyOfToHeaderMemberOf { get; set; }

        [DataMember]
        public List<ExchangeAccount> ApplyIfAnyOfCcHeader { get; set; }
       
        [DataMember]
        public List<ExchangeAccount> ApplyIfAnyOfCcHeaderMemberOf { get; set; }
     
        [DataMember]
        public List<ExchangeAccount> ApplyIfAnyOfToCcHeader { get; set; }

        [DataMember]
        public List<ExchangeAccount> ApplyIfAnyOfToCcHeaderMemberOf { get; set; }

        /// <summary>
        /// Any non-null value counts as set, including 0. AnyCondition never compares the size
        /// against anything.
        /// </summary>
        [DataMember]
        public long? ApplyIfMessageSizeOver { get; set; }

        [DataMember]
        public string ApplyIfContentCharacterSetContainsWords { get; set; }

        [DataMember]
        public ExchangeTransportRuleSenderManagementRelationshipEnum? ApplyIfSenderManagementRelationship { get; set; }

        /// <summary>
        /// Counts only together with ApplyIfBetweenMemberOf2. For example, if MemberOf1 holds one
        /// account and MemberOf2 is empty, the &amp;&amp; in AnyCondition gives false and this pair
        /// adds nothing.
        /// </summary>
        [DataMember]
        public List<ExchangeAccount> ApplyIfBetweenMemberOf1 { get; set; }

        [DataMember]
        public List<ExchangeAccount> ApplyIfBetweenMemberOf2 { get; set; }

        /// <summary>
        /// Counts only when ApplyIfManagerAddresses also holds at least one account; a non-null
        /// value alone does not make AnyCondition true.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleManagerForEvaluatedUserEnum? ApplyIfManagerForEvaluatedUser { get; set; }

        [DataMember]
        public List<ExchangeAccount> ApplyIfManagerAddresses { get; set; }

        /// <summary>
        /// Counts only when ApplyIfADComparisonOperator is also non-null; AnyCondition joins the
        /// two with &amp;&amp;.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleADComparisonAttributeEnum? ApplyIfADComparisonAttribute { get; set; }

        [DataMember]
        public ExchangeTransportRuleADComparisonOperatorEnum? ApplyIfADComparisonOperator { get; set; }

        [DataMember]
        public ExchangeTransportRuleMessageTypeMatchesEnum? ApplyIfMessageTypeMatches { get; set; }

        /// <summary>
        /// A non-blank classification counts alone. The separate ApplyIfHasNoClassification flag
        /// counts alone when true.
        /// </summary>
        [DataMember]
        public string ApplyIfHasClassification { get; set; }

        [DataMember]
        public bool ApplyIfHasNoClassification { get; set; }

        /// <summary>
        /// Any non-null value counts, including 0 or negative numbers. No range check is made here.
        /// </summary>
        [DataMember]
        public int? ApplyIfSCLOver { get; set; }

        [DataMember]
        public ExchangeTransportRuleWithImportanceEnum? ApplyIfWithImportance { get; set; }

        /// <summary>
        /// Pairs with ApplyIfHeaderContainsWords: both must be non-blank before AnyCondition counts
        /// the header condition. A header name with no words is ignored.
        /// </summary>
        [DataMember]
        public string ApplyIfHeaderContainsMessageHeader { get; set; }

        [DataMember]
        public string ApplyIfHeaderContainsWords { get; set; }

        /// <summary>
        /// Pairs with ApplyIfHeaderMatchesPatterns under the same rule as the header-contains pair.
        /// </summary>
        [DataMember]
        public string ApplyIfHeaderMatchesMessageHeader { get; set; }

        [DataMember]
        public string ApplyIfHeaderMatchesPatterns { get; set; }

        #endregion

        #region AttachmentConditions
        /// <summary>
        /// Attachment conditions are checked inside AnyCondition together with the common
        /// conditions; no method checks them on their own.
        /// </summary>
        [DataMember]
        public string ApplyIfAttachmentContainsWords { get; set; }

        [DataMember]
        public string ApplyIfAttachmentMatchesPatterns { get; set; }

        [DataMember]
        public bool ApplyIfAttachmentIsUnsupported { get; set; }

        [DataMember]
        public string ApplyIfAttachmentNameMatchesPatterns { get; set; }

        [DataMember]
        public string ApplyIfAttachmentExtensionMatchesWords { get; set; }

        /// <summary>
        /// Nullable like the message size: any value, including 0, counts as set.
        /// </summary>
        [DataMember]
        public long? ApplyIfAttachmentSizeOver { get; set; }

        [DataMember]
        public bool ApplyIfAttachmentProcessingLimitExceeded { get; set; }

        [DataMember]
        public bool ApplyIfAttachmentHasExecutableContent { get; set; }

        [DataMember]
        public bool ApplyIfAttachmentIsPasswordProtected { get; set; }

        /// <summary>
        /// AnyCondition null-checks this list before reading Count.
        /// </summary>
        [DataMember]
        public List<ExchangeTransportRulePropertyParameter> ApplyIfAttachmentPropertyContainsWords { get; set; }
        #endregion
        #endregion

        #region Rule Exceptions

        #region CommonExceptions
        /// <summary>
        /// Every ExceptIf member mirrors the ApplyIf member of the same suffix and type.
        /// AnyExceptCondition checks them with the same null handling and the same &amp;&amp;
        /// pairings as AnyCondition.
        /// </summary>
        [DataMember]
        public List<ExchangeAccount> ExceptIfFrom { get; set; }

        /// <summary>
        /// A non-null scope counts as an exception on its own in AnyExceptCondition.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleFromScopeEnum? ExceptIfFromScope { get; set; }

        [DataMember]
        public List<ExchangeAccount> ExceptIfFromMemberOf { get; set; }

        [DataMember]
        public string ExceptIfFromAddressContainsWords { get; set; }

        [DataMember]
        public string ExceptIfFromAddressMatchesPatterns { get; set; }

        /// <summary>
        /// AnyExceptCondition null-checks this list; the From and SentTo lists are read without
        /// one.
        /// </summary>
        [DataMember]
        public List<ExchangeTransportRulePropertyParameter> ExceptIfSenderADAttributeContainsWords { get; set; }

        [DataMember]
        public List<ExchangeTransportRulePropertyParameter> ExceptIfSenderADAttributeMatchesPatterns { get; set; }

        [DataMember]
        public bool ExceptIfHasSenderOverride { get; set; }

        [DataMember]
        public string ExceptIfSenderIpRanges { get; set; }

        [DataMember]
        public string ExceptIfSenderDomainIs { get; set; }

        [DataMember]
        public List<ExchangeAccount> ExceptIfSentTo { get; set; }

        [DataMember]
        public ExchangeTransportRuleSentToScopeEnum? ExceptIfSentToScope { get; set; }

        [DataMember]
        public List<ExchangeAccount> ExceptIfSentToMemberOf { get; set; }

        [DataMember]
        public string ExceptIfRecipientAddressContainsWords { get; set; }

        [DataMember]
        public string ExceptIfRecipientAddressMatchesPatterns { get; set; }

        [DataMember]
        public ExchangeTransportRuleSenderRecipientSupervisionListEnum? ExceptIfRecipientInSenderList { get; set; }

        [DataMember]
        public List<ExchangeTransportRulePropertyParameter> ExceptIfRecipientADAttributeContainsWords { get; set; }

        [DataMember]
        public List<ExchangeTransportRulePropertyParameter> ExceptIfRecipientADAttributeMatchesPatterns { get; set; }

        [DataMember]
        public string ExceptIfRecipientDomainIs { get; set; }

        [DataMember]
        public string ExceptIfSubjectContainsWords { get; set; }

        [DataMember]
        public string ExceptIfSubjectMatchesPatterns { get; set; }

        [DataMember]
        public string ExceptIfSubjectOrBodyContainsWords { get; set; }

        [DataMember]
        public string ExceptIfSubjectOrBodyMatchesPatterns { get; set; }

        [DataMember]
        public string ExceptIfAnyOfRecipientAddressContainsWords { get; set; }

        [DataMember]
        public string ExceptIfAnyOfRecipientAddressMatchesPatterns { get; set; }

        [DataMember]
        public List<ExchangeTransportSensitiveInfoParameter> ExceptIfMessageContainsDataClassifications { get; set; }

        [DataMember]
        public List<ExchangeAccount> ExceptIfAnyOfToHeader { get; set; }

        [DataMember]
        public List<ExchangeAccount> ExceptIfAnyOfToHeaderMemberOf { get; set; }

        [DataMember]
        public List<ExchangeAccount> ExceptIfAnyOfCcHeader { get; set; }

        [DataMember]
        public List<ExchangeAccount> ExceptIfAnyOfCcHeaderMemberOf { get; set; }
        [DataMember]
        public List<ExchangeAccount> ExceptIfAnyOfToCcHeader { get; set; }

        [DataMember]
        public List<ExchangeAccount> ExceptIfAnyOfToCcHeaderMemberOf { get; set; }

        /// <summary>
        /// Any value, including 0, counts as a set exception.
        /// </summary>
        [DataMember]
        public long? ExceptIfMessageSizeOver { get; set; }

        [DataMember]
        public string ExceptIfContentCharacterSetContainsWords { get; set; }

        [DataMember]
        public ExchangeTransportRuleSenderManagementRelationshipEnum? ExceptIfSenderManagementRelationship { get; set; }

        /// <summary>
        /// Counts only together with a non-empty ExceptIfBetweenMemberOf2.
        /// </summary>
        [DataMember]
        public List<ExchangeAccount> ExceptIfBetweenMemberOf1 { get; set; }

        [DataMember]
        public List<ExchangeAccount> ExceptIfBetweenMemberOf2 { get; set; }

        /// <summary>
        /// Counts only when ExceptIfManagerAddresses is also non-empty.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleManagerForEvaluatedUserEnum? ExceptIfManagerForEvaluatedUser { get; set; }

        [DataMember]
        public List<ExchangeAccount> ExceptIfManagerAddresses { get; set; }

        /// <summary>
        /// Counts only together with a non-null ExceptIfADComparisonOperator.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleADComparisonAttributeEnum? ExceptIfADComparisonAttribute { get; set; }

        [DataMember]
        public ExchangeTransportRuleADComparisonOperatorEnum? ExceptIfADComparisonOperator { get; set; }

        [DataMember]
        public ExchangeTransportRuleMessageTypeMatchesEnum? ExceptIfMessageTypeMatches { get; set; }

        [DataMember]
        public string ExceptIfHasClassification { get; set; }

        [DataMember]
        public bool ExceptIfHasNoClassification { get; set; }

        [DataMember]
        public int? ExceptIfSCLOver { get; set; }

        [DataMember]
        public ExchangeTransportRuleWithImportanceEnum? ExceptIfWithImportance { get; set; }

        /// <summary>
        /// Pairs with ExceptIfHeaderContainsWords: both must be non-blank before AnyExceptCondition
        /// counts this pair.
        /// </summary>
        [DataMember]
        public string ExceptIfHeaderContainsMessageHeader { get; set; }

        [DataMember]
        public string ExceptIfHeaderContainsWords { get; set; }

        /// <summary>
        /// Pairs with ExceptIfHeaderMatchesPatterns under the same both-non-blank rule.
        /// </summary>
        [DataMember]
        public string ExceptIfHeaderMatchesMessageHeader { get; set; }

        [DataMember]
        public string ExceptIfHeaderMatchesPatterns { get; set; }
        #endregion

        #region AttachmentExceptions
        /// <summary>
        /// Attachment exceptions are folded into AnyExceptCondition alongside the common
        /// exceptions.
        /// </summary>
        [DataMember]
        public string ExceptIfAttachmentContainsWords { get; set; }

        [DataMember]
        public string ExceptIfAttachmentMatchesPatterns { get; set; }

        [DataMember]
        public bool ExceptIfAttachmentIsUnsupported { get; set; }

        [DataMember]
        public string ExceptIfAttachmentNameMatchesPatterns { get; set; }

        [DataMember]
        public string ExceptIfAttachmentExtensionMatchesWords { get; set; }

        [DataMember]
        public long? ExceptIfAttachmentSizeOver { get; set; }

        [DataMember]
        public bool ExceptIfAttachmentProcessingLimitExceeded { get; set; }

        [DataMember]
        public bool ExceptIfAttachmentHasExecutableContent { get; set; }

        [DataMember]
        public bool ExceptIfAttachmentIsPasswordProtected { get; set; }

        [DataMember]
        public List<ExchangeTransportRulePropertyParameter> ExceptIfAttachmentPropertyContainsWords { get; set; }
        #endregion
        #endregion

        #region Rule Actions

        /// <summary>
        /// Starts as an empty list and is read in AnyAction without a null check.
        /// </summary>
        [DataMember]
        public List<ExchangeAccount> ActionModerateMessageByUser { get; set; }

        /// <summary>
        /// A bool; AnyAction counts it only when true, independent of ActionModerateMessageByUser.
        /// </summary>
        [DataMember]
        public bool ActionModerateMessageByManager { get; set; }

        [DataMember]
        public List<ExchangeAccount> ActionRedirectMessageTo { get; set; }

        /// <summary>
        /// The reason text and the enhanced status code each count as an action on their own in
        /// AnyAction. Neither requires the other.
        /// </summary>
        [DataMember]
        public string ActionRejectMessageReasonText { get; set; }

        [DataMember]
        public string ActionRejectMessageEnhancedStatusCode { get; set; }

        [DataMember]
        public bool ActionDeleteMessage { get; set; }

        [DataMember]
        public List<ExchangeAccount> ActionBlindCopyTo { get; set; }

        [DataMember]
        public List<ExchangeAccount> ActionAddToRecipients { get; set; }

        [DataMember]
        public List<ExchangeAccount> ActionCopyTo { get; set; }

        /// <summary>
        /// Any non-null value counts as an action.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleAddManagerAsRecipientTypeEnum? ActionAddManagerAsRecipientType {get; set;}

        [DataMember]
        public string ActionRemoveHeader { get; set; }

        /// <summary>
        /// Pairs with ActionSetHeaderValue. AnyAction counts the set-header action only when both
        /// are non-blank; a name with a whitespace value adds nothing.
        /// </summary>
        [DataMember]
        public string ActionSetHeaderName { get; set; }

        [DataMember]
        public string ActionSetHeaderValue { get; set; }

        [DataMember]
        public string ActionApplyClassification { get; set; }

        /// <summary>
        /// Any non-null value counts, including 0.
        /// </summary>
        [DataMember]
        public int? ActionSetSCL { get; set; }

        [DataMember]
        public string ActionApplyRightsProtectionTemplate { get; set; }

        [DataMember]
        public bool ActionRouteMessageOutboundRequireTls { get; set; }

        [DataMember]
        public string ActionPrependSubjectPrefix { get; set; }

        /// <summary>
        /// The disclaimer action counts only when the location, the fallback action and
        /// ActionHtmlDisclaimerText are all set. Any one missing drops the whole disclaimer from
        /// AnyAction.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleDisclaimerLocationEnum? ActionHtmlDisclaimerLocation { get; set; }

        [DataMember]
        public ExchangeTransportRuleDisclaimerFallbackActionEnum? ActionHtmlDisclaimerFallbackAction { get; set; }

        [DataMember]
        public string ActionHtmlDisclaimerText { get; set; }

        /// <summary>
        /// Any non-null value counts as an action on its own.
        /// </summary>
        [DataMember]
        public ExchangeTransportRuleNotifySenderEnum? ActionNotifySender { get; set; }

        /// <summary>
        /// A single account rather than a list, null by default. AnyAction counts it only when
        /// ActionIncidentReportContent is non-null and non-empty.
        /// </summary>
        [DataMember]
        public ExchangeAccount ActionGenerateIncidentReport { get; set; }

        /// <summary>
        /// The constructor does not create this list, so it is null on a new rule. AnyAction
        /// null-checks it before reading Count.
        /// </summary>
        [DataMember]
        public List<string> ActionIncidentReportContent { get; set; }

        /// <summary>
        /// A non-blank string counts as an action on its own.
        /// </summary>
        [DataMember]
        public string ActionGenerateNotification { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Sets up a rule with no conditions, exceptions or actions. On a fresh instance
        /// AnyCondition, AnyExceptCondition and AnyAction all return false, while Mode,
        /// RuleErrorAction and SenderAddressLocation get non-null defaults.
        /// </summary>
        public ExchangeTransportRule()
        {
            // Most ExchangeAccount lists are created empty here because the Any* methods call
            // .Count on them with no null check. Replacing one with null before calling those
            // methods would throw a NullReferenceException.
            ApplyIfFrom = new List<ExchangeAccount>();
            ApplyIfFromMemberOf = new List<ExchangeAccount>();
            ApplyIfSentTo = new List<ExchangeAccount>();
            ApplyIfSentToMemberOf = new List<ExchangeAccount>();
            // These false assignments match the default value of bool. Removing them changes
            // nothing.
            ApplyIfHasSenderOverride = false;
            ApplyIfAttachmentIsUnsupported = false;
            ApplyIfAttachmentProcessingLimitExceeded = false;
            ApplyIfAttachmentHasExecutableContent = false;
            ApplyIfAttachmentIsPasswordProtected = false;
            ApplyIfAnyOfToHeader = new List<ExchangeAccount>();
            ApplyIfAnyOfToHeaderMemberOf = new List<ExchangeAccount>();
            ApplyIfAnyOfCcHeader = new List<ExchangeAccount>();
            ApplyIfAnyOfCcHeaderMemberOf = new List<ExchangeAccount>();
            ApplyIfAnyOfToCcHeader = new List<ExchangeAccount>();
            ApplyIfAnyOfToCcHeaderMemberOf = new List<ExchangeAccount>();
            ApplyIfBetweenMemberOf1 = new List<ExchangeAccount>();
            ApplyIfBetweenMemberOf2 = new List<ExchangeAccount>();
            ApplyIfManagerAddresses = new List<ExchangeAccount>();
            ApplyIfHasNoClassification = false;
            // These parameter lists are also created empty, although the Any* methods null-check
            // them anyway.
            ApplyIfSenderADAttributeContainsWords = new List<ExchangeTransportRulePropertyParameter>();
            ApplyIfSenderADAttributeMatchesPatterns = new List<ExchangeTransportRulePropertyParameter>();
            ApplyIfRecipientADAttributeContainsWords = new List<ExchangeTransportRulePropertyParameter>();
            ApplyIfRecipientADAttributeMatchesPatterns = new List<ExchangeTransportRulePropertyParameter>();
            ApplyIfAttachmentPropertyContainsWords = new List<ExchangeTransportRulePropertyParameter>();
            ApplyIfMessageContainsDataClassifications = new List<ExchangeTransportSensitiveInfoParameter>();
            // The exception lists are set up the same way as the condition lists, for the same
            // reason.
            ExceptIfFrom = new List<ExchangeAccount>();
            ExceptIfFromMemberOf = new List<ExchangeAccount>();
            ExceptIfSentTo = new List<ExchangeAccount>();
            ExceptIfSentToMemberOf = new List<ExchangeAccount>();
            ExceptIfHasSenderOverride = false;
            ExceptIfAttachmentIsUnsupported = false;
            ExceptIfAttachmentProcessingLimitExceeded = false;
            ExceptIfAttachmentHasExecutableContent = false;
            ExceptIfAttachmentIsPasswordProtected = false;
            ExceptIfAnyOfToHeader = new List<ExchangeAccount>();
            ExceptIfAnyOfToHeaderMemberOf = new List<ExchangeAccount>();
            ExceptIfAnyOfCcHeader = new List<ExchangeAccount>();
            ExceptIfAnyOfCcHeaderMemberOf = new List<ExchangeAccount>();
            ExceptIfAnyOfToCcHeader = new List<ExchangeAccount>();
            ExceptIfAnyOfToCcHeaderMemberOf = new List<ExchangeAccount>();
            ExceptIfBetweenMemberOf1 = new List<ExchangeAccount>();
            ExceptIfBetweenMemberOf2 = new List<ExchangeAccount>();
            ExceptIfManagerAddresses = new List<ExchangeAccount>();
            ExceptIfHasNoClassification = false;
            ExceptIfSenderADAttributeContainsWords = new List<ExchangeTransportRulePropertyParameter>();
            ExceptIfSenderADAttributeMatchesPatterns = new List<ExchangeTransportRulePropertyParameter>();
            ExceptIfRecipientADAttributeContainsWords = new List<ExchangeTransportRulePropertyParameter>();
            ExceptIfRecipientADAttributeMatchesPatterns = new List<ExchangeTransportRulePropertyParameter>();
            ExceptIfAttachmentPropertyContainsWords = new List<ExchangeTransportRulePropertyParameter>();
            ExceptIfMessageContainsDataClassifications = new List<ExchangeTransportSensitiveInfoParameter>();
            // Only five action lists are created here; ActionIncidentReportContent is left null.
            ActionModerateMessageByUser = new List<ExchangeAccount>();
            ActionRedirectMessageTo = new List<ExchangeAccount>();
            ActionBlindCopyTo = new List<ExchangeAccount>();
            ActionAddToRecipients = new List<ExchangeAccount>();
            ActionCopyTo = new List<ExchangeAccount>();
            // Setting this to null, together with the null dates and audit severity below, matches
            // the reference and nullable defaults.
            ActionGenerateIncidentReport = null;
            SetAuditSeverity = null;
            // These three are the only general settings given non-null defaults, so a new rule
            // starts with Mode Enforce, RuleErrorAction Ignore and SenderAddressLocation Header.
            Mode = ExchangeTransportRuleModeEnum.Enforce;
            ActivationDate = null;
            ExpiryDate = null;
            StopRuleProcessing = false;
            RuleErrorAction = ExchangeTransportRuleErrorActionModeEnum.Ignore;
            SenderAddressLocation = ExchangeTransportRuleSenderAddressLocationEnum.Header;
        }

        #endregion
        /// <summary>
        /// Reports whether the rule carries at least one action. The test ORs one test per action
        /// and stops at the first that holds.
        /// </summary>
        public bool AnyAction()
        {
            // Because && binds tighter than ||, the disclaimer triple and the incident-report
            // triple each form one term. For example, location and fallback set but text blank
            // makes that term false. The set-header test uses De Morgan: !(name blank || value
            // blank) means both are non-blank. So name "X-Tag" with value " " gives !(false ||
            // true) = false.
            if (ActionModerateMessageByUser.Count > 0 ||
                ActionModerateMessageByManager ||
                ActionRedirectMessageTo.Count > 0 ||
                !String.IsNullOrWhiteSpace(ActionRejectMessageReasonText) ||
                !String.IsNullOrWhiteSpace(ActionRejectMessageEnhancedStatusCode) ||
                ActionDeleteMessage ||
                ActionBlindCopyTo.Count > 0 ||
                ActionAddToRecipients.Count > 0 ||
                ActionCopyTo.Count > 0 ||
                ActionAddManagerAsRecipientType != null ||
                !String.IsNullOrWhiteSpace(ActionRemoveHeader) ||
                !(String.IsNullOrWhiteSpace(ActionSetHeaderName) || String.IsNullOrWhiteSpace(ActionSetHeaderValue)) ||
                !String.IsNullOrWhiteSpace(ActionApplyClassification) ||
                ActionSetSCL != null ||
                !String.IsNullOrWhiteSpace(ActionApplyRightsProtectionTemplate) ||
                ActionRouteMessageOutboundRequireTls ||
                !String.IsNullOrWhiteSpace(ActionPrependSubjectPrefix) ||
                ActionHtmlDisclaimerLocation != null &&
                ActionHtmlDisclaimerFallbackAction != null &&
                ! String.IsNullOrWhiteSpace(ActionHtmlDisclaimerText) ||
                ActionNotifySender != null ||
                ActionGenerateIncidentReport != null &&
                ActionIncidentReportContent != null &&
                ActionIncidentReportContent.Count > 0 ||
                !String.IsNullOrWhiteSpace(ActionGenerateNotification)
                )
                return true;
            // Reached only when every action test is false, for example on a freshly constructed
            // rule.
            return false;
        }
        /// <summary>
        /// Reports whether the rule carries at least one ApplyIf condition, counting common and
        /// attachment conditions alike.
        /// </summary>
        public bool AnyCondition()
        {
            // && binds tighter than ||, so the pairs BetweenMemberOf1/2,
            // ManagerForEvaluatedUser/ManagerAddresses, ADComparisonAttribute/Operator and the two
            // header name/value pairs each count only when both halves are set. For example, only
            // ApplyIfADComparisonAttribute set gives false for that term. Only ApplyIfSCLOver = 0
            // set gives true, because that test checks only for null.
            if (ApplyIfFrom.Count > 0 ||
                ApplyIfFromScope != null ||
                ApplyIfFromMemberOf.Count > 0 ||
                !String.IsNullOrWhiteSpace(ApplyIfFromAddressContainsWords) ||
                !String.IsNullOrWhiteSpace(ApplyIfFromAddressMatchesPatterns) ||
                ApplyIfSenderADAttributeContainsWords != null && ApplyIfSenderADAttributeContainsWords.Count > 0 ||
                ApplyIfSenderADAttributeMatchesPatterns != null && ApplyIfSenderADAttributeMatchesPatterns.Count > 0 ||
                ApplyIfHasSenderOverride ||
                !String.IsNullOrWhiteSpace(ApplyIfSenderIpRanges) ||
                !String.IsNullOrWhiteSpace(ApplyIfSenderDomainIs) ||
                ApplyIfSentTo.Count > 0 ||
                ApplyIfSentToScope != null ||
                ApplyIfSentToMemberOf.Count > 0 ||
                !String.IsNullOrWhiteSpace(ApplyIfRecipientAddressContainsWords) ||
                !String.IsNullOrWhiteSpace(ApplyIfRecipientAddressMatchesPatterns) ||
                ApplyIfRecipientInSenderList != null ||
                ApplyIfRecipientADAttributeContainsWords != null && ApplyIfRecipientADAttributeContainsWords.Count > 0 ||
                ApplyIfRecipientADAttributeMatchesPatterns != null && ApplyIfRecipientADAttributeMatchesPatterns.Count > 0 ||
                !String.IsNullOrWhiteSpace(ApplyIfRecipientDomainIs) ||
                !String.IsNullOrWhiteSpace(ApplyIfSubjectContainsWords) ||
                !String.IsNullOrWhiteSpace(ApplyIfSubjectMatchesPatterns) ||
                !String.IsNullOrWhiteSpace(ApplyIfSubjectOrBodyContainsWords) ||
                !String.IsNullOrWhiteSpace(ApplyIfSubjectOrBodyMatchesPatterns) ||
                !String.IsNullOrWhiteSpace(ApplyIfAttachmentContainsWords) ||
                !String.IsNullOrWhiteSpace(ApplyIfAttachmentMatchesPatterns) ||
                ApplyIfAttachmentIsUnsupported ||
                !String.IsNullOrWhiteSpace(ApplyIfAttachmentNameMatchesPatterns) ||
                !String.IsNullOrWhiteSpace(ApplyIfAttachmentExtensionMatchesWords) ||
                ApplyIfAttachmentSizeOver != null ||
                ApplyIfAttachmentProcessingLimitExceeded ||
                ApplyIfAttachmentHasExecutableContent ||
                ApplyIfAttachmentIsPasswordProtected ||
                ApplyIfAttachmentPropertyContainsWords != null && ApplyIfAttachmentPropertyContainsWords.Count > 0 ||
                !String.IsNullOrWhiteSpace(ApplyIfAnyOfRecipientAddressContainsWords) ||
                !String.IsNullOrWhiteSpace(ApplyIfAnyOfRecipientAddressMatchesPatterns) ||
                ApplyIfMessageContainsDataClassifications != null && ApplyIfMessageContainsDataClassifications.Count > 0 ||
                ApplyIfAnyOfToHeader.Count > 0 ||
                ApplyIfAnyOfToHeaderMemberOf.Count > 0 ||
                ApplyIfAnyOfCcHeader.Count > 0 ||
                ApplyIfAnyOfCcHeaderMemberOf.Count > 0 ||
                ApplyIfAnyOfToCcHeader.Count > 0 ||
                ApplyIfAnyOfToCcHeaderMemberOf.Count > 0 ||
                ApplyIfMessageSizeOver != null ||
                !String.IsNullOrWhiteSpace(ApplyIfContentCharacterSetContainsWords) ||
                ApplyIfSenderManagementRelationship != null ||
                ApplyIfBetweenMemberOf1.Count > 0 &&
                ApplyIfBetweenMemberOf2.Count > 0 ||
                ApplyIfManagerForEvaluatedUser != null &&
                ApplyIfManagerAddresses.Count > 0 ||
                ApplyIfADComparisonAttribute != null &&
                ApplyIfADComparisonOperator != null ||
                ApplyIfMessageTypeMatches != null ||
                !String.IsNullOrWhiteSpace(ApplyIfHasClassification) ||
                ApplyIfHasNoClassification ||
                ApplyIfSCLOver != null ||
                ApplyIfWithImportance != null ||
                !String.IsNullOrWhiteSpace(ApplyIfHeaderContainsMessageHeader) &&
                !String.IsNullOrWhiteSpace(ApplyIfHeaderContainsWords) ||
                !String.IsNullOrWhiteSpace(ApplyIfHeaderMatchesMessageHeader) &&
                !String.IsNullOrWhiteSpace(ApplyIfHeaderMatchesPatterns)
                )
                return true;
            // Reached only when no condition term holds, which is the state the constructor
            // leaves.
            return false;
        }
        /// <summary>
        /// Same test as AnyCondition, applied to the ExceptIf members.
        /// </summary>
        public bool AnyExceptCondition()
        {
            // Follows AnyCondition term for term. The same && pairings group the between-member-of
            // lists, manager settings, AD comparison settings and header name/value pairs, and the
            // same lists are read without null checks.
            if (ExceptIfFrom.Count > 0 ||
                ExceptIfFromScope != null ||
                ExceptIfFromMemberOf.Count > 0 ||
                !String.IsNullOrWhiteSpace(ExceptIfFromAddressContainsWords) ||
                !String.IsNullOrWhiteSpace(ExceptIfFromAddressMatchesPatterns) ||
                ExceptIfSenderADAttributeContainsWords != null && ExceptIfSenderADAttributeContainsWords.Count > 0 ||
                ExceptIfSenderADAttributeMatchesPatterns != null && ExceptIfSenderADAttributeMatchesPatterns.Count > 0 ||
                ExceptIfHasSenderOverride ||
                !String.IsNullOrWhiteSpace(ExceptIfSenderIpRanges) ||
                !String.IsNullOrWhiteSpace(ExceptIfSenderDomainIs) ||
                ExceptIfSentTo.Count > 0 ||
                ExceptIfSentToScope != null ||
                ExceptIfSentToMemberOf.Count > 0 ||
                !String.IsNullOrWhiteSpace(ExceptIfRecipientAddressContainsWords) ||
                !String.IsNullOrWhiteSpace(ExceptIfRecipientAddressMatchesPatterns) ||
                ExceptIfRecipientInSenderList != null ||
                ExceptIfRecipientADAttributeContainsWords != null && ExceptIfRecipientADAttributeContainsWords.Count > 0 ||
                ExceptIfRecipientADAttributeMatchesPatterns != null && ExceptIfRecipientADAttributeMatchesPatterns.Count > 0 ||
                !String.IsNullOrWhiteSpace(ExceptIfRecipientDomainIs) ||
                !String.IsNullOrWhiteSpace(ExceptIfSubjectContainsWords) ||
                !String.IsNullOrWhiteSpace(ExceptIfSubjectMatchesPatterns) ||
                !String.IsNullOrWhiteSpace(ExceptIfSubjectOrBodyContainsWords) ||
                !String.IsNullOrWhiteSpace(ExceptIfSubjectOrBodyMatchesPatterns) ||
                !String.IsNullOrWhiteSpace(ExceptIfAttachmentContainsWords) ||
                !String.IsNullOrWhiteSpace(ExceptIfAttachmentMatchesPatterns) ||
                ExceptIfAttachmentIsUnsupported ||
                !String.IsNullOrWhiteSpace(ExceptIfAttachmentNameMatchesPatterns) ||
                !String.IsNullOrWhiteSpace(ExceptIfAttachmentExtensionMatchesWords) ||
                ExceptIfAttachmentSizeOver != null ||
                ExceptIfAttachmentProcessingLimitExceeded ||
                ExceptIfAttachmentHasExecutableContent ||
                ExceptIfAttachmentIsPasswordProtected ||
                ExceptIfAttachmentPropertyContainsWords != null && ExceptIfAttachmentPropertyContainsWords.Count > 0 ||
                !String.IsNullOrWhiteSpace(ExceptIfAnyOfRecipientAddressContainsWords) ||
                !String.IsNullOrWhiteSpace(ExceptIfAnyOfRecipientAddressMatchesPatterns) ||
                ExceptIfMessageContainsDataClassifications != null && ExceptIfMessageContainsDataClassifications.Count > 0 ||
                ExceptIfAnyOfToHeader.Count > 0 ||
                ExceptIfAnyOfToHeaderMemberOf.Count > 0 ||
                ExceptIfAnyOfCcHeader.Count > 0 ||
                ExceptIfAnyOfCcHeaderMemberOf.Count > 0 ||
                ExceptIfAnyOfToCcHeader.Count > 0 ||
                ExceptIfAnyOfToCcHeaderMemberOf.Count > 0 ||
                ExceptIfMessageSizeOver != null ||
                !String.IsNullOrWhiteSpace(ExceptIfContentCharacterSetContainsWords) ||
                ExceptIfSenderManagementRelationship != null ||
                ExceptIfBetweenMemberOf1.Count > 0 &&
                ExceptIfBetweenMemberOf2.Count > 0 ||
                ExceptIfManagerForEvaluatedUser != null &&
                ExceptIfManagerAddresses.Count > 0 ||
                ExceptIfADComparisonAttribute != null &&
                ExceptIfADComparisonOperator != null ||
                ExceptIfMessageTypeMatches != null ||
                !String.IsNullOrWhiteSpace(ExceptIfHasClassification) ||
                ExceptIfHasNoClassification ||
                ExceptIfSCLOver != null ||
                ExceptIfWithImportance != null ||
                !String.IsNullOrWhiteSpace(ExceptIfHeaderContainsMessageHeader) &&
                !String.IsNullOrWhiteSpace(ExceptIfHeaderContainsWords) ||
                !String.IsNullOrWhiteSpace(ExceptIfHeaderMatchesMessageHeader) &&
                !String.IsNullOrWhiteSpace(ExceptIfHeaderMatchesPatterns)
                )
                return true;
            // Reached only when every exception term is false.
            return false;
        }
    }
}
