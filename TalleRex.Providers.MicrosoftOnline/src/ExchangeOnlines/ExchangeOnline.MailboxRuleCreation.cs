/*
 * Builds and runs Exchange Online inbox-rule commands for one mailbox. CreateMailboxRuleCommand
 * maps an ExchangeOnlineMailboxRule onto a New-InboxRule or Set-InboxRule runspace command, one
 * parameter per condition, exception and action. Whether it is an update depends only on whether
 * an identity is passed. On update every parameter is sent, with unset values as null; on create
 * only the values that are set are added. CreateMailboxRule grants the tenant admin full access
 * first, then runs the built command, while MoveMailboxRule reads a rule's priority and writes it
 * back shifted by one.
 */
using TalleRex.Providers.Common;
using TalleRex.Providers.Base.Common.Runspace;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using System;
using System.Linq;
using System.Management.Automation;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
        #region Command
        /// <summary>
        /// Returns the command without running it. Pass "New-InboxRule" with a null identity to
        /// create, or "Set-InboxRule" with the rule's identity to update. The mode set by identity
        /// decides, for every parameter below, whether a blank or false value is left out or sent
        /// explicitly.
        /// </summary>
        private EoRunspaceCommand CreateMailboxRuleCommand(string command, string accountName, ExchangeOnlineMailboxRule rule, string identity)
        {
            // Turns a delimited string into a distinct, trimmed array. It splits on '\r' when
            // linebreak is true and on ',' otherwise. With ',' the input "a, b,,a" becomes
            // ["a","b"]. With '\r' the input "x\r\ny" splits into "x" and "\ny", and Trim then
            // strips the leftover '\n'. An empty result is sent as null rather than as an empty
            // array, and only when addIfEmpty is true.
            Action<EoRunspaceCommand, string, string, bool, bool> AddParameterNecessaryOnly = delegate(EoRunspaceCommand cmd, string name, string str, bool addIfEmpty, bool linebreak)
            {
                var strArray = (string.IsNullOrEmpty(str) ? new string[0] : str.Split(linebreak ? '\r' : ',').Select(o => o.Trim()).Where(o => !string.IsNullOrEmpty(o)).Distinct().ToArray());
                if (addIfEmpty || strArray.Length > 0) cmd.AddParameter(name, strArray.Length == 0 ? null : strArray);
            };
            // Uses the same splitting, trimming and add-if-empty rules as
            // AddParameterNecessaryOnly. It is applied to the system-category and classification
            // parameters.
            Action<EoRunspaceCommand, string, string, bool, bool> AddParameterNecessaryOnlySystemCategory = delegate(EoRunspaceCommand cmd, string name, string str, bool addIfEmpty, bool linebreak)
            {
                string[] strArray = (string.IsNullOrEmpty(str) ? new string[0] : str.Split(linebreak ? '\r' : ',').Select(o => o.Trim()).Where(o => !string.IsNullOrEmpty(o)).Distinct().ToArray());
                if (addIfEmpty || strArray.Length > 0) cmd.AddParameter(name, strArray.Length == 0 ? null : strArray);
            };


            // The flag is true for any non-empty identity. It is passed as addIfEmpty, and it is
            // also the left side of every "isForUpdate ||" test below.
            bool isForUpdate = !string.IsNullOrEmpty(identity);
            var ret = new EoRunspaceCommand(command);
            ret.AddParameter("Name", rule.MailboxRuleName);
            ret.AddParameter("Mailbox", accountName);
            // Identity is added only when updating, so New-InboxRule never receives it.
            if (!string.IsNullOrEmpty(identity)) ret.AddParameter("Identity", identity);
            // Confirm:$false and Force stop the cmdlet from waiting on a confirmation prompt
            // inside the runspace.
            ret.AddParameter("Confirm", false);
            ret.AddParameter("Force", true);
            // Sent as a SwitchParameter rather than a bool. On create it appears only when true,
            // and on update its current value is always sent.
            if (isForUpdate || rule.AlwaysDeleteOutlookRulesBlob) ret.AddParameter("AlwaysDeleteOutlookRulesBlob", new SwitchParameter(rule.AlwaysDeleteOutlookRulesBlob));
            // Category-style word lists are split on line breaks, because the last argument is
            // true.
            AddParameterNecessaryOnly(ret, "ApplyCategory", rule.ApplyCategory, isForUpdate, true);
            AddParameterNecessaryOnlySystemCategory(ret, "ApplySystemCategory", rule.ApplySystemCategory, isForUpdate, true);
            AddParameterNecessaryOnly(ret, "BodyContainsWords", rule.BodyContainsWords, isForUpdate, true);
            // The folder name in the rule is resolved to an id through GetMailboxFolderId, which
            // runs only when a folder is given. On update with no folder, null is sent.
            if (isForUpdate || !string.IsNullOrEmpty(rule.CopyToFolder)) ret.AddParameter("CopyToFolder", string.IsNullOrEmpty(rule.CopyToFolder) ? null : GetMailboxFolderId(accountName, rule.CopyToFolder));
            // The plain bool flags follow one pattern. On create they are added only when true,
            // and on update they are sent as they stand, so false is written explicitly.
            if (isForUpdate || rule.DeleteMessage) ret.AddParameter("DeleteMessage", rule.DeleteMessage);
            AddParameterNecessaryOnlySystemCategory(ret, "DeleteSystemCategory", rule.DeleteSystemCategory, isForUpdate, true);
            AddParameterNecessaryOnly(ret, "ExceptIfBodyContainsWords", rule.ExceptIfBodyContainsWords, isForUpdate, true);
            // Nullable enum values are sent as their member name through Enum.GetName, so a value
            // of the FlaggedForAction enum becomes its name string. A null value is sent as null,
            // and only on update.
            if (isForUpdate || rule.ExceptIfFlaggedForAction != null) ret.AddParameter("ExceptIfFlaggedForAction", rule.ExceptIfFlaggedForAction == null ? null : Enum.GetName(typeof(ExchangeOnlineMailboxRuleFlaggedForAction), rule.ExceptIfFlaggedForAction));
            // Address lists such as ExceptIfFrom are comma-separated, because linebreak is false.
            // Word lists are line-separated.
            AddParameterNecessaryOnly(ret, "ExceptIfFrom", rule.ExceptIfFrom, isForUpdate, false);
            AddParameterNecessaryOnly(ret, "ExceptIfFromAddressContainsWords", rule.ExceptIfFromAddressContainsWords, isForUpdate, true);
            if (isForUpdate || rule.ExceptIfHasAttachment) ret.AddParameter("ExceptIfHasAttachment", rule.ExceptIfHasAttachment);
            AddParameterNecessaryOnlySystemCategory(ret, "ExceptIfHasClassification", rule.ExceptIfHasClassification, isForUpdate, true);
            AddParameterNecessaryOnly(ret, "ExceptIfHeaderContainsWords", rule.ExceptIfHeaderContainsWords, isForUpdate, true);
            if (isForUpdate || rule.ExceptIfMessageTypeMatches != null) ret.AddParameter("ExceptIfMessageTypeMatches", rule.ExceptIfMessageTypeMatches == null ? null : Enum.GetName(typeof(ExchangeOnlineMailboxRuleMessageType), rule.ExceptIfMessageTypeMatches));
            if (isForUpdate || rule.ExceptIfMyNameInCcBox) ret.AddParameter("ExceptIfMyNameInCcBox", rule.ExceptIfMyNameInCcBox);
            if (isForUpdate || rule.ExceptIfMyNameInToBox) ret.AddParameter("ExceptIfMyNameInToBox", rule.ExceptIfMyNameInToBox);
            if (isForUpdate || rule.ExceptIfMyNameInToOrCcBox) ret.AddParameter("ExceptIfMyNameInToOrCcBox", rule.ExceptIfMyNameInToOrCcBox);
            if (isForUpdate || rule.ExceptIfMyNameNotInToBox) ret.AddParameter("ExceptIfMyNameNotInToBox", rule.ExceptIfMyNameNotInToBox);
            // Dates are passed as DateTime.ToString() text, which uses the current culture's
            // format.
            if (isForUpdate || rule.ExceptIfReceivedAfterDate != null) ret.AddParameter("ExceptIfReceivedAfterDate", rule.ExceptIfReceivedAfterDate == null ? null : rule.ExceptIfReceivedAfterDate.Value.ToString());
            if (isForUpdate || rule.ExceptIfReceivedBeforeDate != null) ret.AddParameter("ExceptIfReceivedBeforeDate", rule.ExceptIfReceivedBeforeDate == null ? null : rule.ExceptIfReceivedBeforeDate.Value.ToString());
            AddParameterNecessaryOnly(ret, "ExceptIfRecipientAddressContainsWords", rule.ExceptIfRecipientAddressContainsWords, isForUpdate, true);
            if (isForUpdate || rule.ExceptIfSentOnlyToMe) ret.AddParameter("ExceptIfSentOnlyToMe", rule.ExceptIfSentOnlyToMe);
            AddParameterNecessaryOnly(ret, "ExceptIfSentTo", rule.ExceptIfSentTo, isForUpdate, false);
            AddParameterNecessaryOnly(ret, "ExceptIfSubjectContainsWords", rule.ExceptIfSubjectContainsWords, isForUpdate, true);
            AddParameterNecessaryOnly(ret, "ExceptIfSubjectOrBodyContainsWords", rule.ExceptIfSubjectOrBodyContainsWords, isForUpdate, true);
            if (isForUpdate || rule.ExceptIfWithImportance != null) ret.AddParameter("ExceptIfWithImportance", rule.ExceptIfWithImportance == null ? null : Enum.GetName(typeof(ExchangeOnlineMailboxRuleImportance), rule.ExceptIfWithImportance));
            // Size limits are passed as the ToString() text of the nullable value. Null is sent
            // only on update.
            if (isForUpdate || rule.ExceptIfWithinSizeRangeMaximum != null) ret.AddParameter("ExceptIfWithinSizeRangeMaximum", rule.ExceptIfWithinSizeRangeMaximum == null ? null : rule.ExceptIfWithinSizeRangeMaximum.ToString());
            if (isForUpdate || rule.ExceptIfWithinSizeRangeMinimum != null) ret.AddParameter("ExceptIfWithinSizeRangeMinimum", rule.ExceptIfWithinSizeRangeMinimum == null ? null : rule.ExceptIfWithinSizeRangeMinimum.ToString());
            if (isForUpdate || rule.ExceptIfWithSensitivity != null) ret.AddParameter("ExceptIfWithSensitivity", rule.ExceptIfWithSensitivity == null ? null : Enum.GetName(typeof(ExchangeOnlineMailboxRuleSensitivity), rule.ExceptIfWithSensitivity));
            // FlaggedForAction uses the same enum type and name conversion as
            // ExceptIfFlaggedForAction.
            if (isForUpdate || rule.FlaggedForAction != null) ret.AddParameter("FlaggedForAction", rule.FlaggedForAction == null ? null : Enum.GetName(typeof(ExchangeOnlineMailboxRuleFlaggedForAction), rule.FlaggedForAction));
            // Forwarding and redirect targets are comma-separated recipient lists.
            AddParameterNecessaryOnly(ret, "ForwardAsAttachmentTo", rule.ForwardAsAttachmentTo, isForUpdate, false);
            AddParameterNecessaryOnly(ret, "ForwardTo", rule.ForwardTo, isForUpdate, false);
            AddParameterNecessaryOnly(ret, "From", rule.From, isForUpdate, false);
            AddParameterNecessaryOnly(ret, "FromAddressContainsWords", rule.FromAddressContainsWords, isForUpdate, true);
            if (isForUpdate || rule.HasAttachment) ret.AddParameter("HasAttachment", rule.HasAttachment);
            AddParameterNecessaryOnlySystemCategory(ret, "HasClassification", rule.HasClassification, isForUpdate, true);
            AddParameterNecessaryOnly(ret, "HeaderContainsWords", rule.HeaderContainsWords, isForUpdate, true);
            if (isForUpdate || rule.MarkAsRead) ret.AddParameter("MarkAsRead", rule.MarkAsRead);
            if (isForUpdate || rule.MarkImportance != null) ret.AddParameter("MarkImportance", rule.MarkImportance == null ? null : Enum.GetName(typeof(ExchangeOnlineMailboxRuleImportance), rule.MarkImportance));
            if (isForUpdate || rule.MessageTypeMatches != null) ret.AddParameter("MessageTypeMatches", rule.MessageTypeMatches == null ? null : Enum.GetName(typeof(ExchangeOnlineMailboxRuleMessageType), rule.MessageTypeMatches));
            // As with CopyToFolder, null is sent on update when there is no folder, which clears
            // the move action.
            if (isForUpdate || !string.IsNullOrEmpty(rule.MoveToFolder)) ret.AddParameter("MoveToFolder", string.IsNullOrEmpty(rule.MoveToFolder) ? null : GetMailboxFolderId(accountName, rule.MoveToFolder));
            if (isForUpdate || rule.MyNameInCcBox) ret.AddParameter("MyNameInCcBox", rule.MyNameInCcBox);
            if (isForUpdate || rule.MyNameInToBox) ret.AddParameter("MyNameInToBox", rule.MyNameInToBox);
            if (isForUpdate || rule.MyNameInToOrCcBox) ret.AddParameter("MyNameInToOrCcBox", rule.MyNameInToOrCcBox);
            if (isForUpdate || rule.MyNameNotInToBox) ret.AddParameter("MyNameNotInToBox", rule.MyNameNotInToBox);
            if (isForUpdate || rule.PinMessage) ret.AddParameter("PinMessage", rule.PinMessage);
            if (isForUpdate || rule.ReceivedAfterDate != null) ret.AddParameter("ReceivedAfterDate", rule.ReceivedAfterDate == null ? null : rule.ReceivedAfterDate.Value.ToString());
            if (isForUpdate || rule.ReceivedBeforeDate != null) ret.AddParameter("ReceivedBeforeDate", rule.ReceivedBeforeDate == null ? null : rule.ReceivedBeforeDate.Value.ToString());
            AddParameterNecessaryOnly(ret, "RecipientAddressContainsWords", rule.RecipientAddressContainsWords, isForUpdate, true);
            AddParameterNecessaryOnly(ret, "RedirectTo", rule.RedirectTo, isForUpdate, false);
            if (isForUpdate || rule.SentOnlyToMe) ret.AddParameter("SentOnlyToMe", rule.SentOnlyToMe);
            AddParameterNecessaryOnly(ret, "SentTo", rule.SentTo, isForUpdate, false);
            if (isForUpdate || rule.StopProcessingRules) ret.AddParameter("StopProcessingRules", rule.StopProcessingRules);
            AddParameterNecessaryOnly(ret, "SubjectContainsWords", rule.SubjectContainsWords, isForUpdate, true);
            AddParameterNecessaryOnly(ret, "SubjectOrBodyContainsWords", rule.SubjectOrBodyContainsWords, isForUpdate, true);
            // WhatIf is taken from the rule itself. When true, the cmdlet reports the change
            // without applying it.
            if (isForUpdate || rule.WhatIf) ret.AddParameter("WhatIf", rule.WhatIf);
            if (isForUpdate || rule.WithImportance != null) ret.AddParameter("WithImportance", rule.WithImportance == null ? null : Enum.GetName(typeof(ExchangeOnlineMailboxRuleImportance), rule.WithImportance));
            if (isForUpdate || rule.WithinSizeRangeMaximum != null) ret.AddParameter("WithinSizeRangeMaximum", rule.WithinSizeRangeMaximum == null ? null : rule.WithinSizeRangeMaximum.ToString());
            if (isForUpdate || rule.WithinSizeRangeMinimum != null) ret.AddParameter("WithinSizeRangeMinimum", rule.WithinSizeRangeMinimum == null ? null : rule.WithinSizeRangeMinimum.ToString());
            if (isForUpdate || rule.WithSensitivity != null) ret.AddParameter("WithSensitivity", rule.WithSensitivity == null ? null : Enum.GetName(typeof(ExchangeOnlineMailboxRuleSensitivity), rule.WithSensitivity));
            // The caller executes the command, and any folder lookups above have already run by
            // this point.
            return ret;
        }
        #endregion

        #region MailboxRules
        /// <summary>
        /// Moves a rule one step in the processing order. It reads the rule's current priority,
        /// then sets it one lower when moveUp is true or one higher otherwise. The returned result
        /// is always marked successful, and failures surface as exceptions from the lookup or the
        /// execution.
        /// </summary>
        public virtual ResultObject MoveMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity, bool moveUp)
        {
            ExchangeOnlineLog.LogStart("UpdateRulePriotiry");
            ExchangeOnlineLog.DebugInfo("Account: {0}", accountName);
            var ret = new ResultObject() { IsSuccess = true };
            // First() throws InvalidOperationException when no rule matches the identity. The
            // lookup is needed because Set-InboxRule takes an absolute priority, not a relative
            // move.
            var rule = GetMailboxRules(credentials, organizationId, accountName, identity).First();
            var command = new EoRunspaceCommand("Set-InboxRule");
            command.AddParameter("Identity", identity);
            command.AddParameter("Mailbox", accountName);
            // For example, a rule at priority 3 gets 2 when moveUp is true and 4 when it is false.
            command.AddParameter("Priority", rule.Priority + (moveUp ? -1 : 1));
            command.AddParameter("Confirm", false);
            command.AddParameter("Force", true);
            // Only priority-related parameters are sent, so the rule's other settings are left as
            // they are.
            GetRunspaceExecutor(credentials).Execute(command);
            ExchangeOnlineLog.LogEnd("UpdateRulePriotiry");
            return ret;
        }

        /// <summary>
        /// Creates the rule and returns its identity string. That identity can later be passed to
        /// CreateMailboxRuleCommand or MoveMailboxRule for updates.
        /// </summary>
        public virtual string CreateMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, ExchangeOnlineMailboxRule rule)
        {
            ExchangeOnlineLog.LogStart("CreateRule");
            ExchangeOnlineLog.DebugInfo("Account: {0}", accountName);
            try
            {
                // The full-access grant for the tenant admin runs before the rule command, on the
                // same credentials.
                AddMailboxPermissionFullAccessIfNotExistForTentantAdmin(credentials, accountName);
                // A null identity puts CreateMailboxRuleCommand in create mode, so only set values
                // are sent. The first object returned by the cmdlet is passed to
                // GetMailboxRuleIdentity, and First() throws if the cmdlet returns nothing.
                return GetMailboxRuleIdentity(GetRunspaceExecutor(credentials).Execute(CreateMailboxRuleCommand("New-InboxRule", accountName, rule, null)).First());
            }
            finally
            {
                // The end of the log entry is written even when permission setup or execution
                // throws, and the exception still propagates to the caller.
                ExchangeOnlineLog.LogEnd("CreateRule");
            }
        }

        #endregion
    }
}
