using System;

// The on-premises Exchange inbox rule: its members are the ones the
// converter to ExchangeOnlineMailboxRule reads, with the types of their Exchange Online
// counterparts; its enums carry the same members and numbers as the Exchange Online ones, which
// the converter's casts require.
namespace TalleRex.Providers.Base.HostedSolution
{
    [Serializable]
    public class ExchangeMailboxRule
    {
        public int MailboxRuleID { get; set; }

        public string MailboxRuleName { get; set; }

        public int? ItemId { get; set; }

        public bool AddToNewMailboxesAutomatically { get; set; }

        public bool AlwaysDeleteOutlookRulesBlob { get; set; }

        public string ApplyCategory { get; set; }

        public string ApplySystemCategory { get; set; }

        public string BodyContainsWords { get; set; }

        public bool Confirm { get; set; }

        public string CopyToFolder { get; set; }

        public bool DeleteMessage { get; set; }

        public string DeleteSystemCategory { get; set; }

        public string DomainController { get; set; }

        public string ExceptIfBodyContainsWords { get; set; }

        public MailboxrRuleFlaggedForAction? ExceptIfFlaggedForAction { get; set; }

        public string ExceptIfFrom { get; set; }

        public string ExceptIfFromAddressContainsWords { get; set; }

        public string ExceptIfFromSubscription { get; set; }

        public bool ExceptIfHasAttachment { get; set; }

        public string ExceptIfHasClassification { get; set; }

        public string ExceptIfHeaderContainsWords { get; set; }

        public MailboxrRuleMessageType? ExceptIfMessageTypeMatches { get; set; }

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

        public MailboxrRuleImportance? ExceptIfWithImportance { get; set; }

        public int? ExceptIfWithinSizeRangeMaximum { get; set; }

        public int? ExceptIfWithinSizeRangeMinimum { get; set; }

        public MailboxrRuleSensitivity? ExceptIfWithSensitivity { get; set; }

        public MailboxrRuleFlaggedForAction? FlaggedForAction { get; set; }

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

        public MailboxrRuleImportance? MarkImportance { get; set; }

        public MailboxrRuleMessageType? MessageTypeMatches { get; set; }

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

        public bool StopProcessingRules { get; set; }

        public string SubjectContainsWords { get; set; }

        public string SubjectOrBodyContainsWords { get; set; }

        public bool WhatIf { get; set; }

        public MailboxrRuleImportance? WithImportance { get; set; }

        public int? WithinSizeRangeMaximum { get; set; }

        public int? WithinSizeRangeMinimum { get; set; }

        public MailboxrRuleSensitivity? WithSensitivity { get; set; }

        public string Comments { get; set; }

        public bool ValidateOnly { get; set; }

        public bool Enabled { get; set; }

        // What the rule editor checks (as ExchangeOnlineMailboxRule, whose members these are): a rule of no
        // organization is a global one; a rule needs an action and a condition, exceptions are optional.
        public bool IsGlobal => !ItemId.HasValue;

        public bool AnyAction()
        {
            return !(string.IsNullOrEmpty(ApplyCategory) && string.IsNullOrEmpty(ApplySystemCategory) && string.IsNullOrEmpty(CopyToFolder) && !DeleteMessage && string.IsNullOrEmpty(DeleteSystemCategory) && string.IsNullOrEmpty(ForwardTo) && string.IsNullOrEmpty(ForwardAsAttachmentTo) && !MarkAsRead && !MarkImportance.HasValue && string.IsNullOrEmpty(MoveToFolder) && !PinMessage && string.IsNullOrEmpty(RedirectTo) && string.IsNullOrEmpty(SendTextMessageNotificationTo) && !StopProcessingRules);
        }

        public bool AnyCondition()
        {
            return !(string.IsNullOrEmpty(BodyContainsWords) && !FlaggedForAction.HasValue && string.IsNullOrEmpty(From) && string.IsNullOrEmpty(FromAddressContainsWords) && string.IsNullOrEmpty(FromSubscription) && !HasAttachment && string.IsNullOrEmpty(HasClassification) && string.IsNullOrEmpty(HeaderContainsWords) && !MessageTypeMatches.HasValue && !MyNameInCcBox && !MyNameInToBox && !MyNameInToOrCcBox && !MyNameNotInToBox && !ReceivedAfterDate.HasValue && !ReceivedBeforeDate.HasValue && string.IsNullOrEmpty(RecipientAddressContainsWords) && !SentOnlyToMe && string.IsNullOrEmpty(SentTo) && string.IsNullOrEmpty(SubjectContainsWords) && string.IsNullOrEmpty(SubjectOrBodyContainsWords) && !WithImportance.HasValue && !WithinSizeRangeMaximum.HasValue && !WithinSizeRangeMinimum.HasValue && !WithSensitivity.HasValue);
        }

        public bool AnyExceptCondition()
        {
            return !(string.IsNullOrEmpty(ExceptIfBodyContainsWords) && !ExceptIfFlaggedForAction.HasValue && string.IsNullOrEmpty(ExceptIfFrom) && string.IsNullOrEmpty(ExceptIfFromAddressContainsWords) && string.IsNullOrEmpty(ExceptIfFromSubscription) && !ExceptIfHasAttachment && string.IsNullOrEmpty(ExceptIfHasClassification) && string.IsNullOrEmpty(ExceptIfHeaderContainsWords) && !ExceptIfMessageTypeMatches.HasValue && !ExceptIfMyNameInCcBox && !ExceptIfMyNameInToBox && !ExceptIfMyNameInToOrCcBox && !ExceptIfMyNameNotInToBox && !ExceptIfReceivedAfterDate.HasValue && !ExceptIfReceivedBeforeDate.HasValue && string.IsNullOrEmpty(ExceptIfRecipientAddressContainsWords) && !ExceptIfSentOnlyToMe && string.IsNullOrEmpty(ExceptIfSentTo) && string.IsNullOrEmpty(ExceptIfSubjectContainsWords) && string.IsNullOrEmpty(ExceptIfSubjectOrBodyContainsWords) && !ExceptIfWithImportance.HasValue && !ExceptIfWithinSizeRangeMaximum.HasValue && !ExceptIfWithinSizeRangeMinimum.HasValue && !ExceptIfWithSensitivity.HasValue);
        }
    }

    public enum MailboxrRuleFlaggedForAction : int
    {
        Any,
        Call,
        DoNotForward,
        FollowUp,
        ForYourInformation,
        Forward,
        NoResponseNecessary,
        Read,
        Reply,
        ReplyToAll,
        Review
    }

    public enum MailboxrRuleMessageType : int
    {
        AutomaticReply,
        AutomaticForward,
        Encrypted,
        Calendaring,
        CalendaringResponse,
        PermissionControlled,
        Voicemail,
        Signed,
        ApprovalRequest,
        ReadReceipt,
        NonDeliveryReport
    }

    public enum MailboxrRuleImportance : int
    {
        Low,
        Normal,
        High
    }

    public enum MailboxrRuleSensitivity : int
    {
        Normal,
        Personal,
        Private,
        CompanyConfidential
    }
}
