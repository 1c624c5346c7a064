/*
 * Supports the Exchange Online side of the controller in four ways: it orders mailbox and
 * distribution group rows by a sort string, copies an on-premises distribution list's addresses,
 * members and mail flow onto its online group, matches online mailbox rows with local account
 * records, and runs mobile device calls. The group setters read from `_exchangeServerController`,
 * keep only accounts flagged as Office 365 through `GetOnlyO36AccountsWithExtData`, and pass the
 * result to the matching `SetDistributionGroup*` overloads. Each mobile device method runs inside
 * a `_taskManager` task, resolves the organization, its credentials and its server, and routes any
 * exception through `WriteError`.
 */
using System.Text.RegularExpressions;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;

public partial class ExchangeOnlineController : IExchangeOnlineController
{
    #region Private methods
    
        /// <summary>
        /// The sort string is a column name, optionally followed by " DESC". For example,
        /// "primaryEmailAddress DESC" sets `isDescending`, the regex strips the suffix, and the
        /// lower-cased "primaryemailaddress" selects a descending sort on `PrimaryEmailAddress`. A
        /// null or empty string sorts by `Name`, not by `DisplayName`.
        /// </summary>
        private IEnumerable<ExchangeOnlineMailboxTableItem> SortMailboxes(
            IEnumerable<ExchangeOnlineMailboxTableItem> mailboxes, string sortColumnWithWay)
        {
            if (string.IsNullOrEmpty(sortColumnWithWay))
                return mailboxes.OrderBy(t => t.Name);
    
            var sortWay = sortColumnWithWay;
            // `EndsWith` here is case-sensitive, so only an upper-case "DESC" selects descending
            // order.
            var isDescending = sortWay.EndsWith("DESC");
            if (isDescending)
                sortWay = Regex.Replace(sortWay, " DESC$", "");
    
            // Lower-casing makes the column match case-insensitive, so "DisplayName" and
            // "displayname" both reach the first case.
            switch (sortWay.ToLower())
            {
                case "displayname":
                    return isDescending ? mailboxes.OrderByDescending(t => t.DisplayName) : mailboxes.OrderBy(t => t.DisplayName);
    
                case "primaryemailaddress":
                    return isDescending ? mailboxes.OrderByDescending(t => t.PrimaryEmailAddress) : mailboxes.OrderBy(t => t.PrimaryEmailAddress);
    
                case "userprincipalname":
                    return isDescending ? mailboxes.OrderByDescending(t => t.UserPrincipalName) : mailboxes.OrderBy(t => t.UserPrincipalName);
    
                // An unrecognised column falls back to ascending `DisplayName`, and it ignores any
                // DESC suffix.
                default:
                    return mailboxes.OrderBy(t => t.DisplayName);
            }
        }
    
        /// <summary>
        /// Uses the same sort-string scheme as `SortMailboxes`, but only "displayname" and
        /// "emailaddress" are recognised. An empty string sorts by `Name`, and anything else sorts
        /// by ascending `DisplayName`.
        /// </summary>
        private IEnumerable<ExchangeOnlineDistributionGroupTableItem> SortDistributionGroups(
            IEnumerable<ExchangeOnlineDistributionGroupTableItem> distributionGroups, string sortColumnWithWay)
        {
            if (string.IsNullOrEmpty(sortColumnWithWay))
                return distributionGroups.OrderBy(t => t.Name);
    
            var sortWay = sortColumnWithWay;
            var isDescending = sortWay.EndsWith("DESC");
            if (isDescending)
                sortWay = Regex.Replace(sortWay, " DESC$", "");
    
            switch (sortWay.ToLower())
            {
                case "displayname":
                    return isDescending ? distributionGroups.OrderByDescending(t => t.DisplayName) : distributionGroups.OrderBy(t => t.DisplayName);
    
                case "emailaddress":
                    return isDescending ? distributionGroups.OrderByDescending(t => t.EmailAddress) : distributionGroups.OrderBy(t => t.EmailAddress);
    
                default:
                    return distributionGroups.OrderBy(t => t.DisplayName);
            }
        }
    
        private void SetDistributionGroupMailAddresses(int itemId, ExchangeAccount accountOfGroup, string groupName)
        {
            var emailsAddresses = _exchangeServerController.Value.GetDistributionListEmailAddresses(itemId, accountOfGroup.AccountId)
                .Select(e => new ExchangeOnlineEmailAddress
                {
    	            EmailAddress = (e.IsPrimary ? "SMTP:" : "smtp:") + e.EmailAddress,
    	            IsPrimary = e.IsPrimary
                }).ToList();
    
            SetDistributionGroupEmailAddresses(itemId, groupName, emailsAddresses);
        }
    
