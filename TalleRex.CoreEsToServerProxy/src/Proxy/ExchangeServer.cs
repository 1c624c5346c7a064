/*
 * Exposes Exchange hosting operations as blocking methods, each of which forwards one operation to
 * a remote service through request helpers inherited from ServiceProxy. Every method takes the
 * same path. It builds a payload, usually an anonymous object named after the parameters and
 * sometimes a single argument. It takes an endpoint from EnviromentHelper and sends a GET, POST,
 * PATCH or DELETE request inside AsyncHelpers.RunSync. If IsSuccess is false, it throws a plain
 * Exception carrying response.Error. On success the data is returned as typed, or converted from
 * text with ToBool, ToInt or ToLong. The class keeps no fields, so calls share no state here and
 * need no fixed order.
 */
using TalleRex.Providers.ResultObjects;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Journaling;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Providers.HostedSolution;
using ExchangeAcceptedDomainType = TalleRex.Providers.Base.HostedSolution.ExchangeAcceptedDomainType;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using ExchangeRetentionPolicyTagAction = TalleRex.Providers.Base.HostedSolution.ExchangeRetentionPolicyTagAction;
using ExchangeRetentionPolicyTagType = TalleRex.Providers.Base.HostedSolution.ExchangeRetentionPolicyTagType;
using ExchangeTransportRule = TalleRex.Providers.Base.HostedSolution.ExchangeTransportRule;
using System;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
	/// <summary>
	/// ExchangeServer declares no fields and no constructor, so any setup the requests depend on
	/// comes from ServiceProxy. The Send*RequestAsync helpers it calls are not declared in this
	/// class. Methods in the Mailbox Rules and transport regions are virtual, so a subclass can
	/// replace those calls while the others stay fixed.
	/// </summary>
	public class ExchangeServer : ServiceProxy
	{


		#region Dynamic Distribution Group new methods from MSExchangeGroups

		/// <summary>
		/// This method only reads data, yet it sends a POST whose body is an anonymous object
		/// holding organizationId and identity. Anonymous member names are taken from the parameter
		/// names, so renaming a parameter changes the field names in the payload. On success the
		/// typed Data is returned as it arrived.
		/// </summary>
		public ExchangeDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(string organizationId, string identity)
		{
			// AsyncHelpers.RunSync hands back the finished response rather than a task, which is
			// why IsSuccess can be read on the next line. The method therefore returns only after
			// the request has completed. Every method in the class uses this pattern.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroupDelegation, object>(EnviromentHelper.GetDynamicDistributionGroupDelegation, new
			{
				organizationId,
				identity
			}));
			// Only IsSuccess decides the outcome, and the reason for a failure survives only as
			// the Exception message. Callers cannot catch a narrower exception type for a failed
			// request.
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		public bool UpdateDynamicDistributionGroupDelegation(string organizationId, ExchangeDynamicDistributionGroupDelegation group)
		{
			// The service's answer is typed as a string, not a bool, and ToBool turns it into the
			// return value. A request that succeeds (IsSuccess) and an update that reports true
			// are therefore two separate things.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.UpdateDynamicDistributionGroupDelegation, new { organizationId, group }));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}


		/// <summary>
		/// Unlike the delegation getter above, the identity string itself is the entire POST body,
		/// with no wrapping object and no organizationId.
		/// </summary>
		public ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroupMessageApproval, string>(EnviromentHelper.GetDynamicDistributionGroupMessageApproval, identity));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// ExchangeTransportRule resolves to the Providers.Base.HostedSolution type through the
		/// alias directive at the top; an alias is checked before types from imported namespaces.
		/// getOnlyBasicInfo defaults to false and is always placed in the body, so a caller that
		/// omits it sends false.
		/// </summary>
		public ExchangeTransportRule[] GetTransportRules(string organizationId, string organizationDistinguishedName, string identity, bool getOnlyBasicInfo = false)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeTransportRule[], object>(EnviromentHelper.GetTransportRulesExchange, new { organizationId, organizationDistinguishedName, identity, getOnlyBasicInfo }));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Returns the service's text reply without conversion, whereas UpdateTransportRule
		/// converts its reply with ToBool. The content of that string is set by the service, not by
		/// this method.
		/// </summary>
		public string CreateTransportRule(string organizationId, string organizationDistinguishedName, ExchangeTransportRule rule)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateTransportRuleExchange, new { organizationId, organizationDistinguishedName, rule }));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Sends the same three-member payload as CreateTransportRule, but to the update endpoint,
		/// and turns the text reply into a bool.
		/// </summary>
		public bool UpdateTransportRule(string organizationId, string organizationDistinguishedName, ExchangeTransportRule rule)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.UpdateTransportRuleExchange, new { organizationId, organizationDistinguishedName, rule }));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		/// <summary>
		/// RemoveTransportRule, EnableTransportRule and DisableTransportRule share one payload
		/// shape, organizationId plus identity, and differ only in the EnviromentHelper endpoint
		/// they post to. A change to that shape affects all three.
		/// </summary>
		public bool RemoveTransportRule(string organizationId, string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.RemoveTransportRuleExchange, new
			{
				organizationId,
				identity
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		public bool EnableTransportRule(string organizationId, string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.EnableTransportRuleExchange, new
			{
				organizationId,
				identity
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		public bool DisableTransportRule(string organizationId, string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.DisableTransportRuleExchange, new
			{
				organizationId,
				identity
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		/// <summary>
		/// priority travels as an int inside the anonymous body. Nothing here checks its range, so
		/// any value, including a negative one, is passed to the service as given.
		/// </summary>
		public bool UpdateTransportRulePriority(string organizationId, string identity, int priority)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.UpdateTransportRulePriority, new
			{
				organizationId,
				identity,
				priority
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		/// <summary>
		/// The four parameterless getters starting here use GET with a fixed endpoint and return
		/// the List exactly as the response types it. No filtering or null check is applied in this
		/// class.
		/// </summary>
		public System.Collections.Generic.List<ExchangeRMSTemplate> GetRMSTemplate()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<System.Collections.Generic.List<ExchangeRMSTemplate>>(EnviromentHelper.GetRMSTemplate));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		public System.Collections.Generic.List<ExchangeOutboundConnector> GetOutboundConnector()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<System.Collections.Generic.List<ExchangeOutboundConnector>>(EnviromentHelper.GetOutboundConnectorExchange));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		public System.Collections.Generic.List<ExchangeOMEConfiguration> GetOMEConfiguration()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<System.Collections.Generic.List<ExchangeOMEConfiguration>>(EnviromentHelper.GetOMEConfiguration));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		public System.Collections.Generic.List<ExchangeDataClassification> GetDataClassification()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<System.Collections.Generic.List<ExchangeDataClassification>>(EnviromentHelper.GetDataClassification));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}


		/// <summary>
		/// The mailbox name is given to EnviromentHelper.GetExchangeMailboxUsageAndLimitOnly to
		/// build the endpoint, so it travels in the request target rather than in a body.
		/// </summary>
		public ExchangeMailboxUsageLimitOnly GetExchangeMailboxUsageAndLimitOnly(string mailboxName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeMailboxUsageLimitOnly>(EnviromentHelper.GetExchangeMailboxUsageAndLimitOnly(mailboxName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}
		#endregion

		/// <summary>
		/// The whole approval object is the POST body, typed as
		/// ExchangeDynamicDistributionGroupMessageApproval, and the text reply becomes the result
		/// through ToBool. Its counterpart, GetDynamicDistributionGroupMessageApproval, takes only
		/// an identity.
		/// </summary>
		public bool UpdateDynamicDistributionGroupMessageApproval(ExchangeDynamicDistributionGroupMessageApproval group)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, ExchangeDynamicDistributionGroupMessageApproval>(EnviromentHelper.UpdateDynamicDistributionGroupMessageApproval, group));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}


		#region Dynamic Distribution Group Email Options new methods from MSExchangeGroups

		/// <summary>
		/// Reads in the email options, delivery management and MailTip regions are POSTs whose body
		/// is just the identity string, and each returns its own typed settings object.
		/// </summary>
		public ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroupEmailOptions, string>(EnviromentHelper.GetDynamicDistributionGroupEmailOptions, identity));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}
		/// <summary>
		/// The options object is sent as the body with no separate identity or organizationId
		/// argument beside it. Success is the ToBool conversion of the text reply.
		/// </summary>
		public bool UpdateDynamicDistributionGroupEmailOptions(ExchangeDynamicDistributionGroupEmailOptions group)
		{

			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, ExchangeDynamicDistributionGroupEmailOptions>(EnviromentHelper.UpdateDynamicDistributionGroupEmailOptions, group));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}
		#endregion

		#region Dynamic Distribution Group Delivery Management new methods from MSExchangeGroups

		/// <summary>
		/// Same read shape as the email options getter: the identity string is the POST body and a
		/// typed delivery management object comes back.
		/// </summary>
		public ExchangeDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroupDeliveryManagement, string>(EnviromentHelper.GetDynamicDistributionGroupDeliveryManagement, identity));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Sends the delivery management object unchanged and converts the text reply with ToBool.
		/// </summary>
		public bool UpdateDynamicDistributionGroupDeliveryManagement(ExchangeDynamicDistributionGroupDeliveryManagement group)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, ExchangeDynamicDistributionGroupDeliveryManagement>(EnviromentHelper.UpdateDynamicDistributionGroupDeliveryManagement, group));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}
		#endregion

		#region Dynamic Distribution Group MailTip new methods from MSExchangeGroups

		/// <summary>
		/// Reads the MailTip settings using the shared identity-only POST shape.
		/// </summary>
		public ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroupMailTip, string>(EnviromentHelper.GetDynamicDistributionGroupMailTip, identity));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}
		/// <summary>
		/// Follows the update pattern of the regions above: the object is the body, the reply is
		/// text, and ToBool produces the result.
		/// </summary>
		public bool UpdateDynamicDistributionGroupMailTip(ExchangeDynamicDistributionGroupMailTip group)
		{

			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, ExchangeDynamicDistributionGroupMailTip>(EnviromentHelper.UpdateDynamicDistributionGroupMailTip, group));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}
		#endregion
		/// <summary>
		/// Removal uses a POST, not a DELETE, with organizationId and identity in the body. The
		/// bool comes from converting the reply text.
		/// </summary>
		public bool RemoveDynamicDistributionGroup(string organizationId, string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.RemoveDynamicDistributionGroup, new
			{
				organizationId,
				identity
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		/// <summary>
		/// Creation returns the reply text unconverted, while UpdateDynamicDistributionGroup below
		/// converts its reply to bool. Both send organizationId, organizationDistinguishedName and
		/// the group object under the same member names.
		/// </summary>
		public string CreateDynamicDistributionGroup(string organizationId, string organizationDistinguishedName, ExchangeDynamicDistributionGroup group)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateDynamicDistributionGroup, new
			{
				organizationId,
				organizationDistinguishedName,
				group
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		public bool UpdateDynamicDistributionGroup(string organizationId, string organizationDistinguishedName, ExchangeDynamicDistributionGroup group)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.UpdateDynamicDistributionGroup, new
			{
				organizationId,
				organizationDistinguishedName,
				group
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		/// <summary>
		/// identity defaults to null but is still included in the body, so a call without it sends
		/// a null identity member. What a null identity selects is decided by the service.
		/// </summary>
		public ExchangeDynamicDistributionGroup[] GetDynamicDistributionGroups(string organizationId, string organizationDistinguishedName, string identity = null)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroup[], object>(EnviromentHelper.GetDynamicDistributionGroups, new
			{
				organizationId,
				organizationDistinguishedName,
				identity
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The identity is the entire POST body. A request that fails throws instead of returning
		/// false, so false here can only come from the ToBool conversion of a successful reply.
		/// </summary>
		public bool CheckRecipientExist(string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, string>(EnviromentHelper.CheckRecipientExist, identity));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		/// <summary>
		/// DisableMailboxRule and EnableMailboxRule below share the payload accountName plus
		/// identity and differ only in the endpoint they post to.
		/// </summary>
		public bool DisableMailboxRule(string accountName, string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.DisableMailboxRule, new
			{
				accountName,
				identity
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		public bool EnableMailboxRule(string accountName, string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.EnableMailboxRule, new
			{
				accountName,
				identity
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		#region Startup & General

		/// <summary>
		/// The credentials are sent in the POST body as the members username and password. A failed
		/// request throws, while the answer to the check itself is the ToBool conversion of the
		/// reply text.
		/// </summary>
		public bool CheckAccountCredentials(string username, string password)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CheckAccountCredentials, new
			{
				username,
				password
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		#endregion

		/// <summary>
		/// The parameter is named distinguishedName rather than organizationDistinguishedName, so
		/// the body member carries that shorter name. The statistics object is returned as typed.
		/// </summary>
		public ExchangeDiskspaceStatistics GetExchangeDiskSpaceWithMailboxesInfo(string organizationId, string distinguishedName)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDiskspaceStatistics, object>(EnviromentHelper.GetExchangeDiskSpaceWithMailboxesInfo, new
			{
				organizationId,
				distinguishedName
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		#region Organizations

		/// <summary>
		/// The anonymous member IsConsumer keeps the capital letter of its parameter, so the body
		/// field is IsConsumer, unlike the lower-case isConsumer sent by CreateMailEnableUser.
		/// </summary>
		public Organization ExtendToExchangeOrganization(string organizationId, string securityGroup, bool IsConsumer)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization, object>(EnviromentHelper.ExtendToExchangeOrganization, new
			{
				organizationId,
				securityGroup,
				IsConsumer
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Its 29 parameters form the largest payload in the class, each copied into the anonymous
		/// body under its own name. ExchangeAccountType is the aliased
		/// Providers.Base.HostedSolution type. The KB-suffixed sizes go out as given, with no unit
		/// conversion here, and the reply text is returned unconverted.
		/// </summary>
		public string CreateMailEnableUser(string upn, string organizationId, string organizationDistinguishedName, string securityGroup, string organizationDomain, ExchangeAccountType accountType, string mailboxDatabase, string offlineAddressBook, string addressBookPolicy, string accountName, bool enablePOP, bool enableIMAP, bool enableOWA, bool enableMAPI, bool enableActiveSync, long issueWarningKB, long prohibitSendKB, long prohibitSendReceiveKB,
			int keepDeletedItemsDays, int maxRecipients, int maxSendMessageSizeKB, int maxReceiveMessageSizeKB, bool hideFromAddressBook, bool isConsumer, bool enabledLitigationHold, long recoverabelItemsSpace, long recoverabelItemsWarning, int litigationHoldDuration, ImportInfo importInfo)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateMailEnableUser, new
			{
				upn,
				organizationId,
				organizationDistinguishedName,
				securityGroup,
				organizationDomain,
				accountType,
				mailboxDatabase,
				offlineAddressBook,
				addressBookPolicy,
				accountName,
				enablePOP,
				enableIMAP,
				enableOWA,
				enableMAPI,
				enableActiveSync,
				issueWarningKB,
				prohibitSendKB,
				prohibitSendReceiveKB,
				keepDeletedItemsDays,
				maxRecipients,
				maxSendMessageSizeKB,
				maxReceiveMessageSizeKB,
				hideFromAddressBook,
				isConsumer,
				enabledLitigationHold,
				recoverabelItemsSpace,
				recoverabelItemsWarning,
				litigationHoldDuration,
				importInfo
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Sends organizationId, securityGroup and oabVirtualDir, and returns the Organization
		/// typed from the reply.
		/// </summary>
		public Organization CreateOrganizationOfflineAddressBook(string organizationId, string securityGroup, string oabVirtualDir)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization, object>(EnviromentHelper.CreateOrganizationOfflineAddressBook, new
			{
				organizationId,
				securityGroup,
				oabVirtualDir
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The PATCH carries id twice: once in the endpoint built by
		/// EnviromentHelper.UpdateOrganizationOfflineAddressBook(id), and once as the raw body.
		/// Nothing is returned, so the only observable outcome is whether an exception is thrown.
		/// </summary>
		public void UpdateOrganizationOfflineAddressBook(string id)
		{
			var response = AsyncHelpers.RunSync(() => SendPatchRequestAsync(EnviromentHelper.UpdateOrganizationOfflineAddressBook(id), id));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// A GET with no arguments; the directory string is returned exactly as the reply carries
		/// it.
		/// </summary>
		public string GetOABVirtualDirectory()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetOABVirtualDirectory));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The body members gal, addressBook, roomList and oab take their names from the
		/// parameters. No null or empty value is rejected locally.
		/// </summary>
		public Organization CreateOrganizationAddressBookPolicy(string organizationId, string gal, string addressBook, string roomList, string oab)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization, object>(EnviromentHelper.CreateOrganizationAddressBookPolicy, new
			{
				organizationId,
				gal,
				addressBook,
				roomList,
				oab
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Every related object name is sent in one POST, together with acceptedDomains. Because
		/// that parameter is an IEnumerable, any sequence of ExchangeDomainName can be passed, and
		/// this method puts it into the body without first turning it into a list or array.
		/// </summary>
		public bool DeleteOrganization(string organizationId, string distinguishedName, string globalAddressList, string addressList, string roomList, string offlineAddressBook, string securityGroup, string addressBookPolicy, System.Collections.Generic.IEnumerable<ExchangeDomainName> acceptedDomains)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.ExchangeServerDeleteOrganization, new
			{
				organizationId,
				distinguishedName,
				globalAddressList,
				addressList,
				roomList,
				offlineAddressBook,
				securityGroup,
				addressBookPolicy,
				acceptedDomains
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToBool();
		}

		/// <summary>
		/// Uses the single-type-argument SendPostRequestAsync&lt;object&gt; and inspects only
		/// IsSuccess. The three KB limits and the day count are sent as raw numbers, and any
		/// required ordering among the limits is left to the service.
		/// </summary>
		public void SetOrganizationStorageLimits(string organizationDistinguishedName, long issueWarningKB, long prohibitSendKB, long prohibitSendReceiveKB, int keepDeletedItemsDays)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<object>(EnviromentHelper.SetOrganizationStorageLimits, new
			{
				organizationDistinguishedName,
				issueWarningKB,
				prohibitSendKB,
				prohibitSendReceiveKB,
				keepDeletedItemsDays
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}
		#endregion

		/// <summary>
		/// The distinguished name is built into the GET endpoint, and the array of per-item
		/// statistics is returned as typed.
		/// </summary>
		public ExchangeItemStatistics[] GetMailboxesStatistics(string organizationDistinguishedName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeItemStatistics[]>(EnviromentHelper.GetMailboxesStatistics(organizationDistinguishedName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The domain string alone is the POST body. Nothing comes back, so success means only that
		/// no exception was thrown.
		/// </summary>
		public void AddAcceptedDomain(string domain)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string>(EnviromentHelper.AddAcceptedDomain, domain));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// The body holds the domain and the domainType value. ExchangeAcceptedDomainType is the
		/// aliased Providers.Base.HostedSolution type.
		/// </summary>
		public void ChangeAcceptedDomainType(string domain, ExchangeAcceptedDomainType domainType)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ChangeAcceptedDomainType, new
			{
				domain,
				domainType
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Returns the domain array from a parameterless GET. Whatever Data holds, whether empty or
		/// null, is handed back unchanged.
		/// </summary>
		public string[] GetAuthoritativeDomains()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.GetAuthoritativeDomains));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Deletion here is a POST with the domain as its body, unlike DeleteMailbox below, which
		/// sends a DELETE to an endpoint built from the account name.
		/// </summary>
		public void DeleteAuthoritativeDomain(string domain)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string>(EnviromentHelper.DeleteAuthoritativeDomain, domain));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		#region Mailboxes

		/// <summary>
		/// The account name becomes part of the DELETE endpoint. No body is sent and nothing is
		/// returned.
		/// </summary>
		public void DeleteMailbox(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteMailbox(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Disabling is done with a GET request to an endpoint built from the account name. The
		/// reply is ignored apart from IsSuccess.
		/// </summary>
		public void DisableMailbox(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.DisableMailbox(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Each mailbox getter in this region builds its endpoint from the account name and returns
		/// its own request's typed Data. Reading several aspects of one mailbox therefore costs one
		/// request each.
		/// </summary>
		public ExchangeMailbox GetMailboxGeneralSettings(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeMailbox>(EnviromentHelper.GetMailboxGeneralSettings(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The array of names is the POST body, typed as object, so several mailboxes are read in
		/// one request instead of one GetMailboxGeneralSettings call per name.
		/// </summary>
		public ExchangeMailbox[] GetMailboxesGeneralSettings(string[] accountsNames)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailbox[], object>(EnviromentHelper.GetMailboxesGeneralSettings, accountsNames));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The PATCH passes the three values twice: to EnviromentHelper.SetMailboxGeneralSettings
		/// to build the endpoint, and again in the anonymous body. Both places have to change
		/// together if the values change.
		/// </summary>
		public void SetMailboxGeneralSettings(string accountName, bool hideFromAddressBook, bool disabled)
		{
			var response = AsyncHelpers.RunSync(() => SendPatchRequestAsync(EnviromentHelper.SetMailboxGeneralSettings(accountName, hideFromAddressBook, disabled), new
			{
				accountName,
				hideFromAddressBook,
				disabled
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		public ExchangeMailbox GetMailboxMailFlowSettings(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeMailbox>(EnviromentHelper.GetMailboxMailFlowSettings(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Forwarding settings and the three account lists go out together in one POST. The arrays
		/// are sent as given, whether null or empty.
		/// </summary>
		public void SetMailboxMailFlowSettings(string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth,
			string[] sendOnBehalfAccounts, string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxMailFlowSettings, new
			{
				accountName,
				enableForwarding,
				forwardingAccountName,
				forwardToBoth,
				sendOnBehalfAccounts,
				acceptAccounts,
				rejectAccounts,
				requireSenderAuthentication
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		public ExchangeMailbox GetMailboxAdvancedSettings(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeMailbox>(EnviromentHelper.GetMailboxAdvancedSettings(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The body mirrors the 20 parameters one to one. Besides the limits shared with
		/// CreateMailEnableUser, it carries litigationHoldUrl and litigationHoldMsg, which the
		/// create call lacks. Sizes keep their KB units and are not converted here.
		/// </summary>
		public void SetMailboxAdvancedSettings(
			string organizationId,
			string accountName,
			bool enablePOP,
			bool enableIMAP,
			bool enableOWA,
			bool enableMAPI,
			bool enableActiveSync,
			long issueWarningKB,
			long prohibitSendKB,
			long prohibitSendReceiveKB,
			int keepDeletedItemsDays,
			int maxRecipients,
			int maxSendMessageSizeKB,
			int maxReceiveMessageSizeKB,
			bool enabledLitigationHold,
			long recoverabelItemsSpace,
			long recoverabelItemsWarning,
			string litigationHoldUrl,
			string litigationHoldMsg,
			int litigationHoldDuration)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxAdvancedSettings, new
			{
				organizationId,
				accountName,
				enablePOP,
				enableIMAP,
				enableOWA,
				enableMAPI,
				enableActiveSync,
				issueWarningKB,
				prohibitSendKB,
				prohibitSendReceiveKB,
				keepDeletedItemsDays,
				maxRecipients,
				maxSendMessageSizeKB,
				maxReceiveMessageSizeKB,
				enabledLitigationHold,
				recoverabelItemsSpace,
				recoverabelItemsWarning,
				litigationHoldUrl,
				litigationHoldMsg,
				litigationHoldDuration
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Returns the account's addresses as the typed array from a GET built on the account name.
		/// </summary>
		public ExchangeEmailAddress[] GetMailboxEmailAddresses(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeEmailAddress[]>(EnviromentHelper.GetMailboxEmailAddresses(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The whole emailAddresses array is sent in one request. Whether it replaces or extends
		/// the current set is decided by the service.
		/// </summary>
		public void SetMailboxEmailAddresses(string accountName, string[] emailAddresses)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxEmailAddresses, new
			{
				accountName,
				emailAddresses
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Sets a single address through its own endpoint, separate from SetMailboxEmailAddresses,
		/// and sends only the account name and that address.
		/// </summary>
		public void SetMailboxPrimaryEmailAddress(string accountName, string emailAddress)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxPrimaryEmailAddress, new
			{
				accountName,
				emailAddress
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// type is a free string, not an enum, so no value check happens before the POST.
		/// </summary>
		public void SetMailboxType(string accountName, string type)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxType, new
			{
				accountName,
				type
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// The send-as, full-access and on-behalf lists are plain name arrays, while calendar and
		/// contact permissions are arrays of the aliased ExchangeAccount type. The single payload
		/// therefore mixes two shapes.
		/// </summary>
		public void SetMailboxPermissions(string organizationId, string accountName, string[] sendAsAccounts,
			string[] fullAccessAccounts, string[] onBehalfOfAccounts, ExchangeAccount[] calendarAccounts, ExchangeAccount[] contactAccounts)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxPermissions, new
			{
				organizationId,
				accountName,
				sendAsAccounts,
				fullAccessAccounts,
				onBehalfOfAccounts,
				calendarAccounts,
				contactAccounts
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// organizationId and accountName both go into the GET endpoint. The permissions come back
		/// inside an ExchangeMailbox rather than a dedicated type.
		/// </summary>
		public ExchangeMailbox GetMailboxPermissions(string organizationId, string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeMailbox>(EnviromentHelper.GetMailboxPermissions(organizationId, accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Reads statistics for a single account over GET. GetMailboxesStatisticsForAccounts below
		/// posts an array of names instead.
		/// </summary>
		public ExchangeMailboxStatistics GetMailboxStatistics(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeMailboxStatistics>(EnviromentHelper.GetMailboxStatistics(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Unlike most POSTs here, the body type is declared as string[] rather than object, so the
		/// names array is the whole payload.
		/// </summary>
		public ExchangeMailboxStatistics[] GetMailboxesStatisticsForAccounts(string[] accountNames)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxStatistics[], string[]>(EnviromentHelper.GetMailboxesStatisticsForAccounts, accountNames));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		#endregion

		#region Out Of Office

		/// <summary>
		/// Fetches the out-of-office state with a GET built from the account name and returns it as
		/// an ExchangeOOO.
		/// </summary>
		public ExchangeOOO GetOOO(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeOOO>(EnviromentHelper.GetOOO(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The body nests the ExchangeOOO object under the member exchangeOoo, beside accountName,
		/// rather than flattening its properties.
		/// </summary>
		public void SetOOO(string accountName, ExchangeOOO exchangeOoo)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetOOO, new
			{
				accountName,
				exchangeOoo
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		#endregion

		#region Journaling

		/// <summary>
		/// Although it sits in the Journaling region, this is a PATCH. Its endpoint is built from
		/// id, organizationId and organizationDistinguishedName, the same three values are also
		/// sent as the body, and the reply's string array is returned.
		/// </summary>
		public string[] SetDefaultPublicFolderMailbox(string id, string organizationId, string organizationDistinguishedName)
		{
			var response = AsyncHelpers.RunSync(() => SendPatchRequestAsync<string[], object>(EnviromentHelper.SetDefaultPublicFolderMailbox(id, organizationId, organizationDistinguishedName), new
			{
				id,
				organizationId,
				organizationDistinguishedName
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Sends the same six members as CreateContact below, but to the journaling contact
		/// endpoint, and returns nothing.
		/// </summary>
		public void CreateJournalingContact(string organizationId, string organizationDistinguishedName,
			string contactDisplayName, string contactAccountName, string contactEmail, string defaultOrganizationDomain)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateJournalingContact, new
			{
				organizationId,
				organizationDistinguishedName,
				contactDisplayName,
				contactAccountName,
				contactEmail,
				defaultOrganizationDomain
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Returns the array from a parameterless GET as the service supplies it.
		/// </summary>
		public ExchangeSendConnector[] GetSendConnectors()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeSendConnector[]>(EnviromentHelper.GetSendConnectors));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The connector name is built into the endpoint. Because SetSendConnector takes a whole
		/// connector object, a caller changing one setting can read the connector here and pass it
		/// back there.
		/// </summary>
		public ExchangeSendConnector GetSendConnector(string name)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeSendConnector>(EnviromentHelper.GetSendConnector(name)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The entire ExchangeSendConnector is the POST body, and nothing is returned.
		/// </summary>
		public void SetSendConnector(ExchangeSendConnector sendConnector)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetSendConnector, sendConnector));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Removal is a DELETE whose endpoint is built from the connector name.
		/// </summary>
		public void RemoveSendConnector(string name)
		{
			var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.RemoveSendConnector(name)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Although it is a read, this is a POST whose body is the email string, typed as object.
		/// The journaling rule comes back typed.
		/// </summary>
		public JournalingEmailRule GetJournalingRule(string email)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<JournalingEmailRule, object>(EnviromentHelper.GetJournalingRule, email));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The reply text is converted with ToInt and returned. scope is sent next to the two
		/// addresses as the JournalingRuleScope value given.
		/// </summary>
		public int AddJournalingRule(string recipientEmail, string journalingEmail, JournalingRuleScope scope)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.AddJournalingRule, new
			{
				recipientEmail,
				journalingEmail,
				scope
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToInt();
		}

		/// <summary>
		/// The recipient address alone is the POST body; no journaling address is sent for removal.
		/// </summary>
		public void RemoveJournalingRule(string recipientEmail)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveJournalingRule, recipientEmail));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		#endregion

		#region Contacts

		/// <summary>
		/// Nothing is returned, so a caller that needs the new contact's settings reads them
		/// afterwards by account name, for example through GetContactGeneralSettings.
		/// </summary>
		public void CreateContact(string organizationId, string organizationDistinguishedName, string contactDisplayName, string contactAccountName, string contactEmail, string defaultOrganizationDomain)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateContact, new
			{
				organizationId,
				organizationDistinguishedName,
				contactDisplayName,
				contactAccountName,
				contactEmail,
				defaultOrganizationDomain
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// The DELETE endpoint is built from the account name, and no body is sent.
		/// </summary>
		public void DeleteContact(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteContact(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		public ExchangeContact GetContactGeneralSettings(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeContact>(EnviromentHelper.GetContactGeneralSettings(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// All 26 values travel as separately named members. useMapiRichTextFormat is an int rather
		/// than a bool or enum, so any number given is sent as it is.
		/// </summary>
		public void SetContactGeneralSettings(string accountName, string displayName, string email, bool hideFromAddressBook, string firstName, string initials, string lastName,
			string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office,
			string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string pager, string webPage, string notes, int useMapiRichTextFormat, string defaultDomain)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetContactGeneralSettings, new
			{
				accountName,
				displayName,
				email,
				hideFromAddressBook,
				firstName,
				initials,
				lastName,
				address,
				city,
				state,
				zip,
				country,
				jobTitle,
				company,
				department,
				office,
				managerAccountName,
				businessPhone,
				fax,
				homePhone,
				mobilePhone,
				pager,
				webPage,
				notes,
				useMapiRichTextFormat,
				defaultDomain

			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Contact mail flow settings come back as an ExchangeContact from a GET built on the
		/// account name.
		/// </summary>
		public ExchangeContact GetContactMailFlowSettings(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeContact>(EnviromentHelper.GetContactMailFlowSettings(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The contact mail flow payload has no forwarding members, only the accept and reject
		/// lists and the authentication flag.
		/// </summary>
		public void SetContactMailFlowSettings(string accountName, string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetContactMailFlowSettings, new
			{
				accountName,
				acceptAccounts,
				rejectAccounts,
				requireSenderAuthentication
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}
		#endregion

		#region Distribution List

		/// <summary>
		/// Returns nothing. managedBy and addressLists are plain string arrays, and importInfo is
		/// passed through as given, as it is in CreateMailEnableUser.
		/// </summary>
		public void CreateDistributionList(string organizationId, string organizationDistinguishedName,
			string displayName, string accountName, string name, string domain, string[] managedBy, string[] addressLists, ImportInfo importInfo)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateDistributionList, new
			{
				organizationId,
				organizationDistinguishedName,
				displayName,
				accountName,
				name,
				domain,
				managedBy,
				addressLists,
				importInfo
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// A DELETE whose endpoint is built from the account name.
		/// </summary>
		public void DeleteDistributionList(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteDistributionList(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// The list's general settings come back as an ExchangeDistributionList.
		/// </summary>
		public ExchangeDistributionList GetDistributionListGeneralSettings(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeDistributionList>(EnviromentHelper.GetDistributionListGeneralSettings(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Here managedBy and members are ExchangeAccount arrays, while CreateDistributionList
		/// takes managedBy as a string array. The same member name therefore has different shapes
		/// in the two payloads.
		/// </summary>
		public void SetDistributionListGeneralSettings(string accountName, string displayName, bool hideFromAddressBook,
			ExchangeAccount[] managedBy, ExchangeAccount[] members, string notes, string[] addressLists)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetDistributionListGeneralSettings, new
			{
				accountName,
				displayName,
				hideFromAddressBook,
				managedBy,
				members,
				notes,
				addressLists
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Mail flow getter for lists, following the same endpoint-from-name pattern as the other
		/// getters.
		/// </summary>
		public ExchangeDistributionList GetDistributionListMailFlowSettings(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeDistributionList>(EnviromentHelper.GetDistributionListMailFlowSettings(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Each distribution list setter in this region sends addressLists along with its own
		/// values, so every call needs that array.
		/// </summary>
		public void SetDistributionListMailFlowSettings(string accountName, string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication, string[] addressLists)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetDistributionListMailFlowSettings, new
			{
				accountName,
				acceptAccounts,
				rejectAccounts,
				requireSenderAuthentication,
				addressLists
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Returns the list's addresses as the typed array.
		/// </summary>
		public ExchangeEmailAddress[] GetDistributionListEmailAddresses(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeEmailAddress[]>(EnviromentHelper.GetDistributionListEmailAddresses(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Sends the whole emailAddresses array together with addressLists, as the other list
		/// setters do.
		/// </summary>
		public void SetDistributionListEmailAddresses(string accountName, string[] emailAddresses, string[] addressLists)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetDistributionListEmailAddresses, new
			{
				accountName,
				emailAddresses,
				addressLists
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Sends one primary address together with addressLists.
		/// </summary>
		public void SetDistributionListPrimaryEmailAddress(string accountName, string emailAddress, string[] addressLists)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetDistributionListPrimaryEmailAddress, new
			{
				accountName,
				emailAddress,
				addressLists
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Send-as and send-on-behalf are plain name arrays here. The mailbox permission payload,
		/// by contrast, also carries ExchangeAccount arrays.
		/// </summary>
		public void SetDistributionListPermissions(string organizationId, string accountName, string[] sendAsAccounts,
			string[] sendOnBehalfAccounts, string[] addressLists)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetDistributionListPermissions, new
			{
				organizationId,
				accountName,
				sendAsAccounts,
				sendOnBehalfAccounts,
				addressLists
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// organizationId and accountName together form the GET endpoint.
		/// </summary>
		public ExchangeDistributionList GetDistributionListPermissions(string organizationId, string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeDistributionList>(EnviromentHelper.GetDistributionListPermissions(organizationId, accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}
		#endregion

		#region SetDisclaimer Methods
		/// <summary>
		/// The four values go in the POST body, and the text reply is converted with ToInt to
		/// produce the returned number.
		/// </summary>
		public int SetDisclaimer(string organizationDistinguishedName, string name, string text, string organizationId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.SetDisclaimer, new
			{
				organizationDistinguishedName,
				name,
				text,
				organizationId
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToInt();
		}

		/// <summary>
		/// Removal is a DELETE whose endpoint is built from name and organizationId. Its typed
		/// string reply is converted with ToInt.
		/// </summary>
		public int RemoveDisclaimer(string name, string organizationId)
		{
			var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync<string>(EnviromentHelper.RemoveDisclaimer(name, organizationId)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToInt();
		}

		/// <summary>
		/// AddDisclamerMember and RemoveDisclamerMember post the same three members to different
		/// endpoints, and both return the ToInt conversion of the reply.
		/// </summary>
		public int AddDisclamerMember(string name, string member, string organizationId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.AddDisclamerMember, new
			{
				name,
				member,
				organizationId
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToInt();
		}

		public int RemoveDisclamerMember(string name, string member, string organizationId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.RemoveDisclamerMember, new
			{
				name,
				member,
				organizationId
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToInt();
		}

		/// <summary>
		/// Renaming is a GET whose endpoint carries the old name, the new name and organizationId.
		/// The reply text is converted with ToInt.
		/// </summary>
		public int RenameDisclamer(string name, string newName, string organizationId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.RenameDisclamer(name, newName, organizationId)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToInt();
		}
		#endregion

		#region Public Folders

		/// <summary>
		/// Nine members are sent. accountName, name and domain are included even when mailEnabled
		/// is false, because the body always contains every parameter.
		/// </summary>
		public void CreatePublicFolder(string organizationDistinguishedName, string organizationId, string securityGroup, string parentFolder, string folderName,
			bool mailEnabled, string accountName, string name, string domain)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreatePublicFolder, new
			{
				organizationDistinguishedName,
				organizationId,
				securityGroup,
				parentFolder,
				folderName,
				mailEnabled,
				accountName,
				name,
				domain
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Deletion is a POST carrying organizationId and folder, not a DELETE.
		/// </summary>
		public void DeletePublicFolder(string organizationId, string folder)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeletePublicFolder, new {
				organizationId,
				folder
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Mail-enabling sends the same accountName, name and domain trio that CreatePublicFolder
		/// sends.
		/// </summary>
		public void EnableMailPublicFolder(string organizationId, string folder, string accountName, string name, string domain)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.EnableMailPublicFolder, new
			{
				organizationId,
				folder,
				accountName,
				name,
				domain
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Disabling mail sends only organizationId and folder.
		/// </summary>
		public void DisableMailPublicFolder(string organizationId, string folder)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DisableMailPublicFolder, new
			{
				organizationId,
				folder
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Public folder reads are POSTs with organizationId and folder in the body. This getter
		/// and the mail flow getter both return ExchangePublicFolder.
		/// </summary>
		public ExchangePublicFolder GetPublicFolderGeneralSettings(string organizationId, string folder)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangePublicFolder, object>(EnviromentHelper.GetPublicFolderGeneralSettings, new
			{
				organizationId,
				folder,
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// newFolderName travels with the other settings, so a rename, the address book visibility
		/// and the account list are changed in one request.
		/// </summary>
		public void SetPublicFolderGeneralSettings(string organizationId, string folder, string newFolderName, bool hideFromAddressBook, ExchangeAccount[] accounts)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetPublicFolderGeneralSettings, new
			{
				organizationId,
				folder,
				newFolderName,
				hideFromAddressBook,
				accounts
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Same read shape as GetPublicFolderGeneralSettings, sent to the mail flow endpoint.
		/// </summary>
		public ExchangePublicFolder GetPublicFolderMailFlowSettings(string organizationId, string folder)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangePublicFolder, object>(EnviromentHelper.GetPublicFolderMailFlowSettings, new
			{
				organizationId,
				folder,
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Sends the accept and reject lists and the authentication flag, with organizationId and
		/// folder identifying the folder.
		/// </summary>
		public void SetPublicFolderMailFlowSettings(string organizationId, string folder, string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetPublicFolderMailFlowSettings, new
			{
				organizationId,
				folder,
				acceptAccounts,
				rejectAccounts,
				requireSenderAuthentication
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Reads the folder's addresses with a POST and returns them as an ExchangeEmailAddress
		/// array.
		/// </summary>
		public ExchangeEmailAddress[] GetPublicFolderEmailAddresses(string organizationId, string folder)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeEmailAddress[], object>(EnviromentHelper.GetPublicFolderEmailAddresses, new
			{
				organizationId,
				folder
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The emailAddresses array is sent whole, next to organizationId and folder.
		/// </summary>
		public void SetPublicFolderEmailAddresses(string organizationId, string folder, string[] emailAddresses)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetPublicFolderEmailAddresses, new
			{
				organizationId,
				folder,
				emailAddresses
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Sends a single primary address for the folder.
		/// </summary>
		public void SetPublicFolderPrimaryEmailAddress(string organizationId, string folder, string emailAddress)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetPublicFolderPrimaryEmailAddress, new
			{
				organizationId,
				folder,
				emailAddress
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// The folders array is sent whole, so statistics for several folders come back in one
		/// array. How its entries correspond to the input order is set by the service.
		/// </summary>
		public ExchangeItemStatistics[] GetPublicFoldersStatistics(string organizationId, string[] folders)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeItemStatistics[], object>(EnviromentHelper.GetPublicFoldersStatistics, new
			{
				organizationId,
				folders
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The size arrives as text, and ToLong turns it into the returned long. The unit is
		/// whatever the service reports.
		/// </summary>
		public long GetPublicFolderSize(string organizationId, string folder)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetPublicFolderSize, new
			{
				organizationId,
				folder
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data.ToLong();
		}
		#endregion

		#region Organization Public Folders
		/// <summary>
		/// Returns the reply text unconverted.
		/// </summary>
		public string CreateOrganizationRootPublicFolder(string organizationId, string organizationDistinguishedName, string securityGroup, string organizationDomain)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateOrganizationRootPublicFolder, new
			{
				organizationId,
				organizationDistinguishedName,
				securityGroup,
				organizationDomain
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}
		#endregion

		#region ActiveSync Policy

		/// <summary>
		/// The organizationId string alone is the POST body, and nothing is returned.
		/// </summary>
		public void CreateOrganizationActiveSyncPolicy(string organizationId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateOrganizationActiveSyncPolicy, organizationId));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// organizationId forms the GET endpoint, and the policy object comes back typed.
		/// </summary>
		public ExchangeActiveSyncPolicy GetActiveSyncPolicy(string organizationId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeActiveSyncPolicy>(EnviromentHelper.GetActiveSyncPolicy(organizationId)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// All 17 settings go out in one POST body under their parameter names. Counts, lengths and
		/// intervals are sent as given, with no range checks here.
		/// </summary>
		public void SetActiveSyncPolicy(string id, bool allowNonProvisionableDevices, bool attachmentsEnabled, int maxAttachmentSizeKB,
			bool uncAccessEnabled, bool wssAccessEnabled, bool devicePasswordEnabled, bool alphanumericPasswordRequired, bool passwordRecoveryEnabled,
			bool deviceEncryptionEnabled, bool allowSimplePassword,
			int maxPasswordFailedAttempts, int minPasswordLength, int inactivityLockMin, int passwordExpirationDays, int passwordHistory, int refreshInterval)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetActiveSyncPolicy, new
			{
				id,
				allowNonProvisionableDevices,
				attachmentsEnabled,
				maxAttachmentSizeKB,
				uncAccessEnabled,
				wssAccessEnabled,
				devicePasswordEnabled,
				alphanumericPasswordRequired,
				passwordRecoveryEnabled,
				deviceEncryptionEnabled,
				allowSimplePassword,
				maxPasswordFailedAttempts,
				minPasswordLength,
				inactivityLockMin,
				passwordExpirationDays,
				passwordHistory,
				refreshInterval
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}
		#endregion

		#region Mobile Devices

		/// <summary>
		/// Lists an account's devices with a GET built from the account name; GetMobileDevice below
		/// reads a single device by id.
		/// </summary>
		public ExchangeMobileDevice[] GetMobileDevices(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeMobileDevice[]>(EnviromentHelper.GetMobileDevices(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		public ExchangeMobileDevice GetMobileDevice(string id)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeMobileDevice>(EnviromentHelper.GetMobileDevice(id)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The wipe is triggered by a GET to an endpoint built from the device id. The reply is
		/// ignored apart from IsSuccess.
		/// </summary>
		public void WipeDataFromDevice(string id)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.WipeDataFromDevice(id)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Cancelling also uses a GET, with the same endpoint-from-id pattern as
		/// WipeDataFromDevice.
		/// </summary>
		public void CancelRemoteWipeRequest(string id)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.CancelRemoteWipeRequest(id)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Device removal is a DELETE whose endpoint is built from the id.
		/// </summary>
		public void RemoveDevice(string id)
		{
			var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.RemoveDevice(id)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		#endregion

		#region Mailbox Export

		/// <summary>
		/// Only response.IsSuccess is checked here. The returned ResultObject's own contents are
		/// not inspected, so the caller has to read them to learn the outcome of the export.
		/// </summary>
		public ResultObject ExportMailBox(string organizationId, string batchName, string accountName, string storagePath, bool isArchive, int badItemLimit, int largeItemLimit)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.ExportMailBox, new
			{
				organizationId,
				batchName,
				accountName,
				storagePath,
				isArchive,
				badItemLimit,
				largeItemLimit
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// requestId is a Guid sent in the body next to requestQueue, making this a read performed
		/// by POST.
		/// </summary>
		public ExchangeMailboxExportRequestStatistics GetMailBoxExportRequestStatistics(Guid requestId, string requestQueue)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxExportRequestStatistics, object>(EnviromentHelper.GetMailBoxExportRequestStatistics, new
			{
				requestId,
				requestQueue
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// batchName and accountName form the GET endpoint. The result is an
		/// ExchangeMailboxExportRequest object, not a bool.
		/// </summary>
		public ExchangeMailboxExportRequest IsExportRequestCompleted(string batchName, string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ExchangeMailboxExportRequest>(EnviromentHelper.IsExportRequestCompleted(batchName, accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}
		#endregion

		#region Mailbox Archiving

		/// <summary>
		/// The body member RetentionPolicy keeps the capital letter of its parameter. The quota
		/// values are sent as given, and the ResultObject is returned without being inspected.
		/// </summary>
		public ResultObject SetMailBoxArchiving(string organizationId, string accountName, bool archive, long archiveQuotaKB, long archiveWarningQuotaKB, string RetentionPolicy)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.SetMailBoxArchiving, new
			{
				organizationId,
				accountName,
				archive,
				archiveQuotaKB,
				archiveWarningQuotaKB,
				RetentionPolicy
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}
		#endregion

		#region Retention Policy Tag

		/// <summary>
		/// The body members are Identity, Type, AgeLimitForRetention and RetentionAction,
		/// capitalised like the parameters. Both enum types come from the alias directives.
		/// </summary>
		public ResultObject SetRetentionPolicyTag(string Identity, ExchangeRetentionPolicyTagType Type, int AgeLimitForRetention,
			ExchangeRetentionPolicyTagAction RetentionAction)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.SetRetentionPolicyTag, new
			{
				Identity,
				Type,
				AgeLimitForRetention,
				RetentionAction
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Identity alone is the POST body, typed as object.
		/// </summary>
		public ResultObject RemoveRetentionPolicyTag(string Identity)
		{

			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.RemoveRetentionPolicyTag, Identity));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		#endregion

		#region Retention Policy

		/// <summary>
		/// RetentionPolicyTagLinks is sent as the full array next to Identity.
		/// </summary>
		public ResultObject SetRetentionPolicy(string Identity, string[] RetentionPolicyTagLinks)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.SetRetentionPolicy, new
			{
				Identity,
				RetentionPolicyTagLinks
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Same shape as RemoveRetentionPolicyTag, posted to the retention policy endpoint.
		/// </summary>
		public ResultObject RemoveRetentionPolicy(string Identity)
		{

			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.RemoveRetentionPolicy, Identity));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}
		#endregion

		#region Picture


		/// <summary>
		/// The picture bytes go in the body under the member picture. How the byte array is encoded
		/// in the request is left to the request helper.
		/// </summary>
		public ResultObject SetPicture(string accountName, byte[] picture)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.SetPicture, new
			{
				accountName,
				picture
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Returns a BytesResult from a GET built on the account name; it is the read counterpart
		/// of SetPicture.
		/// </summary>
		public BytesResult GetPicture(string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<BytesResult>(EnviromentHelper.GetPicture(accountName)));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}
		#endregion

		#region Mailbox Rules

		/// <summary>
		/// Every method in this region is virtual, and every one of them except
		/// GetMessageClassification posts an anonymous body.
		/// </summary>
		public virtual ResultObject RemoveMailboxRule(string organizationId, string accountName, string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.RemoveMailboxRule, new
			{
				organizationId,
				accountName,
				identity
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Sends both the rule object and a separate identity in one body.
		/// </summary>
		public virtual ResultObject UpdateMailboxRule(string organizationId, string accountName, ExchangeMailboxRule rule, string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.UpdateMailboxRule, new
			{
				organizationId,
				accountName,
				rule,
				identity
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The body member is named ruleIdentity, not identity, and moveUp is sent as a bool.
		/// </summary>
		public virtual ResultObject MoveMailboxRule(string organizationId, string accountName, string ruleIdentity, bool moveUp)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.MoveMailboxRule, new
			{
				organizationId,
				accountName,
				ruleIdentity,
				moveUp
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// Returns the reply text unconverted.
		/// </summary>
		public virtual string CreateMailboxRule(string organizationId, string accountName, ExchangeMailboxRule rule)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateMailboxRule, new
			{
				organizationId,
				accountName,
				rule
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// A parameterless GET that returns the classification array as typed.
		/// </summary>
		public virtual MailboxrRuleMessageClassification[] GetMessageClassification()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<MailboxrRuleMessageClassification[]>(EnviromentHelper.GetMessageClassification));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// The first parameter is spelled organizationid, and because anonymous member names come
		/// from parameter names, the body member is organizationid as well. The other rule methods
		/// send organizationId instead.
		/// </summary>
		public virtual ExchangeMailboxRuleInstance[] GetMailboxRules(string organizationid, string accountName, string identity)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxRuleInstance[], object>(EnviromentHelper.GetMailboxRules, new
			{
				organizationid,
				accountName,
				identity
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}
		#endregion

		/// <summary>
		/// The HTML and text forms of the signature are sent together with identity in one body.
		/// </summary>
		public virtual void SetMailboxSignature(string identity, string signatureHtml, string signatureText)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxSignature, new
			{
				identity,
				signatureHtml,
				signatureText
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		#region transport Service
		/// <summary>
		/// Returns a single transport agent object from a parameterless GET; GetTransportAgents
		/// below returns an array.
		/// </summary>
		public virtual TalleRex.Providers.Base.HostedSolution.SbrAgent.TransportAgent GetSbrTransportAgent()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<TalleRex.Providers.Base.HostedSolution.SbrAgent.TransportAgent>(EnviromentHelper.GetSbrTransportAgent));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		public virtual TalleRex.Providers.Base.HostedSolution.SbrAgent.TransportAgent[] GetTransportAgents()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<TalleRex.Providers.Base.HostedSolution.SbrAgent.TransportAgent[]>(EnviromentHelper.GetTransportAgents));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		/// <summary>
		/// CopySbrDll, InstallTransportAgent, UninstallTransportAgent, EnableTransportAgent,
		/// DisableTransportAgent and RestartExchangeTransport are GETs with no payload and no
		/// result, differing only in endpoint. Nothing in this class enforces an order among them.
		/// </summary>
		public virtual void CopySbrDll()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.CopySbrDll));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// The four values are sent together in one POST body, so changing any one of them means
		/// sending all four.
		/// </summary>
		public virtual void EditSbrConfig(string esUrl, string apiKey, int logLevel, int refreshInterval)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.EditSbrConfig, new
			{
				esUrl,
				apiKey,
				logLevel,
				refreshInterval
			}));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		public virtual void InstallTransportAgent()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.InstallTransportAgent));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		public virtual void UninstallTransportAgent()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.UninstallTransportAgent));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		public virtual void EnableTransportAgent()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.EnableTransportAgent));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		public virtual void DisableTransportAgent()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.DisableTransportAgent));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		public virtual void RestartExchangeTransport()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.RestartExchangeTransport));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
		}

		/// <summary>
		/// Returns the string array from a parameterless GET.
		/// </summary>
		public virtual string[] GetSbrAddresses()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.GetSbrAddresses));
			if (!response.IsSuccess)
				throw new Exception(response.Error);
			return response.Data;
		}

		#endregion
	}
}
