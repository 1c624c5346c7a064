/*
 * Describes one mailbox rule as a serializable record: a set of actions, a set of match
 * conditions, a mirrored set of ExceptIf exceptions, and some control switches and metadata. Most
 * conditions and actions are strings, plain bools or nullable values. The three Any methods decide
 * whether each group is in use by treating a non-empty string, a true bool or a nullable with a
 * value as set. IsGlobal is derived from ItemId instead of being stored. The three checks only
 * read properties and change nothing, so they can be called in any order.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeOnlineMailboxRule
    {
        /// <summary>
        /// Zero is the default when unset; ExchangeOnlineMailboxRuleInstance treats any non-zero
        /// value as a rule that came from a template.
        /// </summary>
        [DataMember]
        public int MailboxRuleID { get; set; }
        [DataMember]
        public string MailboxRuleName { get; set; }
        /// <summary>
        /// IsGlobal is true exactly when this is null, so ItemId = 0 still makes the rule
        /// non-global.
        /// </summary>
        [DataMember]
        public int? ItemId { get; set; }
        [DataMember]
        public bool AddToNewMailboxesAutomatically { get; set; }
        /// <summary>
        /// ValidateOnly, AlwaysDeleteOutlookRulesBlob, Confirm, DomainController, Force and WhatIf
        /// are not read by AnyAction, AnyCondition or AnyExceptCondition, so setting only these
        /// leaves all three false.
        /// </summary>
        [DataMember]
        public bool ValidateOnly { get; set; }
        [DataMember]
        public bool AlwaysDeleteOutlookRulesBlob { get; set; }
        [DataMember]
        public string ApplyCategory { get; set; }
        [DataMember]
        public string ApplySystemCategory { get; set; }
        [DataMember]
        public string BodyContainsWords { get; set; }
        [DataMember]
        public bool Confirm { get; set; }
        [DataMember]
        public string CopyToFolder { get; set; }
        [DataMember]
        public bool DeleteMessage { get; set; }
        [DataMember]
        public string DeleteSystemCategory { get; set; }
        [DataMember]
        public string DomainController { get; set; }
        [DataMember]
        public string ExceptIfBodyContainsWords { get; set; }
        /// <summary>
        /// Null means the exception is unset; any assigned value, even the enum's default, makes
        /// AnyExceptCondition return true.
        /// </summary>
        [DataMember]
        public ExchangeOnlineMailboxRuleFlaggedForAction? ExceptIfFlaggedForAction { get; set; }
        [DataMember]
        public string ExceptIfFrom { get; set; }
        [DataMember]
        public string ExceptIfFromAddressContainsWords { get; set; }
        [DataMember]
        public string ExceptIfFromSubscription { get; set; }
        /// <summary>
        /// A plain bool cannot say unset, so false is indistinguishable from not configured; only
        /// true makes this count, and the same holds for the other bool conditions and actions.
        /// </summary>
        [DataMember]
        public bool ExceptIfHasAttachment { get; set; }
        [DataMember]
        public string ExceptIfHasClassification { get; set; }
        [DataMember]
        public string ExceptIfHeaderContainsWords { get; set; }
        [DataMember]
        public ExchangeOnlineMailboxRuleMessageType? ExceptIfMessageTypeMatches { get; set; }
        [DataMember]
        public bool ExceptIfMyNameInCcBox { get; set; }
        [DataMember]
        public bool ExceptIfMyNameInToBox { get; set; }
        [DataMember]
        public bool ExceptIfMyNameInToOrCcBox { get; set; }
        [DataMember]
        public bool ExceptIfMyNameNotInToBox { get; set; }
        /// <summary>
        /// Both date bounds are optional and independent; nothing here checks that the after-date
        /// precedes the before-date.
        /// </summary>
        [DataMember]
        public DateTime? ExceptIfReceivedAfterDate { get; set; }
        [DataMember]
        public DateTime? ExceptIfReceivedBeforeDate { get; set; }
        [DataMember]
        public string ExceptIfRecipientAddressContainsWords { get; set; }
        [DataMember]
        public bool ExceptIfSentOnlyToMe { get; set; }
        [DataMember]
        public string ExceptIfSentTo { get; set; }
        [DataMember]
        public string ExceptIfSubjectContainsWords { get; set; }
        [DataMember]
        public string ExceptIfSubjectOrBodyContainsWords { get; set; }
        [DataMember]
        public ExchangeOnlineMailboxRuleImportance? ExceptIfWithImportance { get; set; }
        /// <summary>
        /// No check ties the maximum to the minimum, and a value of 0 still counts as set because
        /// only HasValue is tested.
        /// </summary>
        [DataMember]
        public int? ExceptIfWithinSizeRangeMaximum { get; set; }
        [DataMember]
        public int? ExceptIfWithinSizeRangeMinimum { get; set; }
        [DataMember]
        public ExchangeOnlineMailboxRuleSensitivity? ExceptIfWithSensitivity { get; set; }
        [DataMember]
        public ExchangeOnlineMailboxRuleFlaggedForAction? FlaggedForAction { get; set; }
        [DataMember]
        public bool Force { get; set; }
        [DataMember]
        public string ForwardAsAttachmentTo { get; set; }
        [DataMember]
        public string ForwardTo { get; set; }
        [DataMember]
        public string From { get; set; }
        [DataMember]
        public string FromAddressContainsWords { get; set; }
        [DataMember]
        public string FromSubscription { get; set; }
        [DataMember]
        public bool HasAttachment { get; set; }
        [DataMember]
        public string HasClassification { get; set; }
        [DataMember]
        public string HeaderContainsWords { get; set; }
        [DataMember]
        public bool MarkAsRead { get; set; }
        [DataMember]
        public ExchangeOnlineMailboxRuleImportance? MarkImportance { get; set; }
        [DataMember]
        public ExchangeOnlineMailboxRuleMessageType? MessageTypeMatches { get; set; }
        [DataMember]
        public string MoveToFolder { get; set; }
        [DataMember]
        public bool MyNameInCcBox { get; set; }
        [DataMember]
        public bool MyNameInToBox { get; set; }
        [DataMember]
        public bool MyNameInToOrCcBox { get; set; }
        [DataMember]
        public bool MyNameNotInToBox { get; set; }
        [DataMember]
        public bool PinMessage { get; set; }
        [DataMember]
        public DateTime? ReceivedAfterDate { get; set; }
        [DataMember]
        public DateTime? ReceivedBeforeDate { get; set; }
        [DataMember]
        public string RecipientAddressContainsWords { get; set; }
        [DataMember]
        public string RedirectTo { get; set; }
        [DataMember]
        public string SendTextMessageNotificationTo { get; set; }
        [DataMember]
        public bool SentOnlyToMe { get; set; }
        [DataMember]
        public string SentTo { get; set; }
        [DataMember]
        public bool StopProcessingRules { get; set; }
        [DataMember]
        public string SubjectContainsWords { get; set; }
        [DataMember]
        public string SubjectOrBodyContainsWords { get; set; }
        [DataMember]
        public bool WhatIf { get; set; }
        [DataMember]
        public ExchangeOnlineMailboxRuleImportance? WithImportance { get; set; }
        [DataMember]
        public int? WithinSizeRangeMaximum { get; set; }
        [DataMember]
        public int? WithinSizeRangeMinimum { get; set; }
        [DataMember]
        public ExchangeOnlineMailboxRuleSensitivity? WithSensitivity { get; set; }
        /// <summary>
        /// Comments, IsExchangeGlobalRule and Enabled are metadata that none of the three Any
        /// checks read.
        /// </summary>
        [DataMember]
        public string Comments { get; set; }

        /// <summary>
        /// Computed from ItemId and never stored: ItemId = null gives true, ItemId = 7 gives false.
        /// It has no setter, so it cannot be assigned.
        /// </summary>
        [DataMember]
        public bool IsGlobal => !ItemId.HasValue;

        /// <summary>
        /// A separately stored flag; nothing here keeps it consistent with IsGlobal, so the two can
        /// disagree.
        /// </summary>
        [DataMember]
        public bool IsExchangeGlobalRule { get; set; }
        [DataMember]
        public bool Enabled { get; set; }

        /// <summary>
        /// Returns true as soon as any one of the fourteen action properties is set, evaluating
        /// left to right with short-circuit ||. A string counts only if non-null and non-empty, so
        /// a single space counts as set; a bool counts only when true; MarkImportance counts
        /// whenever it has a value. Example: a fresh instance gives false, and setting only
        /// MoveToFolder = "Archive" gives true.
        /// </summary>
        public bool AnyAction()
        {
            return !string.IsNullOrEmpty(ApplyCategory) ||
                !string.IsNullOrEmpty(ApplySystemCategory) ||
                !string.IsNullOrEmpty(CopyToFolder) ||
                DeleteMessage ||
                !string.IsNullOrEmpty(DeleteSystemCategory) ||
                !string.IsNullOrEmpty(ForwardTo) ||
                !string.IsNullOrEmpty(ForwardAsAttachmentTo) ||
                MarkAsRead ||
                MarkImportance.HasValue ||
                !string.IsNullOrEmpty(MoveToFolder) ||
                PinMessage ||
                !string.IsNullOrEmpty(RedirectTo) ||
                !string.IsNullOrEmpty(SendTextMessageNotificationTo) ||
                StopProcessingRules;
        }

        /// <summary>
        /// Applies the same tests to the twenty-four positive conditions and ignores every ExceptIf
        /// property. A size limit of 0 or a date of DateTime.MinValue still counts because only
        /// HasValue is tested. Example: only HasAttachment = true gives true, while HasAttachment =
        /// false with everything else unset gives false.
        /// </summary>
        public bool AnyCondition()
        {
            return !string.IsNullOrEmpty(BodyContainsWords) ||
                FlaggedForAction.HasValue ||
                !string.IsNullOrEmpty(From) ||
                !string.IsNullOrEmpty(FromAddressContainsWords) ||
                !string.IsNullOrEmpty(FromSubscription) ||
                HasAttachment ||
                !string.IsNullOrEmpty(HasClassification) ||
                !string.IsNullOrEmpty(HeaderContainsWords) ||
                MessageTypeMatches.HasValue ||
                MyNameInCcBox ||
                MyNameInToBox ||
                MyNameInToOrCcBox ||
                MyNameNotInToBox ||
                ReceivedAfterDate.HasValue ||
                ReceivedBeforeDate.HasValue ||
                !string.IsNullOrEmpty(RecipientAddressContainsWords) ||
                SentOnlyToMe ||
                !string.IsNullOrEmpty(SentTo) ||
                !string.IsNullOrEmpty(SubjectContainsWords) ||
                !string.IsNullOrEmpty(SubjectOrBodyContainsWords) ||
                WithImportance.HasValue ||
                WithinSizeRangeMaximum.HasValue ||
                WithinSizeRangeMinimum.HasValue ||
                WithSensitivity.HasValue;
        }

        /// <summary>
        /// Checks each of the twenty-four ExceptIf properties with the same tests as AnyCondition,
        /// one for one, so a rule with only exceptions returns false from AnyCondition and true
        /// here.
        /// </summary>
        public bool AnyExceptCondition()
        {
            return !string.IsNullOrEmpty(ExceptIfBodyContainsWords) ||
                ExceptIfFlaggedForAction.HasValue ||
                !string.IsNullOrEmpty(ExceptIfFrom) ||
                !string.IsNullOrEmpty(ExceptIfFromAddressContainsWords) ||
                !string.IsNullOrEmpty(ExceptIfFromSubscription) ||
                ExceptIfHasAttachment ||
                !string.IsNullOrEmpty(ExceptIfHasClassification) ||
                !string.IsNullOrEmpty(ExceptIfHeaderContainsWords) ||
                ExceptIfMessageTypeMatches.HasValue ||
                ExceptIfMyNameInCcBox ||
                ExceptIfMyNameInToBox ||
                ExceptIfMyNameInToOrCcBox ||
                ExceptIfMyNameNotInToBox ||
                ExceptIfReceivedAfterDate.HasValue ||
                ExceptIfReceivedBeforeDate.HasValue ||
                !string.IsNullOrEmpty(ExceptIfRecipientAddressContainsWords) ||
                ExceptIfSentOnlyToMe ||
                !string.IsNullOrEmpty(ExceptIfSentTo) ||
                !string.IsNullOrEmpty(ExceptIfSubjectContainsWords) ||
                !string.IsNullOrEmpty(ExceptIfSubjectOrBodyContainsWords) ||
                ExceptIfWithImportance.HasValue ||
                ExceptIfWithinSizeRangeMaximum.HasValue ||
                ExceptIfWithinSizeRangeMinimum.HasValue ||
                ExceptIfWithSensitivity.HasValue;
        }
    }
}
