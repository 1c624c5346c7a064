/*
 * Exposes Exchange Online distribution-group and mailbox operations as awaitable methods on the
 * MicrosoftOnlineServices proxy. Each method packs the credentials and its other arguments into an
 * object array in parameter order. It hands that array, with an operation name string, to the
 * inherited InvokeTaskAsync and awaits it. Getters cast the first element of the returned array to
 * their result type, while create, delete and the setters discard what comes back. None of these
 * methods read or write fields, so they can be called in any order.
 */
namespace TalleRex.Providers.MicrosoftOnline {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.Threading.Tasks;
    using System.Diagnostics.CodeAnalysis;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
    using TalleRex.Core.Web;

    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        public async Task<TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings> GetDistributionGroupGeneralSettingsAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            // The array order mirrors the parameter order, credentials first; swapping entries
            // changes which value lands in which position of the invocation.
            object[] results = await this.InvokeTaskAsync("GetDistributionGroupGeneralSettings", new object[] {
                        credentials,
                        identity});
            // A null element passes through this reference cast as null. An element of another
            // type throws InvalidCastException, and an empty results array throws
            // IndexOutOfRangeException before the cast runs.
            return ((TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings)(results[0]));
        }
        
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupTableItem[]> GetExchangeOnlineDistributionGroupsAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlineDistributionGroups", new object[] {
                        credentials});
            // This is a plain reference cast of the whole array, not an element-by-element
            // conversion, so the returned object must already be an array of this item type.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupTableItem[])(results[0]));
        }
        
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[]> GetDistributionGroupEmailAdressesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            object[] results = await this.InvokeTaskAsync("GetDistributionGroupEmailAdresses", new object[] {
                        credentials,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[])(results[0]));
        }
        
        /// <summary>
        /// Same shape as the other getters: two arguments in, first result element out, with no
        /// check of the value before it is returned.
        /// </summary>
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox> GetExchangeOnlineMailboxAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlineMailbox", new object[] {
                        credentials,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox)(results[0]));
        }
        
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOf> GetMailboxMemberOfAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName) {
            // The mailbox name goes in the second slot, where the distribution-group methods put
            // their identity string.
            object[] results = await this.InvokeTaskAsync("GetMailboxMemberOf", new object[] {
                        credentials,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOf)(results[0]));
        }
        
        /// <summary>
        /// The returned type is the one SetMailboxFeaturesAsync accepts, so a caller can read
        /// features here, change them and send the same object back.
        /// </summary>
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures> GetMailboxFeaturesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName) {
            object[] results = await this.InvokeTaskAsync("GetMailboxFeatures", new object[] {
                        credentials,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures)(results[0]));
        }
        
        public async Task CreateDistributionGroupAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, ExchangeOnlineCreateDistributionGroup newDistributionGroup) {
            // The task completes when the invocation completes, and any exception from
            // InvokeTaskAsync reaches the caller at this await; the results array is ignored.
            await this.InvokeTaskAsync("CreateDistributionGroup", new object[] {
                        credentials,
                        newDistributionGroup});
        }
        
        public async Task DeleteDistributionGroupAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            // Only the identity string selects the group to delete; no result is read back to
            // confirm the removal.
            await this.InvokeTaskAsync("DeleteDistributionGroup", new object[] {
                        credentials,
                        identity});
        }
        
        /// <summary>
        /// Takes the same settings type that GetDistributionGroupGeneralSettingsAsync returns,
        /// which allows a read-modify-write round trip.
        /// </summary>
        public async Task SetDistributionGroupGeneralSettingsAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, ExchangeOnlineDistributionGroupGeneralSettings newSettings) {
            await this.InvokeTaskAsync("SetDistributionGroupGeneralSettings", new object[] {
                        credentials,
                        newSettings});
        }
        
        public async Task SetMailboxDelegationAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation) {
            // Three arguments travel in the order credentials, mailbox name, delegation update.
            await this.InvokeTaskAsync("SetMailboxDelegation", new object[] {
                        credentials,
                        mailboxName,
                        delegation});
        }
        
        public async Task SetMailboxFeaturesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailoboxFeatures features) {
            await this.InvokeTaskAsync("SetMailboxFeatures", new object[] {
                        credentials,
                        mailboxName,
                        features});
        }
        
        /// <summary>
        /// The update type differs from the ExchangeOnlineMailboxMemberOf returned by
        /// GetMailboxMemberOfAsync, so a read result cannot be passed straight back here.
        /// </summary>
        public async Task SetMailboxMemberOfAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList) {
            await this.InvokeTaskAsync("SetMailboxMemberOf", new object[] {
                        credentials,
                        mailboxName,
                        memberOfList});
        }
    }
}
