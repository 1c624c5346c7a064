/*
 * Manages journaling for an organization's Exchange Online tenant: journaling contacts, journaling
 * rules, the alternate journaling address, and outbound connectors that route to a contact's
 * domain. Every method looks up the organization by itemId, uses its default domain as the tenant
 * principal name, and calls the server selected from the organization's package. Writes and the
 * connector reads run inside a task. StartTask comes first, errors go through WriteError and are
 * rethrown, and CompleteTask runs in finally whether or not the call failed. Journaling rules are
 * read back as mail contacts of the journaling account type, mapped to a name and address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.CoreEnterpriseServer.Base.Common.Filtering;

namespace TalleRex.EnterpriseServer
{
	public partial class ExchangeOnlineController
	{
		
        /// <summary>
        /// Reads the tenant's transport configuration directly, without opening a task.
        /// </summary>
        public ExchangeOnlineTransportConfig GetTransportConfig(int itemId)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetTransportConfig(credentials);
        }


        public void CreateJournalingRuleContact(int itemId, ExchangeOnlineJournalingRuleContact contact)
        {
            // The task starts before the organization lookup, so a missing organization is also
            // recorded through WriteError.
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "CREATE_JOURNALING_RULE", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                var externalProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                var createContact = new ExchangeOnlineCreateContact()
                {
                    Name = contact.Name
                };
                var contactExists = false;
                var i = 1;
                do
                {
                    createContact.Email = $"journaling@journaling{i ++}.{org.DefaultDomain}";
                    contactExists = externalProxy.ContactExistWithEmail(credentials, createContact.Email);
                } while (contactExists);

                // The contact is created with the first free address found; the caller's contact
                // supplies only the name.
                externalProxy.CreateContact(credentials, createContact);
            }
            catch (Exception ex)
            {
                // WriteError returns the exception to throw, so the caller still sees the failure
                // after it is recorded. CompleteTask in finally closes the task on both paths.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
        public void SetAlternateJournalingAddress(int itemId, ExchangeOnlineAccount account)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_ALTERNATE_JOURNALING_ADDRESS", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetAlternateJournalingAddress(credentials, account);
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

        public ExchangeOnlineJournalingRulesPaged GetJournalingRulesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var org = GetOrganization(itemId);
            var externalProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
            // Journaling rules are not fetched as rules here. They are the tenant's mail contacts,
            // filtered by the journaling account type.
            var contacts = externalProxy.GetMailContacts(credentials, (long)ExchangeAccountType.Journaling);
            // TotalCount counts all contacts before the filter runs, while Items holds the
            // filtered page: startRow rows are skipped and at most maximumRows are taken. For 25
            // contacts that all pass the filter, startRow 20 and maximumRows 10 give 5 items.
            return new ExchangeOnlineJournalingRulesPaged()
            {
                TotalCount = contacts.Count(),
                Items = contacts
                .ApplyFilter(filterColumn, filterValue)
                .Skip(startRow)
                .Take(maximumRows)
                .Select(c => new ExchangeOnlineJournalingRule()
                {
                    JournalEmailAddress = c.WindowsEmailAddress,
                    Name = c.DisplayName
                }).ToList()
            };
        }

        public List<ExchangeOnlineJournalingRule> GetJournalingRules(int itemId)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
            // Same contact query as the paged version, but every journaling contact is returned,
            // with no filtering or paging.
            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailContacts(credentials, (long)ExchangeAccountType.Journaling).Select(c => new ExchangeOnlineJournalingRule()
            {
                JournalEmailAddress = c.WindowsEmailAddress,
                Name = c.DisplayName
            }
            ).ToList();
        }
        public ExchangeOnlineJournalingRule GetJournalingRule(int itemId, string identity)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
            // Identity names a contact, and its display name and address form the returned rule.
            var contact = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetContact(credentials, identity);
            return new ExchangeOnlineJournalingRule()
            {
                Name = contact.DisplayName,
                JournalEmailAddress = contact.WindowsEmailAddress
            };
        }
        public void CreateJournalingRule(int itemId, ExchangeOnlineJournalingRule rule)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "CREATE_JOURNALING_RULE", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).CreateJournalingRule(credentials, rule);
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
        public void UpdateJournalingRule(int itemId, string identity, ExchangeOnlineJournalingRule rule)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "UPDATE_JOURNALING_RULE", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateJournalingRule(credentials, identity, rule);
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

        public List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList(int itemId)
        {
            // Unlike the other reads in this class, the connector reads run inside a task, so
            // their failures also go through WriteError.
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GET_OUTBOUND_CONNECTOR_LIST", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetOutboundConnectorList(credentials).ToList();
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
        public ExchangeOnlineOutboundConnector GetOutboundConnector(int itemId, string identity)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GET_OUTBOUND_CONNECTOR", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetOutboundConnector(credentials, identity);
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

        public void SetOutboundConnector(int itemId, ExchangeOnlineOutboundConnector connector)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_OUTBOUND_CONNECTOR", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                var externalProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                // connector.Identity is used as a contact identity. The journaling contact's
                // address supplies the domain the connector routes to.
                var journalingContact = externalProxy.GetContact(credentials, connector.Identity);
                var recipientDomain = GetOutboundConnectorName(journalingContact);
                // MX lookup and transport-rule scoping are forced off before saving, whatever the
                // caller set. The contact's domain is then added to the caller's RecipientDomains
                // list, which must already exist.
                connector.UseMxRecord = false;
                connector.IsTransportRuleScoped = false;
                connector.RecipientDomains.Add(recipientDomain);
                externalProxy.SetOutboundConnector(credentials, connector);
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
        public void RemoveJournalingRule(int itemId, string identity)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "REMOVE_JOURNALING_RULE", itemId);
            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                var externalProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                // One identity removes both the outbound connector and the contact; this matches
                // SetOutboundConnector, which looks up the contact by the connector's identity.
                // The connector is removed first, so if that call throws, the contact is left in
                // place.
                externalProxy.RemoveOutboundConnector(credentials, identity);
                externalProxy.RemoveContact(credentials, identity);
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
        
        private string GetOutboundConnectorName(ExchangeOnlineContact contact)
        {
            var journalingEmailParts = contact.WindowsEmailAddress.Split('@');
            if (journalingEmailParts.Length < 2)
            {
                throw new Exception("Invalid Journaling Contact email");
            }
            return journalingEmailParts[1];
        }
	}
}
