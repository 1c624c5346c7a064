/*
 * Reads and updates the delegation, message approval and email address settings of Exchange Online
 * dynamic distribution groups by running PowerShell cmdlets through a runspace executor obtained
 * from the caller's credentials on each call. Each public method logs a start entry, runs
 * Get-DynamicDistributionGroup, Set-DynamicDistributionGroup or the recipient permission cmdlets,
 * maps between PowerShell objects and the settings types, and logs an end entry in finally.
 * Exceptions are logged and turned into a false or null result rather than rethrown. A private
 * helper flattens a PSObject property into a sequence for the email address mapping.
 */
using TalleRex.Providers.Base.Common.Runspace;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers.Includers;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Management.Automation;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
        #region IExchangeOnlineServer implementation

        #region DynamicDistributionGroupDelegation

        /// <summary>
        /// Synchronises SendAs by diffing the desired trustees against the current ones, comparing
        /// ids case-insensitively: with current {A, B} and desired {b, C}, C is added, A is removed
        /// and B stays because "b" matches it. GrantSendOnBehalfTo is then replaced as a whole
        /// list.
        /// </summary>
        public bool UpdateDynamicDistributionGroupDelegation(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDelegation group)
        {
            ExchangeOnlineLog.LogStart("Update ExchangeOnline Dynamic Distribution Group Delegation");
            var exec = GetRunspaceExecutor(credentials);
            try
            {
                var executor = exec;
                var sendAsOldSettings = GetDynamicDistributionGroupDelegationSendAs(executor, group.Id.ToString());
                // Both diff queries are lazy and only run inside the loops below. A null
                // group.SendAs throws here, which the catch turns into a false result.
                var sendAsNew = group.SendAs.Where(x => sendAsOldSettings.All(z => z.Id.ToLowerInvariant() != x.Id.ToLowerInvariant()));
                var sendAsDelete = sendAsOldSettings.Where(x => group.SendAs.All(z => z.Id.ToLowerInvariant() != x.Id.ToLowerInvariant()));
                // Additions run before removals, one cmdlet per trustee. If any call throws, the
                // remaining calls are skipped, and changes already applied stay in place.
                foreach (var addRecipient in sendAsNew)
                {
                    exec.Execute(new EoRunspaceScript("Add-RecipientPermission")
                        .AddIdentity(group.Id.ToString()).AddParameter("AccessRights", "SendAs")
                        .AddParameter("Trustee", addRecipient.Id).AddConfirm());
                }

                foreach (var removeRecipient in sendAsDelete)
                {
                    exec.Execute(new EoRunspaceScript("Remove-RecipientPermission")
                        .AddIdentity(@group.Id.ToString()).AddParameter("AccessRights", "SendAs")
                        .AddParameter("Trustee", removeRecipient.Id).AddConfirm());
                }

                //work with GrantSendOnBehalfTo
                exec.Execute(new EoRunspaceCommand("Set-DynamicDistributionGroup")
             .AddIdentity(group.Id.ToString())
            .AddParameter("GrantSendOnBehalfTo", group.SendOnBehalf?.Select(x => x.Id).ToList())
            .AddParameter("Confirm", false));
                // Reached only when every add, remove and Set call has completed without throwing.
                return true;
            }
            catch (Exception ex)
            {
                // Failures of any cmdlet land here, and the method then falls through to return
                // false.
                ExchangeOnlineLog.LogError("UpdateDynamicDistributionGroupDelegation. Error on updating dynamic distibution group mailtip. Message:'" + ex + "'", ex);
            }
            finally
            {
                ExchangeOnlineLog.LogEnd("Update ExchangeOnline Dynamic Distribution Group Delegation");
            }

            return false;
        }

        #endregion

        #region MessageApproval

        /// <summary>
        /// Runs Get-DynamicDistributionGroup twice. The typed query maps ModeratedBy and
        /// BypassModerationFromSendersOrMembers through the account includer. The untyped query
        /// supplies the raw SendModerationNotifications value, which is read as the flags enum with
        /// Never passed as the fallback.
        /// </summary>
        public ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(ExchangeOnlineCredentials credentials, string identity)
        {
            ExchangeOnlineLog.LogStart("Get ExchangeOnline Dynamic Distribution Group MessageApproval");
            var exec = GetRunspaceExecutor(credentials);
            try
            {
                var includer = new ExchangeOnlineAccountIncluder(exec);
                var exOnlineMember = exec.Execute<ExchangeOnlineDynamicDistributionGroupMessageApproval>(new EoRunspaceCommand<ExchangeOnlineDynamicDistributionGroupMessageApproval>("Get-DynamicDistributionGroup")
                    .AddIdentity(identity)
                    .IncludeProperty(x => x.ModeratedBy, includer).IncludeProperty(x => x.BypassModerationFromSendersOrMembers, includer)).FirstOrDefault();

                var dynamicDistributionGroup = exec.Execute(new EoRunspaceCommand("Get-DynamicDistributionGroup")
                    .AddParameter("Identity", identity)).FirstOrDefault();

                // If the typed query found no group, exOnlineMember is null and this assignment
                // throws. The catch then logs the error and the method returns null.
                exOnlineMember.SendModerationNotifications = dynamicDistributionGroup.GetEnum("SendModerationNotifications", ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags.Never);

                return exOnlineMember;
            }
            catch (Exception ex)
            {
                ExchangeOnlineLog.LogError("GetDynamicDistributionGroupMessageApproval. Error on parsing dynamic distibution group. Message:'" + ex + "'", ex);
            }
            finally
            {
                ExchangeOnlineLog.LogEnd("Get ExchangeOnline Dynamic Distribution Group MessageApproval");
            }

            return null;
        }

        /// <summary>
        /// Writes all four moderation settings in a single Set call. The account lists are sent as
        /// arrays of ids, and the notification flags are sent as the enum's name string. A null
        /// ModeratedBy or bypass list throws in Select, and the method returns false.
        /// </summary>
        public bool UpdateDynamicDistributionGroupMessageApproval(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
        {
            ExchangeOnlineLog.LogStart("Update ExchangeOnline Dynamic Distribution Group MessageApproval");
            var exec = GetRunspaceExecutor(credentials);
            try
            {
                exec.Execute(new EoRunspaceCommand("Set-DynamicDistributionGroup")
                    .AddIdentity(group.Id.ToString())
                    .AddParameter<ExchangeOnlineDynamicDistributionGroupMessageApproval, bool>(x => x.ModerationEnabled, group.ModerationEnabled)
                    .AddParameter<ExchangeOnlineDynamicDistributionGroupMessageApproval, List<ExchangeOnlineAccount>>(x => x.ModeratedBy, group.ModeratedBy.Select(x => x.Id).ToArray())
                    .AddParameter<ExchangeOnlineDynamicDistributionGroupMessageApproval, List<ExchangeOnlineAccount>>(x => x.BypassModerationFromSendersOrMembers, group.BypassModerationFromSendersOrMembers.Select(x => x.Id).ToArray())
                    .AddParameter<ExchangeOnlineDynamicDistributionGroupMessageApproval, ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags>(x => x.SendModerationNotifications, group.SendModerationNotifications.ToString())
                    .AddParameter("Confirm", false));
                return true;
            }
            catch (Exception ex)
            {
                ExchangeOnlineLog.LogError("UpdateDynamicDistributionGroupMessageApproval. Error on updating dynamic distibution group. Message:'" + ex + "'", ex);
            }
            finally
            {
                ExchangeOnlineLog.LogEnd("Update ExchangeOnline Dynamic Distribution Group MessageApproval");
            }

            return false;
        }

        #endregion

        #region EmailOptions

        public ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(ExchangeOnlineCredentials credentials, string identity)
        {
            ExchangeOnlineLog.LogStart("Get ExchangeOnline Dynamic Distribution Group Email Options");
            var dynamicDistributionGroup = new ExchangeOnlineDynamicDistributionGroupEmailOptions();
            var exec = GetRunspaceExecutor(credentials);
            try
            {
                // The credentials are re-resolved here, but the executor was already created from
                // the original credentials.
                credentials = GetExchangeOnlineCredentials(credentials);

                var mailbox = exec.Execute(new EoRunspaceCommand("Get-DynamicDistributionGroup")
                    .AddParameter("Identity", identity)).FirstOrDefault();

                // When no group matches, the method returns null right away, and the finally block
                // still logs the end entry.
                if (mailbox == null)
                {
                    return null;
                }

                dynamicDistributionGroup.Id = mailbox.GetGuid("Guid");
                dynamicDistributionGroup.DisplayName = mailbox.GetString("DisplayName");

                // Holds the primary SMTP address, which is used below to flag which entry in
                // EmailAddresses is the primary one.
                string psObject = mailbox.GetString("PrimarySmtpAddress");

                var response = GetDynamicDistributionGroupPropertyValues(mailbox, "EmailAddresses");

                var emailAdresses = new List<ExchangeOnlineEmailAddress>();
                foreach (var objMailbox in response)
                {
                    // Each address is lowercased before SmtpProtocol is removed, and Replace is
                    // case-sensitive. The prefix is therefore stripped only if it matches the
                    // lowercase form of SmtpProtocol. IsPrimary is set when the stripped address
                    // equals the lowercased primary address.
                    var mailboxEmailAdress = new ExchangeOnlineEmailAddress
                    {
                        EmailAddress = objMailbox.ToString().ToLowerInvariant().Replace(SmtpProtocol, ""),
                        IsPrimary = (psObject.ToLowerInvariant() == objMailbox.ToString().ToLowerInvariant().Replace(SmtpProtocol, string.Empty))
                    };
                    emailAdresses.Add(mailboxEmailAdress);
                }

                dynamicDistributionGroup.EmailAddresses = emailAdresses;
                return dynamicDistributionGroup;
            }
            catch (Exception ex)
            {
                ExchangeOnlineLog.LogError("GetDynamicDistributionGroupEmailOptions. Error on parsing dynamic distibution group. Message:'" + ex + "'", ex);
                // A failure partway through the mapping returns null rather than a partly filled
                // object.
                dynamicDistributionGroup = null;
            }
            finally
            {
                ExchangeOnlineLog.LogEnd("Get ExchangeOnline Dynamic Distribution Group Email Options");
            }

            return dynamicDistributionGroup;
        }

        /// <summary>
        /// Unwraps the property value from its PSObject wrapper to the base object. A missing or
        /// null value gives an empty sequence. A string or other non-enumerable value becomes a
        /// one-element array. Any other collection is enumerated with null items dropped and is
        /// copied into a list.
        /// </summary>
        private static IEnumerable<object> GetDynamicDistributionGroupPropertyValues(PSObject source, string propertyName)
        {
            var value = source.Properties[propertyName]?.Value;
            var psValue = value as PSObject;
            var unwrapped = psValue != null ? psValue.BaseObject : value;
            if (unwrapped == null)
            {
                return Enumerable.Empty<object>();
            }

            var items = unwrapped as System.Collections.IEnumerable;
            // Strings are enumerable as characters, so they are excluded explicitly. Without this
            // check, a single address would be split into one item per character.
            if (items == null || unwrapped is string)
            {
                return new[] { unwrapped };
            }

            return items.Cast<object>().Where(x => x != null).ToList();
        }

        #endregion

        #endregion
    }
}
