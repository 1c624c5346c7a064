/*
 * Keeps local organization records (security groups, mailbox addresses, domains, user sync state,
 * subscription quantities) in step with the Office 365 / Azure AD tenant. Most public methods
 * follow one shape: open a result task through TaskManager, load the organization by item id, call
 * remote services through MicrosoftOnlineServicesController, ExchangeOnlineController or the MOS
 * provider, then write back through OrganizationController and DataProvider. The finally block
 * closes the task with the result object only on failure. Batch user sync is split in two:
 * RunSyncUsersWithO365Task marks the organization busy and schedules a one-time task, and that
 * task is expected to call SetUsersSynchronizationWithO365, which drives
 * SetUserSynchronizationWithO365 per account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Supplementary;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Scheduling.Helper;
using TalleRex.EnterpriseServer.Code.SharePoint;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Web.WebDav;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Holds no per-call state besides the constant prefix, so each method depends only on its
    /// arguments and on what the controllers and DataProvider return.
    /// </summary>
    public class Office365SyncController : Singleton<Office365SyncController>
    {
        private const string Smtp = "smtp:";

        /// <summary>
        /// Returns the tenant's security groups that have no local counterpart yet;
        /// ImportO365Groups also calls it to look up the remote data of the groups it is asked to
        /// import.
        /// </summary>
        public List<OrganizationSecurityGroup> GetO365GroupsForImport(int itemId)
        {
            // The cast reads PackageId, which selects the MOS service used for the remote call.
            var org = (ServiceProviderItem)OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            // Page size int.MaxValue from offset 0 fetches every security group already in the
            // organization in one page.
            var importedGroups = OrganizationController.GetOrganizationSecurityGroupsPaged(itemId, string.Empty, string.Empty, null, 0, int.MaxValue).PageItems;
            var orgSettings = OrganizationController.GetOrganizationO365Settings(itemId);
            // Remote account names lose their spaces, so "Sales Team" becomes "SalesTeam"; a
            // remote group stays in the list only when no local group matches it by name
            // (case-insensitive) or by Azure object id.
            var groups = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId))
                .GetO365SecurityGroups(orgSettings).ToList().Select(g => new OrganizationSecurityGroup
                {
                    AccountName = g.AccountName.Replace(" ", ""),
                    DisplayName = g.DisplayName,
                    AzureObjectId = g.AzureObjectId,
                    Notes = g.Notes
                }).Where(group => importedGroups.All(syncedGroup => !string.Equals(syncedGroup.AccountName, group.AccountName, StringComparison.CurrentCultureIgnoreCase) && syncedGroup.AzureObjectId != group.AzureObjectId)).ToList();

            return groups;
        }

        /// <summary>
        /// Creates a local security group for each requested remote group, links it to its Azure
        /// object, and fills its members from the local accounts whose UPNs appear in the remote
        /// membership; result.Value ends as the last created account id or a negative code.
        /// </summary>
        public IntResult ImportO365Groups(int itemId, List<ExchangeAccount> importedGroups, int locationId)
        {
            var result = TaskManager.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "IMPORT_O365_GROUPS");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // Quota is checked once for the whole batch, so 3 requested groups need 3 free
                // slots before any is created; on shortfall Value is set to -3123 and nothing is
                // created.
                if (!CheckO365GroupQuota(itemId, importedGroups.Count))
                {
                    result.Value = -3123;
                    return result;
                }

                var orgSettings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId));
                // Fetched once before the loop, so the remote group list is read a single time per
                // import instead of once per group.
                var groups = GetO365GroupsForImport(itemId);

                foreach (var importedGroup in importedGroups)
                {
                    // A negative return stops the whole import; groups created in earlier
                    // iterations stay in place.
                    result.Value = OrganizationController.CreateSecurityGroup(itemId, importedGroup.DisplayName);
                    if (result.Value < 0)
                    {
                        return result;
                    }

                    var accountId = result.Value;
                    // Marks the new account as an O365 account before any remote lookup, so the
                    // flag is set even when no remote group matches below.
                    DataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);
                    // The caller's AccountName must equal the space-stripped remote name (ignoring
                    // case) for the group to get its Azure id, members and notes; unmatched groups
                    // keep only the display name given to CreateSecurityGroup.
                    var group = groups.FirstOrDefault(g => string.Equals(g.AccountName, importedGroup.AccountName, StringComparison.InvariantCultureIgnoreCase));
                    if (group != null)
                    {
                        DataProvider.UpdateExchangeAccountAzureObjectId(accountId, group.AzureObjectId);
                        var members = new List<string>();
                        // Remote members are fetched by display name and mapped to local accounts
                        // by UPN; members with no local account are silently left out of the
                        // group.
                        foreach (var groupMember in mos.GetO365GroupMembers(orgSettings, group.DisplayName))
                        {
                            var user = OrganizationController.GetAccountByUserPrincipalName(groupMember.UserPrincipalName);
                            if (user != null)
                            {
                                members.Add(user.AccountName);
                            }
                        }
                        // Replaces the group's general settings with the remote display name,
                        // notes and the resolved member list, placing it under the caller's
                        // location.
                        OrganizationController.SetSecurityGroupGeneralSettings(itemId, accountId, group.DisplayName, members.ToArray(), group.Notes, locationId);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_IMPORT_O365_GROUPS", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                // Failed runs pass the result so its errors are recorded with the task; successful
                // runs close the task without it. The same closing step appears in every
                // task-based method here.
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            // Reached only when the catch block ran, since every path inside the try returns.
            return result;
        }

        /// <summary>
        /// Returns true when the organization can take newGroupsCount more O365 groups; missing
        /// statistics count as no room.
        /// </summary>
        public bool CheckO365GroupQuota(int itemId, int newGroupsCount = 1)
        {
            var orgStats = OrganizationController.OrganizationStatisticsSelectively(itemId, true, false);
            if (orgStats == null)
            {
                return false;
            }

            // An allocation of -1 means no limit and skips the count check.
            if (orgStats.AllocatedO365Groups == -1)
            {
                return true;
            }

            // Example: 8 used plus 3 new is 11, which exceeds an allocation of 10, so the check
            // fails; with 2 new it is 10 and passes.
            return orgStats.O365Groups + newGroupsCount <= orgStats.AllocatedO365Groups;
        }

        /// <summary>
        /// Two-way merge of a mailbox's addresses between the local Exchange records and Exchange
        /// Online, for every O365 mailbox or only accountId when it is non-zero; emailsForDelete
        /// names addresses (without prefix) that must not be re-added locally and are stripped from
        /// the remote list.
        /// </summary>
        public ResultObject SynchronizeMailboxEmailAddresses(int itemId, int accountId = 0, List<string> emailsForDelete = null)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_MAILBOX_EMAILS");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // Organizations whose package has no "Exchange" resource group return an empty
                // successful result without touching any mailbox.
                var allocatedServices = PackageController.GetPackageContext(organization.PackageId).Groups;
                if (allocatedServices.All(g => g.Key != "Exchange"))
                {
                    return result;
                }

                var orgDbAccounts = GetDbAccounts(organization);

                LogExtension.Write($"accountId {accountId}");
                // Only mailboxes flagged as O365 accounts and not marked wrong are merged; users,
                // rooms and equipment returned by GetDbAccounts are filtered out here.
                foreach (var account in orgDbAccounts.Where(a => a.IsO365Account && !a.O365WrongAccount && a.AccountType == ExchangeAccountType.Mailbox))
                {
                    if (accountId != 0 && account.AccountId != accountId)
                    {
                        continue;
                    }

                    // Errors are caught per account so one failing mailbox adds an error to the
                    // result while the loop moves on to the next.
                    try
                    {
                        account.WriteObject();
                        var localEmails = ExchangeServerController.GetMailboxEmailAddresses(itemId, account.AccountId);
                        // A mailbox with no local addresses is skipped, so nothing is pushed to or
                        // pulled from the remote side for it.
                        if (!localEmails.Any())
                        {
                            continue;
                        }

                        var remoteEmails = GetRemoteEmails(itemId, account);
                        // GetRemoteEmails returns an empty list both when the mailbox has no smtp
                        // addresses and when the remote call throws, and either way the account is
                        // skipped, including the delete step below.
                        if (!remoteEmails.Any())
                        {
                            continue;
                        }

                        // The two sets count as equal only when the counts match and each local
                        // address has a prefixed remote twin and each remote address a local twin;
                        // only unequal sets enter the merge.
                        if (!(localEmails.Length == remoteEmails.Count &&
                              localEmails.All(
                                  l1 =>
                                      remoteEmails.Any(
                                          l2 =>
                                              l2.EmailAddress.Equals(Smtp + l1.EmailAddress,
                                                  StringComparison.InvariantCultureIgnoreCase)))
                              && remoteEmails.All(
                                  l1 =>
                                      localEmails.Any(
                                          l2 =>
                                              (Smtp + l2.EmailAddress).Equals(l1.EmailAddress,
                                                  StringComparison.InvariantCultureIgnoreCase)))))
                        {
                            // Local addresses missing remotely are converted to prefixed remote
                            // entries that keep the local primary flag.
                            var mosEmails = localEmails.Where(localEmail => remoteEmails.All(
                                remoteEmail => !remoteEmail.EmailAddress.Equals(Smtp + localEmail.EmailAddress, StringComparison.InvariantCultureIgnoreCase))).Select(localEmail => new ExchangeOnlineEmailAddress
                                {
                                    EmailAddress = Smtp + localEmail.EmailAddress,
                                    IsPrimary = localEmail.IsPrimary
                                }).ToList();

                            if (mosEmails.Any())
                            {
                                // The union of new and existing remote addresses is written back,
                                // and remoteEmails is replaced so the steps below see the updated
                                // remote list.
                                var newEmails = mosEmails.Union(remoteEmails).ToList();
                                UpdateRemoteEmails(itemId, account, newEmails);
                                remoteEmails = newEmails;
                            }

                            // Only domains of the Managed MOS type may supply new local addresses;
                            // remote addresses in other domains are never copied down.
                            var organizationManagedDomains = OrganizationController.GetOrganizationDomains(itemId, true).Where(d => d.MosDomainType == MosDomainTypes.Managed);

                            var uniqueEmailAddresses =
                                remoteEmails.Where(
                                    remoteEmail => localEmails.All(localEmail => !CompareEmails(localEmail, remoteEmail))).Where(
                                        address =>
                                        {
                                            // Takes the part after the first '@' as the domain; an
                                            // address with no '@' makes this index throw, and the
                                            // per-account catch records it.
                                            var domain = address.EmailAddress.Split('@')[1];
                                            return organizationManagedDomains.Any(
                                                d =>
                                                    d.DomainName.Equals(domain,
                                                        StringComparison.InvariantCultureIgnoreCase));
                                        }).ToList();
                            foreach (var emailAddress in uniqueEmailAddresses)
                            {
                                // Addresses about to be deleted are not copied down, otherwise the
                                // delete step would remove them remotely while they stayed local.
                                if (emailsForDelete != null && emailsForDelete.Any(emailForDelete => (Smtp + emailForDelete).Equals(emailAddress.EmailAddress, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    continue;
                                }
                                // The stored address is lowercased with the prefix removed, and
                                // added as neither primary nor with the trailing option set.
                                ExchangeServerController.AddMailboxEmailAddress(
                                    itemId,
                                    account.AccountId,
                                    emailAddress.EmailAddress.ToLower().Replace(Smtp, ""),
                                    false,
                                    false);
                                result.InfoMessages.Add("'" + account.UserPrincipalName + "'. Added email Address '" +
                                                        emailAddress.EmailAddress + "'");
                            }
                        }

                        // Runs even when the sets were already equal, so a deletion request always
                        // rewrites the remote list without the named addresses, even when none of
                        // them were present.
                        if (emailsForDelete != null)
                        {
                            // get all addresses added on O365 server
                            var additionalEmailsAddesInO365 = remoteEmails.Where(remoteEmail => emailsForDelete.All(emailForDelete => !(Smtp + emailForDelete).Equals(remoteEmail.EmailAddress, StringComparison.InvariantCultureIgnoreCase))).ToList();
                            UpdateRemoteEmails(itemId, account, additionalEmailsAddesInO365);
                        }
                    }
                    catch (Exception ex)
                    {
                        result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_MAILBOX_EMAILS", ex);
                        TaskManager.WriteError(ex);
                    }
                }

                // Per-account failures do not reach the outer catch; they are already recorded in
                // result by the inner handler.
                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_MAILBOX_EMAILS", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Matches in both directions: the prefixed local address against the remote one, or the
        /// local address against the lowercased remote one with "smtp:" removed; both ignore case.
        /// </summary>
        private static bool CompareEmails(ExchangeEmailAddress localEmail, ExchangeOnlineEmailAddress remoteEmail)
        {
            return (Smtp + localEmail.EmailAddress).Equals(remoteEmail.EmailAddress,
                       StringComparison.InvariantCultureIgnoreCase) ||
                   localEmail.EmailAddress.Equals(remoteEmail.EmailAddress.ToLower().Replace(Smtp, ""),
                       StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Logs which mailbox failed and rethrows, so the caller's per-account handler still
        /// records the exception.
        /// </summary>
        private static void UpdateRemoteEmails(int itemId, OrganizationUser account, List<ExchangeOnlineEmailAddress> emailAddresses)
        {
            try
            {
                ExchangeOnlineController.SaveMailBoxAddresses(itemId, account.UserPrincipalName, emailAddresses, account.AccountId);
            }
            catch (Exception)
            {
                TaskManager.WriteWarning($"Saving mailbox addresses failed for '{account.UserPrincipalName}'");
                throw;
            }
        }

        /// <summary>
        /// Keeps only entries whose lowercased address starts with "smtp:"; any exception from the
        /// remote call is swallowed and an empty list returned, which callers treat as "nothing to
        /// compare".
        /// </summary>
        private static List<ExchangeOnlineEmailAddress> GetRemoteEmails(int itemId, OrganizationUser account)
        {
            var remoteEmails = new List<ExchangeOnlineEmailAddress>();
            try
            {
                remoteEmails = ExchangeOnlineController.GetMailboxEmailAddress(itemId, account.UserPrincipalName).Where(address => address.EmailAddress.ToLower().StartsWith(Smtp)).ToList();
            }
            catch (Exception)
            {
                // Exceptions while invoking remote commands
            }

            return remoteEmails;
        }

        /// <summary>
        /// Loads every local account of type User, Mailbox, Room or Equipment for the organization
        /// as OrganizationUser objects, as seen by the current security context's user.
        /// </summary>
        private static List<OrganizationUser> GetDbAccounts(Organization organization)
        {
            // get accounts
            var accountTypesFilter =
                $"{(int)ExchangeAccountType.User}, " +
                $"{(int)ExchangeAccountType.Mailbox}, " +
                $"{(int)ExchangeAccountType.Room}, " +
                $"{(int)ExchangeAccountType.Equipment}";

            // The type filter is a comma-separated list of the enum numbers; offset 0 and size
            // int.MaxValue fetch all rows in one page.
            var dbResult = DataProvider.GetExchangeAccountsPaged(SecurityContext.User.UserId, organization.Id,
                accountTypesFilter, null, null, null, 0, int.MaxValue, false);
            var orgDbAccounts = new List<OrganizationUser>();
            // Rows are read from the second table of the result set; the first is not used here.
            ObjectUtils.FillCollectionFromDataView(orgDbAccounts, dbResult.Tables[1].DefaultView);
            return orgDbAccounts;
        }

        /// <summary>
        /// Brings tenant domains into the hosting space and the organization and marks them
        /// Managed; a null domain list means every tenant domain, otherwise only the given names
        /// are processed.
        /// </summary>
        public ResultObject SyncDomainsWithAAD(int itemId, string[] domainsForImportOrNull)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_DOMAINS");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // The list is materialized so the later Where clauses can run over it several
                // times.
                var remoteDomains = (domainsForImportOrNull ?? MicrosoftOnlineServicesController.GetO365AllTenantDomains(itemId).Select(d => d.Name)).ToList();

                var orgDomains = OrganizationController.GetOrganizationDomains(itemId, true);
                var spaceDomains = ServerController.GetDomains(organization.PackageId, true);

                // Domains absent from the space are provisioned there as service domains; this
                // query is lazy and is evaluated once by the foreach below.
                var domainsForImport = remoteDomains.Where(remoteDomain => spaceDomains.All(spaceDomain => !spaceDomain.DomainName.Equals(remoteDomain, StringComparison.OrdinalIgnoreCase)));

                // Domains absent from the organization are collected now, before the space is
                // changed by the provisioning loop.
                var domainsToAdd = remoteDomains.Where(remoteDomain => orgDomains.All(orgDomain => !orgDomain.DomainName.Equals(remoteDomain, StringComparison.OrdinalIgnoreCase))).ToList();

                foreach (var d in domainsForImport)
                {
                    ServerController.AddDomainWithProvisioning(organization.PackageId, d, DomainType.ServiceDomain,
                        false, 0, 0, false, false, false, null, false);
                }

                foreach (var domain in domainsToAdd)
                {
                    // A domain already bound to some organization in the database is not added
                    // again, and no message is written for it.
                    var convertedDbDomain = OrganizationController.GetOrganizationDomainByDomain(domain);
                    if (convertedDbDomain == null)
                    {
                        OrganizationController.AddOrganizationDomain(itemId, domain);
                        result.InfoMessages.Add("'" + organization.Name + "'. Missed domain '" + domain + "' was added");
                    }
                }

                // Domains the organization already had that exist in the tenant but are not yet
                // Managed; the query is lazy and runs over the orgDomains loaded before the
                // additions.
                var missedConvertedDomains =
                    orgDomains.Where(
                        orgDomain =>
                            remoteDomains.Any(
                                remoteDomain => remoteDomain.Equals(orgDomain.DomainName, StringComparison.OrdinalIgnoreCase)) &&
                            orgDomain.MosDomainType != MosDomainTypes.Managed).Select(d => d.DomainName);

                // check domains without type
                var domains = OrganizationController.GetOrganizationDomains(itemId, true);
                // Union drops duplicate names, so a domain in both sets has its type changed once;
                // the domain list is re-read first so domains just added have ids to look up.
                foreach (var orgDomain in domainsToAdd.Union(missedConvertedDomains))
                {
                    // Uses exact, case-sensitive matching, so a name stored with different casing
                    // than the tenant returns is skipped without a message.
                    var domainForChange = domains.FirstOrDefault(d => d.DomainName == orgDomain);
                    if (domainForChange != null)
                    {
                        MicrosoftOnlineServicesController.ChangeO365DomainType(itemId, domainForChange.DomainId, MosDomainTypes.Managed);
                        result.InfoMessages.Add("'" + organization.Name + "'. Domain type for '" + orgDomain + "' was changed to " + MosDomainTypes.Managed);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_DOMAINS", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Brings each partner-managed O365 subscription quantity down or up to the number of
        /// licenses actually assigned, and suspends subscriptions that have none assigned.
        /// </summary>
        public ResultObject FixO365SubscriptionsQuantity(int itemId)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "FIX_O365_SUBSCRIPTION_ISSUES");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var orgSettings = OrganizationController.GetOrganizationO365Settings(itemId);
                if (orgSettings != null)
                {
                    // Runs only for organizations linked to a tenant that do not use full quota
                    // subscriptions; otherwise it returns success without changes.
                    if (orgSettings.TenantId.HasValue && !orgSettings.FullQuotaSubscription)
                    {
                        var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId));

                        var stats = MicrosoftOnlineServicesController.GetO365LicenseStatistics(itemId, false);
                        // Only enabled, license-based subscriptions whose partner quantity equals
                        // the total are adjusted.
                        foreach (var statisticsItem in stats.Items.Where(s => s.TotalPartner == s.Total && s.Status == "Enabled" && s.UnitType == "Licenses"))
                        {
                            // Example: partner quantity 10 with 7 assigned is changed to 7; 10
                            // with 10 assigned is left alone.
                            if (statisticsItem.TotalPartner != statisticsItem.Assigned)
                            {
                                if (statisticsItem.Assigned > 0)
                                {
                                    mos.UpdateSubscriptionQuantity(orgSettings, statisticsItem.Id, statisticsItem.Assigned, SubscriptionStateAction.Change);
                                    result.InfoMessages.Add("'" + organization.Name + "'. Subscription '" + statisticsItem.NameChain + "' " + $"quantity was changed from {statisticsItem.TotalPartner} to {statisticsItem.Assigned}");
                                }
                                else
                                {
                                    // With nothing assigned the quantity is set to 1 and then the
                                    // subscription is suspended, so this path never sets a
                                    // quantity below 1.
                                    mos.UpdateSubscriptionQuantity(orgSettings, statisticsItem.Id, 1, SubscriptionStateAction.Change);
                                    mos.UpdateSubscriptionQuantity(orgSettings, statisticsItem.Id, 1, SubscriptionStateAction.Suspend);
                                    result.InfoMessages.Add("'" + organization.Name + "'. Subscription '" + statisticsItem.NameChain + "' was suspended. " + $"Quantity was changed from {statisticsItem.TotalPartner} to 1");
                                }
                            }
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_FIX_O365_SUBSCRIPTION_ISSUES", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Reports tenant users that have not been imported into the local organizations.
        /// </summary>
        public List<InactiveOrganizationUsers> GetMissingO365Users(bool forAdmin)
        {
            return this.GetMissingUsers(forAdmin, this.GetMissingO365UsersForOrg);
        }

        /// <summary>
        /// Reports local O365 users that no longer exist in the tenant.
        /// </summary>
        public List<InactiveOrganizationUsers> GetMissingADUsers(bool forAdmin)
        {
            return this.GetMissingUsers(forAdmin, this.GetMissingADUsersForOrg);
        }

        /// <summary>
        /// Walks every organization in the current top task's package and gathers missing users
        /// with the supplied per-organization function; forAdmin selects between the server admin
        /// report and the per-organization notification report.
        /// </summary>
        public List<InactiveOrganizationUsers> GetMissingUsers(bool forAdmin, Func<Organization, InactiveOrganizationUsers, OrganizationO365Settings, InactiveOrganizationUsers> getMissingUsersForOrg)
        {
            // get all imported Organizations
            var organizations = OrganizationController.GetOrganizations(TaskManager.TopTask.PackageId, true);
            var missingUsers = new List<InactiveOrganizationUsers>();
            foreach (var organization in organizations)
            {
                // get organization settings
                var organizationSettings = OrganizationController.GetOrganizationO365Settings(organization.Id);
                // Organizations without a tenant are skipped, as are those that disabled
                // notifications (normal report) or opted out of the admin report (admin report).
                if (organizationSettings?.TenantId == null ||
                    (!forAdmin && !organizationSettings.EnableMissingUsersNotifications) ||
                    (forAdmin && organizationSettings.ExcludeFromServerAdminReport))
                {
                    continue;
                }

                InactiveOrganizationUsers inactiveUsers;
                try
                {
                    inactiveUsers = new InactiveOrganizationUsers
                    {
                        OrganizationId = organization.Id,
                        OrganizationName = organization.Name,
                        InactiveUsers = new List<OrganizationUserExtra>(),
                        MailTo = organizationSettings.EmailAddressesToNotify
                    };

                    // Any failure while collecting one organization skips it without a message, so
                    // the report may omit organizations whose remote calls fail.
                    inactiveUsers = getMissingUsersForOrg(organization, inactiveUsers, organizationSettings);
                }
                catch (Exception)
                {
                    continue;
                }

                // Organizations with no missing users are left out, so an empty list means nothing
                // was found anywhere.
                if (inactiveUsers.InactiveUsers.Any())
                {
                    missingUsers.Add(inactiveUsers);
                }
            }

            return missingUsers;
        }

        private InactiveOrganizationUsers GetMissingO365UsersForOrg(Organization org, InactiveOrganizationUsers inactiveUsers, OrganizationO365Settings organizationSettings)
        {
            // Users available for import are copied into OrganizationUser objects so licence text
            // can be attached to their Notes.
            var dbUsers = MicrosoftOnlineServicesController.GetO365UsersForImport(org.Id).Select(u => new OrganizationUser
            {
                DisplayName = u.DisplayName,
                UserPrincipalName = u.UserPrincipalName,
                Country = u.Country,
                AzureObjectId = u.AzureObjectId
            }).ToArray();

            var convertedUsers = this.AddLicensesInfoToUsers(org, organizationSettings, dbUsers);

            inactiveUsers.InactiveUsers.AddRange(convertedUsers);

            return inactiveUsers;
        }

        /// <summary>
        /// Fills each user's Notes with a "; "-separated licence list, or "Unlicensed" when the
        /// tenant reports none, then copies the users into OrganizationUserExtra objects.
        /// </summary>
        private List<OrganizationUserExtra> AddLicensesInfoToUsers(Organization org, OrganizationO365Settings organizationSettings, OrganizationUser[] organizationUsers)
        {
            foreach (var user in organizationUsers)
            {
                // do not add license info for this user
                if (string.Equals(user.UserPrincipalName, organizationSettings.Username, StringComparison.CurrentCultureIgnoreCase))
                {
                    // The tenant's configured admin account gets no licence lookup and keeps null
                    // Notes.
                    continue;
                }

                // add license info for this user
                var userLicenses = MicrosoftOnlineServicesController.GetUserO365Licenses(org.Id, user.UserPrincipalName, user.AzureObjectId);
                // Example: licences "E3" and "Visio" aggregate to "E3; Visio; ", Trim gives "E3;
                // Visio;", TrimEnd(';') gives "E3; Visio".
                user.Notes = userLicenses.Length > 0 ? userLicenses.Aggregate("", (s, license) => s + license.Name + "; ").Trim().TrimEnd(';') : "Unlicensed";
            }

            return organizationUsers.Select(u => new OrganizationUserExtra
            {
                AzureObjectId = u.AzureObjectId,
                UserPrincipalName = u.UserPrincipalName,
                DisplayName = u.DisplayName,
                Country = u.Country,
                Notes = u.Notes
            }).ToList();
        }

        private InactiveOrganizationUsers GetMissingADUsersForOrg(Organization org, InactiveOrganizationUsers inactiveUsers, OrganizationO365Settings organizationSettings)
        {
            // get local organization users
            var organizationUsers = OrganizationController.GetOrganizationO365Users(org.Id);
            // get azure ad remote users
            var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId));
            // All tenant users are loaded once per organization and matched in memory.
            var remoteO365Users = mos.GetAllO365OrgUsers(organizationSettings);
            // get users for sync
            var missingUsers = organizationUsers.Where(localUser => remoteO365Users.All(remoteUser =>
                    !remoteUser.UserPrincipalName.Equals(localUser.UserPrincipalName, StringComparison.OrdinalIgnoreCase) &&
                    !remoteUser.AzureObjectId.Equals(localUser.AzureObjectId, StringComparison.OrdinalIgnoreCase))).ToArray();

            inactiveUsers.InactiveUsers.AddRange(missingUsers.Select(u =>
                new OrganizationUserExtra
                {
                    AzureObjectId = u.AzureObjectId,
                    UserPrincipalName = u.UserPrincipalName,
                    DisplayName = u.DisplayName,
                    Country = u.Country,
                }));

            return inactiveUsers;
        }

        /// <summary>
        /// Pushes a mobile phone number to the Azure AD user behind a local account; accounts not
        /// synced with O365 succeed without any remote call.
        /// </summary>
        public ResultObject UpdateAzureADUserMobilePhone(int itemId, int accountId, string mobilePhone)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "UPDATE_AZURE_USER_MOBILEPHONE");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var account = ExchangeServerController.GetAccount(itemId, accountId, true);
                // Success is set before the O365 check so the non-O365 early return reports
                // success.
                result.IsSuccess = true;
                if (!account.IsO365Account)
                {
                    return result;
                }

                var orgSettings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId));

                mos.SyncUserMobilePhone(orgSettings, account.UserPrincipalName, account.AzureObjectId, mobilePhone);

                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_AZURE_USER_MOBILEPHONE", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Syncs or unsyncs each account in turn and collects (UPN, message) pairs; a null message
        /// marks a successful account, and one account's failure does not stop the others.
        /// </summary>
        public List<Tuple<string, string>> SetUsersSynchronizationWithO365(int itemId, int[] accountIds, bool syncStatus)
        {
            var result = new List<Tuple<string, string>>();
            foreach (var accountId in accountIds)
            {
                // get user general settings
                var user = OrganizationController.GetUserGeneralSettings(itemId, accountId);

                result.AddRange(SetUserSynchronizationWithO365WithExtras(itemId, syncStatus, accountId, user));
            }

            return result;
        }

        /// <summary>
        /// Wraps SetUserSynchronizationWithO365 with the follow-up steps a batch needs (welcome
        /// e-mail, licence sync, password reset state) and turns every outcome into (UPN, message)
        /// pairs.
        /// </summary>
        public List<Tuple<string, string>> SetUserSynchronizationWithO365WithExtras(int itemId, bool syncStatus, int accountId, OrganizationUser user)
        {
            var result = new List<Tuple<string, string>>();

            try
            {
                var setResult = this.SetUserSynchronizationWithO365(itemId, accountId, syncStatus);
                // A negative value is reported with the error codes alone, e.g. codes "A" and "B"
                // give ", A, B".
                if (setResult.Value < 0)
                {
                    var errors = setResult.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1) ?? "";
                    result.Add(new Tuple<string, string>(user.UserPrincipalName, errors));
                    return result;
                }

                if (!setResult.IsSuccess)
                {
                    // A failure with a non-negative value gets the fixed audit-log hint before the
                    // codes.
                    var errors = setResult.ErrorCodes.Aggregate("Sync/unsync user error. Look audit log for details. ", (s, s1) => s + ", " + s1) ?? "";
                    result.Add(new Tuple<string, string>(user.UserPrincipalName, errors));
                    return result;
                }

                // operation completed, notify admin
                result.Add(new Tuple<string, string>(user.UserPrincipalName, null));

                // A value of 101 is what SetUserSynchronizationWithO365 returns for an account
                // that was already synced, so the welcome e-mail is sent only for accounts newly
                // synced in this call; licences are synced in both cases.
                if (syncStatus)
                {
                    // sync
                    if (setResult.Value != 101)
                    {
                        // new user was created
                        try
                        {
                            // and setup email
                            OrganizationController.SendNewO365UserEmail(itemId, accountId, true);
                        }
                        catch (Exception ex)
                        {
                            // collect email message error
                            // leave only real error message without redundant info
                            var lines = ex.Message.Split(new[] { "--->", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                            // Example: the message "Failed ---> Inner ---> Real cause" splits into
                            // three parts and the third, " Real cause", is reported; with fewer
                            // parts the whole message is used. The e-mail error is added as a
                            // second pair after the success pair.
                            result.Add(lines.Length > 2 ? new Tuple<string, string>(user.UserPrincipalName, $"Email notification error. {lines[2]}") : new Tuple<string, string>(user.UserPrincipalName, $"Email notification error. {ex.Message}"));
                        }
                    }

                    // sync licenses
                    Office365LicensesController.SyncUserO365Licenses(itemId, accountId, false);
                }
                else
                {
                    // On unsync, accounts whose password was not synced with O365 have their
                    // reset-password state removed.
                    if (!user.IsO365PasswordSynced)
                    {
                        // User can remain kept his azure password. We should remove his reset password state
                        OrganizationController.RemoveAccountPasswordResetState(accountId, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including from licence sync after the success pair was added,
                // adds a further pair carrying the exception message.
                result.Add(new Tuple<string, string>(user.UserPrincipalName, ex.Message));
            }

            return result;
        }

        /// <summary>
        /// Queues a one-time scheduled task that syncs or unsyncs the given accounts and returns
        /// its result; returns -2201 without scheduling when a batch for this organization is
        /// already pending.
        /// </summary>
        public int RunSyncUsersWithO365Task(int itemId, int[] accountIds, bool syncStatus)
        {
            // check if Batch sync user with O365 is go not running
            var orgSettings = OrganizationController.GetOrganizationO365Settings(itemId);
            if (orgSettings.BatchSyncUsersWithO365Pending)
            {
                return -2201;
            }

            // The pending flag is saved before the task is created, so a second request arriving
            // meanwhile is refused; this method does not clear it.
            orgSettings.BatchSyncUsersWithO365Pending = true;
            OrganizationController.UpdateOrganizationO365Settings(itemId, orgSettings);

            string action = syncStatus ? "Sync" : "Unsync";
            var org = (ServiceProviderItem)OrganizationController.GetOrganization(itemId, false);
            return SchedulerTaskHelper.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_SYNC_USERS_WITH_O365", action + " Users with O365. Organization '" + org.Name + "'",

                // schedule task params
                new[]
                {
                    new ScheduleTaskParameterInfo
                    {
                        // All values travel as strings: the sync flag as "True" or "False", the
                        // account ids as JSON such as "[5,7]", and the requesting user's e-mail
                        // address for notification.
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = "SYNC_STATUS",
                        ParameterValue = syncStatus.ToString()
                    },
                    new ScheduleTaskParameterInfo
                    {
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = "ACCOUNT_IDS_SERIALIZED",
                        ParameterValue = JsonConvert.SerializeObject(accountIds)
                    },
                    new ScheduleTaskParameterInfo
                    {
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = "INITIATOR_EMAIL",
                        ParameterValue = UserController.GetUserInternally(SecurityContext.User.UserId).Email
                    },
                    new ScheduleTaskParameterInfo
                    {
                        DataType = ScheduleTaskParameterType.ConfigString,
                        ParameterId = "ITEM_ID",
                        ParameterValue = itemId.ToString()
                    }
                },
                int.MaxValue);
        }

        /// <summary>
        /// Switches one account between synced and unsynced with O365 and records the new state
        /// locally; Value is 101 when the account already has the requested synced state, 0 for a
        /// no-op unsync, or a negative code on a rejected sync.
        /// </summary>
        public IntResult SetUserSynchronizationWithO365(int itemId, int accountId, bool syncStatus, bool leaveUserInO365 = false, bool deleteUser = false)
        {
            var result = TaskManager.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "SYNC_USER_WITH_O365");
            try
            {
                var org = OrganizationController.GetOrganization(itemId, false);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var user = MicrosoftOnlineServicesController.GetAccount(itemId, accountId);

                // check if manager exists
                ExchangeAccount manager = null;
                // The manager's UPN and Azure id are loaded so the remote user can be created with
                // the same manager.
                if (user.Manager != null)
                {
                    manager = ExchangeServerController.GetAccount(itemId, user.Manager.AccountId, true);
                }

                // check if user already synced with O365
                if (syncStatus == user.IsO365Account)
                {
                    // Nothing is done when the account already has the requested state; only the
                    // already-synced case is marked with 101.
                    if (syncStatus)
                    {
                        result.Value = 101;
                    }

                    return result;
                }

                var orgSettings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId));
                string azureObjectId = string.Empty;
                if (syncStatus)
                {
                    // 1 - Check quota
                    if (!MicrosoftOnlineServicesController.CheckO365UserQuota(itemId, 1, false))
                    {
                        result.IsSuccess = false;
                        // The quota is checked for exactly one new user; without room Value is set
                        // to -3109 and the user is not created.
                        result.Value = -3109;
                        return result;
                    }

                    // 2 - Check account type
                    var checkResult = MicrosoftOnlineServicesController.IsAccountUseO365Domain(itemId, user.UserPrincipalName);
                    // A negative code from the domain check is returned unchanged, and nothing is
                    // created remotely.
                    if (checkResult < 0)
                    {
                        result.Value = checkResult;
                        return result;
                    }

                    var passwordNeverExpires = false;
                    var userSettings = OrganizationController.GetUserGeneralSettingsWithExtraData(itemId, accountId, false);
                    // Missing extra settings leave passwordNeverExpires false.
                    if (userSettings != null)
                    {
                        passwordNeverExpires = userSettings.PasswordNeverExpires;
                    }

                    var createUserResult = mos.CreateO365User(orgSettings, user.UserPrincipalName, user.AzureObjectId, org.DistinguishedName,
                        manager?.UserPrincipalName, manager?.AzureObjectId, passwordNeverExpires);
                    // The task's result object is replaced by the create result, so the success
                    // flag, value and errors below come from the remote create call.
                    result = createUserResult.Result;
                    azureObjectId = createUserResult.AzureObjectId;

                    if (!result.IsSuccess)
                    {
                        TaskManager.WriteError(result.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1) ?? "");
                    }
                }
                else
                {
                    try
                    {
                        // Licences are removed first, with leaveUserInO365 and deleteUser passed
                        // on; the remote user is removed only when it is not to be left in the
                        // tenant.
                        MicrosoftOnlineServicesController.DeleteAllUserO365Licenses(itemId, accountId, leaveUserInO365, deleteUser);

                        if (!leaveUserInO365)
                        {
                            result = mos.RemoveO365User(orgSettings, user.UserPrincipalName, user.AzureObjectId);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions while removing licences or the user are only logged, so
                        // result keeps whatever state it had and the database update below runs or
                        // not on that basis.
                        TaskManager.WriteError(ex);
                    }
                }

                if (result.IsSuccess)
                {
                    // update account attributes if operation was successful
                    DataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, syncStatus);

                    // update azure object id
                    if (syncStatus)
                    {
                        // Stores the Azure object id returned by the create call; the
                        // password-synced flag is set only when the create result carries 101.
                        DataProvider.UpdateExchangeAccountAzureObjectId(accountId, azureObjectId);
                        if (result.Value == 101)
                        {
                            DataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);
                        }

                        // get security groups where mailbox is a member
                        var groups = OrganizationController.GetSecurityGroupsByMember(itemId, accountId, true);
                        foreach (var group in groups)
                        {
                            MicrosoftOnlineServicesController.AddUserToGroup(itemId, group.AccountId, accountId);
                        }
                    }
                    else
                    {
                        // update reset pass data
                        DataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, false);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_WITH_O365", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }
            return result;
        }

        /// <summary>
        /// Copies each Exchange Online account's current addresses into the local database;
        /// organizations without an MOS service succeed with no changes.
        /// </summary>
        public ResultObject SynchronizeO365MailboxEmailAddressesForShedulerTask(int itemId)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_O365_MAILBOX_EMAILS");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                if (ExchangeOnlineController.GetMosServiceId(organization.PackageId) <= 0)
                {
                    return result;
                }

                // Accounts marked wrong are excluded; each remaining account is read and saved on
                // its own, so one failure only adds an error to the result.
                var orgO365Accounts = ExchangeOnlineController.GetExchangeOnlineAccounts(organization.Id, "")
                    .Where(x => (!x.O365WrongAccount)).ToList();

                foreach (var account in orgO365Accounts)
                {
                    try
                    {
                        account.WriteObject();

                        var dbEmailAddresses = ExchangeOnlineController.GetMailboxEmailAddress(itemId, account.UserPrincipalName);
                        // An account whose address list comes back empty is skipped, which leaves
                        // its stored addresses as they were.
                        if (!dbEmailAddresses.Any())
                        {
                            continue;
                        }

                        ExchangeOnlineController.SaveAccountEmailAddressesToDB(account.AccountId, dbEmailAddresses);
                    }
                    catch (Exception ex)
                    {
                        result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_MAILBOX_EMAILS", ex);
                        TaskManager.WriteError(ex);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_MAILBOX_EMAILS", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Mirrors Exchange Online distribution groups into local distribution-list accounts and
        /// their address lists; a per-group error is recorded and the next group is processed.
        /// </summary>
        public ResultObject SynchronizeO365DistributionListsForShedulerTask(int itemId)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_O365_DISTRIBUTION_LISTS");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                if (ExchangeOnlineController.GetMosServiceId(organization.PackageId) <= 0)
                {
                    return result;
                }

                // Offset 0 with size int.MaxValue reads every distribution group in one page.
                var groups = ExchangeOnlineController.GetExchangeOnlineDistributionGroups(organization.Id, null, null, null, 0, int.MaxValue).Items;

                foreach (var distributionGroup in groups)
                {
                    try
                    {
                        TaskManager.Write("Display Name:" + distributionGroup.DisplayName);
                        TaskManager.Write("Email:" + distributionGroup.EmailAddress);
                        var dbEmailAddresses = ExchangeOnlineController.GetDistributionGroupEmailAddresses(organization.Id, distributionGroup.EmailAddress);


                        // A group is matched to a local account by its e-mail address used as UPN;
                        // with no match a distribution-list account is created from a name built
                        // for the organization and the new id receives the addresses.
                        var accountExist = ExchangeOnlineController.GetExchangeAccountByUpn(organization.Id, distributionGroup.EmailAddress);
                        if (accountExist != null)
                        {
                            ExchangeOnlineController.SaveAccountEmailAddressesToDB(accountExist.AccountId, dbEmailAddresses);
                        }
                        else
                        {
                            var accountName = OrganizationController.BuildAccountNameEx(organization, distributionGroup.Name);
                            ExchangeOnlineController.SaveAccountEmailAddressesToDB(ExchangeOnlineController.AddAccountToDB(
                                itemId,
                                ExchangeAccountType.DistributionList,
                                accountName,
                                distributionGroup.DisplayName,
                                distributionGroup.EmailAddress,
                                false,
                                MailboxManagerActions.None,
                                accountName
                            ), dbEmailAddresses);
                        }

                        // delete non primary emails
                        foreach (var address in dbEmailAddresses.Where(x => !x.IsPrimary))
                        {
                            var email = address.EmailAddress.Trim().ToLowerInvariant().Replace(Smtp, "");
                            ExchangeOnlineController.DeleteAccountFromDB(organization.Id, email);
                        }
                    }
                    catch (Exception ex)
                    {
                        result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_DISTRIBUTION_LISTS", ex);
                        TaskManager.WriteError(ex);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_DISTRIBUTION_LISTS", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }
    }
}
