/*
 * Runs Exchange Online PowerShell cmdlets for four jobs: editing and building dynamic distribution
 * groups, granting and checking mailbox FullAccess permission, reading a mailbox's quota and used
 * size, and listing RMS templates, OME configurations and data classifications. Commands are sent
 * two ways: as EoRunspaceCommand or EoRunspaceScript objects run through the IRunspaceExecutor
 * from GetRunspaceExecutor, or as hand-built strings run through EoRunspacePool.Instance. In the
 * hand-built permission strings, every interpolated value first passes through EscapeSingleQuoted.
 * The update, permission and mailbox-size methods bracket their work with ExchangeOnlineLog start
 * and end entries and turn exceptions into a logged error plus false or null. The three list
 * readers catch nothing, so their errors reach the caller.
 * AddMailboxPermissionFullAccessIfNotExistForTentantAdmin calls the existence check first and only
 * then the add.
 */
using EOSL = TalleRex.Providers.ExchangeOnlineServices;
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Common;
using System.Management.Automation.Runspaces;
using Aspose.Email.Mapi;
using TalleRex.Providers.ExchangeOnlineServices;
using System.Management.Automation;
using TalleRex.Extensions;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using TalleRex.Providers.o365.Api;
using ExchangeOnlineEmailAddress = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
        /// <summary>
        /// Makes the group's address list match group.EmailAddresses and sets its primary address.
        /// It runs one Set-DynamicDistributionGroup call per added address, at most one for the
        /// primary, and one per removed address. Returns true only if every call ran without
        /// throwing. Because each call is applied on its own, a failure partway leaves the earlier
        /// changes in place on the server.
        /// </summary>
        public bool UpdateDynamicDistributionGroupEmailOptions(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            ExchangeOnlineLog.LogStart("Update ExchangeOnline Dynamic Distribution Group EmailOptions");

            // This is created before the try block, so a failure here reaches the caller as an
            // exception rather than a logged false.
            var executor = GetRunspaceExecutor(credentials);

            try
            {
                // The group's stored addresses, used as the baseline for the case-insensitive diff
                // below.
                var details = GetDynamicDistributionGroupEmailOptions(credentials, group.Id.ToString());

                //mail
                var toAdd = group.EmailAddresses.Where(x => details.EmailAddresses.All(z => z.EmailAddress.ToLowerInvariant() != x.EmailAddress.ToLowerInvariant()));
                var toDelete = details.EmailAddresses.Where(x => group.EmailAddresses.All(z => z.EmailAddress.ToLowerInvariant() != x.EmailAddress.ToLowerInvariant()));

                foreach (var emailAddress in toAdd)
                {
                    // The value is PowerShell hashtable text with an ADD key, which tells Exchange
                    // to add one entry to the multi-valued EmailAddresses property instead of
                    // replacing the whole list.
                    var command =
                        new EoRunspaceScript<ExchangeOnlineAccount>("Set-DynamicDistributionGroup")
                            .AddIdentity(group.Id.ToString())
                            .AddParameter(x => x.EmailAddresses, "@{ADD='" + EscapeSingleQuoted(emailAddress.EmailAddress) + "'}");
                    executor.Execute(command);
                }

                // First throws if either list has no entry marked IsPrimary. The catch then logs
                // the error and the method returns false, after any additions have already been
                // applied.
                var emailPrimaryNew = group.EmailAddresses.First(x => x.IsPrimary);
                var emailPrimaryOld = details.EmailAddresses.First(x => x.IsPrimary);
                // Case is ignored, so a change only in letter case sends no primary update.
                if (emailPrimaryNew.EmailAddress.ToLowerInvariant() != emailPrimaryOld.EmailAddress.ToLowerInvariant())
                {
                    var command =
                        new EoRunspaceCommand<ExchangeOnlineAccount>("Set-DynamicDistributionGroup")
                            .AddIdentity(group.Id.ToString())
                            .AddParameter(x => x.PrimaryEmailAddress,
                                emailPrimaryNew.EmailAddress.ToLowerInvariant().Replace(SmtpProtocol, ""));
                    executor.Execute(command);

                }

                // Removals run after the primary switch. If the old primary is in toDelete, it is
                // no longer the primary by the time its Remove call runs.
                foreach (var emailAddress in toDelete)
                {

                    var command =
                        new EoRunspaceScript<ExchangeOnlineAccount>("Set-DynamicDistributionGroup")
                            .AddIdentity(group.Id.ToString())
                            .AddParameter(x => x.EmailAddresses, "@{Remove='" + EscapeSingleQuoted(emailAddress.EmailAddress) + "'}");
                    executor.Execute(command);
                }




                return true;
            }
            catch (Exception ex)
            {
                ExchangeOnlineLog.LogError(
                    $"UpdateDynamicDistributionGroupEmailOptions. Error on updating dynamic distibution group. Message:'{ex}'",
                    ex);
            }
            finally
            {
                ExchangeOnlineLog.LogEnd("Update ExchangeOnline Dynamic Distribution Group EmailOptions");
            }

            return false;
        }
        /// <summary>
        /// The create branch of BuildDynamicDistributionGroupCreateUpdateCommand leaves out Notes,
        /// ManagedBy and HiddenFromAddressListsEnabled. This method sends those three in a
        /// follow-up Set call against the given identity. Errors are only logged, so the caller
        /// cannot tell whether they were applied.
        /// </summary>
        private void AddAdditionalParametersOnCreationOfDynamicDistributionGroup(ExchangeOnlineCredentials credentials,
            string identity, ExchangeOnlineDynamicDistributionGroup group)
        {
            try
            {
                var executor = GetRunspaceExecutor(credentials);

                {
                    var command =
                    new EoRunspaceCommand("Set-DynamicDistributionGroup")
                        .AddParameter("Identity", identity)
                        .AddParameter("Notes", group.Notes)
                        .AddParameter("ManagedBy", group.ManagedBy)
                        .AddParameter("HiddenFromAddressListsEnabled", group.HiddenFromAddressListsEnabled)
                        .AddParameter("Confirm", false);
                    executor.Execute(command);
                }
            }
            catch (Exception ex)
            {
                ExchangeOnlineLog.LogError(
                   $"UpdateAdditionalParametersOnCreationOfDynamicDistributionGroup. Error on updating dynamic distibution group. Message:'{ex}'",
                   ex);
            }
        }
        /// <summary>
        /// Builds a Set command when isUpdate is true and a New command when it is false. Name,
        /// DisplayName, Alias, IncludedRecipients and Confirm:false go into both. An update also
        /// targets group.Id and carries Notes, ManagedBy and the hidden flag. A create instead
        /// carries PrimarySmtpAddress, because it has no identity to target yet.
        /// </summary>
        private EoRunspaceCommand BuildDynamicDistributionGroupCreateUpdateCommand(ExchangeOnlineDynamicDistributionGroup group, bool isUpdate)
        {
            var command =
                new EoRunspaceCommand(isUpdate ? "Set-DynamicDistributionGroup" : "New-DynamicDistributionGroup");

            if (isUpdate)
            {
                command.AddParameter("Identity", group.Id.ToString());
            }

            command.AddParameter("Name", group.Name);
            command.AddParameter("DisplayName", group.DisplayName);
            command.AddParameter("Alias", group.Alias);
            command.AddParameter("IncludedRecipients", group.IncludedRecipients);
            command.AddParameter("Confirm", false);
            if (isUpdate == true)
            {
                command.AddParameter("Notes", group.Notes);
                command.AddParameter("ManagedBy", group.ManagedBy);
                command.AddParameter("HiddenFromAddressListsEnabled", group.HiddenFromAddressListsEnabled);
            }
            else
            {
                command.AddParameter("PrimarySmtpAddress", group.PrimaryEmailAddress);
            }


            // The state, company and department filters and all fifteen custom-attribute filters
            // are handed to AddMultiValuedParameter together with isUpdate, so create and update
            // share one place for multi-valued handling.
            AddMultiValuedParameter(command, "ConditionalStateOrProvince", group.ConditionalStateOrProvince, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCompany", group.ConditionalCompany, isUpdate);
            AddMultiValuedParameter(command, "ConditionalDepartment", group.ConditionalDepartment, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute1", group.ConditionalCustomAttribute1, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute2", group.ConditionalCustomAttribute2, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute3", group.ConditionalCustomAttribute3, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute4", group.ConditionalCustomAttribute4, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute5", group.ConditionalCustomAttribute5, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute6", group.ConditionalCustomAttribute6, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute7", group.ConditionalCustomAttribute7, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute8", group.ConditionalCustomAttribute8, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute9", group.ConditionalCustomAttribute9, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute10", group.ConditionalCustomAttribute10, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute11", group.ConditionalCustomAttribute11, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute12", group.ConditionalCustomAttribute12, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute13", group.ConditionalCustomAttribute13, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute14", group.ConditionalCustomAttribute14, isUpdate);
            AddMultiValuedParameter(command, "ConditionalCustomAttribute15", group.ConditionalCustomAttribute15, isUpdate);

            return command;
        }
        /// <summary>
        /// Builds Get-RecipientPermission for the identity, narrowed to Trustee, with Get-Recipient
        /// added to run on that result. The rows come back as ExchangeOnlineAccount objects.
        /// Nothing is caught here, so errors go to the caller.
        /// </summary>
        private List<ExchangeOnlineAccount> GetDynamicDistributionGroupDelegationSendAs(IRunspaceExecutor executor, string identity)
        {
            var script = new EoRunspaceScript("Get-RecipientPermission")
                .AddIdentity(identity)
                .Select("Trustee")
                .AddOnResultCommand("Get-Recipient");

            return executor.Execute<ExchangeOnlineAccount>(script).ToList();
        }
        /// <summary>
        /// Grants FullAccess on accessForIdentity to the user named in the resolved credentials,
        /// with automapping off, unless that user already holds FullAccess there. Errors are logged
        /// and swallowed.
        /// </summary>
        private void AddMailboxPermissionFullAccessIfNotExistForTentantAdmin(ExchangeOnlineCredentials credentials, string accessForIdentity)
        {
            ExchangeOnlineLog.LogStart("Add Mailbox Permision Full Access If Not Exist For Tentant Admin");

            try
            {
                // The resolved credentials supply both the session and the grantee name checked
                // and added below.
                credentials = GetExchangeOnlineCredentials(credentials);

                if (!IsMailboxPermissionFullAccessExist(credentials, accessForIdentity, credentials.UserName))
                {
                    AddMailboxPermissionFullAccess(credentials, accessForIdentity, credentials.UserName, false);
                }
            }
            catch (Exception ex)
            {
                ExchangeOnlineLog.LogError(
                    $"Add Mailbox Permision Full Access If Not Exist For Tentant Admin. Message:'{ex}'",
                    ex);
            }
            finally
            {
                ExchangeOnlineLog.LogEnd("Add Mailbox Permision Full Access If Not Exist For Tentant Admin");
            }
        }
        /// <summary>
        /// Returns true when the cmdlet string ran without throwing. The returned rows are read
        /// into a list but not inspected.
        /// </summary>
        public virtual bool AddMailboxPermissionFullAccess(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity, bool automapping)
        {
            ExchangeOnlineLog.LogStart("Add Mailbox Permision Full Access");

            try
            {
                credentials = GetExchangeOnlineCredentials(credentials);

                // Built as a raw script string, so every interpolated value must pass through
                // EscapeSingleQuoted. Automapping adds the mailbox to the grantee's mail client when
                // asked for.
                string command =
                    "Add-MailboxPermission" +
                    $" -AccessRights FullAccess" +
                    $" -Identity \'{EscapeSingleQuoted(accessForIdentity)}\'" +
                    $" -User \'{EscapeSingleQuoted(accessByIdentity)}\'" +
                    $" -InheritanceType All" +
                    $" -Automapping:${(automapping ? "true" : "false")}" +
                    $" -Confirm:$false"
                    ;


                var result = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, new List<string> { command }).ToList();
                return true;
            }
            catch (Exception ex)
            {
                ExchangeOnlineLog.LogError(
                   $"Add Mailbox Permision Full Access. Message:'{ex}'",
                   ex);
            }
            finally
            {
                ExchangeOnlineLog.LogEnd("Add Mailbox Permision Full Access");
            }

            return false;
        }
        public virtual bool IsMailboxPermissionFullAccessExist(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity)
        {
            ExchangeOnlineLog.LogStart("Is Mailbox Permision Full Access Exist");

            try
            {
                credentials = GetExchangeOnlineCredentials(credentials);

                // The Where filter keeps permission rows whose AccessRights match FullAccess.
                // -Match is a regex test, so a row that holds FullAccess alongside other rights
                // still passes.
                string command =
                     $"Get-MailboxPermission -Identity '{EscapeSingleQuoted(accessForIdentity)}' | where " + @"{" +
                     $" $_.AccessRights -Match 'FullAccess' "
                     + "} ";


                var result = EoRunspacePool
                    .Instance
                    .ExecuteShellCommandsWithCatchErrors(credentials, new List<string> { command })
                    .ToList();

                // Only the User field of each row is kept, read through GetFieldStringValue.
                var items =
                    result.Select(
                        item =>
                            new ExchangeOnlineMailboxFullAccessItem()
                            {
                                User = GetFieldStringValue(item, "User"),
                            })
                        .ToList();

                return items.Select(x => x.User.ToUpper()).ToList().Contains(accessByIdentity.ToUpper());
            }
            catch (Exception ex)
            {
                ExchangeOnlineLog.LogError(
                   $"Is Mailbox Permision Full Access Exist. Message:'{ex}'",
                   ex);
            }
            finally
            {
                ExchangeOnlineLog.LogEnd("Is Mailbox Permision Full Access Exist");
            }

            return false;
        }
        /// <summary>
        /// Doubles every single-quote character so the value can sit inside a single-quoted
        /// PowerShell string. Example: O'Brien becomes O''Brien. Null comes back as null.
        /// </summary>
        private static string EscapeSingleQuoted(string value)
        {
            if (value == null)
            {
                return null;
            }

            var builder = new System.Text.StringBuilder(value.Length);
            foreach (var c in value)
            {
                builder.Append(c);
                // PowerShell also treats the typographic quotes U+2018, U+2019, U+201A and U+201B
                // as single-quote delimiters, so they are doubled in the same way as the ASCII
                // apostrophe.
                if (c == '\'' || c == '\u2018' || c == '\u2019' || c == '\u201A' || c == '\u201B')
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }
        /// <summary>
        /// Fills in the mailbox quota from Get-Mailbox and the used size from
        /// Get-MailboxStatistics. A size whose cmdlet returns no row keeps its default value. Any
        /// exception returns null, so callers must tell null apart from a partly filled result.
        /// </summary>
        public virtual ExchangeOnlineMailboxUsageLimitOnly GetExchangeOnlineMailboxUsageAndLimitOnly(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            ExchangeOnlineLog.LogStart("Get Exchange Online Mailbox Usage And Limit Only");

            var result = new ExchangeOnlineMailboxUsageLimitOnly();

            try
            {
                credentials = GetExchangeOnlineCredentials(credentials);

                result.MailboxName = mailboxName;

                {
                    string command =
                        $"Get-Mailbox";

                    AddParameterIfNotNull(ref command, "Identity", mailboxName);
                    AddSelectParameterIfNotNull(ref command,
                        new List<string>
                        {
                            "ProhibitSendReceiveQuota"
                        });

                    // Only the first returned row is used. ProhibitSendReceiveQuota is the limit
                    // stored as LimitSizeInBytes.
                    var getMailboxResult = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, command).FirstOrDefault();
                    if (getMailboxResult != null)
                    {
                        result.LimitSizeInBytes = ParseMailboxByteQuantifiedSizeProperty(getMailboxResult,
                            "ProhibitSendReceiveQuota");
                    }
                }


                {
                    string command =
                        $"Get-MailboxStatistics";

                    AddParameterIfNotNull(ref command, "Identity", mailboxName);
                    AddSelectParameterIfNotNull(ref command,
                        new List<string>
                        {
                            "TotalItemSize",
                        });

                    // TotalItemSize from the first statistics row becomes UsageSizeInBytes. If the
                    // first block already set the limit, it stays set even when this call returns
                    // nothing.
                    var getMailboxStatisticsResult =
                        EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, command).FirstOrDefault();

                    if (getMailboxStatisticsResult != null)
                    {
                        result.UsageSizeInBytes = ParseMailboxByteQuantifiedSizeProperty(getMailboxStatisticsResult,
                            "TotalItemSize");
                    }
                }

            }
            catch (Exception ex)
            {
                ExchangeOnlineLog.LogError(
                   $"Get Exchange Online Mailbox Usage And Limit Only. Message:'{ex}'",
                   ex);

                result = null;
            }
            finally
            {
                ExchangeOnlineLog.LogEnd("Get Exchange Online Mailbox Usage And Limit Only");
            }

            return result;
        }
        public List<ExchangeOnlineRMSTemplate> GetRMSTemplate(ExchangeOnlineCredentials credentials)
        {
            IRunspaceExecutor executor = GetRunspaceExecutor(credentials);
            var command = new EoRunspaceCommand("Get-RMSTemplate");

            // The ResultObject is passed to Execute but is not read afterwards. The returned rows
            // are converted straight to the list type. The OME and data classification readers
            // below follow the same pattern.
            var result = new Base.ResultObjects.ResultObject();

            return executor.Execute(command, result).ConvertToList<ExchangeOnlineRMSTemplate>();
        }
        public List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(ExchangeOnlineCredentials credentials)
        {
            IRunspaceExecutor executor = GetRunspaceExecutor(credentials);
            var command = new EoRunspaceCommand("Get-OMEConfiguration");

            var result = new Base.ResultObjects.ResultObject();

            return executor.Execute(command, result).ConvertToList<ExchangeOnlineOMEConfiguration>();
        }
        public List<ExchangeOnlineDataClassification> GetDataClassification(ExchangeOnlineCredentials credentials)
        {
            IRunspaceExecutor executor = GetRunspaceExecutor(credentials);
            var command = new EoRunspaceCommand("Get-DataClassification");

            var result = new Base.ResultObjects.ResultObject();

            return executor.Execute(command, result).ConvertToList<ExchangeOnlineDataClassification>();
        }
        /// <summary>
        /// Holds a mailbox PSObject and its user PSObject side by side.
        /// </summary>
        private class MaiboxShellResult
        {
            public PSObject Mailbox { get; set; }
            public PSObject User { get; set; }
        }
    }
}
