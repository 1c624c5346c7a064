/*
 * Holds one mailbox rule as a flat set of optional conditions, exception conditions and actions,
 * plus flags such as Enabled and ValidateOnly. A field counts as unset when it is a null or empty
 * string, a nullable without a value, or a false boolean. The three Any methods read the fields
 * this way to report whether a rule has at least one condition, exception or action. IsGlobal is
 * computed from ItemId rather than stored, so the two cannot disagree.
 */
using System;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
	[AutoDataContract]
	public class ExchangeOnlineMailboxRule
	{
		/// <summary>
		/// Null marks a rule that is not tied to a stored item. IsGlobal reads only this value, so
		/// assigning any number, including 0, makes the rule non-global.
		/// </summary>
		public int? ItemId { get; set; }

		public bool IsGlobal
		{
			get
			{
				return !ItemId.HasValue;
			}
		}

		public int MailboxRuleID { get; set; }

		public string MailboxRuleName { get; set; }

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

		public ExchangeOnlineMailboxRuleImportance? MarkImportance { get; set; }

		public ExchangeOnlineMailboxRuleMessageType? MessageTypeMatches { get; set; }

		public string MoveToFolder { get; set; }

		public bool MyNameInCcBox { get; set; }

		public bool MyNameInToBox { get; set; }

		public bool MyNameInToOrCcBox { get; set; }

		public bool MyNameNotInToBox { get; set; }

		public bool PinMessage { get; set; }

		/// <summary>
		/// The two dates are not compared here, so a ReceivedAfterDate later than
		/// ReceivedBeforeDate is accepted as is.
		/// </summary>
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

		public ExchangeOnlineMailboxRuleImportance? WithImportance { get; set; }

		/// <summary>
		/// The size bounds are two independent nullable numbers, and nothing here checks that the
		/// minimum is below the maximum.
		/// </summary>
		public int? WithinSizeRangeMaximum { get; set; }

		public int? WithinSizeRangeMinimum { get; set; }

		public ExchangeOnlineMailboxRuleSensitivity? WithSensitivity { get; set; }

		public string Comments { get; set; }

		/// <summary>
		/// Returns true as soon as any action field is set: a non-empty string, a true flag or a
		/// MarkImportance value. When none is set, StopProcessingRules alone decides. A rule whose
		/// only action is StopProcessingRules = true still counts as having an action, while one
		/// with only Force, Confirm, WhatIf or Comments set returns false. IsNullOrEmpty treats
		/// null and "" alike, but a string of spaces counts as set.
		/// </summary>
		public bool AnyAction()
		{
			if (string.IsNullOrEmpty(this.ApplyCategory) && string.IsNullOrEmpty(this.ApplySystemCategory) && string.IsNullOrEmpty(this.CopyToFolder) && !this.DeleteMessage && string.IsNullOrEmpty(this.DeleteSystemCategory) && string.IsNullOrEmpty(this.ForwardTo) && string.IsNullOrEmpty(this.ForwardAsAttachmentTo) && !this.MarkAsRead && !this.MarkImportance.HasValue && string.IsNullOrEmpty(this.MoveToFolder) && !this.PinMessage && string.IsNullOrEmpty(this.RedirectTo) && string.IsNullOrEmpty(this.SendTextMessageNotificationTo))
			{
				return this.StopProcessingRules;
			}
			return true;
		}

		/// <summary>
		/// Checks the positive conditions only and ignores the ExceptIf fields. Any non-empty match
		/// string, true flag or nullable with a value counts, and WithSensitivity decides when all
		/// others are unset. The size bounds count separately, so WithinSizeRangeMinimum = 0 alone
		/// returns true, because HasValue is true for 0.
		/// </summary>
		public bool AnyCondition()
		{
			if (string.IsNullOrEmpty(this.BodyContainsWords) && !this.FlaggedForAction.HasValue && string.IsNullOrEmpty(this.From) && string.IsNullOrEmpty(this.FromAddressContainsWords) && string.IsNullOrEmpty(this.FromSubscription) && !this.HasAttachment && string.IsNullOrEmpty(this.HasClassification) && string.IsNullOrEmpty(this.HeaderContainsWords) && !this.MessageTypeMatches.HasValue && !this.MyNameInCcBox && !this.MyNameInToBox && !this.MyNameInToOrCcBox && !this.MyNameNotInToBox && !this.ReceivedAfterDate.HasValue && !this.ReceivedBeforeDate.HasValue && string.IsNullOrEmpty(this.RecipientAddressContainsWords) && !this.SentOnlyToMe && string.IsNullOrEmpty(this.SentTo) && string.IsNullOrEmpty(this.SubjectContainsWords) && string.IsNullOrEmpty(this.SubjectOrBodyContainsWords) && !this.WithImportance.HasValue && !this.WithinSizeRangeMaximum.HasValue && !this.WithinSizeRangeMinimum.HasValue)
			{
				return this.WithSensitivity.HasValue;
			}
			return true;
		}

		/// <summary>
		/// Mirrors AnyCondition over the ExceptIf fields and falls back to ExceptIfWithSensitivity
		/// when every other exception field is unset. The two checks are independent, so a rule can
		/// pass this one while AnyCondition returns false.
		/// </summary>
		public bool AnyExceptCondition()
		{
			if (string.IsNullOrEmpty(this.ExceptIfBodyContainsWords) && !this.ExceptIfFlaggedForAction.HasValue && string.IsNullOrEmpty(this.ExceptIfFrom) && string.IsNullOrEmpty(this.ExceptIfFromAddressContainsWords) && string.IsNullOrEmpty(this.ExceptIfFromSubscription) && !this.ExceptIfHasAttachment && string.IsNullOrEmpty(this.ExceptIfHasClassification) && string.IsNullOrEmpty(this.ExceptIfHeaderContainsWords) && !this.ExceptIfMessageTypeMatches.HasValue && !this.ExceptIfMyNameInCcBox && !this.ExceptIfMyNameInToBox && !this.ExceptIfMyNameInToOrCcBox && !this.ExceptIfMyNameNotInToBox && !this.ExceptIfReceivedAfterDate.HasValue && !this.ExceptIfReceivedBeforeDate.HasValue && string.IsNullOrEmpty(this.ExceptIfRecipientAddressContainsWords) && !this.ExceptIfSentOnlyToMe && string.IsNullOrEmpty(this.ExceptIfSentTo) && string.IsNullOrEmpty(this.ExceptIfSubjectContainsWords) && string.IsNullOrEmpty(this.ExceptIfSubjectOrBodyContainsWords) && !this.ExceptIfWithImportance.HasValue && !this.ExceptIfWithinSizeRangeMaximum.HasValue && !this.ExceptIfWithinSizeRangeMinimum.HasValue)
			{
				return this.ExceptIfWithSensitivity.HasValue;
			}
			return true;
		}

		/// <summary>
		/// A stored flag, separate from the computed IsGlobal. The conversion helper sets it to
		/// true whatever ItemId holds.
		/// </summary>
		public bool IsExchangeGlobalRule { get; set; }

		public bool Enabled { get; set; }

		public bool ValidateOnly { get; set; }
	}
}
