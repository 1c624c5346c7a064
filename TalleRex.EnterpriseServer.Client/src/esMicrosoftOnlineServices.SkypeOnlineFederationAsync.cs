/*
 * Async client calls for Skype Online users, tenant federation settings, federation domains,
 * Office 365 DNS records and role assignment. Each method passes its operation name to the
 * inherited InvokeTaskAsync, with its arguments packed into an object array in parameter order,
 * and awaits the call. Where a method has a return value, it casts the first element of the
 * returned array to the declared type. The methods keep no state of their own beyond the inherited
 * proxy, and none of them requires another to be called first.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Web;
using System.Xml.Schema;
using System.Web.Services.Protocols;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using System.Threading.Tasks;
using TalleRex.Providers.DNS;

namespace TalleRex.EnterpriseServer
{
	public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract
	{
		///<remarks/>
		public async System.Threading.Tasks.Task<SkypeOnlineUser[]> GetSkypeOnlineUsersByPlanIdAsync(int itemId, int planId)
		{
			// The string is the operation name handed to the proxy; itemId comes before planId in
			// the array, matching the parameter order.
			object[] results = await this.InvokeTaskAsync("GetSkypeOnlineUsersByPlanId", new object[] {
						itemId,
						planId});
			// Only the first result element is read. If that element is null, the cast yields a
			// null array, but an empty result array throws on indexing.
			return ((SkypeOnlineUser[])(results[0]));
		}
		
		/// <remarks/>
		public async System.Threading.Tasks.Task<bool> AssignSkypeOnlineUserPlanIfNeedAsync(string offerId, int itemId, int accountId, UserInfo selectedUser)
		{
			// selectedUser is the fourth element, after the three identifiers, so its position
			// must stay in step with the parameter order.
			object[] results = await this.InvokeTaskAsync("AssignSkypeOnlineUserPlanIfNeed", new object[] {
						offerId,
						itemId,
						accountId,
						selectedUser});
			// Unboxing to bool throws a NullReferenceException if the first result is null, unlike
			// the reference-type casts elsewhere.
			return ((bool)(results[0]));
		}
		
		/// <remarks/>
		public async System.Threading.Tasks.Task<TenantFederationSettings> GetFederationSettingsAsync(int itemId)
		{
			object[] results = await this.InvokeTaskAsync("GetFederationSettings", new object[] {
						itemId});
			return ((TenantFederationSettings)(results[0]));
		}
		
		/// <remarks/>
		public async System.Threading.Tasks.Task<TenantFederationSettings> SetFederationSettingsAsync(int itemId, TenantFederationSettings federationSettings)
		{
			// The returned settings object is read from the result array, not taken from the
			// federationSettings argument.
			object[] results = await this.InvokeTaskAsync("SetFederationSettings", new object[] {
						itemId,
						federationSettings});
			return ((TenantFederationSettings)(results[0]));
		}
		
		/// <remarks/>
		public async System.Threading.Tasks.Task<FederationDomain[]> SetFederationExternalAccessTypeAsync(int itemId, FederationExternalAccessType accessType)
		{
			// accessType goes in as an enum value, and the result is read as a domain array rather
			// than as settings.
			object[] results = await this.InvokeTaskAsync("SetFederationExternalAccessType", new object[] {
						itemId,
						accessType});
			return ((FederationDomain[])(results[0]));
		}

		/// <remarks/>
		public async Task SetFederationAllowPublicUsersAsync(int itemId, bool allowPublicUsers)
		{
			// No result is read; the task only completes when the invocation finishes.
			await this.InvokeTaskAsync("SetFederationAllowPublicUsers", new object[] {
						itemId,
						allowPublicUsers});
		}
		
		/// <remarks/>
		public async System.Threading.Tasks.Task<FederationDomain[]> GetSkypeOnlineFederationDomainsAsync(int itemId)
		{
			object[] results = await this.InvokeTaskAsync("GetSkypeOnlineFederationDomains", new object[] {
						itemId});
			return ((FederationDomain[])(results[0]));
		}
		
		/// <remarks/>
		public async System.Threading.Tasks.Task<FederationDomain[]> AddSkypeOnlineFederationDomainAsync(int itemId, string domainName)
		{
			object[] results = await this.InvokeTaskAsync("AddSkypeOnlineFederationDomain", new object[] {
						itemId,
						domainName});
			return ((FederationDomain[])(results[0]));
		}
		
		/// <remarks/>
		public async System.Threading.Tasks.Task<FederationDomain[]> RemoveSkypeOnlineFederationDomainAsync(int itemId, FederationDomain domain)
		{
			object[] results = await this.InvokeTaskAsync("RemoveSkypeOnlineFederationDomain", new object[] {
						itemId,
						domain});
			return ((FederationDomain[])(results[0]));
		}
		
		/// <remarks/>
		public async System.Threading.Tasks.Task<FederationDomain[]> ChangeFederationDomainAsync(int itemId, string domainOld, string domainNew, DomainStatus status)
		{
			// Four arguments follow in order: itemId, the old name, the new name, then the
			// DomainStatus value.
			object[] results = await this.InvokeTaskAsync("ChangeFederationDomain", new object[] {
						itemId,
						domainOld,
						domainNew,
						status});
			return ((FederationDomain[])(results[0]));
		}
		
		/// <remarks/>
		public async System.Threading.Tasks.Task<DnsRecord> GetOffice365DomainDnsRecordAsync(string domain, TalleRex.Providers.DNS.DnsRecordType dnsRecordType)
		{
			// No itemId is sent; only the domain name and record type are passed.
			object[] results = await this.InvokeTaskAsync("GetOffice365DomainDnsRecord", new object[] {
						domain,
						dnsRecordType});
			return ((DnsRecord)(results[0]));
		}

		/// <remarks/>
		public async Task AssignRequiredRolesIfNotExistsAsync(int itemId)
		{
			// As with the other void-returning calls, any returned array is discarded.
			await this.InvokeTaskAsync("AssignRequiredRolesIfNotExists", new object[] {
						itemId});
		}
		
		/// <remarks/>
		public async Task AssignIAMUserRoleAsync(int itemId, string userPrincipalName, string objectId, string roleName)
		{
			// The two identifying strings precede roleName, matching the parameter order.
			await this.InvokeTaskAsync("AssignIAMUserRole", new object[] {
						itemId,
						userPrincipalName,
						objectId,
						roleName});
		}
	}
}
