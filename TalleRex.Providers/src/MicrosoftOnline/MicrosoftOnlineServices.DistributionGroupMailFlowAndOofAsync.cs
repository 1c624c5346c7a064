/*
 * Wraps distribution group, mailbox and out-of-office operations as awaitable calls through the
 * inherited InvokeTaskAsync. Each method builds an object array from its parameters in declaration
 * order, passes it with a fixed operation name, and awaits the call. Methods that return a value
 * take the first element of the returned array and cast it to the declared return type. The
 * methods that return a plain Task never read the result.
 */
namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract
    {
        public async System.Threading.Tasks.Task SetDistributionGroupEmailAdressesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses)
        {
            // The operation name string and the element order (credentials, identity, addresses)
            // decide what InvokeTaskAsync is asked to perform. Renaming the string or reordering
            // the elements changes that request.
            await this.InvokeTaskAsync("SetDistributionGroupEmailAdresses", new object[] {
                        credentials,
                        identity,
                        addresses});
        }
        
        public async System.Threading.Tasks.Task<bool> CheckEmailAdressesAvailabilityAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress address)
        {
            object[] results = await this.InvokeTaskAsync("CheckEmailAdressesAvailability", new object[] {
                        credentials,
                        address});
            // Unboxing results[0] to bool throws InvalidCastException if the element holds another
            // type, and NullReferenceException if it is null. An empty result array throws
            // IndexOutOfRangeException before the cast is reached.
            return ((bool)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup> GetExchangeOnlineDistributionGroupAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlineDistributionGroup", new object[] {
                        credentials,
                        identity});
            // A reference-type cast lets a null first element through, so callers can receive null
            // instead of an exception. A non-null element of another type throws
            // InvalidCastException.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup)(results[0]));
        }
        
        public async System.Threading.Tasks.Task UpdateDistributionGroupMemberOfAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupMemberOfUpdate updates)
        {
            // updates is passed whole as the third element. Nothing in this method inspects or
            // checks it first.
            await this.InvokeTaskAsync("UpdateDistributionGroupMemberOf", new object[] {
                        credentials,
                        identity,
                        updates});
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions> GetDistributionGroupPermissionsAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await this.InvokeTaskAsync("GetDistributionGroupPermissions", new object[] {
                        credentials,
                        identity});
            // The same cast rule as the group lookup applies: a null first element comes back to
            // the caller as null.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions)(results[0]));
        }
        
        /// <summary>
        /// permissions has the same type that GetDistributionGroupPermissionsAsync returns, so a
        /// fetched value can be edited and passed back here.
        /// </summary>
        public async System.Threading.Tasks.Task SetDistributionGroupPermissionsAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions permissions)
        {
            await this.InvokeTaskAsync("SetDistributionGroupPermissions", new object[] {
                        credentials,
                        identity,
                        permissions});
        }
        
        public async System.Threading.Tasks.Task<bool> TestConnectionAsync()
        {
            // An empty array, rather than null, is sent, so the call carries no arguments. The
            // bool is still read from results[0], and the unboxing rules of the availability check
            // apply.
            object[] results = await this.InvokeTaskAsync("TestConnection", new object[0]);
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task EnableMailboxAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            await this.InvokeTaskAsync("EnableMailbox", new object[] {
                        credentials,
                        identity});
        }
        
        public async System.Threading.Tasks.Task DisableMailboxAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            // This method takes the same two arguments as EnableMailboxAsync and differs only in
            // the operation name string.
            await this.InvokeTaskAsync("DisableMailbox", new object[] {
                        credentials,
                        identity});
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice> GetMailboxOofSettingsAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await this.InvokeTaskAsync("GetMailboxOofSettings", new object[] {
                        credentials,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice)(results[0]));
        }

        public async System.Threading.Tasks.Task SetMailboxOofSettingsAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice settings)
        {
            // settings shares its type with the value that GetMailboxOofSettingsAsync returns.
            await this.InvokeTaskAsync("SetMailboxOofSettings", new object[] {
                        credentials,
                        identity,
                        settings});
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow> GetDistributionGroupMailFlowAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = await this.InvokeTaskAsync("GetDistributionGroupMailFlow", new object[] {
                        credentials,
                        identity});
            // The mail flow type comes from the DistributionGroups namespace, unlike the other
            // group types here. The same null and cast rules as the other lookups apply.
            return ((TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow)(results[0]));
        }

        public async System.Threading.Tasks.Task SetDistributionGroupMailFlowAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            // mailFlow has the type that GetDistributionGroupMailFlowAsync returns, so a fetched
            // value can be sent back after editing.
            await this.InvokeTaskAsync("SetDistributionGroupMailFlow", new object[] {
                        credentials,
                        identity,
                        mailFlow});
        }
    }
}
