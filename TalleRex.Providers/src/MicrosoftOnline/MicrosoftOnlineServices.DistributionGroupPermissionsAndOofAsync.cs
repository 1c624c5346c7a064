/*
 * Exposes Exchange Online distribution group, mailbox, out-of-office and account operations as
 * awaitable calls on a web service proxy. Each method packs its arguments into an object array,
 * passes it with an operation name matching the method name without the Async suffix to the base
 * class's InvokeTaskAsync, and awaits the result as a Task<object[]>. Methods that return data
 * cast the first element of that array to the expected type; the others ignore the array. These
 * methods share no fields, and none needs another to be called first.
 */
namespace TalleRex.Providers.MicrosoftOnline
{
  using System.Web.Services;
  using System.Web.Services.Protocols;
  using System;
  using System.Xml.Serialization;
  using Core.Web;

  using TalleRex.Providers.ExchangeOnlineServices;
  using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;

    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        /// <summary>
        /// The entries credentials, identity and updates are matched by position to the remote
        /// operation's parameters, so reordering them changes which value each parameter receives.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateDistributionGroupMemberOfAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupMemberOfUpdate updates)
        {
            // Awaiting makes any fault of the call surface here; the returned array is not read.
            // The cast throws InvalidCastException if the base call's task is not a
            // Task<object[]>.
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("UpdateDistributionGroupMemberOf", new object[] { credentials, identity, updates})));
        }

        public async System.Threading.Tasks.Task<ExchangeOnlineDistributionGroupPermissions> GetDistributionGroupPermissionsAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetDistributionGroupPermissions", new object[] { credentials, identity})));
            // A null first element makes this method return null; an element of another type
            // raises InvalidCastException.
            return ((ExchangeOnlineDistributionGroupPermissions)(results[0]));
        }

        public async System.Threading.Tasks.Task SetDistributionGroupPermissionsAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupPermissions permissions)
        {
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("SetDistributionGroupPermissions", new object[] { credentials, identity, permissions})));
        }

        /// <summary>
        /// An empty argument array is sent, since this operation takes neither credentials nor an
        /// identity.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> TestConnectionAsync()
        {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("TestConnection", new object[] {})));
            // Unboxing to bool throws NullReferenceException when results[0] is null, unlike the
            // reference-type casts in the other getters, which return null.
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task EnableMailboxAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("EnableMailbox", new object[] { credentials, identity})));
        }

        public async System.Threading.Tasks.Task DisableMailboxAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("DisableMailbox", new object[] { credentials, identity})));
        }

        public async System.Threading.Tasks.Task<ExchangeOnlineOutOfOffice> GetMailboxOofSettingsAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetMailboxOofSettings", new object[] { credentials, identity})));
            return ((ExchangeOnlineOutOfOffice)(results[0]));
        }

        /// <summary>
        /// Uses the same ExchangeOnlineOutOfOffice type that GetMailboxOofSettingsAsync returns, so
        /// a value read there can be edited and passed back here.
        /// </summary>
        public async System.Threading.Tasks.Task SetMailboxOofSettingsAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineOutOfOffice settings)
        {
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("SetMailboxOofSettings", new object[] { credentials, identity, settings})));
        }

        public async System.Threading.Tasks.Task<ExchangeOnlineDistributionGroupMailFlow> GetDistributionGroupMailFlowAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetDistributionGroupMailFlow", new object[] { credentials, identity})));
            return ((ExchangeOnlineDistributionGroupMailFlow)(results[0]));
        }

        public async System.Threading.Tasks.Task SetDistributionGroupMailFlowAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("SetDistributionGroupMailFlow", new object[] { credentials, identity, mailFlow})));
        }

        /// <summary>
        /// Like the other getters, this reads only the first element of the result array and
        /// ignores any later ones.
        /// </summary>
        public async System.Threading.Tasks.Task<ExchangeOnlineAccount> GetAccountAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetAccount", new object[] { credentials, identity})));
            return ((ExchangeOnlineAccount)(results[0]));
        }
    }
}
