/*
 * Translates mailbox inbox-rule requests into Exchange PowerShell cmdlets and runs them for one
 * mailbox: creating, updating, reordering and removing rules, and listing message classifications.
 * CreateMailboxRuleCommand turns an ExchangeMailboxRule into a New-InboxRule or Set-InboxRule
 * command, and the public methods run that command with ExecuteShellCommandEx on the runspace from
 * OpenRunspaceEx. Each rule method opens both runspaces and closes both in a finally block, so
 * they are released even when a cmdlet throws. Update and remove first probe with Get-InboxRule
 * and treat a ManagementObjectNotFoundException reason as "no such rule". GetMessageClassification
 * uses only the plain runspace and ExecuteShellCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Microsoft.Win32;
using System.DirectoryServices;
using System.Collections.ObjectModel;
using TalleRex.Providers.Common;

using Microsoft.Exchange.Data;
using System.Security.Principal;

namespace TalleRex.Providers.HostedSolution
{
    public abstract partial class ExchangeBase : HostingServiceProviderBase, IExchangeServer
    {
        #region Mailbox Rule

        /// <summary>
        /// Builds the command without running it. An empty or null identity means create mode: a
        /// parameter is added only when the rule sets it (flag true, nullable has a value, text
        /// non-empty). A non-empty identity means update mode: every parameter is added, with null
        /// where the rule has no value, so each condition and action is sent explicitly.
        /// </summary>
        private Command CreateMailboxRuleCommand(string command, string accountName, ExchangeMailboxRule rule, string identity)
        {
            #region Helpers
            // Splits text on '\r' when linebreak is true, otherwise on ','; trims each piece,
            // drops empty pieces and removes duplicates. Example: "red\r\nblue\r\nred" with
            // linebreak true splits into "red", "\nblue", "\nred"; trimming removes the '\n',
            // giving ["red","blue"]. The values go in a MultiValuedProperty<string>. When nothing
            // is left, null is added, but only if addIfEmpty is set.
            Action<Command, string, string, bool, bool> applyArrayParameter = (cmd, name, str, addIfEmpty, linebreak)
                =>
                {
                    var arrayValue = string.IsNullOrEmpty(str) ? new string[0] : str.Split(linebreak ? '\r' : ',').Select(o => o.Trim()).Where(o => !string.IsNullOrEmpty(o)).Distinct().ToArray();
                    if (addIfEmpty || arrayValue.Length > 0)
                    {
                        cmd.Parameters.Add(name, arrayValue.Length == 0 ? null : new MultiValuedProperty<string>(arrayValue));
                    }
                };

            // Same splitting and filtering as applyArrayParameter, but passes a plain string array
            // instead of a MultiValuedProperty. Used for the address lists (From, SentTo,
            // ForwardTo, RedirectTo and their exceptions), which are comma-separated, and for the
            // classification lists, which are split on line breaks.
            Action<Command, string, string, bool, bool> applyArrayParameter2 = (cmd, name, str, addIfEmpty, linebreak)
                =>
                {
                    var arrayValue = string.IsNullOrEmpty(str) ? new string[0] : str.Split(linebreak ? '\r' : ',').Select(o => o.Trim()).Where(o => !string.IsNullOrEmpty(o)).Distinct().ToArray();
                    if (addIfEmpty || arrayValue.Length > 0)
                    {
                        cmd.Parameters.Add(name, arrayValue.Length == 0 ? null : arrayValue);
                    }
                };
            #endregion

            // Derived only from identity, and passed as addIfEmpty to every array helper below, so
            // in update mode empty lists are sent as null.
            bool updateMode = !string.IsNullOrEmpty(identity);
            var result = new Command(command);
            result.Parameters.Add("Name", rule.MailboxRuleName);
            result.Parameters.Add("Mailbox", accountName);
            if (!string.IsNullOrEmpty(identity))
                result.Parameters.Add("Identity", identity);
            // Confirm false and Force true stop the cmdlet from prompting, which an unattended
            // runspace could not answer.
            result.Parameters.Add("Confirm", false);
            result.Parameters.Add("Force", true);
            // Sent as a SwitchParameter built from the rule's flag. In create mode it appears only
            // when the flag is true; in update mode a false value is also sent.
            if (updateMode || rule.AlwaysDeleteOutlookRulesBlob)
                result.Parameters.Add("AlwaysDeleteOutlookRulesBlob", new SwitchParameter(rule.AlwaysDeleteOutlookRulesBlob));

            applyArrayParameter(result, "ApplyCategory", rule.ApplyCategory, updateMode, true);
            // ApplySystemCategory is added only when the provider code is exactly "Exchange2016";
            // any other code omits it, even in update mode.
            if (ProviderSettings.ProviderCode == "Exchange2016")
                applyArrayParameter(result, "ApplySystemCategory", rule.ApplySystemCategory, updateMode, true);
            applyArrayParameter(result, "BodyContainsWords", rule.BodyContainsWords, updateMode, true);

            // A folder name is resolved to a folder id through GetMailboxFolderId for this account
            // before it is sent. In update mode an empty name sends null.
            if (updateMode || !string.IsNullOrEmpty(rule.CopyToFolder))
                result.Parameters.Add("CopyToFolder", string.IsNullOrEmpty(rule.CopyToFolder) ? null : GetMailboxFolderId(accountName, rule.CopyToFolder));
            // Boolean conditions and actions follow one pattern: in create mode they are added
            // only when true, in update mode they are always added with their current value.
            if (updateMode || rule.DeleteMessage)
                result.Parameters.Add("DeleteMessage", rule.DeleteMessage);

            // Like ApplySystemCategory, DeleteSystemCategory is sent only for the "Exchange2016"
            // provider code.
            if (ProviderSettings.ProviderCode == "Exchange2016")
                applyArrayParameter(result, "DeleteSystemCategory", rule.DeleteSystemCategory, updateMode, true);
            applyArrayParameter(result, "ExceptIfBodyContainsWords", rule.ExceptIfBodyContainsWords, updateMode, true);
            // Enum-valued options are sent as the enum member's name from Enum.GetName, not as its
            // number; a nullable with no value sends null in update mode.
            if (updateMode || rule.ExceptIfFlaggedForAction.HasValue)
                result.Parameters.Add("ExceptIfFlaggedForAction", !rule.ExceptIfFlaggedForAction.HasValue ? null : Enum.GetName(typeof(MailboxrRuleFlaggedForAction), rule.ExceptIfFlaggedForAction.Value));
            // Sender and recipient lists are split on commas (linebreak false), while word lists
            // such as the next one are split on line breaks.
            applyArrayParameter2(result, "ExceptIfFrom", rule.ExceptIfFrom, updateMode, false);
            applyArrayParameter(result, "ExceptIfFromAddressContainsWords", rule.ExceptIfFromAddressContainsWords, updateMode, true);
            if (updateMode || rule.ExceptIfHasAttachment)
                result.Parameters.Add("ExceptIfHasAttachment", rule.ExceptIfHasAttachment);
            // Classifications are split on line breaks, unlike the comma-separated address lists,
            // and are passed as a plain array.
            applyArrayParameter2(result, "ExceptIfHasClassification", rule.ExceptIfHasClassification, updateMode, true);
            applyArrayParameter(result, "ExceptIfHeaderContainsWords", rule.ExceptIfHeaderContainsWords, updateMode, true);
            if (updateMode || rule.ExceptIfMessageTypeMatches.HasValue)
                result.Parameters.Add("ExceptIfMessageTypeMatches", !rule.ExceptIfMessageTypeMatches.HasValue ? null : Enum.GetName(typeof(MailboxrRuleMessageType), rule.ExceptIfMessageTypeMatches.Value));
            if (updateMode || rule.ExceptIfMyNameInCcBox)
                result.Parameters.Add("ExceptIfMyNameInCcBox", rule.ExceptIfMyNameInCcBox);
            if (updateMode || rule.ExceptIfMyNameInToBox)
                result.Parameters.Add("ExceptIfMyNameInToBox", rule.ExceptIfMyNameInToBox);
            if (updateMode || rule.ExceptIfMyNameInToOrCcBox)
                result.Parameters.Add("ExceptIfMyNameInToOrCcBox", rule.ExceptIfMyNameInToOrCcBox);
            if (updateMode || rule.ExceptIfMyNameNotInToBox)
                result.Parameters.Add("ExceptIfMyNameNotInToBox", rule.ExceptIfMyNameNotInToBox);
            // Dates are passed as the text from the value's default ToString(), not as the value
            // itself.
            if (updateMode || rule.ExceptIfReceivedAfterDate.HasValue)
                result.Parameters.Add("ExceptIfReceivedAfterDate", !rule.ExceptIfReceivedAfterDate.HasValue ? null : rule.ExceptIfReceivedAfterDate.Value.ToString());
            if (updateMode || rule.ExceptIfReceivedBeforeDate.HasValue)
                result.Parameters.Add("ExceptIfReceivedBeforeDate", !rule.ExceptIfReceivedBeforeDate.HasValue ? null : rule.ExceptIfReceivedBeforeDate.Value.ToString());
            applyArrayParameter(result, "ExceptIfRecipientAddressContainsWords", rule.ExceptIfRecipientAddressContainsWords, updateMode, true);
            if (updateMode || rule.ExceptIfSentOnlyToMe)
                result.Parameters.Add("ExceptIfSentOnlyToMe", rule.ExceptIfSentOnlyToMe);
            applyArrayParameter2(result, "ExceptIfSentTo", rule.ExceptIfSentTo, updateMode, false);
            applyArrayParameter(result, "ExceptIfSubjectContainsWords", rule.ExceptIfSubjectContainsWords, updateMode, true);
            applyArrayParameter(result, "ExceptIfSubjectOrBodyContainsWords", rule.ExceptIfSubjectOrBodyContainsWords, updateMode, true);
            if (updateMode || rule.ExceptIfWithImportance.HasValue)
                result.Parameters.Add("ExceptIfWithImportance", !rule.ExceptIfWithImportance.HasValue ? null : Enum.GetName(typeof(MailboxrRuleImportance), rule.ExceptIfWithImportance.Value));
            // ToString() is called on the nullable itself. That is safe here because this branch
            // uses it only when HasValue is true, and then it yields the same text as
            // Value.ToString().
            if (updateMode || rule.ExceptIfWithinSizeRangeMaximum.HasValue)
                result.Parameters.Add("ExceptIfWithinSizeRangeMaximum", !rule.ExceptIfWithinSizeRangeMaximum.HasValue ? null : rule.ExceptIfWithinSizeRangeMaximum.ToString());
            if (updateMode || rule.ExceptIfWithinSizeRangeMinimum.HasValue)
                result.Parameters.Add("ExceptIfWithinSizeRangeMinimum", !rule.ExceptIfWithinSizeRangeMinimum.HasValue ? null : rule.ExceptIfWithinSizeRangeMinimum.ToString());
            if (updateMode || rule.ExceptIfWithSensitivity.HasValue)
                result.Parameters.Add("ExceptIfWithSensitivity", !rule.ExceptIfWithSensitivity.HasValue ? null : Enum.GetName(typeof(MailboxrRuleSensitivity), rule.ExceptIfWithSensitivity.Value));
            if (updateMode || rule.FlaggedForAction.HasValue)
                result.Parameters.Add("FlaggedForAction", !rule.FlaggedForAction.HasValue ? null : Enum.GetName(typeof(MailboxrRuleFlaggedForAction), rule.FlaggedForAction.Value));
            applyArrayParameter2(result, "ForwardAsAttachmentTo", rule.ForwardAsAttachmentTo, updateMode, false);
            applyArrayParameter2(result, "ForwardTo", rule.ForwardTo, updateMode, false);
            applyArrayParameter2(result, "From", rule.From, updateMode, false);
            applyArrayParameter(result, "FromAddressContainsWords", rule.FromAddressContainsWords, updateMode, true);                
            if (updateMode || rule.HasAttachment)
                result.Parameters.Add("HasAttachment", rule.HasAttachment);
            // HasClassification mirrors ExceptIfHasClassification: it is split on line breaks and
            // passed as a plain array.
            applyArrayParameter2(result, "HasClassification", rule.HasClassification, updateMode, true);
            applyArrayParameter(result, "HeaderContainsWords", rule.HeaderContainsWords, updateMode, true);
            if (updateMode || rule.MarkAsRead)
                result.Parameters.Add("MarkAsRead", rule.MarkAsRead);
            if (updateMode || rule.MarkImportance.HasValue)
                result.Parameters.Add("MarkImportance", !rule.MarkImportance.HasValue ? null : Enum.GetName(typeof(MailboxrRuleImportance), rule.MarkImportance.Value));
            if (updateMode || rule.MessageTypeMatches.HasValue)
                result.Parameters.Add("MessageTypeMatches", !rule.MessageTypeMatches.HasValue ? null : Enum.GetName(typeof(MailboxrRuleMessageType), rule.MessageTypeMatches.Value));
            // This is always added in update mode, and in create mode only when a folder name is given.
            if (updateMode || !string.IsNullOrEmpty(rule.MoveToFolder))
                result.Parameters.Add("MoveToFolder", string.IsNullOrEmpty(rule.MoveToFolder) ? null : GetMailboxFolderId(accountName, rule.MoveToFolder));
            if (updateMode || rule.MyNameInCcBox)
                result.Parameters.Add("MyNameInCcBox", rule.MyNameInCcBox);
            if (updateMode || rule.MyNameInToBox)
                result.Parameters.Add("MyNameInToBox", rule.MyNameInToBox);
            if (updateMode || rule.MyNameInToOrCcBox)
                result.Parameters.Add("MyNameInToOrCcBox", rule.MyNameInToOrCcBox);
            if (updateMode || rule.MyNameNotInToBox)
                result.Parameters.Add("MyNameNotInToBox", rule.MyNameNotInToBox);
            // PinMessage is a third option gated on the "Exchange2016" provider code; for other
            // codes it is never sent.
            if (ProviderSettings.ProviderCode == "Exchange2016")
            {
                if (updateMode || rule.PinMessage)
                    result.Parameters.Add("PinMessage", rule.PinMessage);
            }    
            if (updateMode || rule.ReceivedAfterDate.HasValue)
                result.Parameters.Add("ReceivedAfterDate", !rule.ReceivedAfterDate.HasValue ? null : rule.ReceivedAfterDate.Value.ToString());
            if (updateMode || rule.ReceivedBeforeDate.HasValue)
                result.Parameters.Add("ReceivedBeforeDate", !rule.ReceivedBeforeDate.HasValue ? null : rule.ReceivedBeforeDate.Value.ToString());
            applyArrayParameter(result, "RecipientAddressContainsWords", rule.RecipientAddressContainsWords, updateMode, true);
            applyArrayParameter2(result, "RedirectTo", rule.RedirectTo, updateMode, false);
            if (updateMode || rule.SentOnlyToMe)
                result.Parameters.Add("SentOnlyToMe", rule.SentOnlyToMe);
            applyArrayParameter2(result, "SentTo", rule.SentTo, updateMode, false);
            if (updateMode || rule.StopProcessingRules)
                result.Parameters.Add("StopProcessingRules", rule.StopProcessingRules);
            applyArrayParameter(result, "SubjectContainsWords", rule.SubjectContainsWords, updateMode, true);
            applyArrayParameter(result, "SubjectOrBodyContainsWords", rule.SubjectOrBodyContainsWords, updateMode, true);
            // WhatIf is taken from the rule instead of being fixed, so a rule with it set asks the
            // cmdlet to report what it would do rather than do it.
            if (updateMode || rule.WhatIf)
                result.Parameters.Add("WhatIf", rule.WhatIf);
            if (updateMode || rule.WithImportance.HasValue)
                result.Parameters.Add("WithImportance", !rule.WithImportance.HasValue ? null : Enum.GetName(typeof(MailboxrRuleImportance), rule.WithImportance.Value));
            if (updateMode || rule.WithinSizeRangeMaximum.HasValue)
                result.Parameters.Add("WithinSizeRangeMaximum", !rule.WithinSizeRangeMaximum.HasValue ? null : rule.WithinSizeRangeMaximum.ToString());
            if (updateMode || rule.WithinSizeRangeMinimum.HasValue)
                result.Parameters.Add("WithinSizeRangeMinimum", !rule.WithinSizeRangeMinimum.HasValue ? null : rule.WithinSizeRangeMinimum.ToString());
            if (updateMode || rule.WithSensitivity.HasValue)
                result.Parameters.Add("WithSensitivity", !rule.WithSensitivity.HasValue ? null : Enum.GetName(typeof(MailboxrRuleSensitivity), rule.WithSensitivity.Value));

            // Callers run the returned command themselves on the Ex runspace.
            return result;
        }

        /// <summary>
        /// Moves a rule by one priority step: moving up subtracts 1 from its current Priority,
        /// moving down adds 1. Example: a rule at priority 3 becomes 2 when moveUp is true and 4
        /// when it is false.
        /// </summary>
        public virtual ResultObject MoveMailboxRule(string organizationId, string accountName, string identity, bool moveUp)
        {
            ExchangeLog.LogStart("UpdateRulePriotiry");
            ExchangeLog.DebugInfo("Account: {0}", accountName);
            ResultObject res = new ResultObject { IsSuccess = true };

            Runspace runspace = null, runspaceEx = null;
            try
            {
                // The current priority is read through GetMailboxRules before any runspace is
                // opened; First() throws if no rule matches the identity.
                ExchangeMailboxRuleInstance rule = GetMailboxRules(organizationId, accountName, identity).First();
                runspace = OpenRunspace();
                runspaceEx = OpenRunspaceEx();

                Command cmd = new Command("Set-InboxRule");
                cmd.Parameters.Add("Identity", identity);
                cmd.Parameters.Add("Mailbox", accountName);
                cmd.Parameters.Add("Priority", rule.Priority + (moveUp ? -1 : 1));
                cmd.Parameters.Add("Confirm", false);
                cmd.Parameters.Add("Force", true);
                // Only the Ex runspace runs the command; the plain runspace is opened and closed
                // around it.
                ExecuteShellCommandEx(runspaceEx, cmd, true);
            }
            finally
            {
                CloseRunspace(runspace);
                CloseRunspaceEx(runspaceEx);
            }
            // Logged only when no exception occurred, since it sits after the finally block.
            ExchangeLog.LogEnd("UpdateRulePriotiry");

            // Always returns success; failures surface as exceptions, not as error codes.
            return res;
        }


        /// <summary>
        /// Creates the rule with New-InboxRule in create mode (identity null) and returns the
        /// identity of the new rule, read from the first object the cmdlet returns.
        /// </summary>
        public virtual string CreateMailboxRule(string organizationId, string accountName, ExchangeMailboxRule rule)
        {
            ExchangeLog.LogStart("CreateRule");
            ExchangeLog.DebugInfo("Account: {0}", accountName);
            ResultObject res = new ResultObject { IsSuccess = true };

            Runspace runspace = null, runspaceEx = null;
            try
            {
                runspace = OpenRunspace();
                runspaceEx = OpenRunspaceEx();

                // First() throws if the cmdlet returns no objects; the finally block below still
                // closes both runspaces and writes the end log entry.
                return GetMailboxRuleIdentity(ExecuteShellCommandEx(runspaceEx, CreateMailboxRuleCommand("New-InboxRule", accountName, rule, null), true).First());
            }
            finally
            {
                CloseRunspace(runspace);
                CloseRunspaceEx(runspaceEx);
                // Unlike the other methods, the end log entry is in finally, so it is written even
                // when creation fails.
                ExchangeLog.LogEnd("CreateRule");
            }

        }

        /// <summary>
        /// Updates an existing rule in place. It returns a failed result with the "DoesNotExist"
        /// code instead of throwing when the identity cannot be found.
        /// </summary>
        public virtual ResultObject UpdateMailboxRule(string organizationId, string accountName, ExchangeMailboxRule rule, string identity)
        {
            ExchangeLog.LogStart("UpdateRule");
            ExchangeLog.DebugInfo("Account: {0}", accountName);
            ResultObject res = new ResultObject { IsSuccess = true };

            Runspace runspace = null, runspaceEx = null;
            try
            {
                runspace = OpenRunspace();
                runspaceEx = OpenRunspaceEx();

                //check whether the rule exists
                Command cmd = new Command("Get-InboxRule");
                cmd.Parameters.Add("Mailbox", accountName);
                cmd.Parameters.Add("Identity", identity);
                PSObject psMmbx = null;
                try
                {
                    // FirstOrDefault gives null when the cmdlet returns nothing, which is treated
                    // the same as a not-found error.
                    psMmbx = ExecuteShellCommandEx(runspaceEx, cmd, true).FirstOrDefault();
                }
                catch (RemoteException ex)
                {
                    // Only a not-found reason is absorbed, leaving psMmbx null; any other remote
                    // error is rethrown with a bare throw, which keeps its stack trace.
                    if (ex.ErrorRecord.CategoryInfo.Reason != "ManagementObjectNotFoundException")
                        throw;
                }

                // Set-InboxRule is built in update mode because identity is passed, so every
                // option is sent and unset ones go as null.
                if (psMmbx != null)
                    ExecuteShellCommandEx(runspaceEx, CreateMailboxRuleCommand("Set-InboxRule", accountName, rule, identity), true);
                else
                    res = new ResultObject() { IsSuccess = false, ErrorCodes = new List<string> { "DoesNotExist" } };
            }
            finally
            {
                CloseRunspace(runspace);
                CloseRunspaceEx(runspaceEx);
            }
            ExchangeLog.LogEnd("UpdateRule");
            return res;
        }

        /// <summary>
        /// Removes a rule by identity. A rule that does not exist is not an error: the method still
        /// returns success, so repeating a removal is harmless.
        /// </summary>
        public virtual ResultObject RemoveMailboxRule(string organizationId, string accountName, string identity)
        {
            ExchangeLog.LogStart("RemoveRule");
            ExchangeLog.DebugInfo("Account: {0}", accountName);
            ResultObject res = new ResultObject { IsSuccess = true };

            Runspace runspace = null, runspaceEx = null;
            try
            {
                runspace = OpenRunspace();
                runspaceEx = OpenRunspaceEx();

                //check whether the rule exists
                Command cmd = new Command("Get-InboxRule");
                cmd.Parameters.Add("Mailbox", accountName);
                cmd.Parameters.Add("Identity", identity);
                PSObject psMmbx = null;
                try
                {
                    psMmbx = ExecuteShellCommandEx(runspaceEx, cmd, true).FirstOrDefault();
                }
                catch (RemoteException ex)
                {
                    // Same probe as in UpdateMailboxRule: a not-found reason means "already gone",
                    // and any other error propagates.
                    if (ex.ErrorRecord.CategoryInfo.Reason != "ManagementObjectNotFoundException")
                        throw;
                }

                if (psMmbx != null)
                {
                    // The probe command variable is reused for the removal; Identity and Mailbox
                    // are set again because this is a new Command.
                    cmd = new Command("Remove-InboxRule");
                    cmd.Parameters.Add("Mailbox", accountName);
                    cmd.Parameters.Add("Confirm", false);
                    cmd.Parameters.Add("Force", true);
                    cmd.Parameters.Add("Identity", identity);
                    ExecuteShellCommandEx(runspaceEx, cmd, true);
                }
            }
            finally
            {
                CloseRunspace(runspace);
                CloseRunspaceEx(runspaceEx);
            }
            ExchangeLog.LogEnd("RemoveRule");

            return res;
        }

        /// <summary>
        /// Lists the message classifications from Get-MessageClassification as identity and
        /// display-name pairs for the rule classification options. Errors are logged and swallowed,
        /// so callers get whatever was collected before the failure, possibly an empty array, and
        /// never an exception.
        /// </summary>
        public virtual MailboxrRuleMessageClassification[] GetMessageClassification()
        {
            ExchangeLog.LogStart("GetMessageClassification");

            List<MailboxrRuleMessageClassification> mrc = new List<MailboxrRuleMessageClassification>();

            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();

                Command cmd = new Command("Get-MessageClassification");

                Collection<PSObject> res = ExecuteShellCommand(runspace, cmd);

                // A null result collection is skipped and yields an empty array.
                if (res != null)
                {
                    foreach (PSObject mr in res)
                    {
                        // GetString falls back to "" when a property is missing, so entries never
                        // carry null names.
                        mrc.Add(new MailboxrRuleMessageClassification()
                        {
                            Identity = mr.GetString("Identity", ""),
                            DisplayName = mr.GetString("DisplayName", "")
                        });
                    }

                }
            }
            catch (Exception ex)
            {
                // Swallowed after logging so a failing lookup still returns an array.
                ExchangeLog.LogError(ex);
            }
            finally
            {
                CloseRunspace(runspace);
            }
            ExchangeLog.LogEnd("GetMessageClassification");
            return mrc.ToArray();
        }

        #endregion
    }
    
}
