/*
 * Exposes retention, journaling, mail-flow, outbound-connector, mailbox-statistics and
 * mobile-device operations of a remote SOAP server as ordinary typed methods on the
 * MicrosoftOnlineServices proxy. Each method puts its arguments into an object array in
 * declaration order, with the credentials first, and passes it to the inherited Invoke along with
 * the operation name. Invoke serializes a document/literal wrapped request, sends it and
 * deserializes the reply. Methods that return a value cast the first slot of the returned array,
 * and void methods discard it. Every call also sends whatever the member named Settings holds at
 * call time as a SOAP header, and nothing else is kept between calls in this class.
 */
namespace TalleRex.Providers.MicrosoftOnline
{
    using TalleRex.Core.Web;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.ExchangeOnlineServices.Calendars;
    using TalleRex.Providers.ExchangeOnlineServices.Contacts;
    using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
    using TalleRex.Providers.ExchangeOnlineServices.Journaling;
    using TalleRex.Providers.ExchangeOnlineServices.Retentions;
    using System.CodeDom.Compiler;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;

    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract
    {
        /// <summary>
        /// SoapHeader tells the framework to read the member named Settings when the call is made
        /// and send it as a header. With literal use and wrapped parameters, the request body is
        /// one element named after the operation, and its children are the parameters under the
        /// request namespace. The same action and namespace pattern is repeated on every operation
        /// here, so a change to one attribute makes only that operation's messages differ from the
        /// rest.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetContactMailFlow", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SetContactMailFlow(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineContactMailFlow contactFlow)
        {
            // The string given to Invoke must equal this C# method's name, because Invoke finds
            // the method's SOAP metadata by that name. The array must list the arguments in
            // parameter order. A SOAP fault from the server is thrown from this call as a
            // SoapException. The returned array is ignored because the operation declares no
            // result.
            object[] state = this.Invoke("SetContactMailFlow", new object[] {
                        credentials,
                        identity,
                        contactFlow});
        }

        /// <summary>
        /// Read counterpart of SetMailboxMailFlow. Both methods use the same mail-flow type and
        /// take the mailbox by identity string.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailboxMailFlow", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] state = this.Invoke("GetMailboxMailFlow", new object[] {
                        credentials,
                        identity});
            // Invoke places the return value at index 0, followed by any out parameters, and this
            // operation has none. A null result passes through the cast as null. A deserialized
            // object of another type throws InvalidCastException.
            return ((ExchangeOnlineMailboxMailFlow)(state[0]));
        }

        /// <summary>
        /// Sends the whole mail-flow object for the mailbox named by identity, so every setting it
        /// carries is sent, not just the changed ones.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetMailboxMailFlow", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SetMailboxMailFlow(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineMailboxMailFlow mailFlow)
        {
            // Nothing comes back, so success shows only as Invoke returning without throwing.
            object[] state = this.Invoke("SetMailboxMailFlow", new object[] {
                        credentials,
                        identity,
                        mailFlow});
        }

        /// <summary>
        /// Lists retention policy tags for the tenant the credentials identify. No identity
        /// argument is needed, so the array holds the credentials alone.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetRetentionPolicyTags", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineRetentionPolicyTag[] GetRetentionPolicyTags(ExchangeOnlineCredentials credentials)
        {
            object[] state = this.Invoke("GetRetentionPolicyTags", new object[] {
                        credentials});
            // Callers should handle both null and an empty array, because the cast passes a null
            // result through unchanged.
            return ((ExchangeOnlineRetentionPolicyTag[])(state[0]));
        }

        /// <summary>
        /// Fetches one retention tag by identity string. The two-element argument array keeps the
        /// credentials first, like every operation in this file.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetRetentionPolicyTag", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] state = this.Invoke("GetRetentionPolicyTag", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineRetentionPolicyTag)(state[0]));
        }

        /// <summary>
        /// Unlike CreateRetentionPolicy and CreateJournalingRule, which return nothing, the tag
        /// create and update calls return a ResultObject. Callers should inspect it as well as
        /// catching exceptions.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/CreateRetentionPolicyTag", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ResultObject CreateRetentionPolicyTag(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicyTag tag)
        {
            object[] state = this.Invoke("CreateRetentionPolicyTag", new object[] {
                        credentials,
                        tag});
            // The ResultObject comes from index 0 of the reply. A null here means the response
            // held no result element.
            return ((ResultObject)(state[0]));
        }

        /// <summary>
        /// Only the tag object is sent, with no separate identity. Which tag gets updated is
        /// therefore decided by data inside the tag, so it must still match the existing tag.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/UpdateRetentionPolicyTag", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ResultObject UpdateRetentionPolicyTag(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicyTag tag)
        {
            object[] state = this.Invoke("UpdateRetentionPolicyTag", new object[] {
                        credentials,
                        tag});
            // The outcome of the update is reported in this ResultObject, in the same way as
            // CreateRetentionPolicyTag.
            return ((ResultObject)(state[0]));
        }

        /// <summary>
        /// Removes a tag by identity. The call is void, so a missing tag can only be reported
        /// through a thrown fault.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/RemoveRetentionPolicyTag", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void RemoveRetentionPolicyTag(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] state = this.Invoke("RemoveRetentionPolicyTag", new object[] {
                        credentials,
                        identity});
        }

        /// <summary>
        /// Lists retention policies, the counterpart of GetRetentionPolicyTags for whole policies.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetRetentionPolicies", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineRetentionPolicy[] GetRetentionPolicies(ExchangeOnlineCredentials credentials)
        {
            object[] state = this.Invoke("GetRetentionPolicies", new object[] {
                        credentials});
            // As with the tag list, a null array is passed through to the caller without change.
            return ((ExchangeOnlineRetentionPolicy[])(state[0]));
        }

        /// <summary>
        /// Fetches one retention policy by identity string.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetRetentionPolicy", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineRetentionPolicy GetRetentionPolicy(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] state = this.Invoke("GetRetentionPolicy", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineRetentionPolicy)(state[0]));
        }

        /// <summary>
        /// Creates a policy from the given object. No result is returned, so failures appear only
        /// as exceptions from Invoke.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/CreateRetentionPolicy", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void CreateRetentionPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicy policy)
        {
            object[] state = this.Invoke("CreateRetentionPolicy", new object[] {
                        credentials,
                        policy});
        }

        /// <summary>
        /// Like UpdateRetentionPolicyTag, this takes only the object. The policy to change is
        /// identified inside it, not by a separate argument.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/UpdateRetentionPolicy", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void UpdateRetentionPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicy policy)
        {
            object[] state = this.Invoke("UpdateRetentionPolicy", new object[] {
                        credentials,
                        policy});
        }

        /// <summary>
        /// Removes a policy by identity string. The array is credentials then identity.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/RemoveRetentionPolicy", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void RemoveRetentionPolicy(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] state = this.Invoke("RemoveRetentionPolicy", new object[] {
                        credentials,
                        identity});
        }

        /// <summary>
        /// Reads the tenant transport configuration. It is the only transport-config operation in
        /// this file.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetTransportConfig", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineTransportConfig GetTransportConfig(ExchangeOnlineCredentials credentials)
        {
            object[] state = this.Invoke("GetTransportConfig", new object[] {
                        credentials});
            // The cast expects a single config object at index 0, not an array.
            return ((ExchangeOnlineTransportConfig)(state[0]));
        }

        /// <summary>
        /// The alternate journaling address is set from an account object, not from the transport
        /// config type read above. Only credentials and the account are sent.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetAlternateJournalingAddress", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SetAlternateJournalingAddress(ExchangeOnlineCredentials credentials, ExchangeOnlineAccount account)
        {
            object[] state = this.Invoke("SetAlternateJournalingAddress", new object[] {
                        credentials,
                        account});
        }

        /// <summary>
        /// Lists journaling rules with only credentials in the request.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetJournalingRules", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineJournalingRule[] GetJournalingRules(ExchangeOnlineCredentials credentials)
        {
            object[] state = this.Invoke("GetJournalingRules", new object[] {
                        credentials});
            return ((ExchangeOnlineJournalingRule[])(state[0]));
        }

        /// <summary>
        /// Fetches one journaling rule by identity string.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetJournalingRule", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineJournalingRule GetJournalingRule(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] state = this.Invoke("GetJournalingRule", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineJournalingRule)(state[0]));
        }

        /// <summary>
        /// Creates a rule from the object alone. Unlike the retention tag creation, no ResultObject
        /// comes back.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/CreateJournalingRule", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void CreateJournalingRule(ExchangeOnlineCredentials credentials, ExchangeOnlineJournalingRule rule)
        {
            object[] state = this.Invoke("CreateJournalingRule", new object[] {
                        credentials,
                        rule});
        }

        /// <summary>
        /// Unlike the retention update methods, this operation takes the identity separately from
        /// the rule object. The array therefore has three entries, and swapping identity and rule
        /// would break deserialization on the server side.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/UpdateJournalingRule", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void UpdateJournalingRule(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineJournalingRule rule)
        {
            object[] state = this.Invoke("UpdateJournalingRule", new object[] {
                        credentials,
                        identity,
                        rule});
        }

        /// <summary>
        /// Removes a journaling rule by identity and returns nothing.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/RemoveJournalingRule", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void RemoveJournalingRule(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] state = this.Invoke("RemoveJournalingRule", new object[] {
                        credentials,
                        identity});
        }

        /// <summary>
        /// Fetches statistics for one mailbox by identity.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailboxStatistics", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMailboxStatistics GetMailboxStatistics(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] state = this.Invoke("GetMailboxStatistics", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineMailboxStatistics)(state[0]));
        }

        /// <summary>
        /// Sends the whole identities array as one parameter, so several mailboxes are covered in
        /// one round trip instead of one GetMailboxStatistics call each.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailboxesStatistics", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMailboxStatistics[] GetMailboxesStatistics(ExchangeOnlineCredentials credentials, string[] identities)
        {
            // The string array is wrapped as a single element of the object array. It is not
            // spread into separate arguments.
            object[] state = this.Invoke("GetMailboxesStatistics", new object[] {
                        credentials,
                        identities});
            // The reply is cast as one statistics array. Nothing here matches its entries back to
            // the requested identities.
            return ((ExchangeOnlineMailboxStatistics[])(state[0]));
        }
        
        /// <summary>
        /// Lists outbound connectors with only credentials in the request.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetOutboundConnectorList", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineOutboundConnector[] GetOutboundConnectorList(ExchangeOnlineCredentials credentials)
        {
            object[] state = this.Invoke("GetOutboundConnectorList", new object[] {
                        credentials});
            return ((ExchangeOnlineOutboundConnector[])(state[0]));
        }

        /// <summary>
        /// Fetches one outbound connector by identity string.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetOutboundConnector", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineOutboundConnector GetOutboundConnector(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] state = this.Invoke("GetOutboundConnector", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineOutboundConnector)(state[0]));
        }
        
        /// <summary>
        /// Sends the connector object with no separate identity. The target connector is therefore
        /// determined by the object's own contents.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetOutboundConnector", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SetOutboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineOutboundConnector connector)
        {
            object[] state = this.Invoke("SetOutboundConnector", new object[] {
                        credentials,
                        connector});
        }
        
        /// <summary>
        /// Removes an outbound connector by identity and returns nothing.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/RemoveOutboundConnector", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void RemoveOutboundConnector(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] state = this.Invoke("RemoveOutboundConnector", new object[] {
                        credentials,
                        identity});
        }

        /// <summary>
        /// Devices are looked up by account name. The single-device, wipe, cancel and remove calls
        /// below take a device id instead.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMobileDevices", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMobileDevice[] GetMobileDevices(ExchangeOnlineCredentials credentials, string accountName)
        {
            object[] state = this.Invoke("GetMobileDevices", new object[] {
                        credentials,
                        accountName});
            // The reply is cast as an array of devices, which may be null if the response carries
            // no element.
            return ((ExchangeOnlineMobileDevice[])(state[0]));
        }

        /// <summary>
        /// Takes a device id, not the account name used by GetMobileDevices.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMobileDevice", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMobileDevice GetMobileDevice(ExchangeOnlineCredentials credentials, string id)
        {
            object[] state = this.Invoke("GetMobileDevice", new object[] {
                        credentials,
                        id});
            return ((ExchangeOnlineMobileDevice)(state[0]));
        }

        /// <summary>
        /// Issues the wipe for the device id and returns nothing, so acceptance shows only as the
        /// absence of an exception.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/WipeDataFromDevice", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void WipeDataFromDevice(ExchangeOnlineCredentials credentials, string id)
        {
            object[] state = this.Invoke("WipeDataFromDevice", new object[] {
                        credentials,
                        id});
        }

        /// <summary>
        /// Takes the same device id form as WipeDataFromDevice. The argument array is credentials
        /// then id.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/CancelRemoteWipeRequest", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void CancelRemoteWipeRequest(ExchangeOnlineCredentials credentials, string id)
        {
            object[] state = this.Invoke("CancelRemoteWipeRequest", new object[] {
                        credentials,
                        id});
        }

        /// <summary>
        /// Removes the device by id and returns nothing, like the wipe and cancel calls.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/RemoveDevice", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void RemoveDevice(ExchangeOnlineCredentials credentials, string id)
        {
            object[] state = this.Invoke("RemoveDevice", new object[] {
                        credentials,
                        id});
        }

        /// <summary>
        /// Takes four arguments, including two strings next to each other. Swapping mailboxName and
        /// archiveDatabase would still compile but would send the wrong values.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailboxStorageUsageDetailed", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(ExchangeOnlineCredentials credentials, string mailboxName, string archiveDatabase, bool litigationHoldEnabled)
        {
            // The bool is boxed into the array. The order must stay credentials, mailboxName,
            // archiveDatabase, litigationHoldEnabled to match the parameter list.
            object[] state = this.Invoke("GetMailboxStorageUsageDetailed", new object[] {
                        credentials,
                        mailboxName,
                        archiveDatabase,
                        litigationHoldEnabled});
            // The detailed usage object is read from index 0 of the reply, as in every other
            // returning method here.
            return ((ExchangeOnlineMailboxStorageUsageDetailed)(state[0]));
        }
    }
}