        /// <summary>
        /// Only members that `GetOnlyO36AccountsWithExtData` flags as Office 365 accounts are sent.
        /// They are identified by user principal name, and the on-premises notes are copied along
        /// with them.
        /// </summary>
        private void SetDistributionGroupMembers(int itemId, ExchangeDistributionList generalSettings, string groupName)
        {
            var members = GetOnlyO36AccountsWithExtData(generalSettings.MembersAccounts).Select(m => new ExchangeOnlineAccount
            {
                Id = m.UserPrincipalName,
                PrimaryEmailAddress = m.PrimaryEmailAddress
            }).ToList();
    
            var groupGeneralSettings = new ExchangeOnlineDistributionGroupGeneralSettings
            {
                Name = groupName,
                Notes = generalSettings.Notes,
                Members = members
            };
    
            SetDistributionGroupGeneralSettings(itemId, groupGeneralSettings);
        }
    
        private void SetDistributionGroupMailFlow(int itemId, ExchangeAccount accountOfGroup, string groupName)
        {
            // Reads the on-premises accept and reject lists and the sender authentication flag for
            // the group's local account.
            var mailFlow = _exchangeServerController.Value.GetDistributionListMailFlowSettings(itemId, accountOfGroup.AccountId);
            // Filtering must happen before the projections below, because the lookup also
            // refreshes each account's `PrimaryEmailAddress`, which becomes the online `Id`.
            mailFlow.AcceptAccounts = GetOnlyO36AccountsWithExtData(mailFlow.AcceptAccounts);
            mailFlow.RejectAccounts = GetOnlyO36AccountsWithExtData(mailFlow.RejectAccounts);
    	    
            // Unlike group members, which are keyed by user principal name, the accept and reject
            // entries use the primary email address as their `Id`.
            var onlineAcceptAccounts = mailFlow.AcceptAccounts.Select(a => new ExchangeOnlineAccount
            {
                Id = a.PrimaryEmailAddress,
                DisplayName = a.DisplayName,
                PrimaryEmailAddress = a.PrimaryEmailAddress
    	    }).ToList();
    
            var onlineRejectAccounts = mailFlow.RejectAccounts.Select(a => new ExchangeOnlineAccount
            {
                Id = a.PrimaryEmailAddress,
                DisplayName = a.DisplayName,
                PrimaryEmailAddress = a.PrimaryEmailAddress
    	    }).ToList();

            var mailFlowSettings = new ExchangeOnlineDistributionGroupMailFlow
            {
                AcceptAccounts = onlineAcceptAccounts,
                RejectAccounts = onlineRejectAccounts,
                RequireSenderAuthenticationEnabled = mailFlow.RequireSenderAuthentication
            };
    
            SetDistributionGroupMailFlow(itemId, groupName, mailFlowSettings);
        }
    
        /// <summary>
        /// Changes the passed accounts in place. Each one is looked up by `AccountName`, and when a
        /// record is found its `IsO365Account`, `UserPrincipalName` and `PrimaryEmailAddress`
        /// overwrite the account's own values. Accounts with no record keep their existing flag.
        /// The returned array holds only the flagged accounts, while the caller's array still holds
        /// every account, now updated.
        /// </summary>
        private ExchangeAccount[] GetOnlyO36AccountsWithExtData(ExchangeAccount[] accounts)
        {
            foreach (var account in accounts)
            {
                var o365Account = _exchangeServerController.Value.GetAccountByAccountNameWoId(account.AccountName);
    
                if (o365Account != null)
                {
                    account.IsO365Account = o365Account.IsO365Account;
                    account.UserPrincipalName = o365Account.UserPrincipalName;
                    account.PrimaryEmailAddress = o365Account.PrimaryEmailAddress;
                }
            }
            return accounts.Where(a => a.IsO365Account).ToArray();
        }
    
        private string GetOutboundConnectorName(ExchangeOnlineContact contact)
        {
            var emailRecipient = contact.WindowsEmailAddress.ToString();
            var emailParts = emailRecipient.Split('@');
    
            if (emailParts.Length < 2)
                throw new Exception("Invalid Journaling Contact email");
    
            return emailParts[1];
        }

