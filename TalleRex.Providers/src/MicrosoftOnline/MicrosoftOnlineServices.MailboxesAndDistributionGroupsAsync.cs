#pragma warning disable 1591

namespace TalleRex.Providers.MicrosoftOnline {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.Providers.ExchangeOnlineServices;
    using System.Threading.Tasks;

    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {

        /// <summary>
        /// Reads contact details for one mailbox, sending credentials first and the mailbox name
        /// second; the argument array is positional, so reordering its entries changes which value
        /// is sent for which parameter.
        /// </summary>
        public async Task<ExchangeOnlineMailboxContactInformation> GetMailBoxContactInformationAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            // BeginInvoke starts the request at once, and FromAsync only waits on the returned
            // IAsyncResult, so the call is already in flight before the await yields control.
            return await Task<ExchangeOnlineMailboxContactInformation>.Factory.FromAsync(this.BeginInvoke("GetMailBoxContactInformation", new object[] {
                        credentials,
                        mailboxName}, null, null), new Func<IAsyncResult, ExchangeOnlineMailboxContactInformation>((asyncResult) =>
                        {
                            // EndInvoke gives back the reply values as an array and element 0
                            // holds the operation's return value; any exception EndInvoke throws
                            // faults the task, so the awaiting caller receives it as an exception.
                            return ((ExchangeOnlineMailboxContactInformation)(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Writes contact details for a mailbox; the end delegate discards EndInvoke's result but
        /// is still needed so the call is completed and a failure reaches the awaiting caller.
        /// </summary>
        public async Task SetMailBoxContactInformationAsync(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxContactInformation contactInformation)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetMailBoxContactInformation", new object[] {
                        credentials,
                        mailboxName,
                        contactInformation}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Sends the custom attributes object for the named mailbox and returns nothing once the
        /// call finishes.
        /// </summary>
        public async Task SetMailBoxCustomAttributesAsync(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetMailBoxCustomAttributes", new object[] {
                        credentials,
                        mailboxName,
                        attributes}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Reads the mail tip settings of one mailbox with the same credentials-then-name argument
        /// order.
        /// </summary>
        public async Task<ExchangeOnlineMailboxMailTips> GetMailBoxMailTipAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            return await Task<ExchangeOnlineMailboxMailTips>.Factory.FromAsync(this.BeginInvoke("GetMailBoxMailTip", new object[] {
                        credentials,
                        mailboxName}, null, null), new Func<IAsyncResult, ExchangeOnlineMailboxMailTips>((asyncResult) =>
                        {
                            // Casting a null element 0 to this reference type yields null rather
                            // than throwing, so callers receive null if the reply carries no
                            // value.
                            return ((ExchangeOnlineMailboxMailTips)(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Writes mail tip settings using the same type the getter returns, so a value read earlier
        /// can be edited and sent back.
        /// </summary>
        public async Task SetMailBoxMailTipAsync(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMailTips mailtip)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetMailBoxMailTip", new object[] {
                        credentials,
                        mailboxName,
                        mailtip}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Unlike most methods here, credentials come last in both the signature and the argument
        /// array; the array mirrors the signature order, so keep the two aligned when editing.
        /// </summary>
        public async Task SetMailboxTypeAsync(string identity, string accountType, ExchangeOnlineCredentials credentials)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetMailboxType", new object[] {
                        identity,
                        accountType,
                        credentials}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Both bool arguments are boxed into the array in order, second and fourth, so their
        /// positions alone separate the forwarding switch from the deliver-to-both flag.
        /// </summary>
        public async Task SetForwardingAddressAsync(string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth, ExchangeOnlineCredentials credentials)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetForwardingAddress", new object[] {
                        accountName,
                        enableForwarding,
                        forwardingAccountName,
                        forwardToBoth,
                        credentials}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Returns the mailbox's email addresses as the array the reply carries, with no copying or
        /// filtering on this side.
        /// </summary>
        public async Task<ExchangeOnlineEmailAddress[]> GetMailboxEmailAddressAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            return await Task<ExchangeOnlineEmailAddress[]>.Factory.FromAsync(this.BeginInvoke("GetMailboxEmailAddress", new object[] {
                        credentials,
                        identity}, null, null), new Func<IAsyncResult, ExchangeOnlineEmailAddress[]>((asyncResult) =>
                        {
                            // The cast requires element 0 to be an ExchangeOnlineEmailAddress
                            // array or null; any other type throws InvalidCastException inside the
                            // end delegate and faults the task.
                            return ((ExchangeOnlineEmailAddress[])(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Sends the whole address array in one call, in contrast to AddMailBoxAddressAsync, which
        /// sends a single address.
        /// </summary>
        public async Task SetMailBoxAddressesAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineEmailAddress[] addresses)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetMailBoxAddresses", new object[] {
                        credentials,
                        identity,
                        addresses}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Sends one address string together with a recipient type enum value, which is boxed into
        /// the argument array.
        /// </summary>
        public async Task AddMailBoxAddressAsync(ExchangeOnlineCredentials credentials, string identity, string address, ExchangeOnlineRecipientType recipientType)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("AddMailBoxAddress", new object[] {
                        credentials,
                        identity,
                        address,
                        recipientType}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Reads organization details for a mailbox.
        /// </summary>
        public async Task<ExchangeOnlineMailboxOrganization> GetMailboxOrganizationAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            return await Task<ExchangeOnlineMailboxOrganization>.Factory.FromAsync(this.BeginInvoke("GetMailboxOrganization", new object[] {
                        credentials,
                        mailboxName}, null, null), new Func<IAsyncResult, ExchangeOnlineMailboxOrganization>((asyncResult) =>
                        {
                            return ((ExchangeOnlineMailboxOrganization)(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Takes an ExchangeOnlineMailboxOrganizationUpdate, a different type from the one
        /// GetMailboxOrganizationAsync returns.
        /// </summary>
        public async Task SetMailboxOrganizationAsync(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetMailboxOrganization", new object[] {
                        credentials,
                        mailboxName,
                        organization}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Reads usage figures for a single mailbox.
        /// </summary>
        public async Task<ExchangeOnlineMailboxUsage> GetMailboxUsageAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            return await Task<ExchangeOnlineMailboxUsage>.Factory.FromAsync(this.BeginInvoke("GetMailboxUsage", new object[] {
                        credentials,
                        mailboxName}, null, null), new Func<IAsyncResult, ExchangeOnlineMailboxUsage>((asyncResult) =>
                        {
                            return ((ExchangeOnlineMailboxUsage)(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Fetches usage for many mailboxes in one round trip; the name array is sent as a single
        /// argument and the reply array is returned unchanged.
        /// </summary>
        public async Task<ExchangeOnlineMailboxUsage[]> GetMailboxesUsageAsync(ExchangeOnlineCredentials credentials, string[] mailboxesNames)
        {
            return await Task<ExchangeOnlineMailboxUsage[]>.Factory.FromAsync(this.BeginInvoke("GetMailboxesUsage", new object[] {
                        credentials,
                        mailboxesNames}, null, null), new Func<IAsyncResult, ExchangeOnlineMailboxUsage[]>((asyncResult) =>
                        {
                            return ((ExchangeOnlineMailboxUsage[])(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Reads delegation settings for a mailbox.
        /// </summary>
        public async Task<ExchangeOnlineMailboxDelegation> GetMailboxDelegationAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            return await Task<ExchangeOnlineMailboxDelegation>.Factory.FromAsync(this.BeginInvoke("GetMailboxDelegation", new object[] {
                        credentials,
                        mailboxName}, null, null), new Func<IAsyncResult, ExchangeOnlineMailboxDelegation>((asyncResult) =>
                        {
                            return ((ExchangeOnlineMailboxDelegation)(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Takes an ExchangeOnlineMailboxDelegationUpdate, a type distinct from the one
        /// GetMailboxDelegationAsync returns.
        /// </summary>
        public async Task SetMailboxDelegationAsync(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetMailboxDelegation", new object[] {
                        credentials,
                        mailboxName,
                        delegation}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Needs only credentials: the argument array has one entry and the reply is returned as a
        /// table-item array.
        /// </summary>
        public async Task<ExchangeOnlineDistributionGroupTableItem[]> GetExchangeOnlineDistributionGroupsAsync(ExchangeOnlineCredentials credentials)
        {
            return await Task<ExchangeOnlineDistributionGroupTableItem[]>.Factory.FromAsync(this.BeginInvoke("GetExchangeOnlineDistributionGroups", new object[] {
                        credentials}, null, null), new Func<IAsyncResult, ExchangeOnlineDistributionGroupTableItem[]>((asyncResult) =>
                        {
                            return ((ExchangeOnlineDistributionGroupTableItem[])(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Reads the group memberships of a mailbox.
        /// </summary>
        public async Task<ExchangeOnlineMailboxMemberOf> GetMailboxMemberOfAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            return await Task<ExchangeOnlineMailboxMemberOf>.Factory.FromAsync(this.BeginInvoke("GetMailboxMemberOf", new object[] {
                        credentials,
                        mailboxName}, null, null), new Func<IAsyncResult, ExchangeOnlineMailboxMemberOf>((asyncResult) =>
                        {
                            return ((ExchangeOnlineMailboxMemberOf)(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Sends membership changes as an ExchangeOnlineMailboxMemberOfUpdate, separate from the
        /// type the getter returns.
        /// </summary>
        public async Task SetMailboxMemberOfAsync(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetMailboxMemberOf", new object[] {
                        credentials,
                        mailboxName,
                        memberOfList}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Reads the feature settings of a mailbox into an ExchangeOnlineMailoboxFeatures object.
        /// </summary>
        public async Task<ExchangeOnlineMailoboxFeatures> GetMailboxFeaturesAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            return await Task<ExchangeOnlineMailoboxFeatures>.Factory.FromAsync(this.BeginInvoke("GetMailboxFeatures", new object[] {
                        credentials,
                        mailboxName}, null, null), new Func<IAsyncResult, ExchangeOnlineMailoboxFeatures>((asyncResult) =>
                        {
                            return ((ExchangeOnlineMailoboxFeatures)(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Uses the same features type as the getter, so a read-modify-write round trip needs no
        /// conversion.
        /// </summary>
        public async Task SetMailboxFeaturesAsync(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailoboxFeatures features)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetMailboxFeatures", new object[] {
                        credentials,
                        mailboxName,
                        features}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Creates a distribution group from the supplied description; nothing comes back, so the
        /// caller learns only whether the call succeeded or threw.
        /// </summary>
        public async Task CreateDistributionGroupAsync(ExchangeOnlineCredentials credentials, DistributionGroups.ExchangeOnlineCreateDistributionGroup newDistributionGroup)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("CreateDistributionGroup", new object[] {
                        credentials,
                        newDistributionGroup}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Deletes the distribution group named by identity, sending just credentials and that
        /// identity.
        /// </summary>
        public async Task DeleteDistributionGroupAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("DeleteDistributionGroup", new object[] {
                        credentials,
                        identity}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Reads the general settings of the distribution group named by identity.
        /// </summary>
        public async Task<DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings> GetDistributionGroupGeneralSettingsAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            return await Task<DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings>.Factory.FromAsync(this.BeginInvoke("GetDistributionGroupGeneralSettings", new object[] {
                        credentials,
                        identity}, null, null), new Func<IAsyncResult, DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings>((asyncResult) =>
                        {
                            return ((DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings)(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Sends no separate identity argument; only credentials and the settings object go in the
        /// array.
        /// </summary>
        public async Task SetDistributionGroupGeneralSettingsAsync(ExchangeOnlineCredentials credentials, DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetDistributionGroupGeneralSettings", new object[] {
                        credentials,
                        newSettings}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Reads a full mailbox record for the given identity.
        /// </summary>
        public async Task<ExchangeOnlineMailbox> GetExchangeOnlineMailboxAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            return await Task<ExchangeOnlineMailbox>.Factory.FromAsync(this.BeginInvoke("GetExchangeOnlineMailbox", new object[] {
                        credentials,
                        identity}, null, null), new Func<IAsyncResult, ExchangeOnlineMailbox>((asyncResult) =>
                        {
                            return ((ExchangeOnlineMailbox)(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Reads the email addresses of a distribution group; the operation name string must match
        /// the remote operation exactly, spelling included.
        /// </summary>
        public async Task<ExchangeOnlineEmailAddress[]> GetDistributionGroupEmailAdressesAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            return await Task<ExchangeOnlineEmailAddress[]>.Factory.FromAsync(this.BeginInvoke("GetDistributionGroupEmailAdresses", new object[] {
                        credentials,
                        identity}, null, null), new Func<IAsyncResult, ExchangeOnlineEmailAddress[]>((asyncResult) =>
                        {
                            return ((ExchangeOnlineEmailAddress[])(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Replaces a distribution group's addresses by sending the full array along with
        /// credentials and identity.
        /// </summary>
        public async Task SetDistributionGroupEmailAdressesAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineEmailAddress[] addresses)
        {
            await Task.Factory.FromAsync(this.BeginInvoke("SetDistributionGroupEmailAdresses", new object[] {
                        credentials,
                        identity,
                        addresses}, null, null), new Action<IAsyncResult>((asyncResult) => { this.EndInvoke(asyncResult); }));
        }

        /// <summary>
        /// Checks whether one email address is available and returns the reply as a bool.
        /// </summary>
        public async Task<bool> CheckEmailAdressesAvailabilityAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineEmailAddress address)
        {
            return await Task<bool>.Factory.FromAsync(this.BeginInvoke("CheckEmailAdressesAvailability", new object[] {
                        credentials,
                        address}, null, null), new Func<IAsyncResult, bool>((asyncResult) =>
                        {
                            // Unboxing element 0 to bool throws if the element is null or not a
                            // bool, and that exception faults the returned task.
                            return ((bool)(this.EndInvoke(asyncResult)[0]));
                        }));
        }

        /// <summary>
        /// Reads a distribution group record for the given identity, following the same get pattern
        /// as the mailbox lookups above.
        /// </summary>
        public async Task<ExchangeOnlineDistributionGroup> GetExchangeOnlineDistributionGroupAsync(ExchangeOnlineCredentials credentials, string identity)
        {
            return await Task<ExchangeOnlineDistributionGroup>.Factory.FromAsync(this.BeginInvoke("GetExchangeOnlineDistributionGroup", new object[] {
                        credentials,
                        identity}, null, null), new Func<IAsyncResult, ExchangeOnlineDistributionGroup>((asyncResult) =>
                        {
                            return ((ExchangeOnlineDistributionGroup)(this.EndInvoke(asyncResult)[0]));
                        }));
        }
    }
}

#pragma warning restore 1591
