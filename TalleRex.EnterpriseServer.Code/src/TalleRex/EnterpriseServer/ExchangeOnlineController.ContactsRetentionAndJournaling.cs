/*
 * Exposes static operations on the Exchange Online tenant of an organization identified by itemId,
 * covering accounts, mail contacts, retention policy tags, retention policies and journaling. Each
 * method follows the same path: look up the organization, build ExchangeOnlineCredentials whose
 * TenantPrincipalName is the organization's default domain, resolve the Exchange Online service
 * from the package's MOS service id and itemId, and delegate one call to it. Write operations are
 * bracketed by TaskManager.StartTask and TaskManager.CompleteTask, and any exception goes through
 * TaskManager.WriteError before being rethrown. Paged reads fetch the whole list from the service,
 * filter it in memory, then count and slice it, so paging never reaches the remote side.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Common.Filtering;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.ExchangeOnlineServices.Retentions;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController
    {
        #region Account
        /// <summary>
        /// Resolves a local account by passing upn as the account name to
        /// ExchangeServerController.GetAccountByAccountName; returns that account's AccountId, or
        /// -1 when the lookup yields null, so callers must treat -1 as "not found" rather than as
        /// an id.
        /// </summary>
        public static int GetAccountIdByEoIdentity(int itemId, string upn)
        {
            var org = GetOrganization(itemId);
            var account = ExchangeServerController.GetAccountByAccountName(upn);
            return account == null ? -1 : account.AccountId;
        }

        /// <summary>
        /// Reads one account from the tenant by identity. A missing organization stops the call
        /// with a NullReferenceException carrying "Organization not found", before any credentials
        /// are built or any service is resolved.
        /// </summary>
        public static ExchangeOnlineAccount GetAccount(int itemId, string identity)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");
            // The credentials carry only the tenant principal name, taken from the organization's
            // default domain; every method in this class builds them the same way.
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };
            // The service instance depends on both the MOS service id derived from the
            // organization's package and the itemId, so both must refer to the same organization.
            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exchangeOnlineService.GetAccount(credentials, identity);
        }
        #endregion

        /// <summary>
        /// Returns the primary email addresses of the tenant mailboxes that
        /// IntersectWithPremisesAccounts keeps for this item and account type. It throws the same
        /// "Organization not found" NullReferenceException as GetAccount when the organization is
        /// absent.
        /// </summary>
        public static List<string> GetMailboxesPrimaryEmailAddress(int itemId, ExchangeAccountType accountType)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };
            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            var allMailboxes = exchangeOnlineService.GetExchangeOnlineMailBoxes(credentials);
            // The account type is passed as its underlying integer written as a decimal string,
            // not as the enum name, so the intersect helper receives digits rather than a word.
            var itemIsClosedMailboxes = IntersectWithPremisesAccounts(itemId, allMailboxes, ((int)accountType).ToString()).ToList();
            // When nothing matches, a new empty list is returned, so callers get an empty list
            // rather than null.
            return !itemIsClosedMailboxes.Any() ? new List<string>() : itemIsClosedMailboxes.Select(x => x.PrimaryEmailAddress).ToList();
        }

        #region Contacts
        /// <summary>
        /// Builds one page of tenant mail contacts. The organization is checked for null
        /// explicitly, unlike the other contact methods, which use GetOrganization directly.
        /// </summary>
        public static ExchangeOnlineContactsPaged GetMailContactsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
                throw new NullReferenceException("Organization not found");
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };
            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            // The argument 2 is passed to GetMailContacts here; the journaling methods call the
            // same service method with 3, so contacts and journaling rules come from separate
            // calls that differ only in this argument.
            var allEntries = exchangeOnlineService.GetMailContacts(credentials,2);

            // Filtering happens before counting, so TotalCount reflects the filtered set rather
            // than every contact in the tenant.
            var filtered = allEntries.ApplyFilter(filterColumn, filterValue).ToList();

            // With 25 filtered entries, startRow 20 and maximumRows 10, TotalCount is 25 and Items
            // holds entries 20 to 24. A startRow past the end gives empty Items while TotalCount
            // stays 25.
            return new ExchangeOnlineContactsPaged
            {
                TotalCount = filtered.Count,
                Items = filtered.Skip(startRow).Take(maximumRows).ToList()
            };
        }

        /// <summary>
        /// Deletes a contact by identity inside a background task; only this method records the
        /// identity as a task parameter, so it shows up with the task.
        /// </summary>
        public static void RemoveContact(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "REMOVE_CONTACT", itemId, new BackgroundTaskParameter("identity", identity));
            // Every step, including the organization lookup, sits inside the try, so lookup
            // failures are also routed through TaskManager.WriteError.
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };
                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchangeOnlineService.RemoveContact(credentials, identity);
            }
            catch (Exception ex)
            {
                // The exception returned by TaskManager.WriteError is what propagates to the
                // caller, not the original exception object.
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                // Runs on both success and failure, so the task started above is always completed
                // even when the service call throws.
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Creates a tenant contact from newContact inside a CREATE_CONTACT task; newContact goes
        /// to the service unchanged.
        /// </summary>
        public static void CreateContact(int itemId, ExchangeOnlineCreateContact newContact)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "CREATE_CONTACT", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };
                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchangeOnlineService.CreateContact(credentials, newContact);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Read-only lookup of one contact; no task is started, so failures propagate without
        /// passing through TaskManager.
        /// </summary>
        public static ExchangeOnlineContact GetContact(int itemId, string identity)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };
            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exchangeOnlineService.GetContact(credentials,identity);
        }

        /// <summary>
        /// Updates the contact named by identity with the values in contact, wrapped in a
        /// SET_CONTACT task.
        /// </summary>
        public static void SetContact(int itemId, string identity, ExchangeOnlineContact contact)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "SET_CONTACT", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };
                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchangeOnlineService.SetContact(credentials, identity, contact);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Reads the mail flow settings of one contact without starting a task.
        /// </summary>
        public static ExchangeOnlineContactMailFlow GetContactMailFlow(int itemId, string identity)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };
            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exchangeOnlineService.GetContactMailFlow(credentials, identity);
        }

        /// <summary>
        /// Writes mail flow settings for the contact named by identity inside a
        /// SET_CONTACT_MAIL_FLOW task; flow goes to the service unchanged.
        /// </summary>
        public static void SetContactMailFlow(int itemId, string identity, ExchangeOnlineContactMailFlow flow)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "SET_CONTACT_MAIL_FLOW", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };
                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchangeOnlineService.SetContactMailFlow(credentials, identity, flow);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }
        #endregion

        #region Retention Policy Tags
        /// <summary>
        /// Pages retention policy tags the same way contacts are paged: fetch all tags, filter in
        /// memory by column and value, count, then apply Skip and Take.
        /// </summary>
        public static ExchangeOnlineRetentionPolicyTagsPaged GetRetentionPolicyTags(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            var allEntries = exchangeOnlineService.GetRetentionPolicyTags(credentials);
            var filtered = allEntries.ApplyFilter(filterColumn, filterValue).ToList();
            return new ExchangeOnlineRetentionPolicyTagsPaged
            {
                TotalCount = filtered.Count,
                Items = filtered.Skip(startRow).Take(maximumRows).ToList()
            };
        }

        /// <summary>
        /// Reads one retention policy tag by identity without starting a task.
        /// </summary>
        public static ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(int itemId, string identity)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exchangeOnlineService.GetRetentionPolicyTag(credentials, identity);
        }

        /// <summary>
        /// Creates a retention policy tag and returns the service's ResultObject to the caller
        /// unchanged.
        /// </summary>
        public static ResultObject CreateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "CREATE_RETENTION_POLICY_TAG", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                // Returning from inside the try still runs the finally block, so the task is
                // completed before the result reaches the caller.
                return exchangeOnlineService.CreateRetentionPolicyTag(credentials,tag);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Updates a retention policy tag and passes the service's ResultObject back; the tag
        /// object itself carries what identifies the tag, since no separate identity is passed.
        /// </summary>
        public static ResultObject UpdateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_RETENTION_POLICY_TAG", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                return exchangeOnlineService.UpdateRetentionPolicyTag(credentials, tag);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Removes a retention policy tag by identity; it is recorded under the task name
        /// UPDATE_RETENTION_POLICY_TAG.
        /// </summary>
        public static void RemoveRetentionPolicyTag(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_RETENTION_POLICY_TAG", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchangeOnlineService.RemoveRetentionPolicyTag(credentials, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }
        #endregion

        #region Retention policy
        /// <summary>
        /// Pages retention policies with the same fetch, filter, count and slice sequence as the
        /// other paged reads.
        /// </summary>
        public static ExchangeOnlineRetentionPoliciesPaged GetRetentionPolicies(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            var allEntries = exchangeOnlineService.GetRetentionPolicies(credentials);
            var filtered = allEntries.ApplyFilter(filterColumn, filterValue).ToList();
            return new ExchangeOnlineRetentionPoliciesPaged
            {
                TotalCount = filtered.Count,
                Items = filtered.Skip(startRow).Take(maximumRows).ToList()
            };
        }

        /// <summary>
        /// Reads one retention policy by identity without starting a task.
        /// </summary>
        public static ExchangeOnlineRetentionPolicy GetRetentionPolicy(int itemId, string identity)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exchangeOnlineService.GetRetentionPolicy(credentials, identity);
        }

        /// <summary>
        /// Creates a retention policy inside a CREATE_RETENTION_POLICY task; nothing is returned,
        /// so success is signalled only by the absence of an exception.
        /// </summary>
        public static void CreateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "CREATE_RETENTION_POLICY", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchangeOnlineService.CreateRetentionPolicy(credentials, policy);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Updates a retention policy inside an UPDATE_RETENTION_POLICY task; as with tags, the
        /// policy object identifies the target.
        /// </summary>
        public static void UpdateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_RETENTION_POLICY", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchangeOnlineService.UpdateRetentionPolicy(credentials, policy);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Removes a retention policy by identity inside a REMOVE_RETENTION_POLICY task.
        /// </summary>
        public static void RemoveRetentionPolicy(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "REMOVE_RETENTION_POLICY", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchangeOnlineService.RemoveRetentionPolicy(credentials, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }
        #endregion

        #region Journaling
        /// <summary>
        /// Reads the tenant's transport configuration without starting a task.
        /// </summary>
        public static ExchangeOnlineTransportConfig GetTransportConfig(int itemId)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };
            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exchangeOnlineService.GetTransportConfig(credentials);
        }

        /// <summary>
        /// Creates the mail contact that stands for a journaling rule, giving it a generated
        /// address on the organization's default domain that no existing contact already uses.
        /// </summary>
        public static void CreateJournalingRuleContact(int itemId, ExchangeOnlineJournalingRuleContact contact)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "CREATE_JOURNALING_RULE", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };
                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                // Only the name is copied from the incoming contact; the email address is always
                // generated by the loop below.
                var newContact = new ExchangeOnlineCreateContact
                {
                    Name = contact.Name
                };
                var emailExist = false;
                // Counting starts at 1, so the first candidate is journaling1; the post-increment
                // in the format call advances the counter after each candidate is built.
                var counter = 1;
                //just a simple cycle to find not existing email
                do
                {
                    newContact.Email = string.Format("journaling@journaling{0}.{1}", counter++, org.DefaultDomain);
                    emailExist = exchangeOnlineService.ContactExistWithEmail(credentials, newContact.Email);
                } while (emailExist);
                // The contact is created only after ContactExistWithEmail has reported the chosen
                // address as unused.
                exchangeOnlineService.CreateContact(credentials, newContact);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Passes the account to the service as the alternate journaling address, inside a
        /// SET_ALTERNATE_JOURNALING_ADDRESS task.
        /// </summary>
        public static void SetAlternateJournalingAddress(int itemId, ExchangeOnlineAccount account)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "SET_ALTERNATE_JOURNALING_ADDRESS", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };
                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchangeOnlineService.SetAlternateJournalingAddress(credentials, account);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Pages journaling rules, which are read back as mail contacts fetched with argument 3 and
        /// then projected into rule objects.
        /// </summary>
        public static ExchangeOnlineJournalingRulesPaged GetJournalingRulesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var org = GetOrganization(itemId);
            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };
            //mail contact
            var allContacts = exchangeOnlineService.GetMailContacts(credentials, 3);

            // The filter runs on contacts before projection, so filterColumn must name a contact
            // property, not a journaling rule property.
            var filtered = allContacts.ApplyFilter(filterColumn, filterValue).ToList();

            // Only the requested slice is projected: WindowsEmailAddress becomes
            // JournalEmailAddress and DisplayName becomes Name, while TotalCount counts every
            // filtered contact.
            return new ExchangeOnlineJournalingRulesPaged
            {
                TotalCount = filtered.Count,
                Items = filtered.Skip(startRow).Take(maximumRows).Select(c => new ExchangeOnlineJournalingRule
                {
                    JournalEmailAddress = c.WindowsEmailAddress,
                    Name = c.DisplayName
                }).ToList()
            };
        }

        /// <summary>
        /// Returns every journaling rule unpaged and unfiltered, using the same argument 3 and the
        /// same contact-to-rule projection as GetJournalingRulesPaged.
        /// </summary>
        public static List<ExchangeOnlineJournalingRule> GetJournalingRules(int itemId)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };
            var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            //mail contact
            return exchangeOnlineService.GetMailContacts(credentials, 3).Select(c => new ExchangeOnlineJournalingRule
            {
                JournalEmailAddress = c.WindowsEmailAddress,
                Name = c.DisplayName
            }).ToList();
        }
        #endregion
    }
}
