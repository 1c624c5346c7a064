/*
 * Asynchronous client calls that forward Exchange Online work on distribution-group permissions
 * and mail flow, mailbox out-of-office settings, accounts and mail contacts to a remote service.
 * Each method puts its arguments, in order, into an object array and passes that array with an
 * operation name to the base class's InvokeTaskAsync. It then casts the returned task to
 * Task<object[]> and awaits it. Methods that return a value cast the first array element to their
 * declared type, and the others discard the reply.
 */
namespace TalleRex.EnterpriseServer {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using TalleRex.Core.Web;
    
    
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {
        public async System.Threading.Tasks.Task SetDistributionGroupPermissionsAsync(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions permissions) {
            // The reply array is awaited but ignored, so a faulted call still throws here instead
            // of going unobserved.
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("SetDistributionGroupPermissions", new object[] { itemId, identity, permissions })));
        }
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice> GetMailboxOofSettingsAsync(int itemId, string identity) {
            // The operation name string must match the remote operation. The arguments are
            // positional, so swapping itemId and identity in the array would send each value to
            // the wrong parameter.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetMailboxOofSettings", new object[] { itemId, identity })));
            // results[0] carries the single return value. The explicit cast throws
            // InvalidCastException if the reply holds some other type, and a null reply comes back
            // as null.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice)(results[0]));
        }
        public async System.Threading.Tasks.Task SetMailboxOofSettingsAsync(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice settings) {
            // The settings object is sent as the third positional argument after the item id and
            // identity. Nothing from the reply is used.
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("SetMailboxOofSettings", new object[] { itemId, identity, settings })));
        }
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow> GetDistributionGroupMailFlowAsync(int itemId, string identity) {
            // This follows the same pattern as the out-of-office getter, only with the
            // distribution-group mail flow operation and type.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetDistributionGroupMailFlow", new object[] { itemId, identity })));
            return ((TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow)(results[0]));
        }
        public async System.Threading.Tasks.Task SetDistributionGroupMailFlowAsync(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow mailFlow) {
            // Like the permissions setter, this awaits the call only so that errors surface.
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("SetDistributionGroupMailFlow", new object[] { itemId, identity, mailFlow })));
        }
        public async System.Threading.Tasks.Task<int> GetAccountIdByEoIdentityAsync(int itemId, string identity) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetAccountIdByEoIdentity", new object[] { itemId, identity })));
            // Casting results[0] to int unboxes it. A null reply throws NullReferenceException and
            // a non-int throws InvalidCastException, so the method never silently returns 0.
            return ((int)(results[0]));
        }
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount> GetAccountAsync(int itemId, string identity) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetAccount", new object[] { itemId, identity })));
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount)(results[0]));
        }
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsPaged> GetContactsPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            // The remote operation here is GetMailContactsPaged, not GetContactsPaged. Its six
            // arguments keep signature order, so startRow and maximumRows must stay last, in that
            // order.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetMailContactsPaged", new object[] { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows })));
            return ((TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsPaged)(results[0]));
        }
        public async System.Threading.Tasks.Task RemoveContactAsync(int itemId, string identity) {
            // The contact to remove is chosen by identity within the given item.
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("RemoveContact", new object[] { itemId, identity })));
        }
        public async System.Threading.Tasks.Task CreateContactAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineCreateContact newContact) {
            // Unlike the other contact calls, this one sends no identity, only the item id and the
            // new-contact object.
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("CreateContact", new object[] { itemId, newContact })));
        }
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact> GetContactAsync(int itemId, string identity) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetContact", new object[] { itemId, identity })));
            return ((TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact)(results[0]));
        }
        public async System.Threading.Tasks.Task SetContactAsync(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact contact) {
            // The identity picks the contact, and the contact object carries its new values.
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("SetContact", new object[] { itemId, identity, contact })));
        }
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow> GetContactMailFlowAsync(int itemId, string identity) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetContactMailFlow", new object[] { itemId, identity })));
            // A null results[0] yields null rather than an exception.
            return ((TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow)(results[0]));
        }
    }
}
