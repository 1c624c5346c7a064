/*
 * Describes one mailbox rule as a flat set of optional settings: conditions, matching ExceptIf
 * exceptions, actions and a few switches. A string counts as unset when null or empty, a nullable
 * enum, date or size when it has no value, and a boolean when false. AnyAction, AnyCondition and
 * AnyExceptCondition each apply that test to one group of settings. A caller can thus tell whether
 * a rule does anything, matches on anything or has any exception. IsGlobal is derived from ItemId
 * and has no setter.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineMailboxRule
    {
        /// <summary>
        /// The helper copies this from the on-premises rule. ExchangeOnlineMailboxRuleInstance
        /// treats any nonzero value here as coming from a template.
        /// </summary>
        public int MailboxRuleID { get; set; }
        public string MailboxRuleName { get; set; }
        /// <summary>
        /// A null ItemId is what makes a rule global; see IsGlobal.
        /// </summary>
        public int? ItemId { get; set; }
        /// <summary>
        /// Computed on each read rather than stored. Any ItemId value, 0 included, makes this
        /// false; only null makes it true.
        /// </summary>
        public bool IsGlobal => !ItemId.HasValue;
        /// <summary>
        /// ExchangeOnlineMailboxRuleHelper sets this to true on every rule it converts; no member
        /// of this class reads it.
        /// </summary>
        public bool IsExchangeGlobalRule { get; set; }
        public bool AddToNewMailboxesAutomatically { get; set; }
        public bool ValidateOnly { get; set; }
        public bool AlwaysDeleteOutlookRulesBlob { get; set; }
        public string ApplyCategory { get; set; }
        public string ApplySystemCategory { get; set; }
        public string BodyContainsWords { get; set; }
        /// <summary>
        /// Confirm, Force, ValidateOnly and WhatIf are switches that none of the Any methods
        /// inspect. Setting only these leaves a rule with no condition and no action.
        /// </summary>
        public bool Confirm { get; set; }
        public string CopyToFolder { get; set; }
        public bool DeleteMessage { get; set; }
        public string DeleteSystemCategory { get; set; }
        public string DomainController { get; set; }
        public string ExceptIfBodyContainsWords { get; set; }
        /// <summary>
        /// The ExceptIf settings pair one for one with the condition settings below, and
        /// AnyExceptCondition tests every one of them.
        /// </summary>
        public ExchangeOnlineMailboxRuleFlaggedForAction? ExceptIfFlaggedForAction { get; set; }
        public string ExceptIfFrom { get; set; }
        public string ExceptIfFromAddressContainsWords { get; set; }
        public string ExceptIfFromSubscription { get; set; }
        public bool ExceptIfHasAttachment { get; set; }
        public string ExceptIfHasClassification { get; set; }
        public string ExceptIfHeaderContainsWords { get; set; }
        public ExchangeOnlineMailboxRuleMessageType? ExceptIfMessageTypeMatches { get; set; }
        public bool ExceptIfMyNameInCcBox { get; set; }
        public bool ExceptIfMyNameInToBox { get; set; }
        public bool ExceptIfMyNameInToOrCcBox { get; set; }
        public bool ExceptIfMyNameNotInToBox { get; set; }
        public DateTime? ExceptIfReceivedAfterDate { get; set; }
        public DateTime? ExceptIfReceivedBeforeDate { get; set; }
        public string ExceptIfRecipientAddressContainsWords { get; set; }
        public bool ExceptIfSentOnlyToMe { get; set; }
        public string ExceptIfSentTo { get; set; }
        public string ExceptIfSubjectContainsWords { get; set; }
        public string ExceptIfSubjectOrBodyContainsWords { get; set; }
        public ExchangeOnlineMailboxRuleImportance? ExceptIfWithImportance { get; set; }
        /// <summary>
        /// Each size bound counts as set on its own. A rule with only
        /// ExceptIfWithinSizeRangeMaximum still makes AnyExceptCondition true.
        /// </summary>
        public int? ExceptIfWithinSizeRangeMaximum { get; set; }
        public int? ExceptIfWithinSizeRangeMinimum { get; set; }
        public ExchangeOnlineMailboxRuleSensitivity? ExceptIfWithSensitivity { get; set; }
        public ExchangeOnlineMailboxRuleFlaggedForAction? FlaggedForAction { get; set; }
        public bool Force { get; set; }
        public string ForwardAsAttachmentTo { get; set; }
        public string ForwardTo { get; set; }
        public string From { get; set; }
        public string FromAddressContainsWords { get; set; }
        public string FromSubscription { get; set; }
        public bool HasAttachment { get; set; }
        public string HasClassification { get; set; }
        public string HeaderContainsWords { get; set; }
        public bool MarkAsRead { get; set; }
        /// <summary>
        /// Unlike WithImportance, this is an action: AnyAction checks it and AnyCondition does not.
        /// </summary>
        public ExchangeOnlineMailboxRuleImportance? MarkImportance { get; set; }
        public ExchangeOnlineMailboxRuleMessageType? MessageTypeMatches { get; set; }
        public string MoveToFolder { get; set; }
        public bool MyNameInCcBox { get; set; }
        public bool MyNameInToBox { get; set; }
        public bool MyNameInToOrCcBox { get; set; }
        public bool MyNameNotInToBox { get; set; }
        public bool PinMessage { get; set; }
        public DateTime? ReceivedAfterDate { get; set; }
        public DateTime? ReceivedBeforeDate { get; set; }
        public string RecipientAddressContainsWords { get; set; }
        public string RedirectTo { get; set; }
        public string SendTextMessageNotificationTo { get; set; }
        public bool SentOnlyToMe { get; set; }
        public string SentTo { get; set; }
        /// <summary>
        /// AnyAction counts this as an action, so a rule that only stops later rules still has an
        /// action.
        /// </summary>
        public bool StopProcessingRules { get; set; }
        public string SubjectContainsWords { get; set; }
        public string SubjectOrBodyContainsWords { get; set; }
        public bool WhatIf { get; set; }
        public ExchangeOnlineMailboxRuleImportance? WithImportance { get; set; }
        public int? WithinSizeRangeMaximum { get; set; }
        public int? WithinSizeRangeMinimum { get; set; }
        public ExchangeOnlineMailboxRuleSensitivity? WithSensitivity { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Enabled, Comments, the name and the ids take part in none of the Any checks.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Returns true when any of the fourteen action settings is set: a non-empty string, a true
        /// flag or a MarkImportance value. Example: with only MoveToFolder set to a folder name,
        /// the conjunction inside the negation is false, so the method returns true. With every
        /// action unset it returns false. Only null or empty is tested, so a whitespace-only string
        /// counts as set.
        /// </summary>
        public bool AnyAction()
        {
            return !(string.IsNullOrEmpty(ApplyCategory) && string.IsNullOrEmpty(ApplySystemCategory) && string.IsNullOrEmpty(CopyToFolder) && !DeleteMessage && string.IsNullOrEmpty(DeleteSystemCategory) && string.IsNullOrEmpty(ForwardTo) && string.IsNullOrEmpty(ForwardAsAttachmentTo) && !MarkAsRead && !MarkImportance.HasValue && string.IsNullOrEmpty(MoveToFolder) && !PinMessage && string.IsNullOrEmpty(RedirectTo) && string.IsNullOrEmpty(SendTextMessageNotificationTo) && !StopProcessingRules);
        }

        /// <summary>
        /// Returns true when any of the 24 condition settings is set, using the same unset rules.
        /// Example: ReceivedAfterDate alone having a value gives true, while a rule whose only
        /// setting is ExceptIfFrom gives false here. A false flag such as HasAttachment can't be
        /// told apart from an absent one, so "no attachment" can only be expressed through
        /// ExceptIfHasAttachment.
        /// </summary>
        public bool AnyCondition()
        {
            return !(string.IsNullOrEmpty(BodyContainsWords) && !FlaggedForAction.HasValue && string.IsNullOrEmpty(From) && string.IsNullOrEmpty(FromAddressContainsWords) && string.IsNullOrEmpty(FromSubscription) && !HasAttachment && string.IsNullOrEmpty(HasClassification) && string.IsNullOrEmpty(HeaderContainsWords) && !MessageTypeMatches.HasValue && !MyNameInCcBox && !MyNameInToBox && !MyNameInToOrCcBox && !MyNameNotInToBox && !ReceivedAfterDate.HasValue && !ReceivedBeforeDate.HasValue && string.IsNullOrEmpty(RecipientAddressContainsWords) && !SentOnlyToMe && string.IsNullOrEmpty(SentTo) && string.IsNullOrEmpty(SubjectContainsWords) && string.IsNullOrEmpty(SubjectOrBodyContainsWords) && !WithImportance.HasValue && !WithinSizeRangeMaximum.HasValue && !WithinSizeRangeMinimum.HasValue && !WithSensitivity.HasValue);
        }

        /// <summary>
        /// Applies the same test to the 24 ExceptIf settings, which mirror those in AnyCondition.
        /// The two lists are separate, so a property added to one method has no effect on the
        /// other.
        /// </summary>
        public bool AnyExceptCondition()
        {
            return !(string.IsNullOrEmpty(ExceptIfBodyContainsWords) && !ExceptIfFlaggedForAction.HasValue && string.IsNullOrEmpty(ExceptIfFrom) && string.IsNullOrEmpty(ExceptIfFromAddressContainsWords) && string.IsNullOrEmpty(ExceptIfFromSubscription) && !ExceptIfHasAttachment && string.IsNullOrEmpty(ExceptIfHasClassification) && string.IsNullOrEmpty(ExceptIfHeaderContainsWords) && !ExceptIfMessageTypeMatches.HasValue && !ExceptIfMyNameInCcBox && !ExceptIfMyNameInToBox && !ExceptIfMyNameInToOrCcBox && !ExceptIfMyNameNotInToBox && !ExceptIfReceivedAfterDate.HasValue && !ExceptIfReceivedBeforeDate.HasValue && string.IsNullOrEmpty(ExceptIfRecipientAddressContainsWords) && !ExceptIfSentOnlyToMe && string.IsNullOrEmpty(ExceptIfSentTo) && string.IsNullOrEmpty(ExceptIfSubjectContainsWords) && string.IsNullOrEmpty(ExceptIfSubjectOrBodyContainsWords) && !ExceptIfWithImportance.HasValue && !ExceptIfWithinSizeRangeMaximum.HasValue && !ExceptIfWithinSizeRangeMinimum.HasValue && !ExceptIfWithSensitivity.HasValue);
        }
    }
}
