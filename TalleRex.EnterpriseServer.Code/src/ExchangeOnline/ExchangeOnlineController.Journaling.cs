/*
 * Forwards an organization's Exchange Online retention tag and policy, journaling, contact mail
 * flow and connector operations to a server proxy. Each method first resolves the organization
 * from itemId and derives credentials from it. It then picks the proxy from the service id looked
 * up by the organization's PackageId. Every mutating call, and every connector read, runs inside a
 * task opened by _taskManager.StartTask, and errors there are passed through
 * _taskManager.WriteError and rethrown. List methods fetch the full set, filter it with
 * ReflectionFilter and page it in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Common.Filtering;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline
{
	public partial class ExchangeOnlineController : IExchangeOnlineController
	{
		/// <summary>
		/// Sets mail flow for the contact named by identity. The steps run in dependency order: the
		/// organization supplies both the credentials and the PackageId used to pick the server.
		/// </summary>
		public void SetContactMailFlow(
			int itemId,
			string identity,
			ExchangeOnlineContactMailFlow flow)
		{
			using (_taskManager.StartTask(
				ExchangeOnlineTaskSourceName,
				"SET_CONTACT_MAIL_FLOW",
				itemId
			))
			{
				// Runs before the try, so the task carries the identity even when the organization
				// lookup throws.
				LogExtension.SetItemName(identity, _taskManager);

				try
				{
					Organization org =
						GetOrganizationOrException(itemId);

					ExchangeOnlineCredentials credentials =
						GetExchangeOnlineCredentials(org);

					int serviceId =
						GetMosServiceId(org.PackageId);

					GetExchangeOnlineServer(serviceId, itemId)
						.SetContactMailFlow(credentials, identity, flow);
				}
				catch (Exception ex)
				{
					// Throws whatever WriteError returns; the using block then disposes the task
					// while the exception unwinds.
					throw _taskManager.WriteError(ex);
				}
			}
		}

		#region Journaling
		/// <summary>
		/// Reads every retention tag of the organization, then filters and pages the result here
		/// rather than on the server.
		/// </summary>
		public ExchangeOnlineRetentionPolicyTagsPaged GetRetentionPolicyTags(int itemId, string filterColumn,
			string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			// Outside any task, so a failure here reaches the caller without passing through
			// WriteError.
			var org = GetOrganizationOrException(itemId);
			var credentials = GetExchangeOnlineCredentials(org);
			//Gathering tags        
			var orgTags = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId)
				.GetRetentionPolicyTags(credentials);

			// TotalCount is the number of tags that pass the filter. Items is the filtered set
			// after skipping startRow entries and taking at most maximumRows.
			var filteredTags = ReflectionFilter.ApplyFilter(orgTags, filterColumn, filterValue, "Name").ToList();
			// Example: 25 tags match, startRow 20, maximumRows 10 gives TotalCount 25 and 5 Items.
			// With startRow 30 the Items list is empty but TotalCount is still 25.
			return new ExchangeOnlineRetentionPolicyTagsPaged
			{
				TotalCount = filteredTags.Count,
				Items = filteredTags.Skip(startRow).Take(maximumRows).ToList()
			};
		}

		/// <summary>
		/// Single-tag read with no task and no organization customization step, unlike create and
		/// update.
		/// </summary>
		public ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(int itemId, string identity)
		{
			var org = GetOrganizationOrException(itemId);
			var credentials = GetExchangeOnlineCredentials(org);
			return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetRetentionPolicyTag(credentials,
				identity);
		}

		/// <summary>
		/// Returns the server's ResultObject unchanged to the caller.
		/// </summary>
		public ResultObject CreateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "CREATE_RETENTION_POLICY_TAG", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);
					// Runs after the organization and credentials resolve, so an unknown itemId
					// throws before any customization change is made.
					EnableOrganizationCustomizationIfNotYet(itemId);
					return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId)
						.CreateRetentionPolicyTag(credentials, tag);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Same sequence as create: customization is enabled before the tag is sent to the server.
		/// </summary>
		public ResultObject UpdateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_RETENTION_POLICY_TAG", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);
					EnableOrganizationCustomizationIfNotYet(itemId);
					return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId)
						.UpdateRetentionPolicyTag(credentials, tag);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Unlike create and update, removal does not call EnableOrganizationCustomizationIfNotYet
		/// before the server call.
		/// </summary>
		public void RemoveRetentionPolicyTag(int itemId, string identity)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_RETENTION_POLICY_TAG", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);
					GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId)
						.RemoveRetentionPolicyTag(credentials, identity);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Reads all retention policies, then filters and pages them in memory, the same way the
		/// tag list is built.
		/// </summary>
		public ExchangeOnlineRetentionPoliciesPaged GetRetentionPolicies(int itemId, string filterColumn,
			string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			var org = GetOrganizationOrException(itemId);
			var credentials = GetExchangeOnlineCredentials(org);
			var orgRules = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId)
				.GetRetentionPolicies(credentials);

			// Same paging shape as the tag list. TotalCount is the filtered count of policies,
			// and Items is the filtered page.
			var filteredPolicies = ReflectionFilter.ApplyFilter(orgRules, filterColumn, filterValue, "Name").ToList();
			// Example: 3 policies match, startRow 0 and maximumRows 10 gives TotalCount 3 with all
			// 3 in Items.
			return new ExchangeOnlineRetentionPoliciesPaged
			{
				TotalCount = filteredPolicies.Count,
				Items = filteredPolicies.Skip(startRow).Take(maximumRows).ToList()
			};
		}

		/// <summary>
		/// Runs outside a task, yet still calls EnableOrganizationCustomizationIfNotYet before the
		/// read. A customization failure therefore reaches the caller without WriteError.
		/// </summary>
		public ExchangeOnlineRetentionPolicy GetRetentionPolicy(int itemId, string identity)
		{
			var org = GetOrganizationOrException(itemId);
			var credentials = GetExchangeOnlineCredentials(org);

			EnableOrganizationCustomizationIfNotYet(itemId);
			return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId)
				.GetRetentionPolicy(credentials, identity);
		}

		/// <summary>
		/// Creates the policy after making sure organization customization is enabled. The server
		/// result is not returned.
		/// </summary>
		public void CreateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "CREATE_RETENTION_POLICY", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);
					EnableOrganizationCustomizationIfNotYet(itemId);
					GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId)
						.CreateRetentionPolicy(credentials, policy);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Same order as create: customization is enabled first, then the policy is sent to the
		/// server.
		/// </summary>
		public void UpdateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_RETENTION_POLICY", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);
					EnableOrganizationCustomizationIfNotYet(itemId);
					GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId)
						.UpdateRetentionPolicy(credentials, policy);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Removes the policy named by identity, with no customization step.
		/// </summary>
		public void RemoveRetentionPolicy(int itemId, string identity)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "REMOVE_RETENTION_POLICY", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);
					GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId)
						.RemoveRetentionPolicy(credentials, identity);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Plain read of the organization's transport config, outside any task.
		/// </summary>
		public ExchangeOnlineTransportConfig GetTransportConfig(int itemId)
		{
			var org = GetOrganizationOrException(itemId);
			var credentials = GetExchangeOnlineCredentials(org);

			return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetTransportConfig(credentials);
		}

		/// <summary>
		/// Creates a contact named after contact.Name, with a generated address that no existing
		/// contact uses.
		/// </summary>
		public void CreateJournalingRuleContact(int itemId, ExchangeOnlineJournalingRuleContact contact)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "CREATE_JOURNALING_RULE", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);
					var exchangeOnlineProxy =
						GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

					// Only Name comes from the argument. Email is filled in by the probing loop
					// below.
					var newSharedMailbox = new ExchangeOnlineCreateContact()
					{
						Name = contact.Name,
					};

					// The loop probes journaling@journaling1.<DefaultDomain>, then journaling2,
					// and so on, until ContactExistWithEmail reports the address unused. Example:
					// if journaling1 and journaling2 are taken, three checks run and the contact
					// gets journaling3. The loop has no upper bound and stops only when a free
					// address is found.
					var isMailUsed = false;
					var i = 1;
					do
					{
						// Post-increment means the first candidate uses 1, and i always ends one
						// past the chosen suffix.
						newSharedMailbox.Email = $"journaling@journaling{i++}.{org.DefaultDomain}";
						isMailUsed = exchangeOnlineProxy.ContactExistWithEmail(credentials, newSharedMailbox.Email);
					} while (isMailUsed);

					// The existence check and this creation are separate server calls, made in
					// that order with the last probed address.
					exchangeOnlineProxy.CreateContact(credentials, newSharedMailbox);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Passes the account straight to the server under its own task.
		/// </summary>
		public void SetAlternateJournalingAddress(int itemId, ExchangeOnlineAccount account)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_ALTERNATE_JOURNALING_ADDRESS", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);
					GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetAlternateJournalingAddress(credentials, account);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Journaling rules are read back as mail contacts, using the same GetMailContacts argument
		/// as GetJournalingRules. Both methods therefore list the same set.
		/// </summary>
		public ExchangeOnlineJournalingRulesPaged GetJournalingRulesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			var org = GetOrganizationOrException(itemId);
			var exchangeOnlineProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
			var credentials = GetExchangeOnlineCredentials(org);
			// The proxy is fetched before the credentials here, but the two do not depend on each
			// other. Either order gives the same call.
			var result = exchangeOnlineProxy.GetMailContacts(credentials, 3);
			// TotalCount is the number of contacts that pass the filter, before paging. Items
			// holds only the filtered page, mapped to rule name and primary address.
			var filteredContacts = ReflectionFilter.ApplyFilter(result, filterColumn, filterValue, "DisplayName").ToList();
			// TotalCount counts filtered contacts, and only the paged slice is mapped. Example: 12
			// contacts match, startRow 10 and maximumRows 5 gives TotalCount 12 and 2 rules.
			return new ExchangeOnlineJournalingRulesPaged
			{
				TotalCount = filteredContacts.Count,
				Items = filteredContacts.Skip(startRow)
					.Take(maximumRows).Select(c => new ExchangeOnlineJournalingRule
					{
						JournalEmailAddress = c.PrimaryEmailAddress,
						Name = c.DisplayName,
					}).ToList()
			};
		}

		/// <summary>
		/// Unfiltered, unpaged form of the journaling rule list. It uses the same contact-to-rule
		/// mapping with PrimaryEmailAddress.
		/// </summary>
		public List<ExchangeOnlineJournalingRule> GetJournalingRules(int itemId)
		{
			var org = GetOrganizationOrException(itemId);
			var credentials = GetExchangeOnlineCredentials(org);

			return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailContacts(credentials, 3)
				.Select(c => new ExchangeOnlineJournalingRule
				{
					JournalEmailAddress = c.PrimaryEmailAddress,
					Name = c.DisplayName,
				}).ToList();
		}

		/// <summary>
		/// Builds a rule from one contact looked up by identity. Unlike the list methods, it takes
		/// the address from WindowsEmailAddress rather than PrimaryEmailAddress.
		/// </summary>
		public ExchangeOnlineJournalingRule GetJournalingRule(int itemId, string identity)
		{
			var org = GetOrganizationOrException(itemId);
			var credentials = GetExchangeOnlineCredentials(org);

			var contact = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetContact(credentials, identity);

			return new ExchangeOnlineJournalingRule
			{
				Name = contact.DisplayName,
				JournalEmailAddress = contact.WindowsEmailAddress
			};
		}

		/// <summary>
		/// Shares the CREATE_JOURNALING_RULE task name with CreateJournalingRuleContact and passes
		/// the rule to the server unchanged.
		/// </summary>
		public void CreateJournalingRule(int itemId, ExchangeOnlineJournalingRule rule)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "CREATE_JOURNALING_RULE", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);
					GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).CreateJournalingRule(credentials, rule);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Updates the rule named by identity with the fields in rule, all on the server side.
		/// </summary>
		public void UpdateJournalingRule(int itemId, string identity, ExchangeOnlineJournalingRule rule)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_JOURNALING_RULE", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);
					GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateJournalingRule(credentials, identity, rule);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Connector reads run inside tasks, unlike the retention and journaling reads. Their
		/// errors are therefore recorded through WriteError.
		/// </summary>
		public ExchangeOnlineInboundConnector[] GetInboundConnectorList(int itemId)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_INBOUND_CONNECTOR_LIST", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);

					return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetInboundConnectorList(credentials);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// ToList turns the server's sequence into the List this method's return type needs.
		/// </summary>
		public List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList(int itemId)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_OUTBOUND_CONNECTOR_LIST", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);

					return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetOutboundConnectorList(credentials).ToList();
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Returns the connector named by identity as the server gives it.
		/// </summary>
		public ExchangeOnlineInboundConnector GetInboundConnector(int itemId, string identity)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_INBOUND_CONNECTOR", itemId))
			{
				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);

					return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetInboundConnector(credentials, identity);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// The null-conditional lets a null connector reach the try without failing the item-name
		/// step. The connector is then passed to the server as given.
		/// </summary>
		public void SetInboundConnector(int itemId, ExchangeOnlineInboundConnector connector)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_INBOUND_CONNECTOR", itemId))
			{
				LogExtension.SetItemName(connector?.Identity, _taskManager);

				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);

					GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetInboundConnector(credentials, connector);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Logged under the same SET_INBOUND_CONNECTOR task name as SetInboundConnector. It differs
		/// only in the server method it calls.
		/// </summary>
		public void UpdateEnhancedFiltersInboundConnector(int itemId, ExchangeOnlineInboundConnector connector)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_INBOUND_CONNECTOR", itemId))
			{
				LogExtension.SetItemName(connector?.Identity, _taskManager);

				try
				{
					var org = GetOrganizationOrException(itemId);
					var credentials = GetExchangeOnlineCredentials(org);

					GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId)
						.UpdateEnhancedFiltersInboundConnector(credentials, connector);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}
		#endregion
	}
}
