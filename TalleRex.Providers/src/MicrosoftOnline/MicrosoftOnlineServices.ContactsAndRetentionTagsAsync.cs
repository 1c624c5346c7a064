/*
 * Exposes contact, mail-flow and retention-tag operations as awaitable calls, each forwarding to a
 * remote operation named by a string. Every method packs its arguments into an object array in
 * parameter order and awaits InvokeTaskAsync from the base proxy with the operation name. Where a
 * value is returned, the method casts the first element of the returned array. No state is kept
 * between calls, so the methods can be called in any order.
 */
namespace TalleRex.Providers.MicrosoftOnline {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.ExchangeOnlineServices.Contacts;
    using TalleRex.Providers.ExchangeOnlineServices.Retentions;
    using TalleRex.Providers.Common;
    using TalleRex.Core.Web;
    
    
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
		/// <summary>
		/// The call is identified by the operation name string and by where each argument sits in
		/// the array. Renaming this method or its parameters changes nothing that is sent, but
		/// editing the string or reordering the array does. The filter is passed on unchanged as a
		/// long.
		/// </summary>
		public async System.Threading.Tasks.Task<ExchangeOnlineContactsTableItem[]> GetMailContactsAsync(ExchangeOnlineCredentials credentials, long filter) {
			object[] results = await InvokeTaskAsync("GetMailContacts", new object[] {
                        credentials,
                        filter});
			// A null first element casts to a null array. An element of another type raises
			// InvalidCastException, and an empty results array raises IndexOutOfRangeException.
			return ((ExchangeOnlineContactsTableItem[])(results[0]));
		}
		
		/// <summary>
		/// Operations with no return value still await the call, so any exception from it reaches
		/// the caller; the returned array is discarded.
		/// </summary>
		public async System.Threading.Tasks.Task RemoveContactAsync(ExchangeOnlineCredentials credentials, string identity) {
			object[] results = await InvokeTaskAsync("RemoveContact", new object[] {
                        credentials,
                        identity});
		}
		
		public async System.Threading.Tasks.Task CreateContactAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateContact newContact) {
			object[] results = await InvokeTaskAsync("CreateContact", new object[] {
                        credentials,
                        newContact});
		}
		
		public async System.Threading.Tasks.Task<ExchangeOnlineContact> GetContactAsync(ExchangeOnlineCredentials credentials, string identity) {
			object[] results = await InvokeTaskAsync("GetContact", new object[] {
                        credentials,
                        identity});
			return ((ExchangeOnlineContact)(results[0]));
		}
		
		/// <summary>
		/// The identity and the contact object travel as separate array elements, identity second
		/// and contact third.
		/// </summary>
		public async System.Threading.Tasks.Task SetContactAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineContact contact) {
			object[] results = await InvokeTaskAsync("SetContact", new object[] {
                        credentials,
                        identity,
                        contact});
		}
		
		public async System.Threading.Tasks.Task<ExchangeOnlineContactMailFlow> GetContactMailFlowAsync(ExchangeOnlineCredentials credentials, string identity) {
			object[] results = await InvokeTaskAsync("GetContactMailFlow", new object[] {
                        credentials,
                        identity});
			return ((ExchangeOnlineContactMailFlow)(results[0]));
		}
		
		/// <summary>
		/// This follows the same shape as SetContactAsync, with the mail-flow settings as the third
		/// element.
		/// </summary>
		public async System.Threading.Tasks.Task SetContactMailFlowAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineContactMailFlow contactFlow) {
			object[] results = await InvokeTaskAsync("SetContactMailFlow", new object[] {
                        credentials,
                        identity,
                        contactFlow});
		}
		
		public async System.Threading.Tasks.Task<ExchangeOnlineMailboxMailFlow> GetMailboxMailFlowAsync(ExchangeOnlineCredentials credentials, string identity) {
			object[] results = await InvokeTaskAsync("GetMailboxMailFlow", new object[] {
                        credentials,
                        identity});
			return ((ExchangeOnlineMailboxMailFlow)(results[0]));
		}
		
		public async System.Threading.Tasks.Task SetMailboxMailFlowAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineMailboxMailFlow mailFlow) {
			object[] results = await InvokeTaskAsync("SetMailboxMailFlow", new object[] {
                        credentials,
                        identity,
                        mailFlow});
		}
		
		/// <summary>
		/// Only credentials are sent, so the argument array has a single element.
		/// </summary>
		public async System.Threading.Tasks.Task<ExchangeOnlineRetentionPolicyTag[]> GetRetentionPolicyTagsAsync(ExchangeOnlineCredentials credentials) {
			object[] results = await InvokeTaskAsync("GetRetentionPolicyTags", new object[] {
                        credentials});
			return ((ExchangeOnlineRetentionPolicyTag[])(results[0]));
		}
		
		public async System.Threading.Tasks.Task<ExchangeOnlineRetentionPolicyTag> GetRetentionPolicyTagAsync(ExchangeOnlineCredentials credentials, string identity) {
			object[] results = await InvokeTaskAsync("GetRetentionPolicyTag", new object[] {
                        credentials,
                        identity});
			return ((ExchangeOnlineRetentionPolicyTag)(results[0]));
		}
		
		/// <summary>
		/// Unlike CreateContactAsync, which returns nothing, this returns the first result element
		/// cast to ResultObject, so the caller receives whatever the remote operation reported.
		/// </summary>
		public async System.Threading.Tasks.Task<ResultObject> CreateRetentionPolicyTagAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicyTag tag) {
			object[] results = await InvokeTaskAsync("CreateRetentionPolicyTag", new object[] {
                        credentials,
                        tag});
			return ((ResultObject)(results[0]));
		}
	}
}
