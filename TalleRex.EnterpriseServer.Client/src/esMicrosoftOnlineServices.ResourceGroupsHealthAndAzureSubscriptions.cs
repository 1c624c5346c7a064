/*
 * Client-side SOAP calls for one part of a service proxy class. Each public method packs its
 * arguments into an object array in declaration order and hands that array, with the operation
 * name, to the inherited Invoke. It then casts element zero of the returned array to its declared
 * type, or drops the result when it returns void. The methods keep no state of their own and need
 * no call order among themselves; any endpoint or credential settings come from the base proxy.
 * The operations cover group and domain sync, offer references and resource groups, quota flags,
 * health and license data, drive and mailbox lookups, partner details and subscriptions.
 */
namespace TalleRex.EnterpriseServer
{
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract {
        
        /// <summary>
        /// Document style with the literal, wrapped binding puts each parameter in a child element
        /// named after it, inside a wrapper named after the operation. Renaming a parameter
        /// therefore changes the message on the wire, even though the call compiles the same way.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UnSyncGroupWithO365", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject UnSyncGroupWithO365(int itemId, int accountId) {
            // The operation name passed here matches the method name and the last segment of the
            // SOAP action in each method. A mismatch after a rename would call a different or
            // unknown operation.
            object[] results = this.Invoke("UnSyncGroupWithO365", new object[] {
                        itemId,
                        accountId});
            // The return value sits at index zero of the response. The cast throws
            // InvalidCastException if the deserialized object has another type, and lets a null
            // result through unchanged.
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <summary>
        /// The parameter name admits null. A null array goes into the argument list unchanged,
        /// since nothing on this side checks it.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SyncDomainsWithAAD", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject SyncDomainsWithAAD(int itemId, string[] domainsForImportOrNull) {
            // itemId must stay ahead of the domain array, because the array order mirrors the
            // parameter order.
            object[] results = this.Invoke("SyncDomainsWithAAD", new object[] {
                        itemId,
                        domainsForImportOrNull});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Takes a single string key and returns an array of reference objects for it.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetOfferReferences", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.Office365OfferReference[] GetOfferReferences(string offerId) {
            object[] results = this.Invoke("GetOfferReferences", new object[] {
                        offerId});
            // Casting a null result to an array type yields null, so callers that loop over the
            // result must test for null first.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.Office365OfferReference[])(results[0]));
        }
        
