/*
 * Exposes the remote service's user, contact, customer, metadata, DDNS, failover and load-balance
 * operations as blocking methods on a WCF client proxy built on ClientBase<Dynect>. Most
 * operations come as a pair. One member is a hidden explicit implementation of the Dynect
 * interface that hands a message object straight to the channel. The other is a public method that
 * takes the inner body type, wraps it in a fresh message object, calls the hidden member through
 * an interface cast and returns the body taken from the reply. The only shared state is the
 * channel that ClientBase owns, and channel errors are not caught here, so they reach the caller
 * unchanged.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;

namespace TalleRex.Providers.DNS.DynectProxy
{
    public partial class DynectClient : System.ServiceModel.ClientBase<Dynect>, Dynect
    {
        
        /// <summary>
        /// Public entry point for callers that hold the body type. It builds the request message,
        /// sends it through the interface member and returns only the reply body, so callers never
        /// handle the message wrappers themselves.
        /// </summary>
        public UpdateUserPasswordResponseType UpdateUserPassword(UpdateUserPasswordRequestType UpdateUserPasswordRequest1)
        {
            // A new wrapper is made on every call and nothing from an earlier request is reused.
            // Concurrent calls therefore share only the channel, not any request state.
            UpdateUserPasswordRequest inValue = new UpdateUserPasswordRequest();
            // The argument is stored exactly as given, with no null check. A null body is wrapped
            // and sent like any other, and whatever the serializer or the service does with it
            // surfaces from the next line.
            inValue.UpdateUserPasswordRequest1 = UpdateUserPasswordRequest1;
            // The cast is required because the message-level member is an explicit interface
            // implementation, which can only be reached through a Dynect reference. The body field
            // of the reply is returned as is, so a reply that carries no body gives null rather
            // than an exception.
            return ((Dynect)(this)).UpdateUserPassword(inValue).UpdateUserPasswordResponse1;
        }

/// <summary>
/// EditorBrowsableState.Advanced hides this message-level member from default IntelliSense
/// listings, which steers callers to the body-level overload below. The attribute has no effect at
/// run time.
/// </summary>
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BlockUserResponse Dynect.BlockUser(BlockUserRequest request)
        {
            // base.Channel is the proxy channel that ClientBase creates from its endpoint
            // configuration, and it is opened on first use if it is not already open. The call
            // blocks until a reply arrives or the binding's send timeout passes. A
            // TimeoutException, FaultException or CommunicationException raised here passes out
            // through both this member and its public wrapper.
            return base.Channel.BlockUser(request);
        }
        
        /// <summary>
        /// Uses the same wrap, send and unwrap steps as UpdateUserPassword, and only the message
        /// types differ. A change to that pattern therefore has to be repeated in every pair in
        /// this class.
        /// </summary>
        public BlockUserResponseType BlockUser(BlockUserRequestType BlockUserRequest1)
        {
            BlockUserRequest inValue = new BlockUserRequest();
            inValue.BlockUserRequest1 = BlockUserRequest1;
            // If the channel throws, no partial result is returned and the request wrapper is
            // simply dropped. There is no retry at this level; retrying is left to the caller.
            return ((Dynect)(this)).BlockUser(inValue).BlockUserResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UnblockUserResponse Dynect.UnblockUser(UnblockUserRequest request)
        {
            // After an earlier failure faults the channel, this forwarding call throws
            // CommunicationObjectFaultedException. ClientBase does not reopen a faulted channel,
            // so the client has to be aborted and replaced before further calls can succeed.
            return base.Channel.UnblockUser(request);
        }
        
        /// <summary>
        /// Callers get back the response body type, not the UnblockUserResponse message. Anything
        /// the reply wrapper holds besides that one field is not passed on.
        /// </summary>
        public UnblockUserResponseType UnblockUser(UnblockUserRequestType UnblockUserRequest1)
        {
            UnblockUserRequest inValue = new UnblockUserRequest();
            inValue.UnblockUserRequest1 = UnblockUserRequest1;
            // Reading UnblockUserResponse1 happens only after the channel call has returned
            // normally. A failed call throws before this member access is reached.
            return ((Dynect)(this)).UnblockUser(inValue).UnblockUserResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateContactResponse Dynect.CreateContact(CreateContactRequest request)
        {
            // The request object is handed to the channel by reference and serialized during this
            // blocking call. Changes the caller makes to the body after the call returns cannot
            // alter what was sent.
            return base.Channel.CreateContact(request);
        }
        
        /// <summary>
        /// The contact operations that start here (create, get one, get all, delete one and update)
        /// each pair a hidden channel call with a public body-level method. None of them inspect or
        /// validate their input before it is sent.
        /// </summary>
        public CreateContactResponseType CreateContact(CreateContactRequestType CreateContactRequest1)
        {
            CreateContactRequest inValue = new CreateContactRequest();
            inValue.CreateContactRequest1 = CreateContactRequest1;
            // The returned body object belongs to the caller. This class keeps no reference to it
            // after the method returns.
            return ((Dynect)(this)).CreateContact(inValue).CreateContactResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneContactResponse Dynect.GetOneContact(GetOneContactRequest request)
        {
            // A read goes through the same blocking channel call as a write. Nothing here caches
            // results, so every GetOneContact call makes a fresh round trip to the service.
            return base.Channel.GetOneContact(request);
        }
        
        public GetOneContactResponseType GetOneContact(GetOneContactRequestType GetOneContactRequest1)
        {
            GetOneContactRequest inValue = new GetOneContactRequest();
            inValue.GetOneContactRequest1 = GetOneContactRequest1;
            return ((Dynect)(this)).GetOneContact(inValue).GetOneContactResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetContactsResponse Dynect.GetContacts(GetContactsRequest request)
        {
            // One call yields exactly one reply. There is no paging or looping in this method, so
            // GetContacts returns whatever that single response holds.
            return base.Channel.GetContacts(request);
        }
        
        public GetContactsResponseType GetContacts(GetContactsRequestType GetContactsRequest1)
        {
            GetContactsRequest inValue = new GetContactsRequest();
            inValue.GetContactsRequest1 = GetContactsRequest1;
            return ((Dynect)(this)).GetContacts(inValue).GetContactsResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneContactResponse Dynect.DeleteOneContact(DeleteOneContactRequest request)
        {
            // The delete request passes through untouched. Whether deleting something absent
            // counts as an error is decided remotely and shows up either as an exception from this
            // line or in the returned body.
            return base.Channel.DeleteOneContact(request);
        }
        
        public DeleteOneContactResponseType DeleteOneContact(DeleteOneContactRequestType DeleteOneContactRequest1)
        {
            DeleteOneContactRequest inValue = new DeleteOneContactRequest();
            inValue.DeleteOneContactRequest1 = DeleteOneContactRequest1;
            // The result comes from DeleteOneContactResponse1 alone. If the explicit member
            // throws, this line never reads the reply.
            return ((Dynect)(this)).DeleteOneContact(inValue).DeleteOneContactResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateContactResponse Dynect.UpdateContact(UpdateContactRequest request)
        {
            // Each explicit member must call the channel member of the same name. Because every
            // message type is distinct, pairing a wrapper with the wrong channel member would fail
            // to compile rather than silently send a different operation.
            return base.Channel.UpdateContact(request);
        }
        
        public UpdateContactResponseType UpdateContact(UpdateContactRequestType UpdateContactRequest1)
        {
            UpdateContactRequest inValue = new UpdateContactRequest();
            inValue.UpdateContactRequest1 = UpdateContactRequest1;
            // Like the other updaters, this returns the body of the reply directly, and no local
            // copy of the contact is refreshed, because this class holds none.
            return ((Dynect)(this)).UpdateContact(inValue).UpdateContactResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateCustomerResponse Dynect.CreateCustomer(CreateCustomerRequest request)
        {
            return base.Channel.CreateCustomer(request);
        }
        
        /// <summary>
        /// The customer operations start here and run through the IP ACL get and set pair. All of
        /// them use the same two-level pattern and add no logic of their own.
        /// </summary>
        public CreateCustomerResponseType CreateCustomer(CreateCustomerRequestType CreateCustomerRequest1)
        {
            CreateCustomerRequest inValue = new CreateCustomerRequest();
            inValue.CreateCustomerRequest1 = CreateCustomerRequest1;
            // The reply is read on the calling thread right after the blocking call returns, so no
            // synchronization is needed around the result.
            return ((Dynect)(this)).CreateCustomer(inValue).CreateCustomerResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateCustomerResponse Dynect.UpdateCustomer(UpdateCustomerRequest request)
        {
            // Because this member is explicit, a test double or derived proxy that wants to
            // intercept traffic has to do it through the Dynect interface rather than by calling
            // UpdateCustomer on the class.
            return base.Channel.UpdateCustomer(request);
        }
        
        public UpdateCustomerResponseType UpdateCustomer(UpdateCustomerRequestType UpdateCustomerRequest1)
        {
            UpdateCustomerRequest inValue = new UpdateCustomerRequest();
            inValue.UpdateCustomerRequest1 = UpdateCustomerRequest1;
            // The unwrapped body is the only value returned. A caller that needs to tell a
            // successful reply from an empty one has to inspect that body, since this method
            // reports no status of its own.
            return ((Dynect)(this)).UpdateCustomer(inValue).UpdateCustomerResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneCustomerResponse Dynect.GetOneCustomer(GetOneCustomerRequest request)
        {
            // Forwarding is a single statement with no try block. Any exception from the channel
            // leaves the channel's state as WCF set it, and this class does not reset it.
            return base.Channel.GetOneCustomer(request);
        }
        
        public GetOneCustomerResponseType GetOneCustomer(GetOneCustomerRequestType GetOneCustomerRequest1)
        {
            GetOneCustomerRequest inValue = new GetOneCustomerRequest();
            inValue.GetOneCustomerRequest1 = GetOneCustomerRequest1;
            // Returns the body from the one-customer reply unchanged. If the service returns no
            // body, the caller receives null.
            return ((Dynect)(this)).GetOneCustomer(inValue).GetOneCustomerResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCustomersResponse Dynect.GetCustomers(GetCustomersRequest request)
        {
            // Listing customers is one request and one reply with no client-side filtering. Any
            // narrowing of the results must be expressed in the request body the caller supplies.
            return base.Channel.GetCustomers(request);
        }
        
        public GetCustomersResponseType GetCustomers(GetCustomersRequestType GetCustomersRequest1)
        {
            GetCustomersRequest inValue = new GetCustomersRequest();
            inValue.GetCustomersRequest1 = GetCustomersRequest1;
            // The list comes back inside the response body type exactly as deserialized. No
            // sorting or deduplication is applied here.
            return ((Dynect)(this)).GetCustomers(inValue).GetCustomersResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneCustomerResponse Dynect.DeleteOneCustomer(DeleteOneCustomerRequest request)
        {
            // A delete is sent at most once per call from this code. If a timeout is thrown, the
            // caller cannot tell from here whether the service has already acted on it.
            return base.Channel.DeleteOneCustomer(request);
        }
        
        public DeleteOneCustomerResponseType DeleteOneCustomer(DeleteOneCustomerRequestType DeleteOneCustomerRequest1)
        {
            DeleteOneCustomerRequest inValue = new DeleteOneCustomerRequest();
            inValue.DeleteOneCustomerRequest1 = DeleteOneCustomerRequest1;
            // The delete reply body is returned for the caller to examine. This method reports
            // success or failure only by returning or throwing.
            return ((Dynect)(this)).DeleteOneCustomer(inValue).DeleteOneCustomerResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCustomerPrefsResponse Dynect.GetCustomerPrefs(GetCustomerPrefsRequest request)
        {
            // A preference read and a later set are two separate round trips. Nothing here ties
            // them together, so a change made by another client in between can be overwritten by
            // the set.
            return base.Channel.GetCustomerPrefs(request);
        }
        
        public GetCustomerPrefsResponseType GetCustomerPrefs(GetCustomerPrefsRequestType GetCustomerPrefsRequest1)
        {
            GetCustomerPrefsRequest inValue = new GetCustomerPrefsRequest();
            inValue.GetCustomerPrefsRequest1 = GetCustomerPrefsRequest1;
            return ((Dynect)(this)).GetCustomerPrefs(inValue).GetCustomerPrefsResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetCustomerPrefsResponse Dynect.SetCustomerPrefs(SetCustomerPrefsRequest request)
        {
            return base.Channel.SetCustomerPrefs(request);
        }
        
        /// <summary>
        /// SetCustomerPrefs sends the whole body it is given and does not merge it with current
        /// values. Any merging has to be done by the caller, starting from a GetCustomerPrefs
        /// result.
        /// </summary>
        public SetCustomerPrefsResponseType SetCustomerPrefs(SetCustomerPrefsRequestType SetCustomerPrefsRequest1)
        {
            SetCustomerPrefsRequest inValue = new SetCustomerPrefsRequest();
            inValue.SetCustomerPrefsRequest1 = SetCustomerPrefsRequest1;
            return ((Dynect)(this)).SetCustomerPrefs(inValue).SetCustomerPrefsResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCustomerIPACLResponse Dynect.GetCustomerIPACL(GetCustomerIPACLRequest request)
        {
            // The access-list read returns exactly what the channel deserialized. Nothing is
            // cached, so a later call after a set reflects whatever the service now holds.
            return base.Channel.GetCustomerIPACL(request);
        }
        
        public GetCustomerIPACLResponseType GetCustomerIPACL(GetCustomerIPACLRequestType GetCustomerIPACLRequest1)
        {
            GetCustomerIPACLRequest inValue = new GetCustomerIPACLRequest();
            inValue.GetCustomerIPACLRequest1 = GetCustomerIPACLRequest1;
            return ((Dynect)(this)).GetCustomerIPACL(inValue).GetCustomerIPACLResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetCustomerIPACLResponse Dynect.SetCustomerIPACL(SetCustomerIPACLRequest request)
        {
            // As with the other setters, any checking of the body's contents happens only on the
            // service side. An invalid value comes back as a fault or in the response body rather
            // than being caught before sending.
            return base.Channel.SetCustomerIPACL(request);
        }
        
        public SetCustomerIPACLResponseType SetCustomerIPACL(SetCustomerIPACLRequestType SetCustomerIPACLRequest1)
        {
            SetCustomerIPACLRequest inValue = new SetCustomerIPACLRequest();
            inValue.SetCustomerIPACLRequest1 = SetCustomerIPACLRequest1;
            // Returns the set reply body without comparing it to the request. Confirming that the
            // change was applied is left to the caller.
            return ((Dynect)(this)).SetCustomerIPACL(inValue).SetCustomerIPACLResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateCustomerOracleMetadataResponse Dynect.CreateCustomerOracleMetadata(CreateCustomerOracleMetadataRequest request)
        {
            return base.Channel.CreateCustomerOracleMetadata(request);
        }
        
        /// <summary>
        /// Customer metadata and zone metadata each get four operations here (create, update, get
        /// and delete) that differ only in their message types.
        /// </summary>
        public CreateCustomerOracleMetadataResponseType CreateCustomerOracleMetadata(CreateCustomerOracleMetadataRequestType CreateCustomerOracleMetadataRequest1)
        {
            CreateCustomerOracleMetadataRequest inValue = new CreateCustomerOracleMetadataRequest();
            inValue.CreateCustomerOracleMetadataRequest1 = CreateCustomerOracleMetadataRequest1;
            // The created item's details, if the service sends any, are available only through the
            // returned body. This class does not record them.
            return ((Dynect)(this)).CreateCustomerOracleMetadata(inValue).CreateCustomerOracleMetadataResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateCustomerOracleMetadataResponse Dynect.UpdateCustomerOracleMetadata(UpdateCustomerOracleMetadataRequest request)
        {
            // Update and create use separate channel operations. Choosing the wrong one is a
            // caller decision that this forwarding line does not check.
            return base.Channel.UpdateCustomerOracleMetadata(request);
        }
        
        public UpdateCustomerOracleMetadataResponseType UpdateCustomerOracleMetadata(UpdateCustomerOracleMetadataRequestType UpdateCustomerOracleMetadataRequest1)
        {
            UpdateCustomerOracleMetadataRequest inValue = new UpdateCustomerOracleMetadataRequest();
            inValue.UpdateCustomerOracleMetadataRequest1 = UpdateCustomerOracleMetadataRequest1;
            return ((Dynect)(this)).UpdateCustomerOracleMetadata(inValue).UpdateCustomerOracleMetadataResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCustomerOracleMetadataResponse Dynect.GetCustomerOracleMetadata(GetCustomerOracleMetadataRequest request)
        {
            // A plain pass-through read. Any identifier needed to pick the metadata has to be set
            // in the request body before the call.
            return base.Channel.GetCustomerOracleMetadata(request);
        }
        
        public GetCustomerOracleMetadataResponseType GetCustomerOracleMetadata(GetCustomerOracleMetadataRequestType GetCustomerOracleMetadataRequest1)
        {
            GetCustomerOracleMetadataRequest inValue = new GetCustomerOracleMetadataRequest();
            inValue.GetCustomerOracleMetadataRequest1 = GetCustomerOracleMetadataRequest1;
            return ((Dynect)(this)).GetCustomerOracleMetadata(inValue).GetCustomerOracleMetadataResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteCustomerOracleMetadataResponse Dynect.DeleteCustomerOracleMetadata(DeleteCustomerOracleMetadataRequest request)
        {
            // This deletion is forwarded once with no confirmation step. A follow-up get is the
            // only way, through this class, to observe the result.
            return base.Channel.DeleteCustomerOracleMetadata(request);
        }
        
        public DeleteCustomerOracleMetadataResponseType DeleteCustomerOracleMetadata(DeleteCustomerOracleMetadataRequestType DeleteCustomerOracleMetadataRequest1)
        {
            DeleteCustomerOracleMetadataRequest inValue = new DeleteCustomerOracleMetadataRequest();
            inValue.DeleteCustomerOracleMetadataRequest1 = DeleteCustomerOracleMetadataRequest1;
            return ((Dynect)(this)).DeleteCustomerOracleMetadata(inValue).DeleteCustomerOracleMetadataResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateZoneOracleMetadataResponse Dynect.CreateZoneOracleMetadata(CreateZoneOracleMetadataRequest request)
        {
            return base.Channel.CreateZoneOracleMetadata(request);
        }
        
        /// <summary>
        /// The zone-level metadata operations begin here and mirror the customer-level set above,
        /// one pair per operation.
        /// </summary>
        public CreateZoneOracleMetadataResponseType CreateZoneOracleMetadata(CreateZoneOracleMetadataRequestType CreateZoneOracleMetadataRequest1)
        {
            CreateZoneOracleMetadataRequest inValue = new CreateZoneOracleMetadataRequest();
            inValue.CreateZoneOracleMetadataRequest1 = CreateZoneOracleMetadataRequest1;
            // The unwrapped body is returned directly, so the caller's code depends only on the
            // body types and not on the wrapper messages.
            return ((Dynect)(this)).CreateZoneOracleMetadata(inValue).CreateZoneOracleMetadataResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateZoneOracleMetadataResponse Dynect.UpdateZoneOracleMetadata(UpdateZoneOracleMetadataRequest request)
        {
            return base.Channel.UpdateZoneOracleMetadata(request);
        }
        
        public UpdateZoneOracleMetadataResponseType UpdateZoneOracleMetadata(UpdateZoneOracleMetadataRequestType UpdateZoneOracleMetadataRequest1)
        {
            UpdateZoneOracleMetadataRequest inValue = new UpdateZoneOracleMetadataRequest();
            inValue.UpdateZoneOracleMetadataRequest1 = UpdateZoneOracleMetadataRequest1;
            return ((Dynect)(this)).UpdateZoneOracleMetadata(inValue).UpdateZoneOracleMetadataResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetZoneOracleMetadataResponse Dynect.GetZoneOracleMetadata(GetZoneOracleMetadataRequest request)
        {
            // Each zone metadata read is its own blocking round trip on the shared channel. Calls
            // from several threads reach the service independently, and no ordering is imposed
            // between them here.
            return base.Channel.GetZoneOracleMetadata(request);
        }
        
        public GetZoneOracleMetadataResponseType GetZoneOracleMetadata(GetZoneOracleMetadataRequestType GetZoneOracleMetadataRequest1)
        {
            GetZoneOracleMetadataRequest inValue = new GetZoneOracleMetadataRequest();
            inValue.GetZoneOracleMetadataRequest1 = GetZoneOracleMetadataRequest1;
            return ((Dynect)(this)).GetZoneOracleMetadata(inValue).GetZoneOracleMetadataResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteZoneOracleMetadataResponse Dynect.DeleteZoneOracleMetadata(DeleteZoneOracleMetadataRequest request)
        {
            // If a zone metadata delete and a get for the same item run at the same time, the
            // service decides the outcome. This class does not serialize them.
            return base.Channel.DeleteZoneOracleMetadata(request);
        }
        
        public DeleteZoneOracleMetadataResponseType DeleteZoneOracleMetadata(DeleteZoneOracleMetadataRequestType DeleteZoneOracleMetadataRequest1)
        {
            DeleteZoneOracleMetadataRequest inValue = new DeleteZoneOracleMetadataRequest();
            inValue.DeleteZoneOracleMetadataRequest1 = DeleteZoneOracleMetadataRequest1;
            return ((Dynect)(this)).DeleteZoneOracleMetadata(inValue).DeleteZoneOracleMetadataResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateDDNSResponse Dynect.CreateDDNS(CreateDDNSRequest request)
        {
            return base.Channel.CreateDDNS(request);
        }
        
        /// <summary>
        /// The DDNS operations from CreateDDNS through AddDDNS, including the update-user and host
        /// calls, use the same pattern. Activate, deactivate and reset are separate calls whose
        /// order is left entirely to the caller.
        /// </summary>
        public CreateDDNSResponseType CreateDDNS(CreateDDNSRequestType CreateDDNSRequest1)
        {
            CreateDDNSRequest inValue = new CreateDDNSRequest();
            inValue.CreateDDNSRequest1 = CreateDDNSRequest1;
            // The create reply body is returned as is. Any identifier it carries has to be kept by
            // the caller for later get, update or delete requests.
            return ((Dynect)(this)).CreateDDNS(inValue).CreateDDNSResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneDDNSResponse Dynect.GetOneDDNS(GetOneDDNSRequest request)
        {
            return base.Channel.GetOneDDNS(request);
        }
        
        public GetOneDDNSResponseType GetOneDDNS(GetOneDDNSRequestType GetOneDDNSRequest1)
        {
            GetOneDDNSRequest inValue = new GetOneDDNSRequest();
            inValue.GetOneDDNSRequest1 = GetOneDDNSRequest1;
            return ((Dynect)(this)).GetOneDDNS(inValue).GetOneDDNSResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDDNSsResponse Dynect.GetDDNSs(GetDDNSsRequest request)
        {
            // The plural read returns the whole set in one reply body. Nothing here limits its
            // size.
            return base.Channel.GetDDNSs(request);
        }
        
        public GetDDNSsResponseType GetDDNSs(GetDDNSsRequestType GetDDNSsRequest1)
        {
            GetDDNSsRequest inValue = new GetDDNSsRequest();
            inValue.GetDDNSsRequest1 = GetDDNSsRequest1;
            return ((Dynect)(this)).GetDDNSs(inValue).GetDDNSsResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateDDNSResponse Dynect.UpdateDDNS(UpdateDDNSRequest request)
        {
            return base.Channel.UpdateDDNS(request);
        }
        
        public UpdateDDNSResponseType UpdateDDNS(UpdateDDNSRequestType UpdateDDNSRequest1)
        {
            UpdateDDNSRequest inValue = new UpdateDDNSRequest();
            inValue.UpdateDDNSRequest1 = UpdateDDNSRequest1;
            // The update reply body is handed back unchanged, and the request body the caller
            // passed in is not modified by this method.
            return ((Dynect)(this)).UpdateDDNS(inValue).UpdateDDNSResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneDDNSResponse Dynect.DeleteOneDDNS(DeleteOneDDNSRequest request)
        {
            return base.Channel.DeleteOneDDNS(request);
        }
        
        public DeleteOneDDNSResponseType DeleteOneDDNS(DeleteOneDDNSRequestType DeleteOneDDNSRequest1)
        {
            DeleteOneDDNSRequest inValue = new DeleteOneDDNSRequest();
            inValue.DeleteOneDDNSRequest1 = DeleteOneDDNSRequest1;
            return ((Dynect)(this)).DeleteOneDDNS(inValue).DeleteOneDDNSResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateDDNSResponse Dynect.ActivateDDNS(ActivateDDNSRequest request)
        {
            // Activation is a single forwarded message. Calling it twice sends two requests, and
            // how a repeat is handled is up to the service.
            return base.Channel.ActivateDDNS(request);
        }
        
        public ActivateDDNSResponseType ActivateDDNS(ActivateDDNSRequestType ActivateDDNSRequest1)
        {
            ActivateDDNSRequest inValue = new ActivateDDNSRequest();
            inValue.ActivateDDNSRequest1 = ActivateDDNSRequest1;
            return ((Dynect)(this)).ActivateDDNS(inValue).ActivateDDNSResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeactivateDDNSResponse Dynect.DeactivateDDNS(DeactivateDDNSRequest request)
        {
            // Deactivation and activation are distinct operations with distinct messages. This
            // class keeps no record of which was called last.
            return base.Channel.DeactivateDDNS(request);
        }
        
        public DeactivateDDNSResponseType DeactivateDDNS(DeactivateDDNSRequestType DeactivateDDNSRequest1)
        {
            DeactivateDDNSRequest inValue = new DeactivateDDNSRequest();
            inValue.DeactivateDDNSRequest1 = DeactivateDDNSRequest1;
            return ((Dynect)(this)).DeactivateDDNS(inValue).DeactivateDDNSResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ResetDDNSResponse Dynect.ResetDDNS(ResetDDNSRequest request)
        {
            // Reset is forwarded like any other call. Nothing on the client side is cleared or
            // reset by it.
            return base.Channel.ResetDDNS(request);
        }
        
        public ResetDDNSResponseType ResetDDNS(ResetDDNSRequestType ResetDDNSRequest1)
        {
            ResetDDNSRequest inValue = new ResetDDNSRequest();
            inValue.ResetDDNSRequest1 = ResetDDNSRequest1;
            return ((Dynect)(this)).ResetDDNS(inValue).ResetDDNSResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUpdateUserPasswordResponse Dynect.GetUpdateUserPassword(GetUpdateUserPasswordRequest request)
        {
            // GetUpdateUserPassword has its own message pair and is separate from the
            // UpdateUserPassword wrapper at the top of this class. The two share no code beyond
            // the common pattern.
            return base.Channel.GetUpdateUserPassword(request);
        }
        
        public GetUpdateUserPasswordResponseType GetUpdateUserPassword(GetUpdateUserPasswordRequestType GetUpdateUserPasswordRequest1)
        {
            GetUpdateUserPasswordRequest inValue = new GetUpdateUserPasswordRequest();
            inValue.GetUpdateUserPasswordRequest1 = GetUpdateUserPasswordRequest1;
            return ((Dynect)(this)).GetUpdateUserPassword(inValue).GetUpdateUserPasswordResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateDDNSHostResponse Dynect.CreateDDNSHost(CreateDDNSHostRequest request)
        {
            // Host creation is forwarded without checking the request against any existing DDNS
            // entries, because this class holds no record of them.
            return base.Channel.CreateDDNSHost(request);
        }
        
        public CreateDDNSHostResponseType CreateDDNSHost(CreateDDNSHostRequestType CreateDDNSHostRequest1)
        {
            CreateDDNSHostRequest inValue = new CreateDDNSHostRequest();
            inValue.CreateDDNSHostRequest1 = CreateDDNSHostRequest1;
            return ((Dynect)(this)).CreateDDNSHost(inValue).CreateDDNSHostResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateUpdateUserResponse Dynect.CreateUpdateUser(CreateUpdateUserRequest request)
        {
            return base.Channel.CreateUpdateUser(request);
        }
        
        public CreateUpdateUserResponseType CreateUpdateUser(CreateUpdateUserRequestType CreateUpdateUserRequest1)
        {
            CreateUpdateUserRequest inValue = new CreateUpdateUserRequest();
            inValue.CreateUpdateUserRequest1 = CreateUpdateUserRequest1;
            return ((Dynect)(this)).CreateUpdateUser(inValue).CreateUpdateUserResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddDDNSResponse Dynect.AddDDNS(AddDDNSRequest request)
        {
            // AddDDNS and CreateDDNS are separate operations with their own messages. Which one
            // applies is decided by the caller's choice of method, not by any test here.
            return base.Channel.AddDDNS(request);
        }
        
        public AddDDNSResponseType AddDDNS(AddDDNSRequestType AddDDNSRequest1)
        {
            AddDDNSRequest inValue = new AddDDNSRequest();
            inValue.AddDDNSRequest1 = AddDDNSRequest1;
            return ((Dynect)(this)).AddDDNS(inValue).AddDDNSResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateFailoverResponse Dynect.CreateFailover(CreateFailoverRequest request)
        {
            return base.Channel.CreateFailover(request);
        }
        
        /// <summary>
        /// The failover operations start here (create, get one, get all, update, delete, activate,
        /// deactivate and recover) and are wrapped exactly like the DDNS ones.
        /// </summary>
        public CreateFailoverResponseType CreateFailover(CreateFailoverRequestType CreateFailoverRequest1)
        {
            CreateFailoverRequest inValue = new CreateFailoverRequest();
            inValue.CreateFailoverRequest1 = CreateFailoverRequest1;
            // Returns the failover create reply body. An exception thrown by the channel bypasses
            // this line entirely.
            return ((Dynect)(this)).CreateFailover(inValue).CreateFailoverResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneFailoverResponse Dynect.GetOneFailover(GetOneFailoverRequest request)
        {
            return base.Channel.GetOneFailover(request);
        }
        
        public GetOneFailoverResponseType GetOneFailover(GetOneFailoverRequestType GetOneFailoverRequest1)
        {
            GetOneFailoverRequest inValue = new GetOneFailoverRequest();
            inValue.GetOneFailoverRequest1 = GetOneFailoverRequest1;
            return ((Dynect)(this)).GetOneFailover(inValue).GetOneFailoverResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetFailoversResponse Dynect.GetFailovers(GetFailoversRequest request)
        {
            // The failover list is fetched in one blocking call. Its contents are not interpreted
            // or reshaped by this class.
            return base.Channel.GetFailovers(request);
        }
        
        public GetFailoversResponseType GetFailovers(GetFailoversRequestType GetFailoversRequest1)
        {
            GetFailoversRequest inValue = new GetFailoversRequest();
            inValue.GetFailoversRequest1 = GetFailoversRequest1;
            return ((Dynect)(this)).GetFailovers(inValue).GetFailoversResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateFailoverResponse Dynect.UpdateFailover(UpdateFailoverRequest request)
        {
            return base.Channel.UpdateFailover(request);
        }
        
        public UpdateFailoverResponseType UpdateFailover(UpdateFailoverRequestType UpdateFailoverRequest1)
        {
            UpdateFailoverRequest inValue = new UpdateFailoverRequest();
            inValue.UpdateFailoverRequest1 = UpdateFailoverRequest1;
            return ((Dynect)(this)).UpdateFailover(inValue).UpdateFailoverResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneFailoverResponse Dynect.DeleteOneFailover(DeleteOneFailoverRequest request)
        {
            // The failover delete is forwarded once. After it returns, any cached failover bodies
            // the caller holds may no longer match the service.
            return base.Channel.DeleteOneFailover(request);
        }
        
        public DeleteOneFailoverResponseType DeleteOneFailover(DeleteOneFailoverRequestType DeleteOneFailoverRequest1)
        {
            DeleteOneFailoverRequest inValue = new DeleteOneFailoverRequest();
            inValue.DeleteOneFailoverRequest1 = DeleteOneFailoverRequest1;
            return ((Dynect)(this)).DeleteOneFailover(inValue).DeleteOneFailoverResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateFailoverResponse Dynect.ActivateFailover(ActivateFailoverRequest request)
        {
            // Activating and recovering a failover go out as separate requests. This class neither
            // requires nor enforces any order among activate, deactivate and recover.
            return base.Channel.ActivateFailover(request);
        }
        
        public ActivateFailoverResponseType ActivateFailover(ActivateFailoverRequestType ActivateFailoverRequest1)
        {
            ActivateFailoverRequest inValue = new ActivateFailoverRequest();
            inValue.ActivateFailoverRequest1 = ActivateFailoverRequest1;
            return ((Dynect)(this)).ActivateFailover(inValue).ActivateFailoverResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeactivateFailoverResponse Dynect.DeactivateFailover(DeactivateFailoverRequest request)
        {
            return base.Channel.DeactivateFailover(request);
        }
        
        public DeactivateFailoverResponseType DeactivateFailover(DeactivateFailoverRequestType DeactivateFailoverRequest1)
        {
            DeactivateFailoverRequest inValue = new DeactivateFailoverRequest();
            inValue.DeactivateFailoverRequest1 = DeactivateFailoverRequest1;
            return ((Dynect)(this)).DeactivateFailover(inValue).DeactivateFailoverResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RecoverFailoverResponse Dynect.RecoverFailover(RecoverFailoverRequest request)
        {
            // Recovery is a forwarded call like the others. Any state change it causes lives only
            // on the service, not in this proxy.
            return base.Channel.RecoverFailover(request);
        }
        
        public RecoverFailoverResponseType RecoverFailover(RecoverFailoverRequestType RecoverFailoverRequest1)
        {
            RecoverFailoverRequest inValue = new RecoverFailoverRequest();
            inValue.RecoverFailoverRequest1 = RecoverFailoverRequest1;
            return ((Dynect)(this)).RecoverFailover(inValue).RecoverFailoverResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateLoadBalanceResponse Dynect.CreateLoadBalance(CreateLoadBalanceRequest request)
        {
            return base.Channel.CreateLoadBalance(request);
        }
        
        /// <summary>
        /// The load-balance operations run from here to the end of the class, with create, get one,
        /// get all and update each wrapped in the same two-level way.
        /// </summary>
        public CreateLoadBalanceResponseType CreateLoadBalance(CreateLoadBalanceRequestType CreateLoadBalanceRequest1)
        {
            CreateLoadBalanceRequest inValue = new CreateLoadBalanceRequest();
            inValue.CreateLoadBalanceRequest1 = CreateLoadBalanceRequest1;
            return ((Dynect)(this)).CreateLoadBalance(inValue).CreateLoadBalanceResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneLoadBalanceResponse Dynect.GetOneLoadBalance(GetOneLoadBalanceRequest request)
        {
            // The single load-balance read is a fresh round trip each time, since this class keeps
            // no copy between calls.
            return base.Channel.GetOneLoadBalance(request);
        }
        
        public GetOneLoadBalanceResponseType GetOneLoadBalance(GetOneLoadBalanceRequestType GetOneLoadBalanceRequest1)
        {
            GetOneLoadBalanceRequest inValue = new GetOneLoadBalanceRequest();
            inValue.GetOneLoadBalanceRequest1 = GetOneLoadBalanceRequest1;
            return ((Dynect)(this)).GetOneLoadBalance(inValue).GetOneLoadBalanceResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetLoadBalancesResponse Dynect.GetLoadBalances(GetLoadBalancesRequest request)
        {
            // The plural read returns the full reply body, and any filtering is done by the caller
            // afterwards.
            return base.Channel.GetLoadBalances(request);
        }
        
        public GetLoadBalancesResponseType GetLoadBalances(GetLoadBalancesRequestType GetLoadBalancesRequest1)
        {
            GetLoadBalancesRequest inValue = new GetLoadBalancesRequest();
            inValue.GetLoadBalancesRequest1 = GetLoadBalancesRequest1;
            return ((Dynect)(this)).GetLoadBalances(inValue).GetLoadBalancesResponse1;
        }

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateLoadBalanceResponse Dynect.UpdateLoadBalance(UpdateLoadBalanceRequest request)
        {
            // The update message passes straight to the channel. Like every forwarding member
            // here, it adds no timeout, retry or logging of its own.
            return base.Channel.UpdateLoadBalance(request);
        }
        
        public UpdateLoadBalanceResponseType UpdateLoadBalance(UpdateLoadBalanceRequestType UpdateLoadBalanceRequest1)
        {
            UpdateLoadBalanceRequest inValue = new UpdateLoadBalanceRequest();
            inValue.UpdateLoadBalanceRequest1 = UpdateLoadBalanceRequest1;
            // Returns the update reply body and ends the class. Adding an operation means adding
            // both an explicit channel-forwarding member and a body-level wrapper in the same
            // form.
            return ((Dynect)(this)).UpdateLoadBalance(inValue).UpdateLoadBalanceResponse1;
        }
    }
}
