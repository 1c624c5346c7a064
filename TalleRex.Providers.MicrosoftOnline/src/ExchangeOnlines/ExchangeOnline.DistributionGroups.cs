/*
 * Builds Exchange Online PowerShell command text for distribution groups and runs it through the
 * shared EoRunspacePool.Instance, or through a script executor from GetRunspaceExecutor. Read
 * methods turn the returned objects into the model types. Update methods first read the current
 * state, compare it with the requested state, and send one add or remove command per difference.
 * Most public methods first pass the caller's credentials through GetExchangeOnlineCredentials.
 * Free-text values are wrapped in single quotes after EscapeSingleQuotes doubles any quotes inside
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Text.RegularExpressions;
using TalleRex.Extensions;
using TalleRex.Providers.Base.Common.Enums;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a PowerShell single-quoted
        /// literal, e.g. O'Neil becomes O''Neil and is emitted as 'O''Neil'. A null input returns
        /// null through the null-conditional.
        /// </summary>
        private static string EscapeSingleQuotes(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Replaces the mailbox's whole GrantSendOnBehalfTo list in one Set-Mailbox call; it does
        /// not add to or remove from the existing list.
        /// </summary>
        private void SetOnBehalfUsers(IEnumerable<string> sendOnBehalfUsersToUpdate, ExchangeOnlineCredentials credentials, string mailboxName)
        {
            var commands = new List<string>();

            // $null is kept when no entry is non-empty, which clears the list. Otherwise empty
            // entries are dropped and the rest are quoted and comma-joined, e.g. ["a", "", "b"]
            // becomes 'a','b'.
            string sendOnBehalfUsersString = "$null";
            if (sendOnBehalfUsersToUpdate.Any(s => !s.IsNullOrEmpty()))
            {
                sendOnBehalfUsersString =
                    string.Join(",",
                        sendOnBehalfUsersToUpdate.Where(s => !s.IsNullOrEmpty()).Select(s => "'" + EscapeSingleQuotes(s) + "'").ToArray());
            }

            commands.Add("Set-Mailbox -Identity '" + EscapeSingleQuotes(mailboxName) + "' -GrantSendOnBehalfTo " + sendOnBehalfUsersString + " -Confirm:$false");

            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands);
        }

        #region DistributionGroups
        //Get

        public ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(ExchangeOnlineCredentials credentials,
            string identity)
        {
            credentials = GetExchangeOnlineCredentials(credentials);
            var command = "Get-DistributionGroup -Identity '" + EscapeSingleQuotes(identity) + "'";
            // Only the first returned object is converted; any further results are ignored.
            return EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, command).First().ConvertTo<ExchangeOnlineDistributionGroup>();
        }

        public List<ExchangeOnlineDistributionGroupTableItem> GetExchangeOnlineDistributionGroups(
            ExchangeOnlineCredentials credentials)
        {
            credentials = GetExchangeOnlineCredentials(credentials);
            var commands = new List<string>() {"Get-DistributionGroup"};
            return EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands)
                .ConvertToList<ExchangeOnlineDistributionGroupTableItem>();
        }

        /// <summary>
        /// Assembles one settings object from three cmdlets. Get-DistributionGroup gives the base
        /// fields, Get-Group supplies Notes, and Get-DistributionGroupMember supplies Members. Each
        /// manager identity is resolved to a mailbox with its own call.
        /// </summary>
        public ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(
            ExchangeOnlineCredentials credentials, string identity)
        {
            credentials = GetExchangeOnlineCredentials(credentials);

            var grpCommand = "Get-DistributionGroup";
            AddParameterIfNotNull(ref grpCommand, "Identity", identity);

            var groupSettings = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, grpCommand).First()
                .ConvertTo<ExchangeOnlineDistributionGroupGeneralSettings>();

            // A manager whose mailbox lookup throws becomes null and is filtered out below.
            // ManagedBy then lists only the managers that resolved, and the group read still
            // succeeds.
            groupSettings.ManagedBy = groupSettings.ManagedByIdentity.Select(id =>
            {
                ExchangeOnlineAccount temp = null;
                try
                {
                    temp = GetExchangeOnlineMailbox(credentials, id);
                }
                catch (Exception)
                {
                    //we cant throw something here, because only the membermailbox does not exist, not the group
                }

                return temp;
            }).Where(m => m != null).ToList();


            var gCommand = "Get-Group";
            AddParameterIfNotNull(ref gCommand, "Identity", identity);

            // Only the Notes property is taken from the Get-Group result; every other field comes
            // from Get-DistributionGroup.
            groupSettings.Notes = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, gCommand).First()
                .GetPropertyValue<ExchangeOnlineDistributionGroupGeneralSettings, string>(x => x.Notes);

            var mCommand = "Get-DistributionGroupMember";
            AddParameterIfNotNull(ref mCommand, "Identity", identity);

            groupSettings.Members = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, mCommand)
                .ConvertToList<ExchangeOnlineAccount>();

            return groupSettings;
        }

        //Update
        public void SetDistributionGroupGeneralSettings(ExchangeOnlineCredentials credentials,
            ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            credentials = GetExchangeOnlineCredentials(credentials);
            // The current settings are read before any change is made, because the member lists
            // are compared against them below. newSettings.Name serves as the identity for every
            // command in this method.
            var oldSettings = GetDistributionGroupGeneralSettings(credentials, newSettings.Name);
            var cmd = "Set-DistributionGroup";


            AddParameterIfNotNull(ref cmd, "Identity", newSettings.Name);
            AddParameterIfNotNull(ref cmd, "DisplayName", newSettings.DisplayName);
            AddParameter(ref cmd, "HiddenFromAddressListsEnabled", newSettings.HiddenFromAddressBook);

            // ManagedBy is sent as the list of the managers' primary email addresses and replaces
            // the group's current managers.
            AddParameterIfNotNull(ref cmd, "ManagedBy", newSettings.ManagedBy.Select(item => item.PrimaryEmailAddress).ToList());
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmd);

            var gCommand = "Set-Group";
            AddParameterIfNotNull(ref gCommand, "Identity", newSettings.Name);
            AddParameterIfNotNull(ref gCommand, "Notes", newSettings.Notes);

            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, gCommand);

            var membersToAdd =
                newSettings.Members.Where(x => oldSettings.Members.All(z => z.PrimaryEmailAddress.ToLowerInvariant() != x.PrimaryEmailAddress.ToLowerInvariant()));
            var membersToRemove =
                oldSettings.Members.Where(x => newSettings.Members.All(z => z.PrimaryEmailAddress.ToLowerInvariant() != x.PrimaryEmailAddress.ToLowerInvariant()));

            // The queries above are deferred, and ToArray evaluates them here. All additions are
            // sent before any removals, each as a separate command.
            UpdateDistributionGroupMembers(credentials, newSettings.Name, membersToAdd.ToArray(), UpdateType.Add);
            UpdateDistributionGroupMembers(credentials, newSettings.Name, membersToRemove.ToArray(), UpdateType.Remove);
        }

        //Update-Members
        public void UpdateDistributionGroupMembers(ExchangeOnlineCredentials credentials, string identity,
            ExchangeOnlineAccount[] members, UpdateType updateType)
        {
            credentials = GetExchangeOnlineCredentials(credentials);
            // Sends one command per account, so a failure part-way leaves the earlier changes
            // applied.
            foreach (var accountId in members)
            {
                UpdateDistributionGroupMember(credentials, identity, accountId, updateType);
            }
        }

        private void UpdateDistributionGroupMember(ExchangeOnlineCredentials credentials, string identity,
            ExchangeOnlineAccount member,
            UpdateType updateType)
        {
            UpdateDistributionGroupMember(credentials, identity, member.PrimaryEmailAddress, updateType);
        }

        /// <summary>
        /// The member is identified by a plain string. Only Add and Remove pick a cmdlet name; any
        /// other UpdateType leaves the name empty before the parameters are appended.
        /// </summary>
        private void UpdateDistributionGroupMember(ExchangeOnlineCredentials credentials, string identity, string memberId,
            UpdateType updateType)
        {
            var updateCmd = string.Empty;
            switch (updateType)
            {
                case UpdateType.Add:
                    updateCmd = "Add-DistributionGroupMember";
                    break;
                case UpdateType.Remove:
                    updateCmd = "Remove-DistributionGroupMember";
                    break;
            }
            AddParameterIfNotNull(ref updateCmd, "Identity", identity);
            AddParameterIfNotNull(ref updateCmd, "Member", memberId);
            AddConfirmParameter(ref updateCmd);

            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, updateCmd);
        }

        //Create
        public void CreateDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateDistributionGroup model)
        {
            credentials = GetExchangeOnlineCredentials(credentials);
            // String.Format with no arguments just returns the literal cmdlet name.
            var command = String.Format("New-DistributionGroup");
            AddParameterIfNotNull(ref command, "Name", model.Name);
            AddParameterIfNotNull(ref command, "PrimarySmtpAddress", model.Email);
            // Only the model's Name, Email (as PrimarySmtpAddress) and ManagedBy are passed. Any
            // parameter for which AddParameterIfNotNull receives null is left out.
            AddParameterIfNotNull(ref command, "ManagedBy", model.ManagedBy);
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, command);
        }

        //Delete
        public void DeleteDistributionGroup(ExchangeOnlineCredentials credentials, string identity)
        {
            credentials = GetExchangeOnlineCredentials(credentials);
            // The confirm switch is written before Identity; PowerShell binds named parameters
            // regardless of their order.
            var command = String.Format("Remove-DistributionGroup -Confirm:$false");
            AddParameterIfNotNull(ref command, "Identity", identity);
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, command);
        }

        //Email Addresses

        public List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAdresses(
            ExchangeOnlineCredentials credentials, string identity)
        {
            credentials = GetExchangeOnlineCredentials(credentials);
            var primaryAddressCommand = String.Format("Get-DistributionGroup");
            AddParameterIfNotNull(ref primaryAddressCommand, "Identity", identity);
            // WindowsEmailAddress is taken as the primary address to mark the matching entry
            // below.
            var primaryAddress = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, primaryAddressCommand)
                .First().GetPropertyValue<string>("WindowsEmailAddress");

            // Reuses the same Get-DistributionGroup text with a pipe that expands emailaddresses,
            // so this second call returns one object per address of the same group.
            var command = primaryAddressCommand + "| select -expandproperty emailaddresses";
            var objects = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, command);

            List<ExchangeOnlineEmailAddress> output = new List<ExchangeOnlineEmailAddress>();
            foreach (var psObject in objects)
            {
                // The address is lowercased before SmtpProtocol is stripped. The comparison
                // therefore only matches when SmtpProtocol is lowercase and the remainder equals
                // the lowercased primary address.
                var newItem = new ExchangeOnlineEmailAddress()
                {
                    EmailAddress = psObject.ToString(),
                    IsPrimary =
                        primaryAddress.ToLowerInvariant() ==
                        psObject.ToString().ToLowerInvariant().Replace(SmtpProtocol, string.Empty)
                };
                output.Add(newItem);
            }
            return output;
        }

        public void SetDistributionGroupEmailAdresses(ExchangeOnlineCredentials credentials, string identity,
           List<ExchangeOnlineEmailAddress> addresses)
        {

            // Reads the current addresses so that UpdateRecipientEmailAddresses can compare them
            // with the requested list. The credentials passed on here are the caller's own; only
            // the inner read resolves them.
            var oldEmailAddresses = GetDistributionGroupEmailAdresses(credentials, identity);

            UpdateRecipientEmailAddresses(credentials, ExchangeOnlineRecipientType.MailUniversalSecurityGroup, identity, oldEmailAddresses, addresses);
        }

        /// <summary>
        /// The group's address is passed as Identity and this method's identity as Member. The
        /// group named by identity is thus added to or removed from each listed group, the reverse
        /// of UpdateDistributionGroupMembers.
        /// </summary>
        public void UpdateDistributionGroupMemberOf(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupMemberOfUpdate updates)
        {
            credentials = GetExchangeOnlineCredentials(credentials);
            foreach (var group in updates.GroupsToAdd)
            {
                UpdateDistributionGroupMember(credentials, group.PrimaryEmailAddress, identity, UpdateType.Add);
            }
            foreach (var group in updates.GroupsToRemove)
            {
                UpdateDistributionGroupMember(credentials, group.PrimaryEmailAddress, identity, UpdateType.Remove);
            }
        }
        #endregion

        #region DistributionGroupPermissions

        public ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(ExchangeOnlineCredentials credentials, string identity)
        {
            // Uses a script executor built from the credentials instead of EoRunspacePool.Instance
            // and GetExchangeOnlineCredentials.
            var executor = GetRunspaceExecutor(credentials);

            var output = new ExchangeOnlineDistributionGroupPermissions();

            // Selects Trustee from the recipient permissions and passes the result on to
            // Get-Recipient. SendAs is therefore filled with recipient accounts rather than raw
            // trustee names.
            var sandAsScript = new EoRunspaceScript("Get-RecipientPermission")
                .AddIdentity(identity)
                .Select("Trustee").AddOnResultCommand("Get-Recipient");
            output.SendAs = executor.Execute<ExchangeOnlineAccount>(sandAsScript).ToList();

            // Does the same for the group's GrantSendOnBehalfTo entries, resolving each one
            // through Get-Recipient.
            var sendOnBehalfScript = new EoRunspaceScript("Get-DistributionGroup")
                .AddIdentity(identity)
                .Select("GrantSendOnBehalfTo").AddOnResultCommand("Get-Recipient");
            output.SendOnBehalf = executor.Execute<ExchangeOnlineAccount>(sendOnBehalfScript).ToList();

            return output;
        }

        public void SetDistributionGroupPermissions(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupPermissions permissions)
        {
            var executor = GetRunspaceExecutor(credentials);

            // The current permissions are read first, since SendAs changes are sent as a
            // difference against them.
            var oldSettings = GetDistributionGroupPermissions(credentials, identity);

            // SendAs entries are matched by Id, ignoring case, but the commands below name each
            // trustee by PrimaryEmailAddress.
            var sandAsToAdd = permissions.SendAs.Where(x => oldSettings.SendAs.All(z => z.Id.ToLowerInvariant() != x.Id.ToLowerInvariant()));
            var sandAsToRemove = oldSettings.SendAs.Where(x => permissions.SendAs.All(z => z.Id.ToLowerInvariant() != x.Id.ToLowerInvariant()));

            foreach (var sendAs in sandAsToAdd)
            {
                var addSendAsScript = new EoRunspaceScript("Add-RecipientPermission")
                    .AddIdentity(identity).AddParameter("AccessRights", "SendAs")
                    .AddParameter("Trustee", sendAs.PrimaryEmailAddress)
                    .AddConfirm();
                executor.Execute(addSendAsScript);
            }

            // Each removal is its own Remove-RecipientPermission call for the SendAs right, sent
            // after all additions.
            foreach (var sendAs in sandAsToRemove)
            {
                var addSendAsScript = new EoRunspaceScript("Remove-RecipientPermission")
                    .AddIdentity(identity).AddParameter("AccessRights", "SendAs")
                    .AddParameter("Trustee", sendAs.PrimaryEmailAddress)
                    .AddConfirm();
                executor.Execute(addSendAsScript);
            }

            // Send-on-behalf is not compared with the old list; the requested addresses are
            // written in one Set-DistributionGroup call that replaces the current list.
            var setSendOnBehalfGroupScript = new EoRunspaceCommand("Set-DistributionGroup")
                .AddIdentity(identity)
                .AddParameter("GrantSendOnBehalfTo", permissions.SendOnBehalf?.Select(x => x.PrimaryEmailAddress).ToList());
            executor.Execute(setSendOnBehalfGroupScript);
        }



        #endregion

        #region DistributionGroupMailFlow
        public ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(ExchangeOnlineCredentials credentials, string identity)
        {
            credentials = GetExchangeOnlineCredentials(credentials);
            // Delegates to the shared recipient mail-flow helper with the
            // MailUniversalDistributionGroup recipient type.
            return GetRecipientMailFlow<ExchangeOnlineDistributionGroupMailFlow>(credentials,
                identity, ExchangeOnlineRecipientType.MailUniversalDistributionGroup);
        }

        public void SetDistributionGroupMailFlow(ExchangeOnlineCredentials credentials, string identity,
            ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            credentials = GetExchangeOnlineCredentials(credentials);
            // Writes mail-flow settings through the same shared helper and recipient type used by
            // the read above.
            SetRecipientMailFlow(credentials,
                identity, ExchangeOnlineRecipientType.MailUniversalDistributionGroup, mailFlow);
        }
        #endregion

        #region Assemble
        public bool CheckEmailAdressesAvailability(ExchangeOnlineCredentials credentials,
            ExchangeOnlineEmailAddress address)
        {
            credentials = GetExchangeOnlineCredentials(credentials);
            // Availability is judged by whether Get-Recipient finds a recipient for the address.
            var command = "Get-Recipient -Identity '" + EscapeSingleQuotes(address.EmailAddress) + "'";
            try
            {
                EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, command);
                // A successful lookup means the address already belongs to a recipient, so it is
                // reported as unavailable.
                return false;
            }
            catch
            {
                // Any exception returns true, whatever caused the lookup to fail.
                return true;
            }
        }
        #endregion

        #region MailboxMemberOf

        public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            credentials = GetExchangeOnlineCredentials(credentials);

            // Both commands go in one batch, in this order. The first stores the user in the
            // PowerShell variable $MaiboxUser, and the second filters groups on that user's
            // DistinguishedName. The verbatim string keeps $(...) for PowerShell to expand, not
            // C#.
            var commands = new List<string>() { $"$MaiboxUser = Get-Mailbox -Identity '{EscapeSingleQuotes(mailboxName)}' | Get-User", @"Get-DistributionGroup -Filter ""Members -like '$($MaiboxUser.DistinguishedName)'""" };

            var distributionGroups =
                EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).ToList()
                    .Select(item => GetFieldStringValue(item, "Name").ToString())
                    .ToList();

            return new ExchangeOnlineMailboxMemberOf() { DistributionGroups = distributionGroups };
        }

        public void SetMailboxMemberOf(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            credentials = GetExchangeOnlineCredentials(credentials);

            // The old and new lists are compared with exact, case-sensitive Contains. For example,
            // old [A, B] and new [B, C] give a removal from A and an addition to C.
            var groupsToDelete = memberOfList.DistributionGroups.Where(value => !memberOfList.NewDistributionGroups.Contains(value));
            var groupsToAdd = memberOfList.NewDistributionGroups.Where(value => !memberOfList.DistributionGroups.Contains(value));

            var commands = new List<string>();

            // Removal commands are queued before addition commands, and all of them run as a
            // single batch below.
            foreach (var group in groupsToDelete)
            {
                var command = $"Remove-DistributionGroupMember -Identity '{EscapeSingleQuotes(group)}' -Member '{EscapeSingleQuotes(mailboxName)}' -Confirm:$false";
                commands.Add(command);
            }

            foreach (var group in groupsToAdd)
            {
                var command = $"Add-DistributionGroupMember -Identity '{EscapeSingleQuotes(group)}' -Member '{EscapeSingleQuotes(mailboxName)}'";
                commands.Add(command);
            }

            // Nothing is sent when both lists already match.
            if (!commands.Any()) return;
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands);
        }

        #endregion
    }
}
