/*
 * Converts an on-premises Exchange mailbox rule, from the HostedSolution namespace aliased as hms,
 * into the online rule type. Its single static method builds the result in two stages: an object
 * initializer copies the ids, the name and the first group of settings, then plain assignments
 * copy the rest. Strings, booleans, dates and nullable ints pass through as they are. Each of the
 * nine nullable enum settings goes through a guarded cast. Every result is flagged as an Exchange
 * global rule.
 */
using hms = TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxRuleHelper
    {
        /// <summary>
        /// Assigns each settable property of the new rule from the matching source property. A null
        /// argument throws NullReferenceException on the first property read.
        /// </summary>
        public static ExchangeOnlineMailboxRule ConvertExchangeOnPremiseMailboxRuleToEoMailboxRule(hms.ExchangeMailboxRule exchangeMailboxRule)
        {
            // No assignment here or below reads another property of the new rule, so the order of
            // the copies can change freely.
            var eoMailboxRule = new ExchangeOnlineMailboxRule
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
                ExceptIfBodyContainsWords = exchangeMailboxRule.ExceptIfBodyContainsWords
            };

            // Each nullable enum is read into a local and tested with HasValue. The cast maps by
            // underlying number, not by name: a source member whose number is 1 becomes the online
            // member whose number is 1. So both enum types must give each member the same number.
            // A number with no matching member is stored as an unnamed value rather than failing.
            hms.MailboxrRuleFlaggedForAction? exceptIfFlaggedForAction = exchangeMailboxRule.ExceptIfFlaggedForAction;
            // Without the HasValue guard, casting a null source to the non-nullable online enum
            // would throw InvalidOperationException. The else branch casts null so that both
            // branches share the nullable type and null stays null.
            eoMailboxRule.ExceptIfFlaggedForAction = exceptIfFlaggedForAction.HasValue ? (ExchangeOnlineMailboxRuleFlaggedForAction)exchangeMailboxRule.ExceptIfFlaggedForAction : (ExchangeOnlineMailboxRuleFlaggedForAction?)null;

            eoMailboxRule.ExceptIfFrom = exchangeMailboxRule.ExceptIfFrom;
            eoMailboxRule.ExceptIfFromAddressContainsWords = exchangeMailboxRule.ExceptIfFromAddressContainsWords;
            eoMailboxRule.ExceptIfFromSubscription = exchangeMailboxRule.ExceptIfFromSubscription;
            eoMailboxRule.ExceptIfHasAttachment = exchangeMailboxRule.ExceptIfHasAttachment;
            eoMailboxRule.ExceptIfHasClassification = exchangeMailboxRule.ExceptIfHasClassification;
            eoMailboxRule.ExceptIfHeaderContainsWords = exchangeMailboxRule.ExceptIfHeaderContainsWords;

            // Same guarded cast as above, for the message type exception.
            hms.MailboxrRuleMessageType? exceptIfMessageTypeMatches = exchangeMailboxRule.ExceptIfMessageTypeMatches;
            eoMailboxRule.ExceptIfMessageTypeMatches = exceptIfMessageTypeMatches.HasValue ? (ExchangeOnlineMailboxRuleMessageType)exchangeMailboxRule.ExceptIfMessageTypeMatches : (ExchangeOnlineMailboxRuleMessageType?)null;

            eoMailboxRule.ExceptIfMyNameInCcBox = exchangeMailboxRule.ExceptIfMyNameInCcBox;
            eoMailboxRule.ExceptIfMyNameInToBox = exchangeMailboxRule.ExceptIfMyNameInToBox;
            eoMailboxRule.ExceptIfMyNameInToOrCcBox = exchangeMailboxRule.ExceptIfMyNameInToOrCcBox;
            eoMailboxRule.ExceptIfMyNameNotInToBox = exchangeMailboxRule.ExceptIfMyNameNotInToBox;
            // The dates are nullable on both sides, so they pass through unchanged, null included.
            eoMailboxRule.ExceptIfReceivedAfterDate = exchangeMailboxRule.ExceptIfReceivedAfterDate;
            eoMailboxRule.ExceptIfReceivedBeforeDate = exchangeMailboxRule.ExceptIfReceivedBeforeDate;
            eoMailboxRule.ExceptIfRecipientAddressContainsWords = exchangeMailboxRule.ExceptIfRecipientAddressContainsWords;
            eoMailboxRule.ExceptIfSentOnlyToMe = exchangeMailboxRule.ExceptIfSentOnlyToMe;
            eoMailboxRule.ExceptIfSentTo = exchangeMailboxRule.ExceptIfSentTo;
            eoMailboxRule.ExceptIfSubjectContainsWords = exchangeMailboxRule.ExceptIfSubjectContainsWords;
            eoMailboxRule.ExceptIfSubjectOrBodyContainsWords = exchangeMailboxRule.ExceptIfSubjectOrBodyContainsWords;

            // Same guarded cast, for the importance exception.
            hms.MailboxrRuleImportance? exceptIfWithImportance = exchangeMailboxRule.ExceptIfWithImportance;
            eoMailboxRule.ExceptIfWithImportance = exceptIfWithImportance.HasValue ? (ExchangeOnlineMailboxRuleImportance)exchangeMailboxRule.ExceptIfWithImportance : (ExchangeOnlineMailboxRuleImportance?)null;

            // The size bounds are nullable ints on both sides and copy directly. No check relates
            // the minimum to the maximum.
            eoMailboxRule.ExceptIfWithinSizeRangeMaximum = exchangeMailboxRule.ExceptIfWithinSizeRangeMaximum;
            eoMailboxRule.ExceptIfWithinSizeRangeMinimum = exchangeMailboxRule.ExceptIfWithinSizeRangeMinimum;

            // Same guarded cast, for the sensitivity exception.
            hms.MailboxrRuleSensitivity? exceptIfWithSensitivity = exchangeMailboxRule.ExceptIfWithSensitivity;
            eoMailboxRule.ExceptIfWithSensitivity = exceptIfWithSensitivity.HasValue ? (ExchangeOnlineMailboxRuleSensitivity)exchangeMailboxRule.ExceptIfWithSensitivity : (ExchangeOnlineMailboxRuleSensitivity?)null;


            // The guarded casts from here on cover the condition and action enums:
            // FlaggedForAction, MarkImportance, MessageTypeMatches, WithImportance and
            // WithSensitivity.
            hms.MailboxrRuleFlaggedForAction? flaggedForAction = exchangeMailboxRule.FlaggedForAction;
            eoMailboxRule.FlaggedForAction = flaggedForAction.HasValue ? (ExchangeOnlineMailboxRuleFlaggedForAction)exchangeMailboxRule.FlaggedForAction : (ExchangeOnlineMailboxRuleFlaggedForAction?)null;

            eoMailboxRule.Force = exchangeMailboxRule.Force;
            eoMailboxRule.ForwardAsAttachmentTo = exchangeMailboxRule.ForwardAsAttachmentTo;
            eoMailboxRule.ForwardTo = exchangeMailboxRule.ForwardTo;
            eoMailboxRule.From = exchangeMailboxRule.From;
            eoMailboxRule.FromAddressContainsWords = exchangeMailboxRule.FromAddressContainsWords;
            eoMailboxRule.FromSubscription = exchangeMailboxRule.FromSubscription;
            eoMailboxRule.HasAttachment = exchangeMailboxRule.HasAttachment;
            eoMailboxRule.HasClassification = exchangeMailboxRule.HasClassification;
            eoMailboxRule.HeaderContainsWords = exchangeMailboxRule.HeaderContainsWords;
            eoMailboxRule.MarkAsRead = exchangeMailboxRule.MarkAsRead;

            hms.MailboxrRuleImportance? markImportance = exchangeMailboxRule.MarkImportance;
            eoMailboxRule.MarkImportance = markImportance.HasValue ? (ExchangeOnlineMailboxRuleImportance)exchangeMailboxRule.MarkImportance : (ExchangeOnlineMailboxRuleImportance?)null;

            hms.MailboxrRuleMessageType? messageTypeMatches = exchangeMailboxRule.MessageTypeMatches;
            eoMailboxRule.MessageTypeMatches = messageTypeMatches.HasValue ? (ExchangeOnlineMailboxRuleMessageType)exchangeMailboxRule.MessageTypeMatches : (ExchangeOnlineMailboxRuleMessageType?)null;

            eoMailboxRule.MoveToFolder = exchangeMailboxRule.MoveToFolder;
            eoMailboxRule.MyNameInCcBox = exchangeMailboxRule.MyNameInCcBox;
            eoMailboxRule.MyNameInToBox = exchangeMailboxRule.MyNameInToBox;
            eoMailboxRule.MyNameInToOrCcBox = exchangeMailboxRule.MyNameInToOrCcBox;
            eoMailboxRule.MyNameNotInToBox = exchangeMailboxRule.MyNameNotInToBox;
            eoMailboxRule.PinMessage = exchangeMailboxRule.PinMessage;
            eoMailboxRule.ReceivedAfterDate = exchangeMailboxRule.ReceivedAfterDate;
            eoMailboxRule.ReceivedBeforeDate = exchangeMailboxRule.ReceivedBeforeDate;
            eoMailboxRule.RecipientAddressContainsWords = exchangeMailboxRule.RecipientAddressContainsWords;
            eoMailboxRule.RedirectTo = exchangeMailboxRule.RedirectTo;
            eoMailboxRule.SendTextMessageNotificationTo = exchangeMailboxRule.SendTextMessageNotificationTo;
            eoMailboxRule.SentOnlyToMe = exchangeMailboxRule.SentOnlyToMe;
            eoMailboxRule.SentTo = exchangeMailboxRule.SentTo;
            eoMailboxRule.StopProcessingRules = exchangeMailboxRule.StopProcessingRules;
            eoMailboxRule.SubjectContainsWords = exchangeMailboxRule.SubjectContainsWords;
            eoMailboxRule.SubjectOrBodyContainsWords = exchangeMailboxRule.SubjectOrBodyContainsWords;
            eoMailboxRule.WhatIf = exchangeMailboxRule.WhatIf;

            hms.MailboxrRuleImportance? withImportance = exchangeMailboxRule.WithImportance;
            eoMailboxRule.WithImportance = withImportance.HasValue ? (ExchangeOnlineMailboxRuleImportance)exchangeMailboxRule.WithImportance : (ExchangeOnlineMailboxRuleImportance?)null;

            eoMailboxRule.WithinSizeRangeMaximum = exchangeMailboxRule.WithinSizeRangeMaximum;
            eoMailboxRule.WithinSizeRangeMinimum = exchangeMailboxRule.WithinSizeRangeMinimum;

            hms.MailboxrRuleSensitivity? withSensitivity = exchangeMailboxRule.WithSensitivity;
            eoMailboxRule.WithSensitivity = withSensitivity.HasValue ? (ExchangeOnlineMailboxRuleSensitivity)exchangeMailboxRule.WithSensitivity : (ExchangeOnlineMailboxRuleSensitivity?)null;

            eoMailboxRule.Comments = exchangeMailboxRule.Comments;
            // ValidateOnly, like Force and WhatIf, is copied as a plain field and affects none of
            // the Any checks on the result.
            eoMailboxRule.ValidateOnly = exchangeMailboxRule.ValidateOnly;
            eoMailboxRule.Enabled = exchangeMailboxRule.Enabled;

            // Set last and unconditionally, so every converted rule is marked as an Exchange
            // global rule whatever the source holds. ItemId is still copied, so IsGlobal depends
            // only on whether the source had an ItemId.
            eoMailboxRule.IsExchangeGlobalRule = true;

            // Every field copied is a string or a value type, so the result shares no list or
            // object with the source apart from string references.
            return eoMailboxRule;
        }
    }
}
