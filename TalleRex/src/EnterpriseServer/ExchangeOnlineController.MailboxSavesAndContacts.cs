/*
 * Mailbox, contact and retention-tag operations for an Exchange Online tenant, forwarded to a
 * remote server object. Each method first resolves the organization for the item id, then builds
 * credentials whose tenant principal name is the organization's default domain. It then gets the
 * server for the id GetMosServiceId returns for the organization's package, and hands the call on.
 * Write operations on contacts and retention tags run inside a task-manager task that is started
 * before the work, logs failures through WriteError and is completed in a finally block.
 * SaveMailBoxAddresses is the one method that also writes to the local database, and paged reads
 * filter and then slice the full remote list in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Common.Filtering;
using TalleRex.CoreEnterpriseServer.Base.ExchangeOnline.Contacts;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.CoreEnterpriseServer.Base.ExchangeOnline;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Retentions;
using TalleRex.Core.Common.ResultObjects;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController: IExchangeOnlineController
    {
        /// <summary>
        /// Sets the mail tip on one mailbox, naming the mailbox by the caller's string, and keeps
        /// no local record of the change.
        /// </summary>
        public void SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, ExchangeOnlineMailboxMailTips tip)
        {
            // An unknown item id fails here with an exception before any credentials are built or
            // any remote call is made.
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            // The tenant is chosen only by TenantPrincipalName, taken from the organization's
            // default domain, so an organization whose default domain changes is addressed under
            // the new name on the next call.
            var credentials = new ExchangeOnlineCredentials
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = org.DefaultDomain
            };

            // The server is resolved per call from the package's service id together with the item
            // id, so every method in this class gets its own instance.
            ExchangeOnlineServer eos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            eos.SetMailBoxMailTip(credentials, mailboxName, tip);
        }

        /// <summary>
        /// Writes the address list to the remote mailbox first and then mirrors it into the local
        /// database. If the remote call throws, the database is left untouched.
        /// </summary>
        public void SaveMailBoxAddresses(int itemId, string identity, List<ExchangeOnlineEmailAddress> addresses, int accountId)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            ExchangeOnlineServer eos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            eos.SetMailBoxAddresses(credentials, identity, addresses.ToArray());

            // When the account id has no local record, the remote change still stands and both
            // database updates are skipped without error.
            ExchangeAccount account = GetAccountById(itemId, accountId);
            if (account != null)
            {
                // If several addresses are marked primary, FirstOrDefault takes the first in list
                // order.
                ExchangeOnlineEmailAddress primaryAddress = addresses.FirstOrDefault(x => x.IsPrimary);
                string primaryEmailAddress = primaryAddress != null ? primaryAddress.EmailAddress.Trim().ToLowerInvariant().Replace("smtp:", "") : identity;
                _dataProvider.Value.UpdateExchangeAccountPrimaryEmailAddress(account.AccountId, primaryEmailAddress);

                // The whole list, primary included, goes to the account's address rows, after the
                // primary-address column has been updated.
                SaveAccountEmailAddressesToDB(account.AccountId, addresses);
            }
        }

        /// <summary>
        /// Adds a single address remotely. Unlike SaveMailBoxAddresses it updates neither the
        /// primary-address column nor the stored address list.
        /// </summary>
        public void AddMailBoxAddress(int itemId, string identity, string address, ExchangeOnlineRecipientType recipientType)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            ExchangeOnlineServer eos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            eos.AddMailBoxAddress(credentials, identity, address, recipientType);
        }

        /// <summary>
        /// Pushes the organization-section update for the named mailbox and returns nothing from
        /// the server.
        /// </summary>
        public void SaveMailboxOrganization(int itemId, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = org.DefaultDomain
            };

            ExchangeOnlineServer eos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            eos.SetMailboxOrganization(credentials, mailboxName, organization);
        }

        /// <summary>
        /// Applies the membership update object as given; any adding or removing it describes is
        /// left to the server.
        /// </summary>
        public void SaveMailboxMemberOf(int itemId, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = org.DefaultDomain
            };

            ExchangeOnlineServer eos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            eos.SetMailboxMemberOf(credentials, mailboxName, memberOfList);
        }

        /// <summary>
        /// Forwards the delegation update for the named mailbox to the server unchanged.
        /// </summary>
        public void SaveMailboxDelegation(int itemId, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = org.DefaultDomain
            };

            ExchangeOnlineServer eos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            eos.SetMailboxDelegation(credentials, mailboxName, delegation);
        }

        /// <summary>
        /// Passes the flags straight through; the server method takes credentials as its last
        /// argument, unlike the other server calls here.
        /// </summary>
        public void SetForwardingAddress(int itemId, string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = org.DefaultDomain
            };

            ExchangeOnlineServer eos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            // Argument order matters here: accountName, enableForwarding, forwardingAccountName,
            // forwardToBoth, then credentials.
            eos.SetForwardingAddress(accountName, enableForwarding, forwardingAccountName, forwardToBoth, credentials);
        }

        /// <summary>
        /// Reads the feature flags for one mailbox. SaveMailboxFeatures below writes the same type
        /// back, so callers can read, edit and save.
        /// </summary>
        public ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            ExchangeOnlineServer eos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

            return eos.GetMailboxFeatures(credentials, mailboxName);
        }

        public void SaveMailboxFeatures(int itemId, string mailboxName, ExchangeOnlineMailoboxFeatures features)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            ExchangeOnlineServer eos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

            eos.SetMailboxFeatures(credentials, mailboxName, features);
        }

        /// <summary>
        /// Returns false in two cases: the domain is not an onmicrosoft domain and is not
        /// registered for the organization, or it is registered but IsO365Domain returns a negative
        /// value for it. For example, an unregistered domain for which IsOnMicrosoftDomain is true
        /// passes the first test, and the second test is skipped because no record matched, so the
        /// result is true.
        /// </summary>
        public bool CheckIfDomainIsAccepted(int itemId, string domain)
        {
            // The match ignores case under the current culture, so "Contoso.COM" finds a record
            // stored as "contoso.com".
            var organizationDomain = _organizationController.Value.GetOrganizationDomains(itemId, true).FirstOrDefault(
                d => d.DomainName.Equals(domain, StringComparison.CurrentCultureIgnoreCase));

            if (!_microsoftOnlineServicesController.Value.IsOnMicrosoftDomain(domain) && organizationDomain == null)
                return false;
            // This test runs only for a matched domain record, because it needs that record's
            // DomainId.
            if (organizationDomain != null && _microsoftOnlineServicesController.Value.IsO365Domain(itemId,
                organizationDomain.DomainId) < 0)
                return false;

            return true;
        }

        /// <summary>
        /// Looks the account up by UPN through the Exchange server controller and returns -1 when
        /// no local account matches, so callers must check for -1 rather than null.
        /// </summary>
        public int GetAccountIdByEoIdentity(int itemId, string upn)
        {
            GetOrganization(itemId);
            var account = _exchangeServerController.Value.GetAccountByAccountName(upn);
            return account == null ? -1 : account.AccountId;
        }

        public ExchangeOnlineAccount GetAccount(int itemId, string identity)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetAccount(credentials, identity);

            return result;
        }

        /// <summary>
        /// Lists every remote mailbox, keeps those that also exist as local accounts of the given
        /// type, and returns their primary addresses. An empty match gives an empty list, not null.
        /// </summary>
        public List<string> GetMailboxesPrimaryEmailAddress(int itemId, ExchangeAccountType accountType)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetExchangeOnlineMailBoxes(credentials);

            // The account type goes over as the decimal string of its enum value, so a member
            // whose value is 1 is passed as "1".
            var mailBoxList = IntersectWithPremisesAccounts(itemId, result, ((int)accountType).ToString()).ToList();

            if (!mailBoxList.Any())
            {
                return new List<string>();
            }

            return mailBoxList.Select(x => x.PrimaryEmailAddress).ToList();
        }

        /// <summary>
        /// Fetches all contacts remotely, filters them on one column, then slices the result:
        /// startRow 20 with maximumRows 10 returns the 21st to 30th filtered items. The sort column
        /// is not applied.
        /// </summary>
        public ExchangeOnlineContactsPaged GetMailContactsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailContacts(credentials, 2L);

            var pagedResult = new ExchangeOnlineContactsPaged
            {
                TotalCount = result.Count(),
                Items = result.ApplyFilter(filterColumn, filterValue).Skip(startRow).Take(maximumRows).ToList()
            };

            return pagedResult;
        }

        /// <summary>
        /// Records the identity as a task parameter. StartTask runs before the try, so if it
        /// throws, CompleteTask is never reached.
        /// </summary>
        public void RemoveContact(int itemId, string identity)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "REMOVE_CONTACT", itemId, new BackgroundTaskParameter("identity", identity));

            try
            {
                // The class's GetOrganization helper is used here in place of the explicit null
                // check in the mailbox methods above.
                Organization org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).RemoveContact(credentials, identity);
            }
            catch (Exception ex)
            {
                // Whatever WriteError returns is rethrown, so callers see that exception, not
                // necessarily the original one.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Runs on success and on failure alike, closing the task opened at the top of the
                // method.
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Creates the contact remotely inside a task. Unlike RemoveContact, the task gets no
        /// parameters describing the contact.
        /// </summary>
        public void CreateContact(int itemId, ExchangeOnlineCreateContact newContact)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "CREATE_CONTACT", itemId);

            try
            {
                Organization org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).CreateContact(credentials, newContact);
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
        /// A plain read with no task wrapper; failures reach the caller unlogged.
        /// </summary>
        public ExchangeOnlineContact GetContact(int itemId, string identity)
        {
            Organization org = GetOrganization(itemId);

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetContact(credentials, identity);
        }

        /// <summary>
        /// Replaces the contact identified by the identity string with the supplied values, inside
        /// a task so failures are logged.
        /// </summary>
        public void SetContact(int itemId, string identity, ExchangeOnlineContact contact)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_CONTACT", itemId);

            try
            {
                Organization org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetContact(credentials, identity, contact);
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
        /// Reads mail-flow settings for one contact; SetContactMailFlow writes the same type back.
        /// </summary>
        public ExchangeOnlineContactMailFlow GetContactMailFlow(int itemId, string identity)
        {
            Organization org = GetOrganization(itemId);

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetContactMailFlow(credentials, identity);
        }

        /// <summary>
        /// Follows the same start, try, WriteError and CompleteTask sequence as the other contact
        /// writes.
        /// </summary>
        public void SetContactMailFlow(int itemId, string identity, ExchangeOnlineContactMailFlow flow)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_CONTACT_MAIL_FLOW", itemId);

            try
            {
                Organization org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetContactMailFlow(credentials, identity, flow);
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
        /// Same in-memory paging as GetMailContactsPaged: startRow 0 with maximumRows 25 returns
        /// the first 25 tags that pass the filter.
        /// </summary>
        public ExchangeOnlineRetentionPolicyTagsPaged GetRetentionPolicyTags(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            Organization org = GetOrganization(itemId);

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetRetentionPolicyTags(credentials);

            var pagedResult = new ExchangeOnlineRetentionPolicyTagsPaged
            {
                TotalCount = result.Count(),
                Items = result.ApplyFilter(filterColumn, filterValue).Skip(startRow).Take(maximumRows).ToList()
            };

            return pagedResult;
        }

        /// <summary>
        /// Reads one tag by identity with no task wrapper.
        /// </summary>
        public ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(int itemId, string identity)
        {
            Organization org = GetOrganization(itemId);

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetRetentionPolicyTag(credentials, identity);
        }

        /// <summary>
        /// Returns the server's ResultObject directly. The return inside try still passes through
        /// finally, so the task is completed before the caller gets the result.
        /// </summary>
        public ResultObject CreateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "CREATE_RETENTION_POLICY_TAG", itemId);

            try
            {
                Organization org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).CreateRetentionPolicyTag(credentials, tag);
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
        /// Sends the whole tag object to the server and returns its ResultObject, with the task
        /// completed in finally.
        /// </summary>
        public ResultObject UpdateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "UPDATE_RETENTION_POLICY_TAG", itemId);

            try
            {
                Organization org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateRetentionPolicyTag(credentials, tag);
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
        /// Removes the tag by identity. Failures are logged through WriteError and rethrown, and
        /// the task is completed in finally.
        /// </summary>
        public void RemoveRetentionPolicyTag(int itemId, string identity)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "UPDATE_RETENTION_POLICY_TAG", itemId);

            try
            {
                Organization org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).RemoveRetentionPolicyTag(credentials, identity);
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
    }
}
