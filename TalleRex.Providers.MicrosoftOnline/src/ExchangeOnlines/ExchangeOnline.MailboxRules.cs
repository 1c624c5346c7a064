/*
 * Manages Exchange Online inbox rules for one mailbox by running remote PowerShell commands
 * through the executor returned by GetRunspaceExecutor. Updating and removing both first look the
 * rule up with Get-InboxRule, and count a remote error whose reason is
 * ManagementObjectNotFoundException as "no such rule". They then run Set-InboxRule, built by
 * CreateMailboxRuleCommand, or Remove-InboxRule. GetMailboxRules turns each Get-InboxRule result
 * into a rule instance by flattening list properties into joined strings, stripping quoted display
 * names from recipient entries and pulling byte counts out of size text. GetMessageClassification
 * logs failures instead of throwing them, while GetMailboxRules logs and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TalleRex.Providers.ExchangeOnlineServices;
using System.Management.Automation;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
        /// <summary>
        /// Returns IsSuccess true once Set-InboxRule has run. If the lookup finds no rule, it
        /// returns a failed result with the single error code "DoesNotExist" and sends no change.
        /// </summary>
        public virtual ResultObject UpdateMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName,
            ExchangeOnlineMailboxRule rule, string identity)
        {
            ExchangeOnlineLog.LogStart("UpdateRule");
            ExchangeOnlineLog.DebugInfo("Account: {0}", accountName);

            var result = new ResultObject { IsSuccess = true};

            // Runs before the lookup, so whatever it sets up on accountName is in place before
            // Get-InboxRule and Set-InboxRule are sent for that mailbox.
            AddMailboxPermissionFullAccessIfNotExistForTentantAdmin(credentials, accountName);
            
            var command = new EoRunspaceCommand("Get-InboxRule");
            command.AddParameter("Mailbox", accountName);
            // Passing both Mailbox and Identity narrows the lookup to the one rule that is about
            // to be changed.
            command.AddParameter("Identity", identity);

            PSObject rulePsObject = null;

            var executor = GetRunspaceExecutor(credentials);
            try
            {
                // FirstOrDefault yields null when the command returns no objects. An empty result
                // therefore ends in the same DoesNotExist branch as a not-found error.
                rulePsObject = executor.Execute(command).FirstOrDefault();
            }
            catch (RemoteException ex)
            {
                // Only the not-found reason is absorbed. Any other remote error goes straight to
                // the caller, and LogEnd is not written.
                if (ex.ErrorRecord.CategoryInfo.Reason != "ManagementObjectNotFoundException")
                    throw;
            }
            if (rulePsObject == null)
            {
                // Replaces the default success result, so the caller can tell a missing rule apart
                // from a completed update.
                result = new ResultObject { IsSuccess = false, ErrorCodes = new List<string>() { "DoesNotExist" } };
            }
            else
                executor.Execute(CreateMailboxRuleCommand("Set-InboxRule", accountName, rule, identity));

			ExchangeOnlineLog.LogEnd("UpdateRule");
            return result;
		}

        /// <summary>
        /// Succeeds even when the rule is already gone: a missing rule skips the removal and still
        /// returns IsSuccess true, so repeating the call is harmless.
        /// </summary>
        public virtual ResultObject RemoveMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName,
            string identity)
		{
			ExchangeOnlineLog.LogStart("RemoveRule");
			ExchangeOnlineLog.DebugInfo("Account: {0}", accountName);

			var result = new ResultObject { IsSuccess = true };

            var command = new EoRunspaceCommand("Get-InboxRule");
            command.AddParameter("Mailbox", accountName);
            command.AddParameter("Identity", identity);

            PSObject rulePsObject = null;

            var executor = GetRunspaceExecutor(credentials);
            try
            {
                // Same existence check as in UpdateMailboxRule. A null first result means there is
                // nothing to remove.
                rulePsObject = executor.Execute(command).FirstOrDefault();
            }
            catch (RemoteException ex)
            {
                // Any remote failure other than not-found propagates to the caller without a
                // LogEnd entry.
                if (ex.ErrorRecord.CategoryInfo.Reason != "ManagementObjectNotFoundException")
                    throw;
            }
            if (rulePsObject != null)
            {
                command = new EoRunspaceCommand("Remove-InboxRule");
                command.AddParameter("Mailbox", accountName);
                // Confirm false and Force true stop Remove-InboxRule from waiting on an
                // interactive prompt, which could never be answered in this remote session.
                command.AddParameter("Confirm", false);
                command.AddParameter("Force", true);
                command.AddParameter("Identity", identity);

                executor.Execute(command);
            }

			ExchangeOnlineLog.LogEnd("RemoveRule");
			return result;
		}

        /// <summary>
        /// Lists the message classifications visible to the credentials as Identity and DisplayName
        /// pairs. Errors are logged and never rethrown, so the caller gets back whatever was
        /// gathered before the failure, often an empty array.
        /// </summary>
        public virtual ExchangeOnlineMailboxRuleMessageClassification[] GetMessageClassification(ExchangeOnlineCredentials credentials)
        {
            ExchangeOnlineLog.LogStart("GetMessageClassification");

            var result = new List<ExchangeOnlineMailboxRuleMessageClassification>();
            try
            {
                var executor = GetRunspaceExecutor(credentials);

                var command = new EoRunspaceCommand("Get-MessageClassification");
                var psResult = executor.Execute(command);

                // The null check guards against a missing command result. A non-null but empty
                // result simply adds nothing.
                if (psResult != null)
                {
                    result.AddRange(from output in psResult
                                    select new ExchangeOnlineMailboxRuleMessageClassification
                                    {
                                        // GetString is given "" as its fallback, so a
                                        // classification lacking either property still appears,
                                        // with an empty string in that field.
                                        Identity = output.GetString("Identity", ""),
                                        DisplayName = output.GetString("DisplayName", "")
                                    });
                }
            }
            catch (Exception exception)
            {
                // Swallowing the error here lets callers go on with an empty list of
                // classifications instead of failing.
                ExchangeOnlineLog.LogError(exception);
            }

            ExchangeOnlineLog.LogEnd("GetMessageClassification");
            return result.ToArray();
        }

        /// <summary>
        /// Returns every rule of the mailbox when identity is null or empty, otherwise only the
        /// rule that matches it. Unlike GetMessageClassification, failures are logged and rethrown.
        /// </summary>
        public virtual ExchangeOnlineMailboxRuleInstance[] GetMailboxRules(ExchangeOnlineCredentials credentials, string organizationid, string accountName, string identity)
        {
            // Flattens a multi-valued property to one string. It returns null when the property is
            // absent or null. Otherwise it casts each item of the underlying ArrayList to string
            // and joins them with "\r\n" when linebreak is true, or with ", " when it is false.
            // For example, the words ["urgent","invoice"] become "urgent\r\ninvoice". Every call
            // below passes true.
            var baseObjectToStringList = new Func<PSObject, string, bool, string>((item, name, linebreak) =>
            {
                if (!item.Properties.Any(o => o.Name == name) || item.GetProperty(name) == null)
                    return null;

                var array = item.GetProperty<PSObject>(name).BaseObject as System.Collections.ArrayList;
                return string.Join(linebreak ? "\r\n" : ", ", array.Cast<string>());
            });

            // Flattens a recipient list into ", "-joined text and keeps only the quoted display
            // part of each entry. It returns null when the property is absent or null.
            var fromRecipientsList = new Func<PSObject, string, string>((item, name) =>
            {
                if (!item.Properties.Any(o => o.Name == name) || item.GetProperty(name) == null)
                    return null;

                var array = item.GetProperty<PSObject>(name).BaseObject as System.Collections.ArrayList;
                return string.Join(", ", array.Cast<string>().Select(o =>
                {
                    // idx is the position of the last double quote. It is null only when o is
                    // null, and that case is handled first in the next line.
                    var idx = o?.LastIndexOf("\"");
                    return (o == null || o.Length <= 1 || idx <= 1) ? o : o.Substring(1, idx.Value - 1);
                }));
            });

            // Converts size text such as "152 KB (155,648 bytes)" to its byte count. Null or empty
            // text yields null, meaning that size limit is not set.
            var byteSizeToInt = new Func<string, int?>((val) =>
            {
                if (!string.IsNullOrEmpty(val))
                {
                    // The named group captures "155,648", and removing the commas leaves "155648".
                    // That string is parsed as a long and then cast to int.
                    var bytes = Regex.Match(val, @"\((?<result>.*) bytes\)").Groups["result"].Value.Replace(",", "");
                    return (int)long.Parse(bytes);
                }

                return null;
            });

            ExchangeOnlineLog.LogStart("GetMailboxRules");

            var result = new List<ExchangeOnlineMailboxRuleInstance>();

            var executor = GetRunspaceExecutor(credentials);
            try
            {
                var command = new EoRunspaceCommand("Get-InboxRule");
                command.AddParameter("Mailbox", accountName);
                // Leaving Identity off makes Get-InboxRule return all rules of the mailbox.
                if (!string.IsNullOrEmpty(identity))
                {
                    command.AddParameter("Identity", identity);
                }

                var psResult = executor.Execute(command);

                if (psResult != null)
                {
                    foreach (var output in psResult)
                    {
                        // Each property is mapped by its kind. List properties go through
                        // baseObjectToStringList, and recipient properties go through
                        // fromRecipientsList. Date properties are parsed with DateTime.Parse only
                        // when their text is non-empty, and are null otherwise. Size bounds go
                        // through byteSizeToInt. Enum properties fall back to null through
                        // GetNullableEnum. Identity comes from GetMailboxRuleIdentity rather than
                        // straight from a property.
                        var rule = new ExchangeOnlineMailboxRuleInstance
                        {
                            Identity = GetMailboxRuleIdentity(output),
                            Priority = output.GetInt("Priority"),
                            MailboxRuleName = output.GetString("Name", ""),
                            Enabled = output.GetBool("Enabled"),
                            ApplyCategory = baseObjectToStringList(output, "ApplyCategory", true),
                            ApplySystemCategory = baseObjectToStringList(output, "ApplySystemCategory", true),
                            BodyContainsWords = baseObjectToStringList(output, "BodyContainsWords", true),
                            CopyToFolder = output.GetString("CopyToFolder", null),
                            DeleteMessage = output.GetBool("DeleteMessage"),
                            DeleteSystemCategory = baseObjectToStringList(output, "DeleteSystemCategory", true),
                            ExceptIfBodyContainsWords = baseObjectToStringList(output, "ExceptIfBodyContainsWords", true),
                            ExceptIfFlaggedForAction = output.GetNullableEnum<ExchangeOnlineMailboxRuleFlaggedForAction>("ExceptIfFlaggedForAction", null),
                            ExceptIfFrom = fromRecipientsList(output, "ExceptIfFrom"),
                            ExceptIfFromAddressContainsWords = baseObjectToStringList(output, "ExceptIfFromAddressContainsWords", true),
                            ExceptIfHasAttachment = output.GetBool("ExceptIfHasAttachment"),
                            ExceptIfHasClassification = baseObjectToStringList(output, "ExceptIfHasClassification", true),
                            ExceptIfHeaderContainsWords = baseObjectToStringList(output, "ExceptIfHeaderContainsWords", true),
                            ExceptIfMessageTypeMatches = output.GetNullableEnum<ExchangeOnlineMailboxRuleMessageType>("ExceptIfMessageTypeMatches", null),
                            ExceptIfMyNameInCcBox = output.GetBool("ExceptIfMyNameInCcBox"),
                            ExceptIfMyNameInToBox = output.GetBool("ExceptIfMyNameInToBox"),
                            ExceptIfMyNameInToOrCcBox = output.GetBool("ExceptIfMyNameInToOrCcBox"),
                            ExceptIfMyNameNotInToBox = output.GetBool("ExceptIfMyNameNotInToBox"),
                            ExceptIfReceivedAfterDate = !string.IsNullOrEmpty(output.GetString("ExceptIfReceivedAfterDate", "")) ? DateTime.Parse(output.GetString("ExceptIfReceivedAfterDate", "")) : (DateTime?)null,
                            ExceptIfReceivedBeforeDate = !string.IsNullOrEmpty(output.GetString("ExceptIfReceivedBeforeDate", "")) ? DateTime.Parse(output.GetString("ExceptIfReceivedBeforeDate", "")) : (DateTime?)null,
                            ExceptIfRecipientAddressContainsWords = baseObjectToStringList(output, "ExceptIfRecipientAddressContainsWords", true),
                            ExceptIfSentOnlyToMe = output.GetBool("ExceptIfSentOnlyToMe"),
                            ExceptIfSentTo = fromRecipientsList(output, "ExceptIfSentTo"),
                            ExceptIfSubjectContainsWords = baseObjectToStringList(output, "ExceptIfSubjectContainsWords", true),
                            ExceptIfSubjectOrBodyContainsWords = baseObjectToStringList(output, "ExceptIfSubjectOrBodyContainsWords", true),
                            ExceptIfWithImportance = output.GetNullableEnum<ExchangeOnlineMailboxRuleImportance>("ExceptIfWithImportance", null),
                            ExceptIfWithinSizeRangeMaximum = byteSizeToInt(output.GetString("ExceptIfWithinSizeRangeMaximum", "")), // "152 KB (155,648 bytes)"
                            ExceptIfWithinSizeRangeMinimum = byteSizeToInt(output.GetString("ExceptIfWithinSizeRangeMinimum", "")), // "152 KB (155,648 bytes)"
                            ExceptIfWithSensitivity = output.GetNullableEnum<ExchangeOnlineMailboxRuleSensitivity>("ExceptIfWithSensitivity", null),
                            FlaggedForAction = output.GetNullableEnum<ExchangeOnlineMailboxRuleFlaggedForAction>("FlaggedForAction", null),
                            ForwardAsAttachmentTo = fromRecipientsList(output, "ForwardAsAttachmentTo"),
                            ForwardTo = fromRecipientsList(output, "ForwardTo"),
                            From = fromRecipientsList(output, "From"),
                            FromAddressContainsWords = baseObjectToStringList(output, "FromAddressContainsWords", true),
                            HasAttachment = output.GetBool("HasAttachment"),
                            HasClassification = baseObjectToStringList(output, "HasClassification", true),
                            HeaderContainsWords = baseObjectToStringList(output, "HeaderContainsWords", true),
                            MarkAsRead = output.GetBool("MarkAsRead"),
                            MarkImportance = output.GetNullableEnum<ExchangeOnlineMailboxRuleImportance>("MarkImportance", null),
                            MessageTypeMatches = output.GetNullableEnum<ExchangeOnlineMailboxRuleMessageType>("MessageTypeMatches", null),
                            MoveToFolder = output.GetString("MoveToFolder", null),
                            MyNameInCcBox = output.GetBool("MyNameInCcBox"),
                            MyNameInToBox = output.GetBool("MyNameInToBox"),
                            MyNameInToOrCcBox = output.GetBool("MyNameInToOrCcBox"),
                            MyNameNotInToBox = output.GetBool("MyNameNotInToBox"),
                            PinMessage = output.GetBool("PinMessage"),
                            ReceivedAfterDate = !string.IsNullOrEmpty(output.GetString("ReceivedAfterDate", "")) ? DateTime.Parse(output.GetString("ReceivedAfterDate", "")) : (DateTime?)null,
                            ReceivedBeforeDate = !string.IsNullOrEmpty(output.GetString("ReceivedBeforeDate", "")) ? DateTime.Parse(output.GetString("ReceivedBeforeDate", "")) : (DateTime?)null,
                            RecipientAddressContainsWords = baseObjectToStringList(output, "RecipientAddressContainsWords", true),
                            RedirectTo = fromRecipientsList(output, "RedirectTo"),
                            SentOnlyToMe = output.GetBool("SentOnlyToMe"),
                            SentTo = fromRecipientsList(output, "SentTo"),
                            StopProcessingRules = output.GetBool("StopProcessingRules"),
                            SubjectContainsWords = baseObjectToStringList(output, "SubjectContainsWords", true),
                            SubjectOrBodyContainsWords = baseObjectToStringList(output, "SubjectOrBodyContainsWords", true),
                            WithImportance = output.GetNullableEnum<ExchangeOnlineMailboxRuleImportance>("WithImportance", null),
                            WithinSizeRangeMinimum = byteSizeToInt(output.GetString("WithinSizeRangeMinimum", "")),
                            WithinSizeRangeMaximum = byteSizeToInt(output.GetString("WithinSizeRangeMaximum", "")),
                            WithSensitivity = output.GetNullableEnum<ExchangeOnlineMailboxRuleSensitivity>("WithSensitivity", null)
                        };

                        // Rules are added in the order the command returns them. No sorting by
                        // Priority happens here.
                        result.Add(rule);
                    }
                }
            }
            catch (Exception exception)
            {
                // Logged here and then rethrown, so the caller still sees the failure while LogEnd
                // below is skipped.
                ExchangeOnlineLog.LogError(exception);
                throw;
            }

            ExchangeOnlineLog.LogEnd("GetMailboxRules");

            // An empty array means the command returned no rules for the mailbox or identity.
            return result.ToArray();
        }
    }
}
