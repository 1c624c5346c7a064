/*
 * Client-side SOAP proxy methods that forward Exchange Online dynamic distribution group, mail
 * contact, mailbox permission, device and AIP labelling requests to a remote web service and
 * return its typed replies. Each method packs its arguments into an object array in parameter
 * order and passes that array, with the method's own name, to the inherited Invoke. It then casts
 * the first element of the reply to its return type, or drops the reply when it returns nothing.
 * Every call also sends the proxy's Settings member as a SOAP header, so that shared value travels
 * with each request made here. Within each Get and Update pair, the read result and the update
 * argument use the same data type.
 */
namespace TalleRex.Providers.MicrosoftOnline
{
    using System;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.ExchangeOnlineServices.Contacts;

    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        /// <summary>
        /// SoapHeader points at the member named Settings, and whatever it holds at call time goes
        /// into the request header. The Wrapped, Literal document style places credentials and
        /// identity as child elements inside one element named after the operation, in the given
        /// request namespace. The method returns whatever group array the service sends back for
        /// that identity.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetExchangeOnlineDynamicDistributionGroups", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineDynamicDistributionGroup[] GetExchangeOnlineDynamicDistributionGroups(ExchangeOnlineCredentials credentials, string identity) {
            // The name string matches this method's name and the last segment of its SOAP action,
            // so rename all three together. The array order sets the order of the wrapped request
            // elements.
            object[] results = this.Invoke("GetExchangeOnlineDynamicDistributionGroups", new object[] {
                        credentials,
                        identity});
            // results[0] holds the deserialized return value. A reference-type cast lets a null
            // reply come back as null instead of throwing.
            return ((ExchangeOnlineDynamicDistributionGroup[])(results[0]));
        }
        
        /// <summary>
        /// Sends a whole group object and returns the service's string reply. The proxy gives no
        /// meaning to that text; it only passes it back.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/CreateExchangeOnlineDynamicDistributionGroup", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group) {
            // Credentials go first and the group second, the same order as the method parameters.
            object[] results = this.Invoke("CreateExchangeOnlineDynamicDistributionGroup", new object[] {
                        credentials,
                        group});
            // A null string reply passes through this cast unchanged.
            return ((string)(results[0]));
        }

        /// <summary>
        /// Sends the full group object back to the service and reports the service's boolean
        /// answer.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/UpdateExchangeOnlineDynamicDistributionGroup", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group) {
            object[] results = this.Invoke("UpdateExchangeOnlineDynamicDistributionGroup", new object[] {
                        credentials,
                        group});
            // Unboxing to bool means a null return element would throw NullReferenceException here
            // rather than yield false.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Removal takes only the identity string, while create and update send a whole group
        /// object.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/RemoveExchangeOnlineDynamicDistributionGroup", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RemoveExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, string identity) {
            // The identity travels as a plain string element; the proxy itself does no checking of
            // it.
            object[] results = this.Invoke("RemoveExchangeOnlineDynamicDistributionGroup", new object[] {
                        credentials,
                        identity});
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Reads the mail tip settings for one group by identity.
        /// UpdateDynamicDistributionGroupMailTip accepts the same type, so a value read here can be
        /// changed and sent back.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetDynamicDistributionGroupMailTip", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("GetDynamicDistributionGroupMailTip", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineDynamicDistributionGroupMailTip)(results[0]));
        }

        /// <summary>
        /// The parameter is named group but holds the mail tip object. It is serialized under that
        /// name inside the wrapped request.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/UpdateDynamicDistributionGroupMailTip", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateDynamicDistributionGroupMailTip(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMailTip group) {
            object[] results = this.Invoke("UpdateDynamicDistributionGroupMailTip", new object[] {
                        credentials,
                        group});
            // As with the other updates, the bool is unboxed directly from the first reply
            // element.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Reads the delivery management settings for one group by identity. The result type is the
        /// one UpdateDynamicDistributionGroupDeliveryManagement sends.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetDynamicDistributionGroupDeliveryManagement", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("GetDynamicDistributionGroupDeliveryManagement", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineDynamicDistributionGroupDeliveryManagement)(results[0]));
        }
        
        /// <summary>
        /// Writes delivery management settings. The identity is not passed separately, so it is
        /// whatever the sent object carries.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/UpdateDynamicDistributionGroupDeliveryManagement", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateDynamicDistributionGroupDeliveryManagement(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group) {
            object[] results = this.Invoke("UpdateDynamicDistributionGroupDeliveryManagement", new object[] {
                        credentials,
                        group});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Reads the delegation settings for one group. The returned object has the same type as
        /// the argument of UpdateDynamicDistributionGroupDelegation.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetDynamicDistributionGroupDelegation", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("GetDynamicDistributionGroupDelegation", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineDynamicDistributionGroupDelegation)(results[0]));
        }

        /// <summary>
        /// Sends a delegation object under the parameter name group and returns the service's
        /// success flag.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/UpdateDynamicDistributionGroupDelegation", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateDynamicDistributionGroupDelegation(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDelegation group) {
            object[] results = this.Invoke("UpdateDynamicDistributionGroupDelegation", new object[] {
                        credentials,
                        group});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Reads the message approval settings for one group by identity.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetDynamicDistributionGroupMessageApproval", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("GetDynamicDistributionGroupMessageApproval", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineDynamicDistributionGroupMessageApproval)(results[0]));
        }
        
        /// <summary>
        /// Writes message approval settings. This follows the same credentials-then-object order as
        /// every other update in this class.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/UpdateDynamicDistributionGroupMessageApproval", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateDynamicDistributionGroupMessageApproval(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMessageApproval group) {
            object[] results = this.Invoke("UpdateDynamicDistributionGroupMessageApproval", new object[] {
                        credentials,
                        group});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Reads email options for one group. Together with the update below, this completes the
        /// five settings areas that have Get and Update pairs here.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetDynamicDistributionGroupEmailOptions", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("GetDynamicDistributionGroupEmailOptions", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineDynamicDistributionGroupEmailOptions)(results[0]));
        }

        /// <summary>
        /// Sends the email options object and unboxes the bool reply.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/UpdateDynamicDistributionGroupEmailOptions", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateDynamicDistributionGroupEmailOptions(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupEmailOptions group) {
            object[] results = this.Invoke("UpdateDynamicDistributionGroupEmailOptions", new object[] {
                        credentials,
                        group});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Unlike the Exchange calls, this one takes an OrganizationO365Settings value instead of
        /// ExchangeOnlineCredentials. That value is its only argument.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetAllDevices", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AadDevice[] GetAllDevices(OrganizationO365Settings o365Setting) {
            // The argument array has a single element, so the wrapped request carries just that
            // settings element.
            object[] results = this.Invoke("GetAllDevices", new object[] {
                        o365Setting});
            return ((AadDevice[])(results[0]));
        }
        
        /// <summary>
        /// Both identities are plain strings, so swapping them compiles but sends each value under
        /// the other's element name. accessForIdentity goes first and accessByIdentity second.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/AddMailboxPermissionFullAccess", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AddMailboxPermissionFullAccess(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity) {
            object[] results = this.Invoke("AddMailboxPermissionFullAccess", new object[] {
                        credentials,
                        accessForIdentity,
                        accessByIdentity});
            // The reply is unboxed to bool, so the service must return a value element.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Has the same signature and argument order as AddMailboxPermissionFullAccess. A caller
        /// can query with the same pair of identities before adding.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/IsMailboxPermissionFullAccessExist", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsMailboxPermissionFullAccessExist(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity) {
            // The same three values in the same order as the add call, so each identity lands in
            // the same element for both operations.
            object[] results = this.Invoke("IsMailboxPermissionFullAccessExist", new object[] {
                        credentials,
                        accessForIdentity,
                        accessByIdentity});
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Fetches the usage-and-limit object for one mailbox named by mailboxName. The name is
        /// sent as is.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetExchangeOnlineMailboxUsageAndLimitOnly", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMailboxUsageLimitOnly GetExchangeOnlineMailboxUsageAndLimitOnly(ExchangeOnlineCredentials credentials, string mailboxName) {
            object[] results = this.Invoke("GetExchangeOnlineMailboxUsageAndLimitOnly", new object[] {
                        credentials,
                        mailboxName});
            // A null reply becomes a null object, because this is a reference cast.
            return ((ExchangeOnlineMailboxUsageLimitOnly)(results[0]));
        }
        
        /// <summary>
        /// This call takes no credentials argument; only the Settings header goes with it. The
        /// return attribute makes the reply bytes travel as base64Binary text. Both the input
        /// document and the result are held whole in memory as byte arrays.
        /// </summary>
        [SoapHeader("Settings")]
        [return: XmlElement(DataType="base64Binary")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/AddAipLabelAndProtectDocument", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public byte[] AddAipLabelAndProtectDocument(byte[] document, System.Guid labelId, CustomPermissions customPermissions, string fileExtension) {
            // The Guid is boxed into the array. All four values are sent in parameter order:
            // document, label id, custom permissions, then file extension.
            object[] results = this.Invoke("AddAipLabelAndProtectDocument", new object[] {
                        document,
                        labelId,
                        customPermissions,
                        fileExtension});
            // The returned bytes are a separate array from the document argument, as produced by
            // deserializing the reply.
            return ((byte[])(results[0]));
        }
        
        /// <summary>
        /// Takes no parameters at all, so the request relies only on the Settings header for
        /// context.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetAipLabels", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Label[] GetAipLabels() {
            // An empty argument array still produces the wrapper element named after the
            // operation, just with no children.
            object[] results = this.Invoke("GetAipLabels", new object[0]);
            return ((Label[])(results[0]));
        }

        /// <summary>
        /// Lists the templates available for the given credentials. The credentials are the only
        /// request element.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetRMSTemplate", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineRMSTemplate[] GetRMSTemplate(ExchangeOnlineCredentials credentials) {
            object[] results = this.Invoke("GetRMSTemplate", new object[] {
                        credentials});
            return ((ExchangeOnlineRMSTemplate[])(results[0]));
        }
        
        /// <summary>
        /// Returns the configuration array for the credentials' tenant context, in whatever order
        /// the service sends it.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetOMEConfiguration", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineOMEConfiguration[] GetOMEConfiguration(ExchangeOnlineCredentials credentials) {
            object[] results = this.Invoke("GetOMEConfiguration", new object[] {
                        credentials});
            return ((ExchangeOnlineOMEConfiguration[])(results[0]));
        }

        /// <summary>
        /// Follows the same single-argument list pattern as GetRMSTemplate and GetOMEConfiguration,
        /// differing only in element type.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetDataClassification", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineDataClassification[] GetDataClassification(ExchangeOnlineCredentials credentials) {
            object[] results = this.Invoke("GetDataClassification", new object[] {
                        credentials});
            return ((ExchangeOnlineDataClassification[])(results[0]));
        }
        
        /// <summary>
        /// Asks the service whether a contact with this email exists. The bool is unboxed from the
        /// first reply element.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/ContactExistWithEmail", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ContactExistWithEmail(ExchangeOnlineCredentials credentials, string email) {
            object[] results = this.Invoke("ContactExistWithEmail", new object[] {
                        credentials,
                        email});
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The long filter is passed through untouched; the proxy neither checks nor interprets its
        /// value.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailContacts", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineContactsTableItem[] GetMailContacts(ExchangeOnlineCredentials credentials, long filter) {
            // The filter is boxed into the array after credentials, so it becomes the second
            // wrapped element.
            object[] results = this.Invoke("GetMailContacts", new object[] {
                        credentials,
                        filter});
            return ((ExchangeOnlineContactsTableItem[])(results[0]));
        }
        
        /// <summary>
        /// Returns nothing, so the only way a failure can reach the caller is as an exception
        /// thrown by Invoke.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/RemoveContact", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveContact(ExchangeOnlineCredentials credentials, string identity) {
            // The reply array is ignored because there is no return value to extract.
            this.Invoke("RemoveContact", new object[] {
                        credentials,
                        identity});
        }
        
        /// <summary>
        /// Unlike CreateExchangeOnlineDynamicDistributionGroup, this create call hands back no
        /// identifier. It uses its own ExchangeOnlineCreateContact type rather than
        /// ExchangeOnlineContact.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/CreateContact", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateContact(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateContact newContact) {
            // Credentials and the new contact object are sent in that order; any reply content is
            // discarded.
            this.Invoke("CreateContact", new object[] {
                        credentials,
                        newContact});
        }

        /// <summary>
        /// Reads one contact by identity. Its type is the one SetContact accepts, so a read object
        /// can be edited and written back.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetContact", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineContact GetContact(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("GetContact", new object[] {
                        credentials,
                        identity});
            // A null reply passes through as a null contact.
            return ((ExchangeOnlineContact)(results[0]));
        }
        
        /// <summary>
        /// Identity is sent separately from the contact object, so the target is named by the
        /// string rather than by whatever the object holds.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetContact", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetContact(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineContact contact) {
            // Three values in order: credentials, identity, then contact. The identity string
            // therefore always comes before the object in the wrapped request.
            this.Invoke("SetContact", new object[] {
                        credentials,
                        identity,
                        contact});
        }
        
        /// <summary>
        /// Reads the mail flow object for one contact by identity. In this class no matching setter
        /// for it exists.
        /// </summary>
        [SoapHeader("Settings")]
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetContactMailFlow", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineContactMailFlow GetContactMailFlow(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("GetContactMailFlow", new object[] {
                        credentials,
                        identity});
            // A reference cast of the first reply element, so a null reply returns null.
            return ((ExchangeOnlineContactMailFlow)(results[0]));
        }
    }
}
