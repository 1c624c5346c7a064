/*
 * Builds an online mailbox rule from an on-premise ExchangeMailboxRule in a single object
 * initializer. Plain values such as strings, booleans, integers and dates are assigned straight
 * across, and the nullable enum fields are converted one by one. The result is a new object, so
 * later assignments on it leave the source unchanged. The result is always marked with
 * IsExchangeGlobalRule set to true.
 */
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
	/// <summary>
	/// Stateless holder for the static conversion. It keeps no fields, so calls need no shared
	/// setup and do not depend on each other.
	/// </summary>
	public class ExchangeOnlineMailboxRuleHelper
	{
		/// <summary>
		/// The argument must not be null, because the first read in the initializer dereferences it
		/// and throws NullReferenceException. ItemId is copied unchanged, so the result's IsGlobal
		/// follows the source's ItemId even though IsExchangeGlobalRule is forced to true.
		/// </summary>
		public static ExchangeOnlineMailboxRule ConvertExchangeOnPremiseMailboxRuleToEoMailboxRule(ExchangeMailboxRule exchangeMailboxRule)
		{
			// Each nullable enum field uses the same pattern: a null source stays null, and
			// otherwise the value is cast to the matching online enum type. When the source is an
			// enum, the cast works on the underlying number, not the member name. For example, a
			// source member with value 2 becomes whichever online member has value 2, or an
			// unnamed 2 if none does. Properties left out of this initializer keep their defaults,
			// so a property added to either rule type must be listed here to be carried over.
			return new ExchangeOnlineMailboxRule
			{
				MailboxRuleID = exchangeMailboxRule.MailboxRuleID,
				MailboxRuleName = exchangeMailboxRule.MailboxRuleName,
				ItemId = exchangeMailboxRule.ItemId,
				AddToNewMailboxesAutomatically = exchangeMailboxRule.AddToNewMailboxesAutomatically,
				AlwaysDeleteOutlookRulesBlob = exchangeMailboxRule.AlwaysDeleteOutlookRulesBlob,
				ApplyCategory = exchangeMailboxRule.ApplyCategory,
				ApplySystemCategory = exchangeMailboxRule.ApplySystemCategory,
				BodyContainsWords = exchangeMailboxRule.BodyContainsWords,
				Confirm = exchangeMailboxRule.Confirm,
				CopyToFolder = exchangeMailboxRule.CopyToFolder,
				DeleteMessage = exchangeMailboxRule.DeleteMessage,
				DeleteSystemCategory = exchangeMailboxRule.DeleteSystemCategory,
				DomainController = exchangeMailboxRule.DomainController,
				ExceptIfBodyContainsWords = exchangeMailboxRule.ExceptIfBodyContainsWords,
				ExceptIfFlaggedForAction = ((exchangeMailboxRule.ExceptIfFlaggedForAction != null) ? ((ExchangeOnlineMailboxRuleFlaggedForAction?)exchangeMailboxRule.ExceptIfFlaggedForAction.Value) : null),
				ExceptIfFrom = exchangeMailboxRule.ExceptIfFrom,
				ExceptIfFromAddressContainsWords = exchangeMailboxRule.ExceptIfFromAddressContainsWords,
				ExceptIfFromSubscription = exchangeMailboxRule.ExceptIfFromSubscription,
				ExceptIfHasAttachment = exchangeMailboxRule.ExceptIfHasAttachment,
				ExceptIfHasClassification = exchangeMailboxRule.ExceptIfHasClassification,
				ExceptIfHeaderContainsWords = exchangeMailboxRule.ExceptIfHeaderContainsWords,
				ExceptIfMessageTypeMatches = ((exchangeMailboxRule.ExceptIfMessageTypeMatches != null) ? ((ExchangeOnlineMailboxRuleMessageType?)exchangeMailboxRule.ExceptIfMessageTypeMatches.Value) : null),
				ExceptIfMyNameInCcBox = exchangeMailboxRule.ExceptIfMyNameInCcBox,
				ExceptIfMyNameInToBox = exchangeMailboxRule.ExceptIfMyNameInToBox,
				ExceptIfMyNameInToOrCcBox = exchangeMailboxRule.ExceptIfMyNameInToOrCcBox,
				ExceptIfMyNameNotInToBox = exchangeMailboxRule.ExceptIfMyNameNotInToBox,
				ExceptIfReceivedAfterDate = exchangeMailboxRule.ExceptIfReceivedAfterDate,
				ExceptIfReceivedBeforeDate = exchangeMailboxRule.ExceptIfReceivedBeforeDate,
				ExceptIfRecipientAddressContainsWords = exchangeMailboxRule.ExceptIfRecipientAddressContainsWords,
				ExceptIfSentOnlyToMe = exchangeMailboxRule.ExceptIfSentOnlyToMe,
				ExceptIfSentTo = exchangeMailboxRule.ExceptIfSentTo,
				ExceptIfSubjectContainsWords = exchangeMailboxRule.ExceptIfSubjectContainsWords,
				ExceptIfSubjectOrBodyContainsWords = exchangeMailboxRule.ExceptIfSubjectOrBodyContainsWords,
				ExceptIfWithImportance = ((exchangeMailboxRule.ExceptIfWithImportance != null) ? ((ExchangeOnlineMailboxRuleImportance?)exchangeMailboxRule.ExceptIfWithImportance.Value) : null),
				ExceptIfWithinSizeRangeMaximum = exchangeMailboxRule.ExceptIfWithinSizeRangeMaximum,
				ExceptIfWithinSizeRangeMinimum = exchangeMailboxRule.ExceptIfWithinSizeRangeMinimum,
				ExceptIfWithSensitivity = ((exchangeMailboxRule.ExceptIfWithSensitivity != null) ? ((ExchangeOnlineMailboxRuleSensitivity?)exchangeMailboxRule.ExceptIfWithSensitivity.Value) : null),
				FlaggedForAction = ((exchangeMailboxRule.FlaggedForAction != null) ? ((ExchangeOnlineMailboxRuleFlaggedForAction?)exchangeMailboxRule.FlaggedForAction.Value) : null),
				Force = exchangeMailboxRule.Force,
				ForwardAsAttachmentTo = exchangeMailboxRule.ForwardAsAttachmentTo,
				ForwardTo = exchangeMailboxRule.ForwardTo,
				From = exchangeMailboxRule.From,
				FromAddressContainsWords = exchangeMailboxRule.FromAddressContainsWords,
				FromSubscription = exchangeMailboxRule.FromSubscription,
				HasAttachment = exchangeMailboxRule.HasAttachment,
				HasClassification = exchangeMailboxRule.HasClassification,
				HeaderContainsWords = exchangeMailboxRule.HeaderContainsWords,
				MarkAsRead = exchangeMailboxRule.MarkAsRead,
				MarkImportance = ((exchangeMailboxRule.MarkImportance != null) ? ((ExchangeOnlineMailboxRuleImportance?)exchangeMailboxRule.MarkImportance.Value) : null),
				MessageTypeMatches = ((exchangeMailboxRule.MessageTypeMatches != null) ? ((ExchangeOnlineMailboxRuleMessageType?)exchangeMailboxRule.MessageTypeMatches.Value) : null),
				MoveToFolder = exchangeMailboxRule.MoveToFolder,
				MyNameInCcBox = exchangeMailboxRule.MyNameInCcBox,
				MyNameInToBox = exchangeMailboxRule.MyNameInToBox,
				MyNameInToOrCcBox = exchangeMailboxRule.MyNameInToOrCcBox,
				MyNameNotInToBox = exchangeMailboxRule.MyNameNotInToBox,
				PinMessage = exchangeMailboxRule.PinMessage,
				ReceivedAfterDate = exchangeMailboxRule.ReceivedAfterDate,
				ReceivedBeforeDate = exchangeMailboxRule.ReceivedBeforeDate,
				RecipientAddressContainsWords = exchangeMailboxRule.RecipientAddressContainsWords,
				RedirectTo = exchangeMailboxRule.RedirectTo,
				SendTextMessageNotificationTo = exchangeMailboxRule.SendTextMessageNotificationTo,
				SentOnlyToMe = exchangeMailboxRule.SentOnlyToMe,
				SentTo = exchangeMailboxRule.SentTo,
				StopProcessingRules = exchangeMailboxRule.StopProcessingRules,
				SubjectContainsWords = exchangeMailboxRule.SubjectContainsWords,
				SubjectOrBodyContainsWords = exchangeMailboxRule.SubjectOrBodyContainsWords,
				WhatIf = exchangeMailboxRule.WhatIf,
				WithImportance = ((exchangeMailboxRule.WithImportance != null) ? ((ExchangeOnlineMailboxRuleImportance?)exchangeMailboxRule.WithImportance.Value) : null),
				WithinSizeRangeMaximum = exchangeMailboxRule.WithinSizeRangeMaximum,
				WithinSizeRangeMinimum = exchangeMailboxRule.WithinSizeRangeMinimum,
				WithSensitivity = ((exchangeMailboxRule.WithSensitivity != null) ? ((ExchangeOnlineMailboxRuleSensitivity?)exchangeMailboxRule.WithSensitivity.Value) : null),
				Comments = exchangeMailboxRule.Comments,
				ValidateOnly = exchangeMailboxRule.ValidateOnly,
				Enabled = exchangeMailboxRule.Enabled,
				IsExchangeGlobalRule = true
			};
		}
	}
}
