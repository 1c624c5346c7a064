/*
 * Reads and changes an Exchange Online mailbox's organization fields, storage usage and delegation
 * (Send As, Full Access, Send on Behalf, and Calendar and Contacts folder permissions). It does
 * this by building PowerShell command strings and running them through the shared EoRunspacePool
 * instance. Each public method first resolves the credentials through
 * GetExchangeOnlineCredentials, then issues its commands in sequence with the same credentials.
 * Values that these methods place between single quotes pass through EscapePowerShellSingleQuoted.
 * SetMailboxDelegation turns a before-and-after delegation snapshot, of the shape
 * GetMailboxDelegation returns, into add and remove commands, resolving folder paths through
 * GetMailboxFolderPath before it touches folder permissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using TalleRex.Extensions;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
        /// <summary>
        /// Runs two queries for the same mailbox: Get-Mailbox for the mailbox record, and
        /// Get-Mailbox piped to Get-User for the organization fields. It then combines them. The
        /// result carries Company, Department, DirectReports, Manager and Title from the first
        /// paired item, plus the mailbox list as ManagerCandidates, so a caller can offer choices
        /// for the Manager field.
        /// </summary>
        public ExchangeOnlineMailboxOrganization GetMailboxOrganization(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            // Each public method resolves the credentials before its first command, and every
            // later call in the method reuses the resolved value.
            credentials = GetExchangeOnlineCredentials(credentials);

            var result = new ExchangeOnlineMailboxOrganization();
            {
                var pipelineSource = new List<string> { string.Format("Get-Mailbox -Identity '{0}'", EscapePowerShellSingleQuoted(mailboxName)) };
                var mailboxes = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, pipelineSource).ToList();
                // The list is cleared and refilled so the second call runs only the Get-User
                // pipeline and does not repeat the Get-Mailbox command.
                pipelineSource.Clear();
                // Select limits the Get-User output to the six properties read below, which
                // GetFieldStringValue then pulls by name.
                pipelineSource.Add(string.Format("Get-Mailbox -Identity '{0}' | Get-User | select Manager, Name, Company, Department, Title, DirectReports", EscapePowerShellSingleQuoted(mailboxName)));
                var users = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, pipelineSource).ToList();

                // Keys each mailbox by its Name so the Get-User rows can be matched to it, in any
                // case or with an underscore suffix. Two mailboxes returned with the same Name would
                // make Add throw.
                var items = PairMailboxesWithUsers(mailboxes, users);

                // FirstOrDefault keeps only the first paired item, and any further matches are
                // ignored.
                result = items.Values.Select(
                    item => new ExchangeOnlineMailboxOrganization
                    {
                        Company = GetFieldStringValue(item.User, "Company"),
                        Department = GetFieldStringValue(item.User, "Department"),
                        DirectReports = GetFieldStringValue(item.User, "DirectReports"),
                        Manager = GetFieldStringValue(item.User, "Manager"),
                        Title = GetFieldStringValue(item.User, "Title"),
                    }
                ).FirstOrDefault();

            }

            // ManagerCandidates is filled after the projection, by a separate call that lists
            // mailboxes.
            result.ManagerCandidates = GetExchangeOnlineMailBoxes(credentials);
            return result;
        }

        /// <summary>
        /// Writes Manager, Company, Department and Title in one Set-User pipeline keyed by the
        /// mailbox. Every field is sent on each call. A null field escapes to null, which
        /// string.Format writes as an empty string, so it reaches Set-User as '' rather than being
        /// left out.
        /// </summary>
        public void SetMailboxOrganization(
      ExchangeOnlineCredentials credentials,
      string mailboxName,
      ExchangeOnlineMailboxOrganizationUpdate organization
      )
        {
            credentials = GetExchangeOnlineCredentials(credentials);

            // Each value is escaped before it is placed between single quotes. A value such as
            // it's becomes 'it''s', which PowerShell reads as the literal text it's.
            var shellCommand =
                string.Format(
                    "Get-Mailbox -Identity '{0}' | Get-User | Set-User -Manager '{1}' -Company '{2}' -Department '{3}' -Title '{4}'", 
                    EscapePowerShellSingleQuoted(mailboxName),
                    EscapePowerShellSingleQuoted(organization.Manager),
                    EscapePowerShellSingleQuoted(organization.Company),
                    EscapePowerShellSingleQuoted(organization.Department),
                    EscapePowerShellSingleQuoted(organization.Title));
            var pipelineSource = new List<string> { shellCommand };
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, pipelineSource);
        }

        /// <summary>
        /// Gets the mailbox usage.
        /// </summary>
        /// <param name="credentials">The credentials.</param>
        /// <param name="mailboxName">Name of the mailbox.</param>
        /// <returns>ExchangeOnlineMailboxUsage.</returns>
        public ExchangeOnlineMailboxUsage GetMailboxUsage(
            ExchangeOnlineCredentials credentials,
            string mailboxName
        )
        {
            credentials = GetExchangeOnlineCredentials(credentials);

            // Converts the first Get-Mailbox row into the usage object, then adds StorageUsageSize
            // from Get-MailboxStatistics. First throws InvalidOperationException if a command
            // returns no rows, so an unknown mailbox surfaces as an exception.
            var psObject = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(
                credentials,
                new List<string> { "Get-Mailbox -Identity '" + EscapePowerShellSingleQuoted(mailboxName) + "'" }).First();
            var mailbox = psObject.ConvertTo<ExchangeOnlineMailboxUsage>();

            var command = "Get-MailboxStatistics";
            AddParameterIfNotNull(ref command, "Identity", mailboxName);
            var storageUsage = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, command).First();

            // Only StorageUsageSize is taken from the statistics row; every other field comes from
            // the Get-Mailbox conversion.
            mailbox.StorageUsageSize = storageUsage.GetPropertyValue<ExchangeOnlineMailboxUsage, string>(x => x.StorageUsageSize);

            // MailboxName is set from the caller's argument, not from the shell output, so it
            // echoes exactly what was requested.
            mailbox.MailboxName = mailboxName;

            return mailbox;
        }

        /// <summary>
        /// Gets the mailboxes usage.
        /// </summary>
        /// <param name="credentials">The credentials.</param>
        /// <param name="mailboxesNames">The mailboxes names.</param>
        /// <returns>ExchangeOnlineMailboxUsage[].</returns>
        public ExchangeOnlineMailboxUsage[] GetMailboxesUsage(
            ExchangeOnlineCredentials credentials,
            string[] mailboxesNames
        )
        {
            // Repeats the two-command lookup of GetMailboxUsage for each name.
            var mailboxes = new List<ExchangeOnlineMailboxUsage>();
            credentials = GetExchangeOnlineCredentials(credentials);

            foreach (var name in mailboxesNames)
            {
                // Any exception for one name is swallowed and that name is skipped, including
                // First failing on an empty result. The array can therefore be shorter than
                // mailboxesNames. For example, names a, b, c with b missing yield two entries, for
                // a and c, in input order.
                try
                {
                    var psObject = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(
                        credentials,
                        new List<string> { "Get-Mailbox -Identity '" + EscapePowerShellSingleQuoted(name) + "'" }).First();
                    
                    var mailbox = psObject.ConvertTo<ExchangeOnlineMailboxUsage>();

                    var command = "Get-MailboxStatistics";
                    AddParameterIfNotNull(ref command, "Identity", name);
                    var storageUsage = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(
                        credentials,
                        command).First();

                    mailbox.StorageUsageSize = storageUsage.GetPropertyValue<ExchangeOnlineMailboxUsage, string>(x => x.StorageUsageSize);

                    mailbox.MailboxName = name;

                    // The entry is added only after every step for this name has succeeded, so no
                    // partly filled entry reaches the result.
                    mailboxes.Add(mailbox);
                }
                catch (Exception)
                {
                }
            }
            return mailboxes.ToArray();
        }

        /// <summary>
        /// Gets the mailbox delegation.
        /// </summary>
        /// <param name="credentials">The credentials.</param>
        /// <param name="mailboxName">Name of the mailbox.</param>
        /// <returns>ExchangeOnlineMailboxDelegation.</returns>
        public ExchangeOnlineMailboxDelegation GetMailboxDelegation(
            ExchangeOnlineCredentials credentials,
            string mailboxName
        )
        {
            credentials = GetExchangeOnlineCredentials(credentials);

            // Send As trustees come from Get-RecipientPermission, and only the Trustee column is
            // kept.
            var command = "Get-RecipientPermission -Identity '" + EscapePowerShellSingleQuoted(mailboxName) + "'";

            var pipelineSource = new List<string> { command };
            var sendAsUsers = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, pipelineSource)
                .ToList().Select(item =>
                                 new ExchangeOnlineMailboxSendAsItem
                                 {
                                     Trustee = GetFieldStringValue(item, "Trustee")
                                 }).ToList();

            pipelineSource.Clear();

            // The script-block braces are passed as format arguments {1} and {2}, because literal
            // braces in a string.Format pattern would be read as placeholders. For mailbox m the
            // command becomes Get-MailboxPermission -Identity 'm' |where { $_.IsInherited -Match
            // 'False' } |where { $_.AccessRights -Match 'FullAccess' }. That keeps only explicit
            // Full Access grants.
            pipelineSource = new List<string>
                             {
                                 string.Format(
                                     "Get-MailboxPermission -Identity '{0}' "
                                     + "|where {1} $_.IsInherited -Match 'False' {2} "
                                     + "|where {1} $_.AccessRights -Match 'FullAccess' {2} ",
                                     EscapePowerShellSingleQuoted(mailboxName),
                                     "{",
                                     "}"
                                 )
                             };

            // Drops the account these commands run as, compared case-insensitively by upper-casing
            // both sides, so that account's own grant is not listed as a delegate.
            var fullAccessUsers = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(
                    credentials,
                    pipelineSource)
                .ToList()
                .Select(item =>
                        new ExchangeOnlineMailboxFullAccessItem
                        {
                            User = GetFieldStringValue(item, "User")
                        })
                .Where(x => x.User.ToUpper() != credentials.UserName.ToUpper())
                .ToList();

            pipelineSource.Clear();

            // ExpandProperty returns each GrantSendOnBehalfTo entry as its own row instead of one
            // object holding the list.
            command = "Get-Mailbox -Identity '" + EscapePowerShellSingleQuoted(mailboxName) + "' | Select-Object -ExpandProperty GrantSendOnBehalfTo";

            pipelineSource = new List<string> { command };
            var sendOnBehalfUsers = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, pipelineSource)
                .ToList().Select(item =>
                    {
                        var member = new ExchangeOnlineMailboxSendOnBehalfItem();

                        // Each entry is turned into text, and only the part after the last slash
                        // is kept, so "a/b/Jane" becomes "Jane". An entry without a slash is kept
                        // whole.
                        var parts = item.ToString().Split(new[]
                                                          {
                                                              '/'
                                                          });

                        member.User = parts.Last();

                        return member;
                    }).ToList();


            pipelineSource.Clear();

            // GetMailboxFolderPath asks the mailbox for the folder's reported name instead of
            // assuming the folder is called Calendar.
            var path = GetMailboxFolderPath(credentials, mailboxName, "Calendar");

            command = "Get-MailboxFolderPermission -Identity '" + EscapePowerShellSingleQuoted(path) + "'";

            pipelineSource = new List<string> { command };
            // Entries for Default and Anonymous are dropped by exact, case-sensitive comparison.
            // All other entries are returned with their AccessRights text.
            var calendarAccessUsers = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, pipelineSource)
                .ToList().Select(item =>
                                 new ExchangeOnlineMailboxFolderAccessItem
                                 {
                                     User = GetFieldStringValue(item, "User"),
                                     AccessRights = GetFieldStringValue(item, "AccessRights")
                                 })
                                 .Where(item => item.User != "Default" && item.User != "Anonymous")
                                 .ToList();

            pipelineSource.Clear();

            path = GetMailboxFolderPath(credentials, mailboxName, "Contacts");

            command = "Get-MailboxFolderPermission -Identity '" + EscapePowerShellSingleQuoted(path) + "'";

            pipelineSource = new List<string> { command };
            var contactsAccessUsers = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, pipelineSource).
                                      ToList().Select(item =>
                                 new ExchangeOnlineMailboxFolderAccessItem
                                 {
                                     User = GetFieldStringValue(item, "User"),
                                     AccessRights = GetFieldStringValue(item, "AccessRights")
                                 })
                                 .Where(item => item.User != "Default" && item.User != "Anonymous")
                                 .ToList();

            // Besides the current grants, the result carries all mailboxes and distribution groups
            // as candidate delegates, fetched by two further calls.
            return new ExchangeOnlineMailboxDelegation
                   {
                       SendAsUsers = sendAsUsers,
                       FullAccessUsers = fullAccessUsers,
                       SendOnBehalfUsers = sendOnBehalfUsers,
                       Mailboxes = GetExchangeOnlineMailBoxes(credentials),
                       DistributionGroups = GetExchangeOnlineDistributionGroups(credentials),
                       CalendarAccessUsers = calendarAccessUsers,
                       ContactsAccessUsers = contactsAccessUsers
                   };
        }

        /// <summary>
        /// Sets the send as users.
        /// </summary>
        /// <param name="sendAsUsersToDelete">The send as users to delete.</param>
        /// <param name="sendAsUsersToAdd">The send as users to add.</param>
        /// <param name="credentials">The credentials.</param>
        /// <param name="mailboxName">Name of the mail user.</param>
        protected void SetSendAsUsers(
            IEnumerable<string> sendAsUsersToDelete,
            IEnumerable<string> sendAsUsersToAdd,
            ExchangeOnlineCredentials credentials,
            string mailboxName
        )
        {
            // Builds every Add and Remove command first, then sends them all in one call, with
            // adds ahead of removes in the list. -Confirm:$false makes the cmdlets run without
            // asking for confirmation.
            var commands = new List<string>();

            foreach (var trustee in sendAsUsersToAdd)
            {
                var command = "Add-RecipientPermission -AccessRights SendAs -Identity '" + EscapePowerShellSingleQuoted(mailboxName)
                    + "' -Trustee '" + EscapePowerShellSingleQuoted(trustee) + "' -Confirm:$false";

                commands.Add(command);
            }

            foreach (var trustee in sendAsUsersToDelete)
            {
                var command = "Remove-RecipientPermission -AccessRights SendAs -Identity '" + EscapePowerShellSingleQuoted(mailboxName)
                    + "' -Trustee '" + EscapePowerShellSingleQuoted(trustee) + "' -Confirm:$false";

                commands.Add(command);
            }

            // When both inputs are empty, nothing is sent to the runspace pool.
            if(!commands.Any()) return;

            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands);
        }

        /// <summary>
        /// Sets the full access users.
        /// </summary>
        /// <param name="fullAccessUsersToDelete">The full access users to delete.</param>
        /// <param name="fullAccessUsersToAdd">The full access users to add.</param>
        /// <param name="credentials">The credentials.</param>
        /// <param name="mailboxName">Name of the mailbox.</param>
        protected void SetFullAccessUsers(
            IEnumerable<string> fullAccessUsersToDelete,
            IEnumerable<string> fullAccessUsersToAdd,
            ExchangeOnlineCredentials credentials,
            string mailboxName
        )
        {
            // Follows SetSendAsUsers, using Add-MailboxPermission and Remove-MailboxPermission on
            // the FullAccess right. Adds again come before removes, all in a single call.
            var commands = new List<string>();

            foreach (var user in fullAccessUsersToAdd)
            {
                var command = "Add-MailboxPermission -AccessRights FullAccess -Identity '" + EscapePowerShellSingleQuoted(mailboxName)
                    + "' -User '" + EscapePowerShellSingleQuoted(user) + "' -Confirm:$false";

                commands.Add(command);
            }

            foreach (var user in fullAccessUsersToDelete)
            {
                var command = "Remove-MailboxPermission -AccessRights FullAccess -Identity '" + EscapePowerShellSingleQuoted(mailboxName)
                    + "' -User '" + EscapePowerShellSingleQuoted(user) + "' -Confirm:$false";

                commands.Add(command);
            }
            if (!commands.Any()) return;
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands);
        }

        /// <summary>
        /// Sets the mailbox delegation.
        /// </summary>
        /// <param name="credentials">The credentials.</param>
        /// <param name="mailboxName">Name of the mailbox.</param>
        /// <param name="delegation">The delegation.</param>
        public void SetMailboxDelegation(
            ExchangeOnlineCredentials credentials,
            string mailboxName,
            ExchangeOnlineMailboxDelegationUpdate delegation
        )
        {
            credentials = GetExchangeOnlineCredentials(credentials);

            // Send As and Full Access changes are computed as differences on Trustee or User. With
            // old trustees A and B and new trustees B and C, A is removed, C is added and B is
            // left alone. These queries are lazy and run only when the Set methods enumerate them.
            // Each Contains call re-projects the other list, so the cost grows with the product of
            // the two list sizes.
            var sendAsUsersToDelete = delegation.SendAsUsers.Where(
                value => !delegation.NewSendAsUsers.Select(item => item.Trustee).Contains(value.Trustee))
                .Select(value => value.Trustee);

            var sendAsUsersToAdd = delegation.NewSendAsUsers.Where(
                value => !delegation.SendAsUsers.Select(item => item.Trustee).Contains(value.Trustee))
                .Select(value => value.Trustee);

            var fullAccessUsersToDelete = delegation.FullAccessUsers.Where(
                value => !delegation.NewFullAccessUsers.Select(item => item.User).Contains(value.User))
                .Select(value => value.User);

            var fullAccessUsersToAdd = delegation.NewFullAccessUsers.Where(
                value => !delegation.FullAccessUsers.Select(item => item.User).Contains(value.User))
                .Select(value => value.User);

            // Send on Behalf is not diffed; the complete new list of users goes to
            // SetOnBehalfUsers.
            var sendOnBehalfUsersToSet = delegation.NewSendOnBehalfUsers.Select(item => item.User);

            // Folder permissions are not diffed either. Every old entry is removed and every new
            // one is added, so a user present in both lists is removed and then added back with
            // the new rights.
            var calendarToReset = delegation.CalendarAccessUsers;
            var calendarToSet = delegation.NewCalendarAccessUsers;

            var contactsToReset = delegation.ContactsAccessUsers;
            var contactsToSet = delegation.NewContactsAccessUsers;

            // Steps run in this order: Send As, Full Access, Send on Behalf, then Calendar and
            // Contacts. An exception thrown in one step stops the steps after it.
            SetSendAsUsers(sendAsUsersToDelete, sendAsUsersToAdd, credentials, mailboxName);

            SetFullAccessUsers(fullAccessUsersToDelete, fullAccessUsersToAdd, credentials, mailboxName);

            SetOnBehalfUsers(sendOnBehalfUsersToSet, credentials, mailboxName);

            // Each folder path is looked up again here rather than taken from the delegation
            // object.
            var path = GetMailboxFolderPath(credentials, mailboxName, "Calendar");

            SetMailboxFolderPermissions(credentials, path, calendarToReset, calendarToSet);

            path = GetMailboxFolderPath(credentials, mailboxName, "Contacts");

            SetMailboxFolderPermissions(credentials, path, contactsToReset, contactsToSet);
        }

        /// <summary>
        /// Resolves a folder to an identity of the form account:\folder. It runs
        /// Get-MailboxFolderStatistics with the folder name as FolderScope. A non-empty Name on the
        /// first row replaces folderName; with no rows or an empty Name, the given folderName is
        /// kept. For account jane and folder Calendar with no rows, the result is jane:\Calendar.
        /// </summary>
        protected string GetMailboxFolderPath(
            ExchangeOnlineCredentials credentials,
            string accountId,
            string folderName
        )
        {
            var command = "Get-MailboxFolderStatistics -FolderScope '" + EscapePowerShellSingleQuoted(folderName)
                + "' -Identity '" + EscapePowerShellSingleQuoted(accountId) + "'";
            var psObject = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, command);

            if (psObject.Count > 0)
            {
                var value = GetPSObjectProperty(psObject[0], "Name").ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    folderName = value;
                }
            }

            // The C# literal ":\\" is a colon followed by one backslash. The path is returned
            // unescaped, and callers escape it when they quote it into a command.
            return accountId + ":\\" + folderName;
        }

        /// <summary>
        /// Removal runs before addition, so an account listed in both sequences ends up with the
        /// rights given in newAccounts.
        /// </summary>
        protected void SetMailboxFolderPermissions(
            ExchangeOnlineCredentials credentials,
            string folderPath,
            IEnumerable<ExchangeOnlineMailboxFolderAccessItem> removingAccounts,
            IEnumerable<ExchangeOnlineMailboxFolderAccessItem> newAccounts
        )
        {
            ResetMailboxFolderPermissions(credentials, folderPath, removingAccounts);
            AddMailboxFolderPermissions(credentials, folderPath, newAccounts);
        }

        protected void ResetMailboxFolderPermissions(
            ExchangeOnlineCredentials credentials,
            string folderPath,
            IEnumerable<ExchangeOnlineMailboxFolderAccessItem> accounts
        )
        {
            // Each account gets its own Remove-MailboxFolderPermission command and its own call to
            // the pool, unlike the batched Send As and Full Access changes.
            foreach (var account in accounts)
            {
                RemoveMailboxFolderPermission(credentials, folderPath, account);
            }
        }

        protected void RemoveMailboxFolderPermission(
            ExchangeOnlineCredentials credentials,
            string folderPath,
            ExchangeOnlineMailboxFolderAccessItem account
        )
        {
            // Only account.User is used; the account's AccessRights play no part in removal.
            var command = 
                  "Remove-MailboxFolderPermission -Identity '" + EscapePowerShellSingleQuoted(folderPath)
                  + "' -User '" + EscapePowerShellSingleQuoted(account.User) + "' -Confirm:$false";
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, command);
        }

        protected void AddMailboxFolderPermissions(
            ExchangeOnlineCredentials credentials,
            string folderPath,
            IEnumerable<ExchangeOnlineMailboxFolderAccessItem> accounts
        )
        {
            // As with the reset, each account gets one command and one pool call.
            foreach (var account in accounts)
            {
                AddMailboxFolderPermission(credentials, folderPath, account);
            }
        }

        protected void AddMailboxFolderPermission(
            ExchangeOnlineCredentials credentials,
            string folderPath,
            ExchangeOnlineMailboxFolderAccessItem account
        )
        {
            // AccessRights may name several rights separated by commas, and QuotePowerShellList
            // turns them into a quoted PowerShell list. Rights "Reviewer, Editor" give
            // -AccessRights 'Reviewer','Editor'.
            var command =
                  "Add-MailboxFolderPermission -Identity '" + EscapePowerShellSingleQuoted(folderPath) + 
                  "' -User '" + EscapePowerShellSingleQuoted(account.User) + "' -AccessRights " + QuotePowerShellList(account.AccessRights);

            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, command);
        }

        /// <summary>
        /// Doubles each single quote, which is how PowerShell escapes a quote inside a
        /// single-quoted string, so the value cannot end the literal early. Null passes through as
        /// null.
        /// </summary>
        private static string EscapePowerShellSingleQuoted(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Splits on commas, trims each part, escapes and single-quotes it, then joins the parts
        /// with commas, so "a, b" gives 'a','b'. Null or empty input gives '', and an empty part,
        /// as in "a,,b", also becomes ''.
        /// </summary>
        private static string QuotePowerShellList(string value)
        {
            if (string.IsNullOrEmpty(value)) return "''";
            return string.Join(",", value.Split(',').Select(item => "'" + EscapePowerShellSingleQuoted(item.Trim()) + "'"));
        }
    }
}
