/*
 * Exposes Exchange Online mailbox and distribution-group operations as awaitable methods on the
 * esExchangeOnline proxy. Each method packs its parameters into an object array in declaration
 * order and hands that array, with an operation name string, to the inherited InvokeAsync. Methods
 * that return data take the first element of the array InvokeAsync yields and cast it to the
 * declared return type. Methods that only change state await the call and ignore its result. Every
 * method passes an int itemId as its first argument, and none of these methods reads or writes
 * fields, so they can be called in any order.
 */
namespace TalleRex.EnterpriseServer {
    using System.Xml.Serialization;
    using TalleRex.Core;
    using TalleRex.Core.Web;
    
    
        public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {
            
            /// <summary>
            /// Completes when the awaited InvokeAsync completes; any exception it raises surfaces
            /// to the caller through the await, since nothing here catches it.
            /// </summary>
            public async System.Threading.Tasks.Task SetMailboxMailFlowAsync(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow mailFlow) {
                // The array carries positions, not names, so the element order must stay itemId,
                // identity, mailFlow; reordering compiles but hands values to the wrong
                // parameters.
                await this.InvokeAsync("SetMailboxMailFlow", new object[] {
                            itemId,
                            identity,
                            mailFlow});
            }
            
            /// <summary>
            /// Returns the int carried in the first result element; the method does nothing else
            /// with the returned value.
            /// </summary>
            public async System.Threading.Tasks.Task<int> SetMailboxTypeAsync(int itemId, string identity, int accountTypeId) {
                object[] results = await this.InvokeAsync("SetMailboxType", new object[] {
                            itemId,
                            identity,
                            accountTypeId});
                // This is an unboxing cast: a boxed 3 yields 3, but a null element throws
                // NullReferenceException and a boxed value of another numeric type, such as a
                // long, throws InvalidCastException.
                return ((int)(results[0]));
            }
            
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganization> GetMailboxOrganizationAsync(int itemId, string mailboxName) {
                object[] results = await this.InvokeAsync("GetMailboxOrganization", new object[] {
                            itemId,
                            mailboxName});
                // A reference-type cast lets a null first element pass through as null, so callers
                // must handle a null organization; a non-null object of another type throws
                // InvalidCastException.
                return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganization)(results[0]));
            }
            
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsage> GetMailboxUsageAsync(int itemId, string mailboxName) {
                object[] results = await this.InvokeAsync("GetMailboxUsage", new object[] {
                            itemId,
                            mailboxName});
                // Same cast rule as the organization getter: a null first element comes back as a
                // null usage object.
                return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsage)(results[0]));
            }
            
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegation> GetMailboxDelegationAsync(int itemId, string mailboxName) {
                object[] results = await this.InvokeAsync("GetMailboxDelegation", new object[] {
                            itemId,
                            mailboxName});
                // Returns whatever delegation object is in the first result element, or null if
                // that element is null.
                return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegation)(results[0]));
            }
            
            /// <summary>
            /// Paging and filtering values are forwarded unchanged with no range checks here; for
            /// example startRow 20 and maximumRows 10 are sent as 20 and 10, and zero or negative
            /// values are sent as given.
            /// </summary>
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupsPaged> GetExchangeOnlineDistributionGroupsAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
                // Six positional arguments; filterColumn, filterValue and sortColumn are all
                // strings, so swapping any two of them compiles but sends a different query.
                object[] results = await this.InvokeAsync("GetExchangeOnlineDistributionGroups", new object[] {
                            itemId,
                            filterColumn,
                            filterValue,
                            sortColumn,
                            startRow,
                            maximumRows});
                // The paged result arrives as one object in the first element rather than as an
                // array, so any row list and counts travel inside that object.
                return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupsPaged)(results[0]));
            }
            
            /// <summary>
            /// Reads the groups the named mailbox belongs to; the returned object is the
            /// counterpart read of SaveMailboxMemberOfAsync below.
            /// </summary>
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOf> GetMailboxMemberOfAsync(int itemId, string mailboxName) {
                object[] results = await this.InvokeAsync("GetMailboxMemberOf", new object[] {
                            itemId,
                            mailboxName});
                return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOf)(results[0]));
            }
            
            /// <summary>
            /// No value is returned, so the caller learns of a failure only through an exception
            /// from InvokeAsync.
            /// </summary>
            public async System.Threading.Tasks.Task SaveExchangeOnlineMailboxGeneralDataAsync(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral generalInfo) {
                await this.InvokeAsync("SaveExchangeOnlineMailboxGeneralData", new object[] {
                            itemId,
                            mailboxName,
                            generalInfo});
            }
            
            /// <summary>
            /// Sends the custom attributes object as a single argument; the element order is
            /// itemId, mailboxName, attributes.
            /// </summary>
            public async System.Threading.Tasks.Task SaveExchangeOnlineMailboxCustomAttributesAsync(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailBoxCustomAttributes attributes) {
                await this.InvokeAsync("SaveExchangeOnlineMailboxCustomAttributes", new object[] {
                            itemId,
                            mailboxName,
                            attributes});
            }
            
            /// <summary>
            /// Forwards the contact object as the third positional argument after itemId and
            /// mailboxName.
            /// </summary>
            public async System.Threading.Tasks.Task SaveExchangeOnlineMailboxContactInformationAsync(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation contact) {
                await this.InvokeAsync("SaveExchangeOnlineMailboxContactInformation", new object[] {
                            itemId,
                            mailboxName,
                            contact});
            }
            
            /// <summary>
            /// The tip object is passed whole; this method builds no text and validates nothing.
            /// </summary>
            public async System.Threading.Tasks.Task SaveExchangeOnlineMailboxTipAsync(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips tip) {
                await this.InvokeAsync("SaveExchangeOnlineMailboxTip", new object[] {
                            itemId,
                            mailboxName,
                            tip});
            }
            
            /// <summary>
            /// The address array is sent as one element of the argument array, followed by
            /// accountId, so the call carries four elements, not one per address.
            /// </summary>
            public async System.Threading.Tasks.Task SaveMailBoxAddressesAsync(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses, int accountId) {
                await this.InvokeAsync("SaveMailBoxAddresses", new object[] {
                            itemId,
                            mailboxName,
                            addresses,
                            accountId});
            }
            
            /// <summary>
            /// Writes with an ExchangeOnlineMailboxOrganizationUpdate, a different type from the
            /// ExchangeOnlineMailboxOrganization that GetMailboxOrganizationAsync returns.
            /// </summary>
            public async System.Threading.Tasks.Task SaveMailboxOrganizationAsync(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganizationUpdate organization) {
                await this.InvokeAsync("SaveMailboxOrganization", new object[] {
                            itemId,
                            mailboxName,
                            organization});
            }
            
            /// <summary>
            /// Likewise takes an update type rather than the delegation object returned by
            /// GetMailboxDelegationAsync.
            /// </summary>
            public async System.Threading.Tasks.Task SaveMailboxDelegationAsync(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegationUpdate delegation) {
                await this.InvokeAsync("SaveMailboxDelegation", new object[] {
                            itemId,
                            mailboxName,
                            delegation});
            }
            
            /// <summary>
            /// enableForwarding and forwardToBoth are both bool and sit third and fifth, so passing
            /// them in swapped order compiles and silently changes the request.
            /// </summary>
            public async System.Threading.Tasks.Task SetForwardingAddressAsync(int itemId, string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth) {
                await this.InvokeAsync("SetForwardingAddress", new object[] {
                            itemId,
                            accountName,
                            enableForwarding,
                            forwardingAccountName,
                            forwardToBoth});
            }
            
            /// <summary>
            /// Takes the update type for memberships, not the object GetMailboxMemberOfAsync
            /// returns.
            /// </summary>
            public async System.Threading.Tasks.Task SaveMailboxMemberOfAsync(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOfUpdate memberOfList) {
                await this.InvokeAsync("SaveMailboxMemberOf", new object[] {
                            itemId,
                            mailboxName,
                            memberOfList});
            }
            
            /// <summary>
            /// The getter and SaveMailboxFeaturesAsync share the ExchangeOnlineMailoboxFeatures
            /// type, so an object read here can be changed and passed straight back to the save
            /// call.
            /// </summary>
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures> GetMailboxFeaturesAsync(int itemId, string mailboxName) {
                object[] results = await this.InvokeAsync("GetMailboxFeatures", new object[] {
                            itemId,
                            mailboxName});
                // A null first element yields a null features object rather than an exception.
                return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures)(results[0]));
            }
            
            /// <summary>
            /// Sends the features object as the third argument; nothing is returned.
            /// </summary>
            public async System.Threading.Tasks.Task SaveMailboxFeaturesAsync(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures features) {
                await this.InvokeAsync("SaveMailboxFeatures", new object[] {
                            itemId,
                            mailboxName,
                            features});
            }
            
            /// <summary>
            /// Returns a bool answer for one domain string scoped by itemId.
            /// </summary>
            public async System.Threading.Tasks.Task<bool> CheckIfDomainIsAcceptedAsync(int itemId, string domain) {
                object[] results = await this.InvokeAsync("CheckIfDomainIsAccepted", new object[] {
                            itemId,
                            domain});
                // Unboxing to bool: a null first element throws NullReferenceException instead of
                // reading as false.
                return ((bool)(results[0]));
            }
            
            /// <summary>
            /// Only two elements are sent, itemId and the group description; unlike the other group
            /// calls there is no separate identity string.
            /// </summary>
            public async System.Threading.Tasks.Task CreateDistributionGroupAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineCreateDistributionGroup newGroup) {
                await this.InvokeAsync("CreateDistributionGroup", new object[] {
                            itemId,
                            newGroup});
            }
            
            /// <summary>
            /// Takes ExchangeAccount items from the HostedSolution namespace, not an Exchange
            /// Online group type, and sends the whole array as one argument.
            /// </summary>
            public async System.Threading.Tasks.Task ImportDistributionGroupsFromExchangeAsync(int itemId, TalleRex.Providers.HostedSolution.ExchangeAccount[] groupsForImport) {
                await this.InvokeAsync("ImportDistributionGroupsFromExchange", new object[] {
                            itemId,
                            groupsForImport});
            }
            
            /// <summary>
            /// The group is named by the identifier string; no result is read back.
            /// </summary>
            public async System.Threading.Tasks.Task DeleteDistributionGroupAsync(int itemId, string identifier) {
                await this.InvokeAsync("DeleteDistributionGroup", new object[] {
                            itemId,
                            identifier});
            }
            
            /// <summary>
            /// Reads general settings by identity; the returned type is the same one
            /// SetDistributionGroupGeneralSettingsAsync accepts.
            /// </summary>
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings> GetDistributionGroupGeneralSettingsAsync(int itemId, string identity) {
                object[] results = await this.InvokeAsync("GetDistributionGroupGeneralSettings", new object[] {
                            itemId,
                            identity});
                return ((TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings)(results[0]));
            }
            
            /// <summary>
            /// Has no identity parameter, unlike its getter: the argument array holds only itemId
            /// and newSettings.
            /// </summary>
            public async System.Threading.Tasks.Task SetDistributionGroupGeneralSettingsAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings) {
                await this.InvokeAsync("SetDistributionGroupGeneralSettings", new object[] {
                            itemId,
                            newSettings});
            }
            
            /// <summary>
            /// The member is given as a primary email address string, and the group as groupName,
            /// third and second respectively.
            /// </summary>
            public async System.Threading.Tasks.Task AddDistributionGroupMemberAsync(int itemId, string groupName, string mailboxPrimaryEmailAddress) {
                await this.InvokeAsync("AddDistributionGroupMember", new object[] {
                            itemId,
                            groupName,
                            mailboxPrimaryEmailAddress});
            }
            
            /// <summary>
            /// Fetches a single mailbox by identity; a null first element comes back as null.
            /// </summary>
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox> GetExchangeOnlineMailboxAsync(int itemId, string identity) {
                object[] results = await this.InvokeAsync("GetExchangeOnlineMailbox", new object[] {
                            itemId,
                            identity});
                return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox)(results[0]));
            }
            
            /// <summary>
            /// The operation name string is spelled Adresses and is sent as written; changing the
            /// spelling changes the name InvokeAsync receives.
            /// </summary>
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[]> GetDistributionGroupEmailAdressesAsync(int itemId, string identity) {
                object[] results = await this.InvokeAsync("GetDistributionGroupEmailAdresses", new object[] {
                            itemId,
                            identity});
                // An array cast: a null element yields a null array, not an empty one.
                return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[])(results[0]));
            }
            
            /// <summary>
            /// Sends the whole address array as a single argument after itemId and identity.
            /// </summary>
            public async System.Threading.Tasks.Task SetDistributionGroupEmailAdressesAsync(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses) {
                await this.InvokeAsync("SetDistributionGroupEmailAdresses", new object[] {
                            itemId,
                            identity,
                            addresses});
            }
            
            /// <summary>
            /// Checks one address object despite the plural name, and sends it as the second
            /// argument.
            /// </summary>
            public async System.Threading.Tasks.Task<bool> CheckEmailAdressesAvailabilityAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress address) {
                object[] results = await this.InvokeAsync("CheckEmailAdressesAvailability", new object[] {
                            itemId,
                            address});
                // Same unboxing rule as the other bool results: null throws rather than reading as
                // false.
                return ((bool)(results[0]));
            }
            
            /// <summary>
            /// Returns one group object cast from the first result element, or null.
            /// </summary>
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup> GetDistributionGroupAsync(int itemId, string identity) {
                object[] results = await this.InvokeAsync("GetDistributionGroup", new object[] {
                            itemId,
                            identity});
                return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup)(results[0]));
            }
            
            /// <summary>
            /// Returns an array of groups; a null first element yields null, so callers should not
            /// assume an empty array.
            /// </summary>
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup[]> GetDistributionGroupMemberOfAsync(int itemId, string identity) {
                object[] results = await this.InvokeAsync("GetDistributionGroupMemberOf", new object[] {
                            itemId,
                            identity});
                return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup[])(results[0]));
            }
            
            /// <summary>
            /// Writes with ExchangeOnlineDistributionGroupMemberOfUpdate, a different type from the
            /// group array the getter above returns.
            /// </summary>
            public async System.Threading.Tasks.Task SetDistributionGroupMemberOfAsync(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupMemberOfUpdate update) {
                await this.InvokeAsync("SetDistributionGroupMemberOf", new object[] {
                            itemId,
                            identity,
                            update});
            }
            
            /// <summary>
            /// The permissions type read here is the same one SetDistributionGroupPermissionsAsync
            /// accepts.
            /// </summary>
            public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions> GetDistributionGroupPermissionsAsync(int itemId, string identity) {
                object[] results = await this.InvokeAsync("GetDistributionGroupPermissions", new object[] {
                            itemId,
                            identity});
                return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions)(results[0]));
            }
            
            /// <summary>
            /// The final operation follows the same shape as the other setters: three positional
            /// arguments and no result read back.
            /// </summary>
            public async System.Threading.Tasks.Task SetDistributionGroupPermissionsAsync(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions permissions) {
                await this.InvokeAsync("SetDistributionGroupPermissions", new object[] {
                            itemId,
                            identity,
                            permissions});
            }
        }
}
