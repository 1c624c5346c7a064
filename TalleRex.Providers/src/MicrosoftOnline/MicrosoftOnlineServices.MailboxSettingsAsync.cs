/*
 * Async client calls for remote mailbox-settings operations: reading and updating mail tips,
 * mailbox type, forwarding, e-mail addresses, organization, usage and delegation. Each method
 * packs its arguments into an object array and passes it, with the operation name, to the
 * inherited InvokeTaskAsync, then awaits the call. The getters cast the first element of the
 * returned array to their declared type, and the setters ignore the returned array. The SOAP RPC
 * attributes link each method to its action and its request and response namespaces.
 */
namespace TalleRex.Providers.MicrosoftOnline {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.Providers.ExchangeOnlineServices;
    
    
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/GetMailBoxMailTip", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        [return: System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public async System.Threading.Tasks.Task<ExchangeOnlineMailboxMailTips> GetMailBoxMailTipAsync(ExchangeOnlineCredentials credentials, string mailboxName) {
            // The operation name must match the name in the SoapRpcMethod action above, and the
            // array must list the arguments in the same order as the method's parameters, here
            // credentials first and then the mailbox name.
            object[] results = await this.InvokeTaskAsync("GetMailBoxMailTip", new object[] {
                        credentials,
                        mailboxName});
            // Because the return element is marked IsNullable, a nil response comes back as null
            // and this reference cast passes it through rather than throwing. A value of any other
            // type would throw InvalidCastException here.
            return ((ExchangeOnlineMailboxMailTips)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/SetMailBoxMailTip", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task SetMailBoxMailTipAsync(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMailTips mailtip) {
            // The setters await only for completion and failure; any values the call returns are
            // dropped. The mail-tip object goes in third, matching its parameter position.
            await this.InvokeTaskAsync("SetMailBoxMailTip", new object[] {
                        credentials,
                        mailboxName,
                        mailtip});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/SetMailboxType", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task SetMailboxTypeAsync(string identity, string accountType, ExchangeOnlineCredentials credentials) {
            // Unlike most methods in this class, this one passes credentials last. That follows
            // its parameter list, so reordering the parameters means reordering this array to
            // match.
            await this.InvokeTaskAsync("SetMailboxType", new object[] {
                        identity,
                        accountType,
                        credentials});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/SetForwardingAddress", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task SetForwardingAddressAsync(string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth, ExchangeOnlineCredentials credentials) {
            // The two booleans are passed as separate array slots in parameter order:
            // enableForwarding second and forwardToBoth fourth. Swapping them would send each
            // flag's value as the other without any compile error, since both are plain bool.
            await this.InvokeTaskAsync("SetForwardingAddress", new object[] {
                        accountName,
                        enableForwarding,
                        forwardingAccountName,
                        forwardToBoth,
                        credentials});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/GetMailboxEmailAddress", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        [return: System.Xml.Serialization.SoapElementAttribute("ExchangeOnlineEmailAddress", IsNullable=true)]
        public async System.Threading.Tasks.Task<ExchangeOnlineEmailAddress[]> GetMailboxEmailAddressAsync(ExchangeOnlineCredentials credentials, string identity) {
            // The identity is passed as given; nothing in this method checks it for null or empty
            // before the call.
            object[] results = await this.InvokeTaskAsync("GetMailboxEmailAddress", new object[] {
                        credentials,
                        identity});
            // The response is an array of addresses under the element name
            // ExchangeOnlineEmailAddress. With IsNullable, a nil result yields a null array rather
            // than an empty one, so callers should check for null before iterating.
            return ((ExchangeOnlineEmailAddress[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/SetMailBoxAddresses", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task SetMailBoxAddressesAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineEmailAddress[] addresses) {
            // The whole address array goes in as one argument slot, so a three-address array still
            // gives a three-element argument array: credentials, identity and the addresses.
            await this.InvokeTaskAsync("SetMailBoxAddresses", new object[] {
                        credentials,
                        identity,
                        addresses});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/AddMailBoxAddress", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task AddMailBoxAddressAsync(ExchangeOnlineCredentials credentials, string identity, string address, ExchangeOnlineRecipientType recipientType) {
            // The recipient type is passed as an enum value next to the single address string.
            // Unlike SetMailBoxAddresses, this sends one address rather than a full list.
            await this.InvokeTaskAsync("AddMailBoxAddress", new object[] {
                        credentials,
                        identity,
                        address,
                        recipientType});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/GetMailboxOrganization", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        [return: System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public async System.Threading.Tasks.Task<ExchangeOnlineMailboxOrganization> GetMailboxOrganizationAsync(ExchangeOnlineCredentials credentials, string mailboxName) {
            // This read pairs with SetMailboxOrganizationAsync below, which sends a separate
            // update type rather than the object returned here.
            object[] results = await this.InvokeTaskAsync("GetMailboxOrganization", new object[] {
                        credentials,
                        mailboxName});
            // A null here means the response element was nil, following the IsNullable return
            // attribute.
            return ((ExchangeOnlineMailboxOrganization)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/SetMailboxOrganization", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task SetMailboxOrganizationAsync(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization) {
            // The update argument is ExchangeOnlineMailboxOrganizationUpdate, not the
            // ExchangeOnlineMailboxOrganization type that the getter returns.
            await this.InvokeTaskAsync("SetMailboxOrganization", new object[] {
                        credentials,
                        mailboxName,
                        organization});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/GetMailboxUsage", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        [return: System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public async System.Threading.Tasks.Task<ExchangeOnlineMailboxUsage> GetMailboxUsageAsync(ExchangeOnlineCredentials credentials, string mailboxName) {
            // This is the single-mailbox form; GetMailboxesUsageAsync below takes an array of
            // names in one call.
            object[] results = await this.InvokeTaskAsync("GetMailboxUsage", new object[] {
                        credentials,
                        mailboxName});
            // The cast returns the usage object, or null when the response is nil.
            return ((ExchangeOnlineMailboxUsage)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/GetMailboxesUsage", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        [return: System.Xml.Serialization.SoapElementAttribute("ExchangeOnlineMailboxUsage", IsNullable=true)]
        public async System.Threading.Tasks.Task<ExchangeOnlineMailboxUsage[]> GetMailboxesUsageAsync(ExchangeOnlineCredentials credentials, string[] mailboxesNames) {
            // The names array fills one slot. For three names the argument array is still two
            // elements long: the credentials and the string array.
            object[] results = await this.InvokeTaskAsync("GetMailboxesUsage", new object[] {
                        credentials,
                        mailboxesNames});
            // The element name in the return attribute matches the item type, and the result is
            // cast as a whole array. Nothing here relates its length or order to the names that
            // were sent.
            return ((ExchangeOnlineMailboxUsage[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/MicrosoftOnlineServices/GetMailboxDelegation", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        [return: System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public async System.Threading.Tasks.Task<ExchangeOnlineMailboxDelegation> GetMailboxDelegationAsync(ExchangeOnlineCredentials credentials, string mailboxName) {
            // This follows the same two-argument pattern as the other single-mailbox reads:
            // credentials, then the mailbox name.
            object[] results = await this.InvokeTaskAsync("GetMailboxDelegation", new object[] {
                        credentials,
                        mailboxName});
            // A nil delegation response comes back as null, so callers must handle null before
            // reading its members.
            return ((ExchangeOnlineMailboxDelegation)(results[0]));
        }
    }
}