        /// <summary>
        /// Returns only the online mailboxes that correspond to a local account for `itemId`,
        /// filtered by `accountTypes`. Each matched mailbox object is stamped with the local
        /// location, account id and account type.
        /// </summary>
        private IEnumerable<ExchangeOnlineMailboxTableItem> IntersectWithPremisesAccounts(
            int itemId,
            IEnumerable<ExchangeOnlineMailboxTableItem> mailboxes,
            string accountTypes = "")
        {
            var localAccounts = GetExchangeOnlineAccounts(itemId, accountTypes);
            // Both lookups ignore case. `TryAdd` keeps the first local account when two share a
            // key, and accounts with an empty key are left out of that lookup.
            var byUpn = new Dictionary<string, ExchangeAccount>(StringComparer.OrdinalIgnoreCase);
            var byAzureId = new Dictionary<string, ExchangeAccount>(StringComparer.OrdinalIgnoreCase);
            foreach (var a in localAccounts)
            {
                if (!string.IsNullOrEmpty(a.UserPrincipalName))
                    byUpn.TryAdd(a.UserPrincipalName, a);
                if (!string.IsNullOrEmpty(a.AzureObjectId))
                    byAzureId.TryAdd(a.AzureObjectId, a);
            }
        
            var matched = new List<ExchangeOnlineMailboxTableItem>();
            foreach (var mailbox in mailboxes)
            {
                ExchangeAccount account = null;
                // A mailbox is matched by user principal name first. Its
                // `ExternalDirectoryObjectId` is compared with the local `AzureObjectId` only when
                // no UPN match is found.
                if (!string.IsNullOrEmpty(mailbox.UserPrincipalName))
                    byUpn.TryGetValue(mailbox.UserPrincipalName, out account);
                if (account == null && !string.IsNullOrEmpty(mailbox.ExternalDirectoryObjectId))
                    byAzureId.TryGetValue(mailbox.ExternalDirectoryObjectId, out account);
                if (account != null)
                {
                    mailbox.OrganizationLocationId = account.OrganizationLocationId;
                    mailbox.AccountId = account.AccountId;
                    mailbox.AccountType = account.AccountType;
                    matched.Add(mailbox);
                }
            }
        
            return matched;
        }
        /// <summary>
        /// Unlike `IntersectWithPremisesAccounts`, this keeps unmatched online mailboxes during
        /// enrichment, but the final filter drops any row whose `AccountId` is still 0. Public
        /// folder accounts are excluded from matching and from every row added here.
        /// </summary>
        private IEnumerable<ExchangeOnlineMailboxTableItem> AddInfoFromPremisesAccounts(
            int itemId,
            IEnumerable<ExchangeOnlineMailboxTableItem> mailboxes,
            bool exoFailed = false)
        {
            var localAccounts = GetExchangeOnlineAccounts(itemId, "").Where(u => u.AccountType != Providers.Base.HostedSolution.ExchangeAccountType.PublicFolder).ToList();
            var byUpn = new Dictionary<string, ExchangeAccount>(StringComparer.OrdinalIgnoreCase);
            var byAzureId = new Dictionary<string, ExchangeAccount>(StringComparer.OrdinalIgnoreCase);
            foreach (var a in localAccounts)
            {
                if (!string.IsNullOrEmpty(a.UserPrincipalName))
                    byUpn.TryAdd(a.UserPrincipalName, a);
                if (!string.IsNullOrEmpty(a.AzureObjectId))
                    byAzureId.TryAdd(a.AzureObjectId, a);
            }
        
            // Copied to a list so that local-only rows can be appended after the online rows are
            // enriched.
            var result = mailboxes.ToList();
            foreach (var mailbox in result)
            {
                ExchangeAccount account = null;
                if (!string.IsNullOrEmpty(mailbox.UserPrincipalName))
                    byUpn.TryGetValue(mailbox.UserPrincipalName, out account);
                if (account == null && !string.IsNullOrEmpty(mailbox.ExternalDirectoryObjectId))
                    byAzureId.TryGetValue(mailbox.ExternalDirectoryObjectId, out account);
                if (account != null)
                {
                    mailbox.OrganizationLocationId = account.OrganizationLocationId;
                    mailbox.AccountId = account.AccountId;
                    mailbox.AccountStatus = account.AccountStatus;
                    mailbox.IsO365Account = account.IsO365Account;
                    mailbox.IsO365PasswordSynced = account.IsO365PasswordSynced;
                    mailbox.O365WrongAccount = account.O365WrongAccount;
                    mailbox.LevelId = account.LevelId;
                }
            }
        
            // Local accounts still in the `CreatinginExchange` status are added as rows built from
            // the database. This covers accounts that may not yet appear online.
            foreach (var stuckCreated in localAccounts.Where(o => o.AccountStatus == Providers.Base.HostedSolution.ExchangeAccountStatus.CreatinginExchange))
            {
                var dbMailbox = new ExchangeOnlineMailboxTableItem
                {
                    AccountId = stuckCreated.AccountId,
                    DisplayName = stuckCreated.DisplayName,
                    UserPrincipalName = stuckCreated.UserPrincipalName,
                    OrganizationLocationId = stuckCreated.OrganizationLocationId,
                    PrimaryEmailAddress = stuckCreated.PrimaryEmailAddress,
                    AccountStatus = stuckCreated.AccountStatus
                };
                result.Add(dbMailbox);
            }
        
            // When the online query failed, every active local account not already represented by
            // `AccountId` is added from the database, so the list still shows those accounts.
            if (exoFailed)
            {
                var alreadyInResult = new HashSet<int>(result.Select(r => r.AccountId));
                foreach (var localOnlyEntry in localAccounts.Where(a => a.AccountStatus == Providers.Base.HostedSolution.ExchangeAccountStatus.Active
                                                                        && !alreadyInResult.Contains(a.AccountId)))
                {
                    result.Add(BuildMailboxFromDb(localOnlyEntry));
                }
            }
        
            // Removes rows with no local account id. In practice these are online mailboxes that
            // matched no local record.
            return result.Where(m => m.AccountId != 0);
        }
        /// <summary>
        /// Builds a table row purely from the local account. `TypeDetails` is derived from the
        /// account type because there is no online record to read it from.
        /// </summary>
        private static ExchangeOnlineMailboxTableItem BuildMailboxFromDb(ExchangeAccount account)
        {
            return new ExchangeOnlineMailboxTableItem
            {
                AccountId = account.AccountId,
                DisplayName = account.DisplayName,
                UserPrincipalName = account.UserPrincipalName,
                PrimaryEmailAddress = account.PrimaryEmailAddress,
                AccountStatus = account.AccountStatus,
                IsO365Account = account.IsO365Account,
                IsO365PasswordSynced = account.IsO365PasswordSynced,
                OrganizationLocationId = account.OrganizationLocationId,
                LevelId = account.LevelId,
                TypeDetails = MapAccountTypeToTypeDetails(account.AccountType)
            };
        }
        /// <summary>
        /// `Mailbox`, `Equipment` and `Room` map to the matching recipient types, and every other
        /// account type maps to `None`.
        /// </summary>
        private static ExchangeOnlineRecipientTypeDetails MapAccountTypeToTypeDetails(Providers.Base.HostedSolution.ExchangeAccountType accountType)
        {
            return accountType switch {
        		Providers.Base.HostedSolution.ExchangeAccountType.Mailbox => ExchangeOnlineRecipientTypeDetails.UserMailbox,
                Providers.Base.HostedSolution.ExchangeAccountType.Equipment => ExchangeOnlineRecipientTypeDetails.EquipmentMailbox,
                Providers.Base.HostedSolution.ExchangeAccountType.Room => ExchangeOnlineRecipientTypeDetails.RoomMailbox,
                _ => ExchangeOnlineRecipientTypeDetails.None,
            };
        }
    #endregion

