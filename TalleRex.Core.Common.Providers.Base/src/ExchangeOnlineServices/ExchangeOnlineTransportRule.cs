/*
 * Holds one mail transport rule as a plain serializable object with four parts: identifying and
 * scheduling settings, an Apply If group of match conditions, a Perform the Following group of
 * actions, and an Except If group that mirrors the conditions. The only behaviour is three
 * read-only checks, AnyCondition, AnyAction and AnyExceptCondition, which each report whether
 * their group holds at least one usable entry. All three follow the same rules: a list counts only
 * when it has items, a string only when it is not null, empty or whitespace, a nullable value
 * whenever it is non-null, and a bool when true. Some members count only together with a partner.
 * None of the checks reads the identity, scheduling, mode or error settings, so a freshly
 * constructed rule answers false to all three.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
    /// <summary>
    /// Every collection property starts as an empty list except ActionIncidentReportContent, which
    /// starts null; ActionGenerateIncidentReport is a single account and also starts null.
    /// </summary>
    [System.Serializable]
    [Attributes.AutoDataContract]
    public class ExchangeOnlineTransportRule
    {
        /// <summary>
        /// Id, Identity, Name, Priority, Enabled and Comments are carried as data only; none of the
        /// three Any methods reads them, so changing them never alters those results.
        /// </summary>
        public Guid Id { get; set; }

        public string Identity { get; set; }

        public string Name { get; set; }

        public int Priority { get; set; }

        public bool Enabled { get; set; }



        public string Comments { get; set; }

        /// <summary>
        /// A null SetAuditSeverity leaves the severity unset; like the other top-level settings it
        /// plays no part in the Any checks.
        /// </summary>
        public ExchangeOnlineTransportRuleSetAuditSeverityEnum? SetAuditSeverity { get; set; }

        /// <summary>
        /// Mode starts at Enforce rather than null even though it is nullable; a caller can still
        /// assign null explicitly, and nothing in this class reacts to either value.
        /// </summary>
        public ExchangeOnlineTransportRuleModeEnum? Mode { get; set; } = ExchangeOnlineTransportRuleModeEnum.Enforce;

        /// <summary>
        /// ActivationDate and ExpiryDate are both optional, and nothing in this class compares or
        /// validates them.
        /// </summary>
        public DateTime? ActivationDate { get; set; }

        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Setting StopRuleProcessing to true does not make AnyAction return true, because that
        /// method never looks at it.
        /// </summary>
        public bool StopRuleProcessing { get; set; } = false;

        /// <summary>
        /// RuleErrorAction starts at Ignore rather than null, and like Mode it is not read by any
        /// check here.
        /// </summary>
        public ExchangeOnlineTransportRuleErrorActionModeEnum? RuleErrorAction { get; set; } = ExchangeOnlineTransportRuleErrorActionModeEnum.Ignore;
        #region Apply If
        /// <summary>
        /// SenderAddressLocation defaults to Header and sits inside the Apply If region, but
        /// AnyCondition never reads it, so its value alone never gives a rule a condition.
        /// </summary>
        public ExchangeOnlineTransportRuleSenderAddressLocationEnum? SenderAddressLocation { get; set; } = ExchangeOnlineTransportRuleSenderAddressLocationEnum.Header;


        #region 發件人
        /// <summary>
        /// Account lists such as ApplyIfFrom count toward AnyCondition as soon as they hold one
        /// item. AnyCondition reads their Count without a null check, so a null assigned here makes
        /// that method throw if it reaches this list.
        /// </summary>
        public List<ExchangeOnlineAccount> ApplyIfFrom { get; set; } = new List<ExchangeOnlineAccount>();

        /// <summary>
        /// A non-null ApplyIfFromScope counts as a condition on its own, even when ApplyIfFrom is
        /// empty.
        /// </summary>
        public ExchangeOnlineTransportRuleFromScopeEnum? ApplyIfFromScope { get; set; }

        public List<ExchangeOnlineAccount> ApplyIfFromMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

        /// <summary>
        /// Word and pattern properties are single strings. AnyCondition treats null, empty and
        /// whitespace-only text alike, so a value of three spaces is not a condition.
        /// </summary>
        public string ApplyIfFromAddressContainsWords { get; set; }

        public string ApplyIfFromAddressMatchesPatterns { get; set; }

        public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ApplyIfSenderInRecipientList { get; set; }

        /// <summary>
        /// Unlike the account lists, the AD attribute lists are null-checked before their Count is
        /// read in AnyCondition, so null and empty both mean no condition.
        /// </summary>
        public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfSenderADAttributeContainsWords { get; set; } = new List<ExchangeOnlineTransportRulePropertyParameter>();

        public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfSenderADAttributeMatchesPatterns { get; set; } = new List<ExchangeOnlineTransportRulePropertyParameter>();

        /// <summary>
        /// A bool condition counts only when true; the default of false means unset.
        /// </summary>
        public bool ApplyIfHasSenderOverride { get; set; } = false;

        public string ApplyIfSenderIpRanges { get; set; }

        public string ApplyIfSenderDomainIs { get; set; }
        #endregion

        #region 收件人

        public List<ExchangeOnlineAccount> ApplyIfSentTo { get; set; } = new List<ExchangeOnlineAccount>();

        public ExchangeOnlineTransportRuleSentToScopeEnum? ApplyIfSentToScope { get; set; }

        public List<ExchangeOnlineAccount> ApplyIfSentToMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

        public string ApplyIfRecipientAddressContainsWords { get; set; }

        public string ApplyIfRecipientAddressMatchesPatterns { get; set; }

        public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ApplyIfRecipientInSenderList { get; set; }

        public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfRecipientADAttributeContainsWords { get; set; } = new List<ExchangeOnlineTransportRulePropertyParameter>();

        public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfRecipientADAttributeMatchesPatterns { get; set; } = new List<ExchangeOnlineTransportRulePropertyParameter>();

        public string ApplyIfRecipientDomainIs { get; set; }

        #endregion

        #region 主旨或標題
        public string ApplyIfSubjectContainsWords { get; set; }

        public string ApplyIfSubjectMatchesPatterns { get; set; }

        public string ApplyIfSubjectOrBodyContainsWords { get; set; }

        public string ApplyIfSubjectOrBodyMatchesPatterns { get; set; }
        #endregion

        #region 附件
        public string ApplyIfAttachmentContainsWords { get; set; }

        public string ApplyIfAttachmentMatchesPatterns { get; set; }

        public bool ApplyIfAttachmentIsUnsupported { get; set; } = false;

        public string ApplyIfAttachmentNameMatchesPatterns { get; set; }

        public string ApplyIfAttachmentExtensionMatchesWords { get; set; }

        /// <summary>
        /// ApplyIfAttachmentSizeOver counts whenever it is non-null, so a size of 0 still registers
        /// as a condition; only null means unset.
        /// </summary>
        public long? ApplyIfAttachmentSizeOver { get; set; }

        public bool ApplyIfAttachmentProcessingLimitExceeded { get; set; } = false;

        public bool ApplyIfAttachmentHasExecutableContent { get; set; } = false;

        public bool ApplyIfAttachmentIsPasswordProtected { get; set; } = false;

        /// <summary>
        /// Also null-checked in AnyCondition, so null and an empty list behave the same.
        /// </summary>
        public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfAttachmentPropertyContainsWords { get; set; } = new List<ExchangeOnlineTransportRulePropertyParameter>();
        #endregion

        public string ApplyIfAnyOfRecipientAddressContainsWords { get; set; }

        public string ApplyIfAnyOfRecipientAddressMatchesPatterns { get; set; }


        #region 
        /// <summary>
        /// Null-checked before Count in AnyCondition; any single entry makes the rule count as
        /// having a condition.
        /// </summary>
        public List<ExchangeOnlineTransportSensitiveInfoParameter> ApplyIfMessageContainsDataClassifications { get; set; } = new List<ExchangeOnlineTransportSensitiveInfoParameter>();
        #endregion

        public List<ExchangeOnlineAccount> ApplyIfAnyOfToHeader { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ApplyIfAnyOfToHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ApplyIfAnyOfCcHeader { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ApplyIfAnyOfCcHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ApplyIfAnyOfToCcHeader { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ApplyIfAnyOfToCcHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

        /// <summary>
        /// Like the attachment size, any non-null value here, including 0, counts as a condition.
        /// </summary>
        public long? ApplyIfMessageSizeOver { get; set; }

        public string ApplyIfContentCharacterSetContainsWords { get; set; }


        #region 
        public ExchangeOnlineTransportRuleSenderManagementRelationshipEnum? ApplyIfSenderManagementRelationship { get; set; }
        #endregion

        /// <summary>
        /// ApplyIfBetweenMemberOf1 and ApplyIfBetweenMemberOf2 count only together. With two
        /// accounts in the first list and none in the second, that check in AnyCondition fails, and
        /// the rule has no condition unless another member is set.
        /// </summary>
        public List<ExchangeOnlineAccount> ApplyIfBetweenMemberOf1 { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ApplyIfBetweenMemberOf2 { get; set; } = new List<ExchangeOnlineAccount>();

        #region
        /// <summary>
        /// ApplyIfManagerForEvaluatedUser counts only together with ApplyIfManagerAddresses:
        /// AnyCondition needs this enum non-null and at least one manager address.
        /// </summary>
        public ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum? ApplyIfManagerForEvaluatedUser { get; set; }
        #endregion

        public List<ExchangeOnlineAccount> ApplyIfManagerAddresses { get; set; } = new List<ExchangeOnlineAccount>();

        #region
        /// <summary>
        /// ApplyIfADComparisonAttribute and ApplyIfADComparisonOperator count only as a pair;
        /// either one alone is ignored by AnyCondition.
        /// </summary>
        public ExchangeOnlineTransportRuleADComparisonAttributeEnum? ApplyIfADComparisonAttribute { get; set; }

        public ExchangeOnlineTransportRuleADComparisonOperatorEnum? ApplyIfADComparisonOperator { get; set; }
        #endregion

        #region
        public ExchangeOnlineTransportRuleMessageTypeMatchesEnum? ApplyIfMessageTypeMatches { get; set; }
        #endregion

        /// <summary>
        /// ApplyIfHasClassification and ApplyIfHasNoClassification are checked independently, and
        /// nothing here stops both from being set at once.
        /// </summary>
        public string ApplyIfHasClassification { get; set; }

        public bool ApplyIfHasNoClassification { get; set; } = false;

        /// <summary>
        /// Any non-null value, including 0, makes this a condition.
        /// </summary>
        public int? ApplyIfSCLOver { get; set; }

        #region
        public ExchangeOnlineTransportRuleWithImportanceEnum? ApplyIfWithImportance { get; set; }
        #endregion

        /// <summary>
        /// The header name here pairs with ApplyIfHeaderContainsWords; a name without words, or
        /// words without a name, is not a condition.
        /// </summary>
        public string ApplyIfHeaderContainsMessageHeader { get; set; }

        public string ApplyIfHeaderContainsWords { get; set; }

        /// <summary>
        /// This header name pairs with ApplyIfHeaderMatchesPatterns in the same way, and the two
        /// header pairs are checked separately.
        /// </summary>
        public string ApplyIfHeaderMatchesMessageHeader { get; set; }

        public string ApplyIfHeaderMatchesPatterns { get; set; }


        #endregion

        #region Perform the Following
        /// <summary>
        /// Action account lists count in AnyAction when they hold one item, and are read there
        /// without a null check.
        /// </summary>
        public List<ExchangeOnlineAccount> ActionModerateMessageByUser { get; set; } = new List<ExchangeOnlineAccount>();

        public bool ActionModerateMessageByManager { get; set; } = false;

        public List<ExchangeOnlineAccount> ActionRedirectMessageTo { get; set; } = new List<ExchangeOnlineAccount>();

        public bool ActionQuarantine { get; set; } = false;

        public string ActionRouteMessageOutboundConnector { get; set; }

        /// <summary>
        /// ActionRejectMessageReasonText and ActionRejectMessageEnhancedStatusCode are checked
        /// separately in AnyAction, so either one alone makes it return true.
        /// </summary>
        public string ActionRejectMessageReasonText { get; set; }

        public string ActionRejectMessageEnhancedStatusCode { get; set; }

        public bool ActionDeleteMessage { get; set; } = false;

        public List<ExchangeOnlineAccount> ActionBlindCopyTo { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ActionAddToRecipients { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ActionCopyTo { get; set; } = new List<ExchangeOnlineAccount>();

        public ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum? ActionAddManagerAsRecipientType { get; set; }

        public string ActionRemoveHeader { get; set; }

        /// <summary>
        /// ActionSetHeaderName and ActionSetHeaderValue count only together; a header name with a
        /// blank value is not an action for AnyAction.
        /// </summary>
        public string ActionSetHeaderName { get; set; }

        public string ActionSetHeaderValue { get; set; }

        public string ActionApplyClassification { get; set; }

        /// <summary>
        /// A value of 0 still counts as an action, because AnyAction only tests for null.
        /// </summary>
        public int? ActionSetSCL { get; set; }

        public string ActionApplyRightsProtectionTemplate { get; set; }

        public string ActionApplyRightsProtectionCustomizationTemplate { get; set; }

        public bool ActionRouteMessageOutboundRequireTls { get; set; } = false;

        /// <summary>
        /// ActionApplyOME, ActionRemoveOME and ActionRemoveOMEv2 are independent flags; each counts
        /// alone, and nothing here stops them from being set together.
        /// </summary>
        public bool ActionApplyOME { get; set; } = false;

        public bool ActionRemoveOME { get; set; } = false;

        public bool ActionRemoveOMEv2 { get; set; } = false;

        public string ActionPrependSubjectPrefix { get; set; }

        #region
        /// <summary>
        /// The HTML disclaimer counts as an action only when the location, the fallback action and
        /// a non-blank ActionHtmlDisclaimerText are all present.
        /// </summary>
        public ExchangeOnlineTransportRuleDisclaimerLocationEnum? ActionHtmlDisclaimerLocation { get; set; }

        public ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum? ActionHtmlDisclaimerFallbackAction { get; set; }
        #endregion

        public string ActionHtmlDisclaimerText { get; set; }

        #region
        /// <summary>
        /// Any non-null value counts as an action; the chosen enum value itself is not inspected.
        /// </summary>
        public ExchangeOnlineTransportRuleNotifySenderEnum? ActionNotifySender { get; set; }
        #endregion

        /// <summary>
        /// ActionGenerateIncidentReport and ActionIncidentReportContent count only together: a
        /// recipient account plus a non-null content list with at least one entry. The content list
        /// is the only action list that AnyAction null-checks.
        /// </summary>
        public ExchangeOnlineAccount ActionGenerateIncidentReport { get; set; } = null;

        public List<string> ActionIncidentReportContent { get; set; } = null;

        public string ActionGenerateNotification { get; set; }
        #endregion

        #region Except If
        #region 
        /// <summary>
        /// The Except If group mirrors Apply If member for member, with the same types, defaults
        /// and pairings, but has no counterpart to SenderAddressLocation.
        /// </summary>
        public List<ExchangeOnlineAccount> ExceptIfFrom { get; set; } = new List<ExchangeOnlineAccount>();

        public ExchangeOnlineTransportRuleFromScopeEnum? ExceptIfFromScope { get; set; }

        public List<ExchangeOnlineAccount> ExceptIfFromMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

        public string ExceptIfFromAddressContainsWords { get; set; }

        public string ExceptIfFromAddressMatchesPatterns { get; set; }

        #region
        public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ExceptIfSenderInRecipientList { get; set; }
        #endregion

        public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfSenderADAttributeContainsWords { get; set; } = new List<ExchangeOnlineTransportRulePropertyParameter>();

        public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfSenderADAttributeMatchesPatterns { get; set; } = new List<ExchangeOnlineTransportRulePropertyParameter>();

        public bool ExceptIfHasSenderOverride { get; set; } = false;

        public string ExceptIfSenderIpRanges { get; set; }

        public string ExceptIfSenderDomainIs { get; set; }
        #endregion

        #region
        public List<ExchangeOnlineAccount> ExceptIfSentTo { get; set; } = new List<ExchangeOnlineAccount>();

        public ExchangeOnlineTransportRuleSentToScopeEnum? ExceptIfSentToScope { get; set; }

        public List<ExchangeOnlineAccount> ExceptIfSentToMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

        public string ExceptIfRecipientAddressContainsWords { get; set; }

        public string ExceptIfRecipientAddressMatchesPatterns { get; set; }

        #region
        public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ExceptIfRecipientInSenderList { get; set; }
        #endregion

        public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfRecipientADAttributeContainsWords { get; set; } = new List<ExchangeOnlineTransportRulePropertyParameter>();

        public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfRecipientADAttributeMatchesPatterns { get; set; } = new List<ExchangeOnlineTransportRulePropertyParameter>();

        public string ExceptIfRecipientDomainIs { get; set; }
        #endregion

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
        /// As in Apply If, a size of 0 counts as set; only null means unset.
        /// </summary>
        public long? ExceptIfAttachmentSizeOver { get; set; }

        public bool ExceptIfAttachmentProcessingLimitExceeded { get; set; } = false;

        public bool ExceptIfAttachmentHasExecutableContent { get; set; } = false;

        public bool ExceptIfAttachmentIsPasswordProtected { get; set; } = false;

        public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfAttachmentPropertyContainsWords { get; set; } = new List<ExchangeOnlineTransportRulePropertyParameter>();

        public string ExceptIfAnyOfRecipientAddressContainsWords { get; set; }

        public string ExceptIfAnyOfRecipientAddressMatchesPatterns { get; set; }

        #region
        public List<ExchangeOnlineTransportSensitiveInfoParameter> ExceptIfMessageContainsDataClassifications { get; set; } = new List<ExchangeOnlineTransportSensitiveInfoParameter>();
        #endregion

        public List<ExchangeOnlineAccount> ExceptIfAnyOfToHeader { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ExceptIfAnyOfToHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ExceptIfAnyOfCcHeader { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ExceptIfAnyOfCcHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ExceptIfAnyOfToCcHeader { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ExceptIfAnyOfToCcHeaderMemberOf { get; set; } = new List<ExchangeOnlineAccount>();

        public long? ExceptIfMessageSizeOver { get; set; }

        public string ExceptIfContentCharacterSetContainsWords { get; set; }

        #region
        public ExchangeOnlineTransportRuleSenderManagementRelationshipEnum? ExceptIfSenderManagementRelationship { get; set; }
        #endregion

        /// <summary>
        /// ExceptIfBetweenMemberOf1 and ExceptIfBetweenMemberOf2 must both hold accounts for
        /// AnyExceptCondition to count them.
        /// </summary>
        public List<ExchangeOnlineAccount> ExceptIfBetweenMemberOf1 { get; set; } = new List<ExchangeOnlineAccount>();

        public List<ExchangeOnlineAccount> ExceptIfBetweenMemberOf2 { get; set; } = new List<ExchangeOnlineAccount>();

        #region
        /// <summary>
        /// Pairs with ExceptIfManagerAddresses, just as the Apply If manager members do.
        /// </summary>
        public ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum? ExceptIfManagerForEvaluatedUser { get; set; }
        #endregion

        public List<ExchangeOnlineAccount> ExceptIfManagerAddresses { get; set; } = new List<ExchangeOnlineAccount>();

        #region
        public ExchangeOnlineTransportRuleADComparisonAttributeEnum? ExceptIfADComparisonAttribute { get; set; }

        public ExchangeOnlineTransportRuleADComparisonOperatorEnum? ExceptIfADComparisonOperator { get; set; }
        #endregion

        #region
        public ExchangeOnlineTransportRuleMessageTypeMatchesEnum? ExceptIfMessageTypeMatches { get; set; }
        #endregion

        public string ExceptIfHasClassification { get; set; }

        public bool ExceptIfHasNoClassification { get; set; } = false;

        public int? ExceptIfSCLOver { get; set; }

        #region
        public ExchangeOnlineTransportRuleWithImportanceEnum? ExceptIfWithImportance { get; set; }
        #endregion

        public string ExceptIfHeaderContainsMessageHeader { get; set; }

        public string ExceptIfHeaderContainsWords { get; set; }

        public string ExceptIfHeaderMatchesMessageHeader { get; set; }

        public string ExceptIfHeaderMatchesPatterns { get; set; }
        #endregion

        /// <summary>
        /// Scans the action members in declaration order, returns true at the first one that
        /// qualifies, and returns false only after every one has been rejected. For example, a rule
        /// whose only action is ActionPrependSubjectPrefix set to "[Ext]" fails the first
        /// twenty-two checks and returns true at the subject prefix check. Mode, StopRuleProcessing
        /// and RuleErrorAction are not consulted.
        /// </summary>
        public bool AnyAction()
        {
            // From here on, every action list read only through Count must be non-null when the
            // scan reaches it, or the method throws.
            if (this.ActionModerateMessageByUser.Count > 0) return true;

            if (this.ActionModerateMessageByManager) return true;

            if (this.ActionRedirectMessageTo.Count > 0) return true;

            if (this.ActionQuarantine) return true;

            if (!string.IsNullOrWhiteSpace(this.ActionRouteMessageOutboundConnector)) return true;

            if (!string.IsNullOrWhiteSpace(this.ActionRejectMessageReasonText)) return true;

            if (!string.IsNullOrWhiteSpace(this.ActionRejectMessageEnhancedStatusCode)) return true;

            if (this.ActionDeleteMessage) return true;

            if (this.ActionBlindCopyTo.Count > 0) return true;

            if (this.ActionAddToRecipients.Count > 0) return true;

            if (this.ActionCopyTo.Count > 0) return true;

            // Any non-null recipient type counts; the enum value is not examined.
            if (this.ActionAddManagerAsRecipientType != null) return true;

            if (!string.IsNullOrWhiteSpace(this.ActionRemoveHeader)) return true;

            // Both halves must be non-blank; the && stops at the first blank part.
            if ((!string.IsNullOrWhiteSpace(this.ActionSetHeaderName)) && (!string.IsNullOrWhiteSpace(this.ActionSetHeaderValue))) return true;

            if (!string.IsNullOrWhiteSpace(this.ActionApplyClassification)) return true;

            if (this.ActionSetSCL != null) return true;

            if (!string.IsNullOrWhiteSpace(this.ActionApplyRightsProtectionTemplate)) return true;

            if (!string.IsNullOrWhiteSpace(this.ActionApplyRightsProtectionCustomizationTemplate)) return true;

            if (this.ActionRouteMessageOutboundRequireTls) return true;

            if (this.ActionApplyOME) return true;

            if (this.ActionRemoveOME) return true;

            if (this.ActionRemoveOMEv2) return true;

            if (!string.IsNullOrWhiteSpace(this.ActionPrependSubjectPrefix)) return true;

            // All three disclaimer parts are required, so a location and fallback without text do
            // not count.
            if ((this.ActionHtmlDisclaimerLocation != null) && (this.ActionHtmlDisclaimerFallbackAction != null) && (!string.IsNullOrWhiteSpace(this.ActionHtmlDisclaimerText))) return true;

            if (this.ActionNotifySender != null) return true;

            // The null test must stay before the Count read, since this list starts null. Because
            // && short-circuits, Count is never read on null.
            if ((this.ActionGenerateIncidentReport != null) && (this.ActionIncidentReportContent != null) && (this.ActionIncidentReportContent.Count > 0)) return true;

            if (!string.IsNullOrWhiteSpace(this.ActionGenerateNotification)) return true;

            // Reached only when no action member qualified, as for a newly constructed rule.
            return false;
        }

        /// <summary>
        /// Returns true at the first Apply If member that qualifies. Because it returns early, a
        /// null list after a qualifying member is never read. For example, with
        /// ApplyIfSubjectContainsWords set to "invoice" and ApplyIfAnyOfToHeader null, the method
        /// returns true at the subject check before it reaches the header list. The paired members
        /// (between-member lists, manager, AD comparison and header checks) count only when both
        /// halves are set.
        /// </summary>
        public bool AnyCondition()
        {
            // The account lists in this method are read through Count with no null check, so they
            // must be non-null when reached.
            if (this.ApplyIfFrom.Count > 0) return true;

            if (this.ApplyIfFromScope != null) return true;

            if (this.ApplyIfFromMemberOf.Count > 0) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfFromAddressContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfFromAddressMatchesPatterns)) return true;

            if (this.ApplyIfSenderInRecipientList != null) return true;

            // Checks for null before reading Count, so a null list is simply skipped.
            if ((this.ApplyIfSenderADAttributeContainsWords != null) && (this.ApplyIfSenderADAttributeContainsWords.Count > 0)) return true;

            if ((this.ApplyIfSenderADAttributeMatchesPatterns != null) && (this.ApplyIfSenderADAttributeMatchesPatterns.Count > 0)) return true;

            if (this.ApplyIfHasSenderOverride) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfSenderIpRanges)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfSenderDomainIs)) return true;

            if (this.ApplyIfSentTo.Count > 0) return true;

            if (this.ApplyIfSentToScope != null) return true;

            if (this.ApplyIfSentToMemberOf.Count > 0) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfRecipientAddressContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfRecipientAddressMatchesPatterns)) return true;

            if (this.ApplyIfRecipientInSenderList != null) return true;

            if ((this.ApplyIfRecipientADAttributeContainsWords != null) && (this.ApplyIfRecipientADAttributeContainsWords.Count > 0)) return true;

            if ((this.ApplyIfRecipientADAttributeMatchesPatterns != null) && (this.ApplyIfRecipientADAttributeMatchesPatterns.Count > 0)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfRecipientDomainIs)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfSubjectContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfSubjectMatchesPatterns)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfSubjectOrBodyContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfSubjectOrBodyMatchesPatterns)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfAttachmentContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfAttachmentMatchesPatterns)) return true;

            if (this.ApplyIfAttachmentIsUnsupported) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfAttachmentNameMatchesPatterns)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfAttachmentExtensionMatchesWords)) return true;

            // Tests only for null, so a size limit of 0 passes.
            if (this.ApplyIfAttachmentSizeOver != null) return true;

            // Comparing a plain bool with != false is the same as testing it for true.
            if (this.ApplyIfAttachmentProcessingLimitExceeded != false) return true;

            if (this.ApplyIfAttachmentHasExecutableContent) return true;

            if (this.ApplyIfAttachmentIsPasswordProtected) return true;

            if ((this.ApplyIfAttachmentPropertyContainsWords != null) && (this.ApplyIfAttachmentPropertyContainsWords.Count > 0)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfAnyOfRecipientAddressContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfAnyOfRecipientAddressMatchesPatterns)) return true;

            if ((this.ApplyIfMessageContainsDataClassifications != null) && (this.ApplyIfMessageContainsDataClassifications.Count > 0)) return true;

            if (this.ApplyIfAnyOfToHeader.Count > 0) return true;

            if (this.ApplyIfAnyOfToHeaderMemberOf.Count > 0) return true;

            if (this.ApplyIfAnyOfCcHeader.Count > 0) return true;

            if (this.ApplyIfAnyOfCcHeaderMemberOf.Count > 0) return true;

            if (this.ApplyIfAnyOfToCcHeader.Count > 0) return true;

            if (this.ApplyIfAnyOfToCcHeaderMemberOf.Count > 0) return true;

            if (this.ApplyIfMessageSizeOver != null) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfContentCharacterSetContainsWords)) return true;

            if (this.ApplyIfSenderManagementRelationship != null) return true;

            // Both lists must be non-empty; if the first list is empty, && stops before the second
            // is read.
            if ((this.ApplyIfBetweenMemberOf1.Count > 0) && (this.ApplyIfBetweenMemberOf2.Count > 0)) return true;

            // The enum must be non-null and ApplyIfManagerAddresses must hold at least one
            // account.
            if ((this.ApplyIfManagerForEvaluatedUser != null) && (this.ApplyIfManagerAddresses.Count > 0)) return true;

            // An attribute without an operator, or an operator without an attribute, does not
            // count.
            if ((this.ApplyIfADComparisonAttribute != null) && (this.ApplyIfADComparisonOperator != null)) return true;

            if (this.ApplyIfMessageTypeMatches != null) return true;

            if (!string.IsNullOrWhiteSpace(this.ApplyIfHasClassification)) return true;

            if (this.ApplyIfHasNoClassification != false) return true;

            if (this.ApplyIfSCLOver != null) return true;

            if (this.ApplyIfWithImportance != null) return true;

            // Header name and words must both be non-blank for this pair to count.
            if ((!string.IsNullOrWhiteSpace(this.ApplyIfHeaderContainsMessageHeader)) && (!string.IsNullOrWhiteSpace(this.ApplyIfHeaderContainsWords))) return true;

            // The pattern pair is checked independently of the word pair above, so either complete
            // pair is enough.
            if ((!string.IsNullOrWhiteSpace(this.ApplyIfHeaderMatchesMessageHeader)) && (!string.IsNullOrWhiteSpace(this.ApplyIfHeaderMatchesPatterns))) return true;

            // Reached only when no Apply If member qualified. SenderAddressLocation is not part of
            // this scan, so it cannot change the result.
            return false;
        }

        /// <summary>
        /// Applies the same checks as AnyCondition, in the same order and with the same pairings
        /// and null handling, to the ExceptIf members only. Its result is independent of
        /// AnyCondition, since no Apply If member is read here: a rule can report exceptions while
        /// having no conditions.
        /// </summary>
        public bool AnyExceptCondition()
        {
            // As in AnyCondition, the account lists here are read through Count without a null
            // check.
            if (this.ExceptIfFrom.Count > 0) return true;

            if (this.ExceptIfFromScope != null) return true;

            if (this.ExceptIfFromMemberOf.Count > 0) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfFromAddressContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfFromAddressMatchesPatterns)) return true;

            if (this.ExceptIfSenderInRecipientList != null) return true;

            if ((this.ExceptIfSenderADAttributeContainsWords != null) && (this.ExceptIfSenderADAttributeContainsWords.Count > 0)) return true;

            if ((this.ExceptIfSenderADAttributeMatchesPatterns != null) && (this.ExceptIfSenderADAttributeMatchesPatterns.Count > 0)) return true;

            if (this.ExceptIfHasSenderOverride) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfSenderIpRanges)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfSenderDomainIs)) return true;

            if (this.ExceptIfSentTo.Count > 0) return true;

            if (this.ExceptIfSentToScope != null) return true;

            if (this.ExceptIfSentToMemberOf.Count > 0) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfRecipientAddressContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfRecipientAddressMatchesPatterns)) return true;

            if (this.ExceptIfRecipientInSenderList != null) return true;

            if ((this.ExceptIfRecipientADAttributeContainsWords != null) && (this.ExceptIfRecipientADAttributeContainsWords.Count > 0)) return true;

            if ((this.ExceptIfRecipientADAttributeMatchesPatterns != null) && (this.ExceptIfRecipientADAttributeMatchesPatterns.Count > 0)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfRecipientDomainIs)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfSubjectContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfSubjectMatchesPatterns)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfSubjectOrBodyContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfSubjectOrBodyMatchesPatterns)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfAttachmentContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfAttachmentMatchesPatterns)) return true;

            if (this.ExceptIfAttachmentIsUnsupported) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfAttachmentNameMatchesPatterns)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfAttachmentExtensionMatchesWords)) return true;

            if (this.ExceptIfAttachmentSizeOver != null) return true;

            if (this.ExceptIfAttachmentProcessingLimitExceeded != false) return true;

            if (this.ExceptIfAttachmentHasExecutableContent) return true;

            if (this.ExceptIfAttachmentIsPasswordProtected) return true;

            if ((this.ExceptIfAttachmentPropertyContainsWords != null) && (this.ExceptIfAttachmentPropertyContainsWords.Count > 0)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfAnyOfRecipientAddressContainsWords)) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfAnyOfRecipientAddressMatchesPatterns)) return true;

            if ((this.ExceptIfMessageContainsDataClassifications != null) && (this.ExceptIfMessageContainsDataClassifications.Count > 0)) return true;

            if (this.ExceptIfAnyOfToHeader.Count > 0) return true;

            if (this.ExceptIfAnyOfToHeaderMemberOf.Count > 0) return true;

            if (this.ExceptIfAnyOfCcHeader.Count > 0) return true;

            if (this.ExceptIfAnyOfCcHeaderMemberOf.Count > 0) return true;

            if (this.ExceptIfAnyOfToCcHeader.Count > 0) return true;

            if (this.ExceptIfAnyOfToCcHeaderMemberOf.Count > 0) return true;

            if (this.ExceptIfMessageSizeOver != null) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfContentCharacterSetContainsWords)) return true;

            if (this.ExceptIfSenderManagementRelationship != null) return true;

            // Both except lists must be non-empty for the between-member pair to count.
            if ((this.ExceptIfBetweenMemberOf1.Count > 0) && (this.ExceptIfBetweenMemberOf2.Count > 0)) return true;

            if ((this.ExceptIfManagerForEvaluatedUser != null) && (this.ExceptIfManagerAddresses.Count > 0)) return true;

            if ((this.ExceptIfADComparisonAttribute != null) && (this.ExceptIfADComparisonOperator != null)) return true;

            if (this.ExceptIfMessageTypeMatches != null) return true;

            if (!string.IsNullOrWhiteSpace(this.ExceptIfHasClassification)) return true;

            if (this.ExceptIfHasNoClassification != false) return true;

            if (this.ExceptIfSCLOver != null) return true;

            if (this.ExceptIfWithImportance != null) return true;

            // Header name and words must both be non-blank; the pattern pair below is checked on
            // its own.
            if ((!string.IsNullOrWhiteSpace(this.ExceptIfHeaderContainsMessageHeader)) && (!string.IsNullOrWhiteSpace(this.ExceptIfHeaderContainsWords))) return true;

            if ((!string.IsNullOrWhiteSpace(this.ExceptIfHeaderMatchesMessageHeader)) && (!string.IsNullOrWhiteSpace(this.ExceptIfHeaderMatchesPatterns))) return true;

            // Reached only when no ExceptIf member qualified, which is the case for a newly
            // constructed rule.
            return false;
        }
    }
}
