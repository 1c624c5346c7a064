/*
 * Client-side calls for Skype Online user plans and users, Skype Online federation settings and
 * domains, an Office 365 domain DNS record, Azure role assignments and definitions, Azure OMS
 * workspaces, activity alerts and Azure alert templates. Each method puts its parameters, in
 * declaration order, into an object array and passes that array with its own method name to the
 * inherited Invoke. It then casts element zero of the reply to its declared return type, while the
 * void methods ignore the reply. No method keeps state or checks its arguments, so apart from the
 * cast, all checking and failures come from Invoke and the remote side.
 */
using System.Web;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Common;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.ExchangeServer;
using User = TalleRex.Providers.MicrosoftOnlineServices.SingleSignOn.User;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer
{
	public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy , IesMicrosoftOnlineServicesContract
	{
		/// <summary>
		/// Literal use with the Wrapped parameter style sends one body element holding each
		/// parameter as a child in the request namespace. Every method below repeats these
		/// settings, and only the final segment of the action changes, so a new method should copy
		/// the same attribute pattern.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/AddSkypeOnlineUserPlan", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public int AddSkypeOnlineUserPlan(int itemID, SkypeOnlineUserPlan plan)
		{
			// The int cast unboxes element zero, so a null reply throws NullReferenceException. A
			// boxed value of any other type, even a long, throws InvalidCastException.
			return (int)Invoke("AddSkypeOnlineUserPlan", new object[] { itemID, plan })[0];
		}
		
		/// <summary>
		/// This mirrors AddSkypeOnlineUserPlan: it sends the same pair of arguments and unboxes an
		/// int reply the same way, with only the operation name changed.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/UpdateSkypeOnlineUserPlan", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public int UpdateSkypeOnlineUserPlan(int itemID, SkypeOnlineUserPlan plan)
		{
			return (int)Invoke("UpdateSkypeOnlineUserPlan", new object[] { itemID, plan })[0];
		}
		
		/// <summary>
		/// Unlike the add and update calls, this sends the plan's int id instead of the plan
		/// object. For itemID 5 and planId 12 the array is { 5, 12 }.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/DeleteSkypeOnlineUserPlan", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public int DeleteSkypeOnlineUserPlan(int itemID, int planId)
		{
			return (int)Invoke("DeleteSkypeOnlineUserPlan", new object[] { itemID, planId })[0];
		}
		
		/// <summary>
		/// This sends only itemId but gets back the same SkypeOnlineUsersPagedResult type as the
		/// paged variant below.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetSkypeOnlineUsers", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public SkypeOnlineUsersPagedResult GetSkypeOnlineUsers(int itemId)
		{
			// A cast to a reference type lets a null reply pass through as null instead of
			// throwing, unlike the int and bool unboxing elsewhere.
			return (SkypeOnlineUsersPagedResult)Invoke("GetSkypeOnlineUsers", new object[] { itemId })[0];
		}
		
		/// <summary>
		/// The five values travel by position as { itemId, sortColumn, sortDirection, startRow,
		/// count }. For item 3, reading 10 rows from row 20, the array ends in 20, 10, so swapping
		/// startRow and count would ask for a different window without any error.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetSkypeOnlineUsersPaged", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public SkypeOnlineUsersPagedResult GetSkypeOnlineUsersPaged(int itemId, string sortColumn, string sortDirection, int startRow, int count)
		{
			return (SkypeOnlineUsersPagedResult)Invoke("GetSkypeOnlineUsersPaged", new object[] { itemId, sortColumn, sortDirection, startRow, count })[0];
		}
		
		/// <summary>
		/// This needs both the item id and the account id. The reply is cast to a single
		/// SkypeOnlineUser, and a null reply comes back as null.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetSkypeOnlineUserGeneralSettings", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(int itemId, int accountId)
		{
			return (SkypeOnlineUser)Invoke("GetSkypeOnlineUserGeneralSettings", new object[] { itemId, accountId })[0];
		}
		
		/// <summary>
		/// The array is returned as the cast produces it, so a null reply stays null instead of
		/// becoming an empty array. Callers that loop over it need to check for null.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetSkypeOnlineUserPlans", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public SkypeOnlineUserPlan[] GetSkypeOnlineUserPlans(int itemId)
		{
			return (SkypeOnlineUserPlan[])Invoke("GetSkypeOnlineUserPlans", new object[] { itemId })[0];
		}
		
		/// <summary>
		/// This is one of the few calls here without an itemId: the account id alone is sent, so
		/// the argument array has one element.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetSkypeOnlineUserPlanByAccountId", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public SkypeOnlineUserPlan GetSkypeOnlineUserPlanByAccountId(int accountId)
		{
			return (SkypeOnlineUserPlan)Invoke("GetSkypeOnlineUserPlanByAccountId", new object[] { accountId })[0];
		}
		
		/// <summary>
		/// The LyncPolicyType value is boxed into the array between itemId and name, and the reply
		/// is cast to string[].
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetSkypeOnlinePolicyList", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string[] GetSkypeOnlinePolicyList(int itemId, LyncPolicyType type, string name)
		{
			return (string[])Invoke("GetSkypeOnlinePolicyList", new object[] { itemId, type, name })[0];
		}
		
		/// <summary>
		/// The int reply is unboxed as in AddSkypeOnlineUserPlan, so a null or non-int reply throws
		/// instead of returning a code.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/SetOrganizationDefaultSkypeOnlineUserPlan", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public int SetOrganizationDefaultSkypeOnlineUserPlan(int itemId, int planId)
		{
			return (int)Invoke("SetOrganizationDefaultSkypeOnlineUserPlan", new object[] { itemId, planId })[0];
		}
		
		/// <summary>
		/// This sends both itemId and planId, and the reply is cast to an array of SkypeOnlineUser,
		/// which may be null.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetSkypeOnlineUsersByPlanId", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public SkypeOnlineUser[] GetSkypeOnlineUsersByPlanId(int itemId, int planId)
		{
			return (SkypeOnlineUser[])Invoke("GetSkypeOnlineUsersByPlanId", new object[] { itemId, planId })[0];
		}
		
		/// <summary>
		/// offerId comes first in the array, ahead of itemId, unlike the calls that lead with the
		/// item id. The bool cast unboxes, so a null reply throws instead of reading as false.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/AssignSkypeOnlineUserPlanIfNeed", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public bool AssignSkypeOnlineUserPlanIfNeed(string offerId, int itemId, int accountId, UserInfo selectedUser)
		{
			return (bool)Invoke("AssignSkypeOnlineUserPlanIfNeed", new object[] { offerId, itemId, accountId, selectedUser })[0];
		}
		
		/// <summary>
		/// This sends only itemId, and the reply is cast to TenantFederationSettings.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetFederationSettings", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public TenantFederationSettings GetFederationSettings(int itemId)
		{
			return (TenantFederationSettings)Invoke("GetFederationSettings", new object[] { itemId })[0];
		}
		
		/// <summary>
		/// This sends a settings object and casts the reply to TenantFederationSettings, the same
		/// type as the argument.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/SetFederationSettings", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public TenantFederationSettings SetFederationSettings(int itemId, TenantFederationSettings federationSettings)
		{
			return (TenantFederationSettings)Invoke("SetFederationSettings", new object[] { itemId, federationSettings })[0];
		}
		
		/// <summary>
		/// The FederationExternalAccessType value is boxed after itemId. The reply is typed as
		/// FederationDomain[], like the domain calls below, not as federation settings.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/SetFederationExternalAccessType", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public FederationDomain[] SetFederationExternalAccessType(int itemId, FederationExternalAccessType accessType)
		{
			return (FederationDomain[])Invoke("SetFederationExternalAccessType", new object[] { itemId, accessType })[0];
		}
		
		/// <summary>
		/// This is a void call, so Invoke's reply array is never read. An exception from Invoke is
		/// the only way a failure reaches the caller.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/SetFederationAllowPublicUsers", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void SetFederationAllowPublicUsers(int itemId, bool allowPublicUsers)
		{
			Invoke("SetFederationAllowPublicUsers", new object[] { itemId, allowPublicUsers });
		}
		
		/// <summary>
		/// This sends only itemId and casts the reply to FederationDomain[]. A null reply stays
		/// null.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetSkypeOnlineFederationDomains", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public FederationDomain[] GetSkypeOnlineFederationDomains(int itemId)
		{
			return (FederationDomain[])Invoke("GetSkypeOnlineFederationDomains", new object[] { itemId })[0];
		}
		
		/// <summary>
		/// The new domain is sent as a plain string, while RemoveSkypeOnlineFederationDomain below
		/// takes a whole FederationDomain object.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/AddSkypeOnlineFederationDomain", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public FederationDomain[] AddSkypeOnlineFederationDomain(int itemId, string domainName)
		{
			return (FederationDomain[])Invoke("AddSkypeOnlineFederationDomain", new object[] { itemId, domainName })[0];
		}
		
		/// <summary>
		/// Here the domain travels as a FederationDomain object, not a name, so the caller must
		/// already hold one, for example from GetSkypeOnlineFederationDomains.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/RemoveSkypeOnlineFederationDomain", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public FederationDomain[] RemoveSkypeOnlineFederationDomain(int itemId, FederationDomain domain)
		{
			return (FederationDomain[])Invoke("RemoveSkypeOnlineFederationDomain", new object[] { itemId, domain })[0];
		}
		
		/// <summary>
		/// The four arguments go in the order { itemId, domainOld, domainNew, status }, and the
		/// DomainStatus value is boxed. Swapping the two names would send them in reverse.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/ChangeFederationDomain", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public FederationDomain[] ChangeFederationDomain(int itemId, string domainOld, string domainNew, DomainStatus status)
		{
			return (FederationDomain[])Invoke("ChangeFederationDomain", new object[] { itemId, domainOld, domainNew, status })[0];
		}
		
		/// <summary>
		/// There is no itemId here: only the domain and the record type are sent. Providers.DNS is
		/// looked up outward from TalleRex.EnterpriseServer, so it normally reaches
		/// TalleRex.Providers.DNS.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetOffice365DomainDnsRecord", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public Providers.DNS.DnsRecord GetOffice365DomainDnsRecord(string domain, Providers.DNS.DnsRecordType dnsRecordType)
		{
			return (Providers.DNS.DnsRecord)Invoke("GetOffice365DomainDnsRecord", new object[] { domain, dnsRecordType })[0];
		}
		
		/// <summary>
		/// This is a void call that takes only itemId. Any reply data is dropped, and an exception
		/// from Invoke is the only failure signal.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/AssignRequiredRolesIfNotExists", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void AssignRequiredRolesIfNotExists(int itemId)
		{
			Invoke("AssignRequiredRolesIfNotExists", new object[] { itemId });
		}
		
		/// <summary>
		/// The argument array is { itemId, userPrincipalName, objectId, roleName }.
		/// userPrincipalName and objectId are both strings, so the compiler would not catch them
		/// being swapped.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/AssignAzureRoleToUser", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void AssignAzureRoleToUser(int itemId, string userPrincipalName, string objectId, string roleName)
		{
			Invoke("AssignAzureRoleToUser", new object[] { itemId, userPrincipalName, objectId, roleName });
		}
		
		/// <summary>
		/// This uses the same four-argument shape and order as AssignAzureRoleToUser. The reply is
		/// discarded because the method is void.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/DeleteAzureRoleFromUser", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void DeleteAzureRoleFromUser(int itemId, string userPrincipalName, string objectId, string roleName)
		{
			Invoke("DeleteAzureRoleFromUser", new object[] { itemId, userPrincipalName, objectId, roleName });
		}
		
		/// <summary>
		/// The reply is cast to an array of AzureRoleDefinition, written with its full namespace. A
		/// null reply stays null.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetAzureRoleDefinitions", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[] GetAzureRoleDefinitions(int itemId)
		{
			return (TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[])Invoke("GetAzureRoleDefinitions", new object[] { itemId })[0];
		}
		
		/// <summary>
		/// This sends only itemId and casts the reply to an array of AzureUserRoleAssignment.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetAzureUserRoleAssignments", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureUserRoleAssignment[] GetAzureUserRoleAssignments(int itemId)
		{
			return (TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureUserRoleAssignment[])Invoke("GetAzureUserRoleAssignments", new object[] { itemId })[0];
		}
		
		/// <summary>
		/// The argument array has seven elements, in the order itemId, resourceGroupName,
		/// workspaceName, azureLocation, retentionInDays, windowsEventLogNames and sku.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/CreateOrUpdateAzureOMSWorkspace", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public TalleRex.Providers.Common.ResultObject CreateOrUpdateAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, TalleRex.Providers.MicrosoftOnlineServices.AzureRM.SkuNameEnum sku)
		{
			// windowsEventLogNames goes in as one element holding the whole string array, not
			// spread out, so a three-name list still makes seven arguments. The reply is cast to
			// ResultObject.
			return (TalleRex.Providers.Common.ResultObject)Invoke("CreateOrUpdateAzureOMSWorkspace", new object[] { itemId, resourceGroupName, workspaceName, azureLocation, retentionInDays, windowsEventLogNames, sku })[0];
		}
		
		/// <summary>
		/// This takes the resource group and workspace names after itemId, so the argument array
		/// has three elements.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/RemoveAzureOMSWorkspace", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public TalleRex.Providers.Common.ResultObject RemoveAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName)
		{
			return (TalleRex.Providers.Common.ResultObject)Invoke("RemoveAzureOMSWorkspace", new object[] { itemId, resourceGroupName, workspaceName })[0];
		}
		
		/// <summary>
		/// This sends only itemId and returns a single AzureOMSWorkspace, while
		/// GetAzureOMSWorkspaces below returns an array.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetAzureOMSWorkspace", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace GetAzureOMSWorkspace(int itemId)
		{
			return (TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace)Invoke("GetAzureOMSWorkspace", new object[] { itemId })[0];
		}
		
		/// <summary>
		/// The reply is cast to an array of AzureOMSWorkspace. A null reply stays null instead of
		/// becoming empty.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetAzureOMSWorkspaces", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace[] GetAzureOMSWorkspaces(int itemId)
		{
			return (TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace[])Invoke("GetAzureOMSWorkspaces", new object[] { itemId })[0];
		}
		
		/// <summary>
		/// This takes the same three arguments, in the same order, as RemoveAzureOMSWorkspace, and
		/// the reply is cast to an array of AzureActivityItem.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/QueryAzureActivityAlerts", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureActivityItem[] QueryAzureActivityAlerts(int itemId, string resourceGroupName, string workspaceName)
		{
			return (TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureActivityItem[])Invoke("QueryAzureActivityAlerts", new object[] { itemId, resourceGroupName, workspaceName })[0];
		}
		
		/// <summary>
		/// This is keyed by userId, not itemId, so the single argument identifies a user rather
		/// than an item.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetAzureAlertTemplates", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate[] GetAzureAlertTemplates(int userId)
		{
			return (TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate[])Invoke("GetAzureAlertTemplates", new object[] { userId })[0];
		}
		
		/// <summary>
		/// This takes a single id, and the reply is cast to one AlertTemplate, which may be null.
		/// </summary>
		[SoapDocumentMethod("http://elvilio/TalleRex/enterpriseserver/GetAzureAlertTemplate", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate GetAzureAlertTemplate(int id)
		{
			return (TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate)Invoke("GetAzureAlertTemplate", new object[] { id })[0];
		}
	}
}
