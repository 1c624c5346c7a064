/*
 * Reads and changes Exchange Online mailbox details (contact information, mail tips, addresses,
 * mail flow, type, usage, delegation) and distribution groups for the organization identified by
 * itemId. Nearly every method follows the same path. It loads the organization, builds
 * ExchangeOnlineCredentials whose TenantPrincipalName is the organization's DefaultDomain, and
 * resolves a MicrosoftOnlineServices instance through
 * GetExchangeOnlineServer(GetMosServiceId(PackageId), itemId) before forwarding the call. Write
 * operations run between StartTask and CompleteTask and report exceptions through WriteError,
 * while some reads run inside RunActionInsideTask. SetMailBoxType and CreateDistributionGroup also
 * update local account records after the remote change succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.CoreBase.Log;
using TalleRex.CoreEnterpriseServer.Base.Common.Filtering;
using TalleRex.CoreEnterpriseServer.Code.Extensions;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Enums;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Calendar;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Contact;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController : IExchangeOnlineController
    {
        /// <summary>
        /// Throws NullReferenceException when no organization exists for itemId. The credentials
        /// carry only the tenant from the default domain, and the mailbox is resolved on the server
        /// chosen by the package's service id.
        /// </summary>
        public ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName)
        {

            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials()
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = organization.DefaultDomain
            };

            var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return exchangeOnline.GetMailBoxContactInformation(credentials, mailboxName);
        }

        /// <summary>
        /// Follows the same organization, credentials and server path as the contact-information
        /// lookup, returning the mail tips for mailboxName.
        /// </summary>
        public ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials()
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = organization.DefaultDomain
            };

            var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return exchangeOnline.GetMailBoxMailTip(credentials, mailboxName);
        }

        /// <summary>
        /// Loads the organization through the two-argument GetOrganization overload and copies the
        /// returned addresses into a List with ToList.
        /// </summary>
        public List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(int itemId, string identity)
        {
            var organization = _organizationController.Value.GetOrganization(itemId, false);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials()
            {
                TenantPrincipalName = organization.DefaultDomain
            };

            var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return exchangeOnline.GetMailboxEmailAddress(credentials, identity).ToList();
        }

        /// <summary>
        /// Takes the organization from the class's own GetOrganization helper rather than the
        /// organization controller, and returns the mail flow object exactly as the server supplies
        /// it.
        /// </summary>
        public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(int itemId, string identity)
        {
            var organization = GetOrganization(itemId);

            var credentials = new ExchangeOnlineCredentials()
            {
                TenantPrincipalName = organization.DefaultDomain
            };

            var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return exchangeOnline.GetMailboxMailFlow(credentials, identity);
        }

        /// <summary>
        /// StartTask runs before the try, so CompleteTask in finally closes exactly the task opened
        /// here, including when the remote call throws.
        /// </summary>
        public void SetMailboxMailFlow(int itemId, string identity, ExchangeOnlineMailboxMailFlow mailFlow)
        {

            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_MAILBOX_MAILFLOW", itemId);
            try
            {
                var organization = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials()
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                exchangeOnline.SetMailboxMailFlow(credentials, identity, mailFlow);

            }
            catch (Exception ex)
            {
                // The exception returned by WriteError is what propagates to the caller, in place
                // of ex.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns 0 on success, -2607 when the room/equipment or shared quota is already used up,
        /// and -1 for an unsupported type or an unknown account. Other exceptions are rethrown
        /// through WriteError, and the task is completed in every case.
        /// </summary>
        public int SetMailBoxType(int itemId, string identity, int accountTypeId)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_MAILBOX_TYPE", itemId);
            try
            {
                // limits
                var stats = _organizationController.Value.GetOrganizationStatisticsByOrganization(itemId, false);

                string type;
                // Maps the requested account type to the mailbox type string sent to Exchange
                // Online: Mailbox gives "Regular", Room gives "Room", Equipment gives "Equipment"
                // and SharedMailbox gives "Shared". Converting to Regular performs no quota check.
                switch (accountTypeId)
                {
                    case (int)ExchangeAccountType.Mailbox:
                        type = "Regular";
                        break;
                    case (int)ExchangeAccountType.Equipment:
                    case (int)ExchangeAccountType.Room:
                        // check resource limits
                        if (stats.AllocatedO365ResourceMailboxes > -1 && stats.O365ResourceMailboxes >= stats.AllocatedO365ResourceMailboxes)
                        {
                            // Reached only when the allocation is not unlimited (values of -1 or
                            // less skip the check) and usage already meets it. For example, 5
                            // allocated with 5 in use returns here before anything remote or local
                            // is changed.
                            return -2607;
                        }
                        // Room and Equipment share the resource-mailbox quota, so the type string
                        // is chosen only after that common check passes.
                        type = accountTypeId == (int)ExchangeAccountType.Room ? "Room" : "Equipment";
                        break;
                    case (int)ExchangeAccountType.SharedMailbox:
                        // check resource limits
                        if (stats.AllocatedO365SharedMailboxes > -1 && stats.O365SharedMailboxes >= stats.AllocatedO365SharedMailboxes)
                        {
                            // Uses the same rule as resource mailboxes but with the shared-mailbox
                            // counters. For example, 3 allocated with 2 in use passes, while 3
                            // with 3 in use returns -2607.
                            return -2607;
                        }
                        type = "Shared";
                        break;
                    default:
                        // Any other account type is logged and answered with -1 without throwing,
                        // and the finally block still completes the task.
                        _taskManager.Value.WriteError("Account type is not allowed for conversion");
                        return -1;
                }

                // get account
                var accountId = GetAccountIdByEoIdentity(itemId, identity);
                // A non-positive id means no local account matched the identity. The method
                // returns before contacting Exchange Online, so nothing remote changes.
                if (accountId <= 0)
                {
                    _taskManager.Value.WriteError($"Account {identity} was not found");
                    return -1;
                }

                var organization = GetOrganization(itemId);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                // Unlike the read methods, this call supplies the organization's O365 user name
                // and the password decrypted with CryptoUtils.Decrypt through _systemController.
                var credentials = new ExchangeOnlineCredentials()
                {
                    UserName = o365Settings.Username,
                    Password = CryptoUtils.Decrypt(o365Settings.Password, _systemController),
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                // The remote type changes before the local account type is written. If this call
                // throws, the database keeps the old type; if the later database write throws, the
                // remote change stays in place.
                exchangeOnline.SetMailboxType(identity, type, credentials);

                // update database
                _dataProvider.Value.SetExchangeAccountType(accountId, accountTypeId);

                // Zero is returned only after both the remote change and the database update have
                // completed.
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Uses the same organization check and tenant-only credentials as the other reads,
        /// returning the organization data for mailboxName.
        /// </summary>
        public ExchangeOnlineMailboxOrganization GetMailboxOrganization(int itemId, string mailboxName)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials()
            {
                TenantPrincipalName = organization.DefaultDomain
            };

            var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return exchangeOnline.GetMailboxOrganization(credentials, mailboxName);
        }

        /// <summary>
        /// Returns the usage of a single mailbox, using the same lookup and credential path as the
        /// other reads.
        /// </summary>
        public ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials()
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = organization.DefaultDomain
            };

            var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return exchangeOnline.GetMailboxUsage(credentials, mailboxName);
        }

        /// <summary>
        /// Sends all mailbox names to the server in one call and returns its array unchanged, so
        /// the result order and length are whatever the server produces.
        /// </summary>
        public ExchangeOnlineMailboxUsage[] GetMailboxesUsage(int itemId, string[] mailboxesNames)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials()
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = organization.DefaultDomain
            };

            var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return exchangeOnline.GetMailboxesUsage(credentials, mailboxesNames);
        }

        /// <summary>
        /// Retrieves delegation from Exchange Online and then narrows it. Mailboxes pass through
        /// IntersectWithPremisesAccounts, and calendar and contacts access entries are kept only
        /// for users among the remaining mailboxes.
        /// </summary>
        public ExchangeOnlineMailboxDelegation GetMailboxDelegation(int itemId, string mailboxName)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);

            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials()
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = organization.DefaultDomain
            };

            MicrosoftOnlineServices exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

            ExchangeOnlineMailboxDelegation exo = exchangeOnline.GetMailboxDelegation(credentials, mailboxName);
            // The mailbox list is replaced first because the two filters below test against this
            // replaced list, not against the server's original one.
            exo.Mailboxes =
                IntersectWithPremisesAccounts(itemId, exo.Mailboxes, string.Empty)
                    .ToList();

            // An entry survives only when its User equals a remaining mailbox DisplayName,
            // ignoring case. For example, "room a" is kept if a mailbox named "Room A" remains and
            // is dropped otherwise.
            exo.CalendarAccessUsers = exo.CalendarAccessUsers.Where(item =>
                exo.Mailboxes.Any(mailbox => mailbox.DisplayName.Equals(item.User, StringComparison.OrdinalIgnoreCase))
            ).ToList();

            // Applies the same display-name match to contacts access, again against the already
            // replaced mailbox list.
            exo.ContactsAccessUsers = exo.ContactsAccessUsers.Where(item =>
                exo.Mailboxes.Any(mailbox => mailbox.DisplayName.Equals(item.User, StringComparison.OrdinalIgnoreCase))
            ).ToList();

            return exo;
        }

        /// <summary>
        /// Returns a single distribution group by identity, using the same organization check and
        /// tenant-only credentials.
        /// </summary>
        public ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(int itemId, string identity)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials()
            {
                TenantPrincipalName = organization.DefaultDomain
            };

            var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return exchangeOnline.GetExchangeOnlineDistributionGroup(credentials, identity);
        }

        /// <summary>
        /// Fetches every group from the server and then filters, sorts and pages in memory.
        /// TotalCount reflects the filtered count before paging.
        /// </summary>
        public ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials()
            {
                TenantPrincipalName = organization.DefaultDomain
            };

            var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

            var ret = new ExchangeOnlineDistributionGroupsPaged();

            // The fetch, filter, sort and page all run inside the task action and write their
            // results into ret, which the closure captures and the method returns afterwards.
            _taskManager.Value.RunActionInsideTask("EXCHANGE_ONLINE", "GetExchangeOnlineDistributionGroups", (Action)(() =>
            {
                var list = exchangeOnline.GetExchangeOnlineDistributionGroups(credentials);
                // ToList materializes the filtered groups so that Count and the later sort work on
                // the same fixed set.
                var groups = ReflectionFilter.ApplyFilter(list, filterColumn, filterValue).ToList();
                var sortedGroups = SortDistributionGroups(groups, sortColumn);

                // TotalCount is taken from the list after ReflectionFilter is applied.
                ret.TotalCount = groups.Count;
                // For example, with 45 filtered groups, startRow 20 and maximumRows 10, Items
                // holds sorted positions 21 to 30 while TotalCount stays 45. A startRow past the
                // end yields an empty Items list.
                ret.Items = sortedGroups
                    .Skip(startRow)
                    .Take(maximumRows)
                    .ToList();
            }));

            return ret;
        }

        /// <summary>
        /// sortColumnWithWay is a column name, optionally followed by " DESC". A null or empty
        /// value sorts by Name ascending, and an unrecognized column sorts by DisplayName
        /// ascending.
        /// </summary>
        private IEnumerable<ExchangeOnlineDistributionGroupTableItem> SortDistributionGroups(IEnumerable<ExchangeOnlineDistributionGroupTableItem> distributionGroups, string sortColumnWithWay)
        {
            if (string.IsNullOrEmpty(sortColumnWithWay))
            {
                return distributionGroups.OrderBy(t => t.Name);
            }

            var sortColumn = sortColumnWithWay;
            // EndsWith is case-sensitive here, so "EmailAddress desc" does not set descending. Its
            // column then fails to match and falls through to the default order.
            var desc = sortColumn.EndsWith("DESC");

            if (desc)
            {
                // Only a trailing " DESC" with its leading space is removed. "EmailAddress DESC"
                // becomes "EmailAddress", while "DisplayNameDESC" keeps desc true but matches no
                // case below.
                sortColumn = Regex.Replace(sortColumn, " DESC$", "");
            }

            // Lower-casing makes the column names match regardless of the caller's casing.
            switch (sortColumn.ToLower())
            {
                case "displayname":

                    return (!desc)
                        ? distributionGroups.OrderBy(t => t.DisplayName)
                        : distributionGroups.OrderByDescending(t => t.DisplayName);

                case "emailaddress":

                    return (!desc)
                        ? distributionGroups.OrderBy(t => t.EmailAddress)
                        : distributionGroups.OrderByDescending(t => t.EmailAddress);
            }

            // The fallback ignores desc, so an unknown column requested with " DESC" still sorts
            // ascending by DisplayName.
            return distributionGroups.OrderBy(t => t.DisplayName);
        }

        /// <summary>
        /// The result is assigned inside the task action, so the method returns null unless that
        /// action runs and assigns it.
        /// </summary>
        public ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(int itemId, string identity)
        {

            ExchangeOnlineDistributionGroupGeneralSettings generalSettings = null;

            _taskManager.Value.RunActionInsideTask("EXCHANGE_ONLINE", "GET_DISTRIBUTION_GROUP_GENERAL_SETTINGS", (Action)(() =>
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials()
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                generalSettings = exchangeOnline.GetDistributionGroupGeneralSettings(credentials, identity);
            }));

            return generalSettings;
        }

        /// <summary>
        /// Applies the settings remotely first, then copies the new DisplayName onto the local
        /// account found by newSettings.Name. A missing local account is skipped silently.
        /// </summary>
        public void SetDistributionGroupGeneralSettings(int itemId, ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_DISTRIBUTION_GROUP_GENERAL_SETTINGS", itemId);
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials()
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                exchangeOnline.SetDistributionGroupGeneralSettings(credentials, newSettings);

                // The lookup runs only after the remote update has succeeded, so the local display
                // name is never changed for a failed remote update.
                var account = GetExchangeAccountByUpn(itemId, newSettings.Name);
                if (account != null)
                {
                    account.DisplayName = newSettings.DisplayName;
                    UpdateAccountAtDB(account);
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Sends a single-member update with UpdateType.Add. The member is identified only by its
        /// primary email address, and no local record is changed.
        /// </summary>
        public void AddDistributionGroupMember(int itemId, string groupName, string mailboxPrimaryEmailAddress)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "ADD_DISTRIBUTION_GROUP_MEMBER", itemId);
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials()
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                exchangeOnline.UpdateDistributionGroupMembers(credentials, groupName, new[]
                {
                    new ExchangeOnlineAccount
                    {
                        PrimaryEmailAddress = mailboxPrimaryEmailAddress
                    }
                }, UpdateType.Add);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Creates the group remotely, applies default mail flow, then records a DistributionList
        /// account and its email address locally. Its catch rethrows the original exception with
        /// throw, after WriteError has logged it.
        /// </summary>
        public void CreateDistributionGroup(int itemId, ExchangeOnlineCreateDistributionGroup newGroup)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "CREATE_DISTRIBUTION_GROUP", itemId);
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials()
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchangeOnline = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                exchangeOnline.CreateDistributionGroup(credentials, newGroup);

                // The new group starts with empty accept and reject lists and with sender
                // authentication not required.
                SetDistributionGroupMailFlow(itemId, newGroup.Name, new ExchangeOnlineDistributionGroupMailFlow()
                {
                    AcceptAccounts = new List<ExchangeOnlineAccount>(),
                    RejectAccounts = new List<ExchangeOnlineAccount>(),
                    RequireSenderAuthenticationEnabled = false
                });

                // The local account name is built from the organization and the group's Name and
                // is used for both name arguments of the insert below.
                var accountName = _organizationController.Value.BuildAccountNameEx(organization, newGroup.Name, null);

                // The returned id links the email address added next to this newly inserted
                // account.
                int accountId = AddAccountToDB(
                    itemId,
                    TalleRex.Core.Common.HostedSolution.ExchangeAccountType.DistributionList,
                    accountName,
                    newGroup.Name,
                    newGroup.Email,
                    false,
                    MailboxManagerActions.General,
                    accountName,
                    null,
                    0,
                    null,
                    null,
                    null, null, null);

                // Runs last, so a failure in any earlier step leaves no local email address record
                // for the group.
                AddAccountEmailAddress(accountId, newGroup.Email);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
    }
}
