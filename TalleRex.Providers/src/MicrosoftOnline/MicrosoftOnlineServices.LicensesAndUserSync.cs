/*
 * Sends Office 365 user, license, subscription and domain calls to a remote SOAP service and hands
 * back the typed replies. Each method puts its arguments into an object array in the order they
 * are declared and passes that array to the inherited Invoke together with its own method name. It
 * then casts the first element of the returned array to the declared result type, or ignores the
 * array when the method returns void. The methods keep no state between calls. The only thing they
 * share is the member named Settings in each SoapHeader attribute, and whatever that member holds
 * at call time is sent as a header. No call depends on another having run first, and each one is a
 * separate request.
 */
namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy,
        IMicrosoftOnlineServicesContract
    {
        /// <summary>
        /// The SoapHeader attribute makes the proxy read the Settings member when the call is made
        /// and send it as a SOAP header. The action string, the request and response namespaces,
        /// literal use and wrapped style together fix the XML shape the service must accept, so
        /// changing any of them on one method breaks that method's match with the server.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/SetO365UserPasswordNeverExpireUsingObjectId",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject SetO365UserPasswordNeverExpireUsingObjectId(
            string userPrincipalName, string azureObjectId,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool value)
        {
            // Wrapped parameters are serialized by position against this method's signature, so
            // the array must list the arguments in declared order. Swapping userPrincipalName and
            // azureObjectId here would still compile, but each value would be sent under the other
            // parameter's element name.
            object[] results = this.Invoke("SetO365UserPasswordNeverExpireUsingObjectId", new object[] {
                userPrincipalName,
                azureObjectId,
                o365Settings,
                value});
            // The first element of the returned array is the deserialized return value. If the
            // server sent back some other type, this cast would throw InvalidCastException.
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        /// <summary>
        /// The whole OrganizationUser object is sent, not only its name, so every serializable
        /// field of user goes over the wire. Only results[0] is read back, so the caller's user
        /// object is left as it was, even after the principal name changes remotely.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/SetO365UserPrincipalName",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject SetO365UserPrincipalName(
            TalleRex.Providers.HostedSolution.OrganizationUser user, string newUserPrincipalName,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings)
        {
            object[] results = this.Invoke("SetO365UserPrincipalName", new object[] {
                user,
                newUserPrincipalName,
                o365Settings});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        /// <summary>
        /// All of o365DbUsers travels in a single request, so the request grows with the array's
        /// length. deleteUnmatchedUsers is forwarded exactly as given, with no check on this side.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/SynchronizeO365Users",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.HostedSolution.SynchronizeO365UsersResult SynchronizeO365Users(
            TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings,
            TalleRex.Providers.HostedSolution.OrganizationUser[] o365DbUsers, bool deleteUnmatchedUsers)
        {
            // A null o365DbUsers is placed into the array as a null element. The proxy adds no
            // guard against that before sending.
            object[] results = this.Invoke("SynchronizeO365Users", new object[] {
                orgSettings,
                o365DbUsers,
                deleteUnmatchedUsers});
            return ((TalleRex.Providers.HostedSolution.SynchronizeO365UsersResult)(results[0]));
        }

        /// <summary>
        /// With no arguments, the request body is an empty wrapper element. The only per-call input
        /// the server receives is the Settings header.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/VerifyServiceSettings", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ResultObjects.IntResult VerifyServiceSettings()
        {
            // The empty array matches the empty parameter list. Adding an element without adding a
            // matching parameter would put the array out of step with the signature that the
            // wrapped style is built from.
            object[] results = this.Invoke("VerifyServiceSettings", new object[0]);
            return ((TalleRex.Providers.ResultObjects.IntResult)(results[0]));
        }

        /// <summary>
        /// The bool result is unboxed from results[0].
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/VerifyRefreshToken", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool VerifyRefreshToken()
        {
            object[] results = this.Invoke("VerifyRefreshToken", new object[0]);
            // Unboxing a null element to bool throws NullReferenceException rather than yielding
            // false. A reply without a value therefore reaches the caller as an exception.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Here the SoapHeader attribute follows the method attribute instead of coming first.
        /// Attribute order has no effect, so this method sends the same header as the others.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/GetO365AllTenantDomains",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo[] GetO365AllTenantDomains(
            TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings)
        {
            // orgSettings is the only body argument. The array must still be wrapped in an object
            // array, even though it has a single element.
            object[] results = this.Invoke("GetO365AllTenantDomains", new object[] {
                orgSettings});
            // The cast applies to the whole array, so an empty array or a null result passes
            // through unchanged. Callers must handle both.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo[])(results[0]));
        }

        /// <summary>
        /// Like VerifyServiceSettings, this sends an empty body. The reply is a single result
        /// object, not an array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/GetResellerContracts", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ContractsResult GetResellerContracts()
        {
            object[] results = this.Invoke("GetResellerContracts", new object[0]);
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ContractsResult)(results[0]));
        }

        /// <summary>
        /// offer and parentOffers are sent as separate elements in that order. parentOffers is
        /// forwarded as is, whether it is empty, null or long.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/GetMosSubscriptions", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.MosSubscription[] GetMosSubscriptions(
            TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] parentOffers)
        {
            // Keep offer before parentOffers here. Both are O365Offer-based, so a swap would
            // serialize without any type error.
            object[] results = this.Invoke("GetMosSubscriptions", new object[] {
                orgSettings,
                offer,
                parentOffers});
            return ((TalleRex.Providers.MicrosoftOnlineServices.MosSubscription[])(results[0]));
        }

        /// <summary>
        /// The method returns void, so nothing from the reply reaches the caller. A failure shows
        /// up only as an exception raised out of Invoke.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/CreatMosOrder", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void CreatMosOrder(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer, int quantity,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] parentOffers)
        {
            // The array returned by Invoke is discarded. quantity is forwarded without a range
            // check, so zero or negative values reach the server unchanged.
            this.Invoke("CreatMosOrder", new object[] {
                orgSettings,
                offer,
                quantity,
                parentOffers});
        }

        /// <summary>
        /// The argument order here is user, then orgSettings, then offer. This differs from the
        /// name-and-id methods further down, where the settings come after the identifiers.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/AssignLicenseToUser",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public System.Guid AssignLicenseToUser(TalleRex.Providers.HostedSolution.OrganizationUser user,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            // The OrganizationUser instance is serialized in full, in the same way as in
            // SetO365UserPrincipalName.
            object[] results = this.Invoke("AssignLicenseToUser", new object[] {
                user,
                orgSettings,
                offer});
            // The Guid is unboxed from results[0], and a null element would throw
            // NullReferenceException. Compare UpdateOfferLicenseQuantity, whose nullable return
            // allows a missing value.
            return ((System.Guid)(results[0]));
        }

        /// <summary>
        /// This is the batch form of AssignLicenseToUser, and its settings parameter is named
        /// settings rather than orgSettings. Because all users go out in one Invoke, an exception
        /// from the call leaves the caller with no per-user outcome. Only a completed call returns
        /// a BulkAssignResult.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/AssignLicenseToUsers", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.BulkAssignResult AssignLicenseToUsers(
            TalleRex.Providers.HostedSolution.OrganizationUser[] users,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings settings,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            // users comes first here, whereas the single-user form sends user first as well. Both
            // keep offer last.
            object[] results = this.Invoke("AssignLicenseToUsers", new object[] {
                users,
                settings,
                offer});
            return ((TalleRex.Providers.MicrosoftOnlineServices.BulkAssignResult)(results[0]));
        }

        /// <summary>
        /// The users array is sent and a new OrganizationUser array is built from the reply. The
        /// returned elements are freshly deserialized objects, not the ones passed in.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/GetADUsersFromAADUsers", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.HostedSolution.OrganizationUser[] GetADUsersFromAADUsers(
            TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Providers.HostedSolution.OrganizationUser[] users)
        {
            object[] results = this.Invoke("GetADUsersFromAADUsers", new object[] {
                o365Settings,
                users});
            // Since the returned objects are new instances, matching them with the input has to
            // compare field values, not references.
            return ((TalleRex.Providers.HostedSolution.OrganizationUser[])(results[0]));
        }

        /// <summary>
        /// The four strings are positional, with the manager principal name and manager object id
        /// placed between the user's identifiers and o365Settings. All six positions in the array
        /// must stay aligned with the signature.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/SyncUserAttributes", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void SyncUserAttributes(string userPrincipalName, string azureObjectId, string managerPrincipalName,
            string managerAzureObjectId,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool syncImmutableId)
        {
            // This call returns void, so the array returned by Invoke is dropped. syncImmutableId
            // travels as a plain boolean element.
            this.Invoke("SyncUserAttributes", new object[] {
                userPrincipalName,
                azureObjectId,
                managerPrincipalName,
                managerAzureObjectId,
                o365Settings,
                syncImmutableId});
        }

        /// <summary>
        /// This method has the same trailing parameters as SyncUserAttributes, with orgUser added
        /// at the front. When either signature changes, its array has to change with it, because
        /// the two are kept in step only by position.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/SyncUserAttributesFromOrgUser",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void SyncUserAttributesFromOrgUser(TalleRex.Providers.HostedSolution.OrganizationUser orgUser,
            string userPrincipalName, string azureObjectId, string managerPrincipalName,
            string managerAzureObjectId,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool syncImmutableId)
        {
            // orgUser is serialized in full as the first element, followed by the same six values
            // that SyncUserAttributes sends.
            this.Invoke("SyncUserAttributesFromOrgUser", new object[] {
                orgUser,
                userPrincipalName,
                azureObjectId,
                managerPrincipalName,
                managerAzureObjectId,
                o365Settings,
                syncImmutableId});
        }

        /// <summary>
        /// This takes orgUser, the user's principal name and object id, and the settings. It has no
        /// manager parameters and no syncImmutableId flag.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/SyncUserEmptyAttributesFromOrgUser",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SyncUserEmptyAttributesFromOrgUser(TalleRex.Providers.HostedSolution.OrganizationUser orgUser,
            string userPrincipalName, string azureObjectId,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings)
        {
            // The method returns void, and the four elements follow the declared order.
            this.Invoke("SyncUserEmptyAttributesFromOrgUser", new object[] {
                orgUser,
                userPrincipalName,
                azureObjectId,
                o365Settings});
        }

        /// <summary>
        /// o365Settings is the first parameter here, unlike most methods in this class. An array
        /// copied from a neighbouring method would put the settings in the wrong slot.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/SyncUserMobilePhone", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SyncUserMobilePhone(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings,
            string userPrincipalName, string azureObjectId, string mobilePhone)
        {
            // The order is settings, principal name, object id and then mobilePhone, which is the
            // same shape SyncUserOffice uses.
            this.Invoke("SyncUserMobilePhone", new object[] {
                o365Settings,
                userPrincipalName,
                azureObjectId,
                mobilePhone});
        }

        /// <summary>
        /// This has the same shape as SyncUserMobilePhone, with office as the last string.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/SyncUserOffice", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void SyncUserOffice(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings,
            string userPrincipalName, string azureObjectId, string office)
        {
            // The method returns void, so Invoke's result is not read.
            this.Invoke("SyncUserOffice", new object[] {
                o365Settings,
                userPrincipalName,
                azureObjectId,
                office});
        }

        /// <summary>
        /// The request has the same shape whether checkOnly is true or false. Only the value of
        /// that one element differs between the two cases.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/SyncUserAttributesRemoteEmptyOnly",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public string SyncUserAttributesRemoteEmptyOnly(string userPrincipalName, string azureObjectId,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool checkOnly)
        {
            // The string reply comes back as the first element of the array.
            object[] results = this.Invoke("SyncUserAttributesRemoteEmptyOnly", new object[] {
                userPrincipalName,
                azureObjectId,
                o365Settings,
                checkOnly});
            // Casting a null element to string yields null, so callers must allow for a null
            // return.
            return ((string)(results[0]));
        }

        /// <summary>
        /// This takes only the two user identifiers and the settings, and it returns a string in
        /// the same way as SyncUserAttributesRemoteEmptyOnly.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/SetAadUserLocationAttributes",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public string SetAadUserLocationAttributes(string userPrincipalName, string azureObjectId,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings)
        {
            object[] results = this.Invoke("SetAadUserLocationAttributes", new object[] {
                userPrincipalName,
                azureObjectId,
                o365Settings});
            return ((string)(results[0]));
        }

        /// <summary>
        /// offerToAdd and offerToRemove go in one request and a single Guid comes back. Both
        /// parameters are O365Offer, so swapping them in the array would still compile.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/ChangeUserLicense", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public System.Guid ChangeUserLicense(string userPrincipalName, string azureObjectId,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings settings,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offerToAdd,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offerToRemove)
        {
            // Keep offerToAdd fourth and offerToRemove fifth to match the signature.
            object[] results = this.Invoke("ChangeUserLicense", new object[] {
                userPrincipalName,
                azureObjectId,
                settings,
                offerToAdd,
                offerToRemove});
            // The result is unboxed to Guid, so a null element throws NullReferenceException.
            return ((System.Guid)(results[0]));
        }

        /// <summary>
        /// This sends the two user identifiers, the settings and the offer, and returns nothing.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/RemoveLicenseFromUser",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void RemoveLicenseFromUser(string userPrincipalName, string azureObjectId,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            // Because the method returns void, the caller sees no outcome other than an exception.
            this.Invoke("RemoveLicenseFromUser", new object[] {
                userPrincipalName,
                azureObjectId,
                orgSettings,
                offer});
        }

        /// <summary>
        /// This is the single-user form, which identifies the user by principal name and object id.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/GetUserO365Licenses", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetUserO365Licenses(
            string userPrincipalName, string azureObjectId,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings)
        {
            // The order is principal name, object id, then orgSettings.
            object[] results = this.Invoke("GetUserO365Licenses", new object[] {
                userPrincipalName,
                azureObjectId,
                orgSettings});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[])(results[0]));
        }

        /// <summary>
        /// This is the batch form, which takes OrganizationUser objects instead of identifier
        /// strings. It returns one flat license array for all users, not one array per user.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/GetUsersO365Licenses", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetUsersO365Licenses(
            TalleRex.Providers.HostedSolution.OrganizationUser[] users,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings)
        {
            // users comes before orgSettings here, which is the opposite of
            // GetADUsersFromAADUsers, where the settings come first.
            object[] results = this.Invoke("GetUsersO365Licenses", new object[] {
                users,
                orgSettings});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[])(results[0]));
        }

        /// <summary>
        /// settings is the only argument, and an array of entitlements is returned.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/GetO365Entitlements", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Entitlement[] GetO365Entitlements(
            TalleRex.Providers.HostedSolution.OrganizationO365Settings settings)
        {
            // A single-element array is sent.
            object[] results = this.Invoke("GetO365Entitlements", new object[] {
                settings});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Entitlement[])(results[0]));
        }

        /// <summary>
        /// domain is sent first and settings second. The domain string is forwarded without
        /// validation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/GetO365DomainDnsRecords",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.DNS.DnsRecord[] GetO365DomainDnsRecords(string domain,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings settings)
        {
            // The argument order is domain, then settings.
            object[] results = this.Invoke("GetO365DomainDnsRecords", new object[] {
                domain,
                settings});
            // The DnsRecord array may come back empty or null, and the cast passes either through
            // unchanged.
            return ((TalleRex.Providers.DNS.DnsRecord[])(results[0]));
        }

        /// <summary>
        /// skuId is a value type, so it is always sent with some value, unlike the string and
        /// object arguments, which can be null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/GetUserO365ServicePlans",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365LicenseServicePlan[] GetUserO365ServicePlans(
            string userPrincipalName, string azureObjectId,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, System.Guid skuId)
        {
            // skuId goes last, after the user identifiers and orgSettings.
            object[] results = this.Invoke("GetUserO365ServicePlans", new object[] {
                userPrincipalName,
                azureObjectId,
                orgSettings,
                skuId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365LicenseServicePlan[])(results[0]));
        }

        /// <summary>
        /// licenses uses the same O365UserLicense type that GetUserO365Licenses returns, so an
        /// array fetched there can be passed back here. This method returns void.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/UpdateUserLicensesServicePlans",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateUserLicensesServicePlans(string userPrincipalName, string azureObjectId,
            TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] licenses)
        {
            // The licenses array is serialized whole, as the fourth element.
            this.Invoke("UpdateUserLicensesServicePlans", new object[] {
                userPrincipalName,
                azureObjectId,
                orgSettings,
                licenses});
        }

        /// <summary>
        /// Setting IsNullable on the return element lets the reply carry an explicit nil value.
        /// That nil deserializes to null, and the cast to Nullable&lt;Guid&gt; turns it into a null
        /// Guid? instead of throwing.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/UpdateOfferLicenseQuantity",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<System.Guid> UpdateOfferLicenseQuantity(
            TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer, int quantity,
            TalleRex.Providers.MicrosoftOnlineServices.SubscriptionStateAction subscriptionAction)
        {
            // quantity and subscriptionAction are forwarded unchanged after orgSettings and offer.
            object[] results = this.Invoke("UpdateOfferLicenseQuantity", new object[] {
                orgSettings,
                offer,
                quantity,
                subscriptionAction});
            // Unlike the plain Guid casts in AssignLicenseToUser and ChangeUserLicense, this cast
            // accepts a null element.
            return ((System.Nullable<System.Guid>)(results[0]));
        }

        /// <summary>
        /// This takes a subscriptionId string where UpdateOfferLicenseQuantity takes an offer. It
        /// returns void, so it gives back nothing in place of a Guid.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/UpdateSubscriptionQuantity",
            RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateSubscriptionQuantity(
            TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string subscriptionId,
            int quantity,
            TalleRex.Providers.MicrosoftOnlineServices.SubscriptionStateAction subscriptionAction)
        {
            // The order is settings, subscriptionId, quantity and then subscriptionAction.
            this.Invoke("UpdateSubscriptionQuantity", new object[] {
                orgSettings,
                subscriptionId,
                quantity,
                subscriptionAction});
        }

        /// <summary>
        /// Like the three calls with no arguments, this sends no OrganizationO365Settings. Only the
        /// Settings header goes with offerId.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
            "http://elvilio/TalleRex/server/GetO365OfferDetail", RequestNamespace = "http://elvilio/TalleRex/server/",
            ResponseNamespace = "http://elvilio/TalleRex/server/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferDetail(string offerId)
        {
            // offerId is the only element in the request body.
            object[] results = this.Invoke("GetO365OfferDetail", new object[] {
                offerId});
            // A single O365Offer comes back, or null if the reply element is empty.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer)(results[0]));
        }
    }
}