    /// <summary>
    /// Lists the devices for `identity` through the organization's Exchange Online server. It
    /// returns null when `itemId` resolves to no organization.
    /// </summary>
    public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMobileDevice[] GetMobileDevices(
    		    int itemId, string identity)
            {
                using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_MOBILE_DEVICES", itemId))
                {
                    try
                    {
                        var organization = GetOrganizationOrNull(itemId);
                        if (organization == null)
                            return null;

                        var credentials = GetExchangeOnlineCredentials(organization);
                        return GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId)
                            .GetMobileDevices(credentials, identity);
                    }
                    catch (Exception e)
                    {
                        // The exception returned by `WriteError` is the one thrown, and the
                        // `using` block still disposes the task.
                        throw _taskManager.WriteError(e);
                    }
                }
            }
        
            /// <summary>
            /// Fetches a single device by `deviceId`. As with the list call, it returns null when
            /// the organization cannot be found.
            /// </summary>
            public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMobileDevice GetMobileDevice(
    		    int itemId, string deviceId)
            {
                using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_MOBILE_DEVICE", itemId))
                {
                    try
                    {
                        var organization = GetOrganizationOrNull(itemId);
                        if (organization == null)
                            return null;

                        var credentials = GetExchangeOnlineCredentials(organization);
                        return GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId)
                            .GetMobileDevice(credentials, deviceId);
                    }
                    catch (Exception e)
                    {
                        throw _taskManager.WriteError(e);
                    }
                }
            }
        
            /// <summary>
            /// Sends a wipe for `deviceId` and returns without action when the organization is
            /// missing. The device id is also passed to `StartTask` along with `itemId`.
            /// </summary>
            public void WipeDataFromDevice(int itemId, string deviceId)
            {
                using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "WIPE_DATA_FROM_DEVICE", deviceId,
                           itemId))
                {
                    try
                    {
                        var organization = GetOrganizationOrNull(itemId);
                        if (organization == null)
                            return;

                        var credentials = GetExchangeOnlineCredentials(organization);
                        GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId)
                            .WipeDataFromDevice(credentials, deviceId);
                    }
                    catch (Exception e)
                    {
                        throw _taskManager.WriteError(e);
                    }
                }
            }
}