        /// <summary>
        /// Sends the offer key first and the reference strings second. Both are strings, so
        /// swapping them would still compile.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddOfferReferences", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject AddOfferReferences(string offerId, string[] references) {
            object[] results = this.Invoke("AddOfferReferences", new object[] {
                        offerId,
                        references});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Void operation whose only input is the item id.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UnsetFullQuotaSubscriptions", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UnsetFullQuotaSubscriptions(int itemId) {
            // Whatever Invoke returns is discarded, so a caller learns of a failed call only
            // through an exception.
            this.Invoke("UnsetFullQuotaSubscriptions", new object[] {
                        itemId});
        }
        
        /// <summary>
        /// Same shape as the unset call above. Only the operation name and SOAP action differ.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetFullQuotaSubscriptions", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetFullQuotaSubscriptions(int itemId) {
            this.Invoke("SetFullQuotaSubscriptions", new object[] {
                        itemId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAllO365ResourceGroups", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[] GetAllO365ResourceGroups() {
            // The empty array matches an operation with no parameters, so the request wrapper
            // carries no child elements.
            object[] results = this.Invoke("GetAllO365ResourceGroups", new object[0]);
            // A null array here passes through as null, just like a non-empty one.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[])(results[0]));
        }

        /// <summary>
        /// Same result type as the parameterless call above, narrowed by one offer key.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetO365OfferResourceGroups", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[] GetO365OfferResourceGroups(string offerId) {
            object[] results = this.Invoke("GetO365OfferResourceGroups", new object[] {
                        offerId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[])(results[0]));
        }

        /// <summary>
        /// The groups array is serialized as XML from the public members of its element type.
        /// Changes to that type therefore change the request body.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SaveO365ResourceGroups", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveO365ResourceGroups(string offerId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[] groups) {
            // The offer key comes first and the group array second, matching the parameter list.
            this.Invoke("SaveO365ResourceGroups", new object[] {
                        offerId,
                        groups});
        }

        /// <summary>
        /// Returns a plain bool instead of a result object.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckMosOfferResourceGroup", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckMosOfferResourceGroup(string resourceGroup, string[] offerIds) {
            object[] results = this.Invoke("CheckMosOfferResourceGroup", new object[] {
                        resourceGroup,
                        offerIds});
            // Unboxing to bool throws NullReferenceException if element zero is null, and
            // InvalidCastException if it holds any type other than a boxed bool.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The return type is written without a namespace, so it resolves through the enclosing
        /// namespace or the usings.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetHealth", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public O365Health GetHealth(int itemId) {
            // The single item id is the only input.
            object[] results = this.Invoke("GetHealth", new object[] {
                        itemId});
            return ((O365Health)(results[0]));
        }
        
        /// <summary>
        /// The result type comes from an external assembly's namespace, so that assembly must be
        /// referenced for the cast to compile.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetIncidentMessages", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident GetIncidentMessages(int itemId, string incidentId) {
            // The order is itemId, then incidentId, matching the parameter list.
            object[] results = this.Invoke("GetIncidentMessages", new object[] {
                        itemId,
                        incidentId});
            return ((Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident)(results[0]));
        }
        
        /// <summary>
        /// Same single-id pattern as the health call above, with a different result type.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetO365LicenseStatistics", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public O365LicenseStatistics GetO365LicenseStatistics(int itemId) {
            object[] results = this.Invoke("GetO365LicenseStatistics", new object[] {
                        itemId});
            return ((O365LicenseStatistics)(results[0]));
        }
        
        /// <summary>
        /// Sends one item id and a list of principal names, and returns an array of drive entries.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetO365OneDrivesInfo", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[] GetO365OneDrivesInfo(int itemId, string[] usersPrincipalNames) {
            // A null or empty names array is passed through as is, without a check on this side.
            object[] results = this.Invoke("GetO365OneDrivesInfo", new object[] {
                        itemId,
                        usersPrincipalNames});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[])(results[0]));
        }

        /// <summary>
        /// The first parameter is named organizationItemId instead of itemId. Under the wrapped
        /// binding that name is the element name sent, so it must not be changed to match the other
        /// methods.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetOneDriveInfo", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.o365.OneDriveInfo GetOneDriveInfo(int organizationItemId, string userPrincipalName) {
            object[] results = this.Invoke("GetOneDriveInfo", new object[] {
                        organizationItemId,
                        userPrincipalName});
            // A null result comes back as null, so callers must check it before reading members.
            return ((TalleRex.EnterpriseServer.Base.o365.OneDriveInfo)(results[0]));
        }

        /// <summary>
        /// Keyed by a service id rather than an item id.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPartnerPasswordExpiryInfo", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo(int serviceId) {
            object[] results = this.Invoke("GetPartnerPasswordExpiryInfo", new object[] {
                        serviceId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo)(results[0]));
        }
        
        /// <summary>
        /// Takes no arguments and returns a bool.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/VerifyRefreshToken", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool VerifyRefreshToken() {
            object[] results = this.Invoke("VerifyRefreshToken", new object[0]);
            // The same unboxing rule as other bool results applies: a null or non-bool value
            // throws here rather than returning false.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Keyed by a package id. The result type comes from a separate provider namespace.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPartnerBillingProfile", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.PartnerBillingProfile GetPartnerBillingProfile(int packageId) {
            object[] results = this.Invoke("GetPartnerBillingProfile", new object[] {
                        packageId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.PartnerBillingProfile)(results[0]));
        }

        /// <summary>
        /// Asks a yes or no question about one principal name within an item.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/O365UserHasMailbox", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool O365UserHasMailbox(int itemId, string userPrincipalName) {
            // The int comes first and the string second, matching the parameter list.
            object[] results = this.Invoke("O365UserHasMailbox", new object[] {
                        itemId,
                        userPrincipalName});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Returns an array of subscription objects for one item. The result may be null, just as
        /// in the other array-returning calls.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExistingAzureSubscriptions", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.MosSubscription[] GetExistingAzureSubscriptions(int itemId) {
            object[] results = this.Invoke("GetExistingAzureSubscriptions", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.MosSubscription[])(results[0]));
        }
        
        /// <summary>
        /// Four arguments interleave two ints and two strings. Swapping itemId with userId, or
        /// azureOfferId with subscriptionId, would compile yet send the values under the wrong
        /// element names.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddOrAttachAzureSubscription", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject AddOrAttachAzureSubscription(int itemId, string azureOfferId, int userId, string subscriptionId) {
            // The array keeps the declared order of itemId, azureOfferId, userId and
            // subscriptionId.
            object[] results = this.Invoke("AddOrAttachAzureSubscription", new object[] {
                        itemId,
                        azureOfferId,
                        userId,
                        subscriptionId});
            // The reply is unwrapped through the same index-zero cast as the other result-object
            // calls.
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Takes only the item id and returns a result object, unlike the void quota calls, which
        /// return nothing.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SuspendAzureSubscription", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject SuspendAzureSubscription(int itemId) {
            object[] results = this.Invoke("SuspendAzureSubscription", new object[] {
                        itemId});
            // Element zero is cast to the result type. A null reply stays null, so callers must
            // check it before reading any status.
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
    }
}
