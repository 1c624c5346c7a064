/*
 * Exposes the permission-group, user, customer, host-stats-flag, TSIG-key, zone and secondary
 * operations of the Dynect contract as blocking WCF calls on DynectClient, which derives from
 * ClientBase<Dynect>. Most operations appear as a pair. One half is an explicit interface
 * implementation that passes a message-contract request to base.Channel and returns the reply
 * message unchanged. The other half is a public method that takes the inner *RequestType, wraps it
 * in a new request message, calls the explicit member through a cast to Dynect, and returns only
 * the matching *Response1 property of the reply. None of these methods keeps state of its own; the
 * only thing they share is the channel owned by ClientBase. No method here catches exceptions, so
 * channel and service errors reach the caller directly.
 */
namespace TalleRex.Providers.DNS.DynectProxy {
    public partial class DynectClient : System.ServiceModel.ClientBase<Dynect>, Dynect {
        
        /// <summary>
        /// Takes the bare body rather than the message wrapper. For example,
        /// RemovePermissionGroupUsers(body) sends a RemovePermissionGroupUsersRequest whose
        /// RemovePermissionGroupUsersRequest1 is body, and hands back the reply's
        /// RemovePermissionGroupUsersResponse1.
        /// </summary>
        public RemovePermissionGroupUsersResponseType RemovePermissionGroupUsers(RemovePermissionGroupUsersRequestType RemovePermissionGroupUsersRequest1) {
            // A new wrapper is built on every call, so nothing from one request carries over into
            // the next.
            RemovePermissionGroupUsersRequest request = new RemovePermissionGroupUsersRequest();
            // The argument is stored exactly as passed; this method does not check it for null.
            request.RemovePermissionGroupUsersRequest1 = RemovePermissionGroupUsersRequest1;
            // The cast to Dynect is required because the message-level overload is an explicit
            // interface implementation. Called on this without the cast, the wrapper argument
            // would not match the public overload's parameter type and would not compile.
            return ((Dynect)this).RemovePermissionGroupUsers(request).RemovePermissionGroupUsersResponse1;
        }
        
        /// <summary>
        /// This explicit contract member sends the whole message-contract object over the
        /// ClientBase channel and returns the reply message as received.
        /// EditorBrowsableState.Advanced marks it as an advanced member for editors that honour the
        /// attribute, which points callers toward the unwrapped public overload.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddPermissionGroupSubgroupsResponse Dynect.AddPermissionGroupSubgroups(AddPermissionGroupSubgroupsRequest request) {
            // base.Channel is the proxy that ClientBase<Dynect> builds. Any
            // CommunicationException, TimeoutException or FaultException it raises passes straight
            // through this method.
            return base.Channel.AddPermissionGroupSubgroups(request);
        }
        
        /// <summary>
        /// Worked trace: AddPermissionGroupSubgroups(x) builds an
        /// AddPermissionGroupSubgroupsRequest, sets its AddPermissionGroupSubgroupsRequest1 to x,
        /// sends it through the explicit member above, and returns
        /// reply.AddPermissionGroupSubgroupsResponse1.
        /// </summary>
        public AddPermissionGroupSubgroupsResponseType AddPermissionGroupSubgroups(AddPermissionGroupSubgroupsRequestType AddPermissionGroupSubgroupsRequest1) {
            AddPermissionGroupSubgroupsRequest request = new AddPermissionGroupSubgroupsRequest();
            request.AddPermissionGroupSubgroupsRequest1 = AddPermissionGroupSubgroupsRequest1;
            // Only the inner body of the reply is returned and the envelope object is dropped.
            // Callers that need the full response message must call through a Dynect reference
            // instead.
            return ((Dynect)this).AddPermissionGroupSubgroups(request).AddPermissionGroupSubgroupsResponse1;
        }
        
        /// <summary>
        /// This member has the same shape as the Add variant: the request message goes out
        /// unchanged and the reply message comes back unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetPermissionGroupSubgroupsResponse Dynect.SetPermissionGroupSubgroups(SetPermissionGroupSubgroupsRequest request) {
            return base.Channel.SetPermissionGroupSubgroups(request);
        }
        
        /// <summary>
        /// The call blocks the current thread until the channel returns a reply or throws. There is
        /// no asynchronous counterpart among the members shown here.
        /// </summary>
        public SetPermissionGroupSubgroupsResponseType SetPermissionGroupSubgroups(SetPermissionGroupSubgroupsRequestType SetPermissionGroupSubgroupsRequest1) {
            SetPermissionGroupSubgroupsRequest request = new SetPermissionGroupSubgroupsRequest();
            request.SetPermissionGroupSubgroupsRequest1 = SetPermissionGroupSubgroupsRequest1;
            // If the reply's SetPermissionGroupSubgroupsResponse1 is null, null is returned,
            // because the property is read without any check.
            return ((Dynect)this).SetPermissionGroupSubgroups(request).SetPermissionGroupSubgroupsResponse1;
        }
        
        /// <summary>
        /// This member is reachable only through a Dynect-typed reference, such as the cast in the
        /// public overload below.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemovePermissionGroupSubgroupsResponse Dynect.RemovePermissionGroupSubgroups(RemovePermissionGroupSubgroupsRequest request) {
            return base.Channel.RemovePermissionGroupSubgroups(request);
        }
        
        /// <summary>
        /// This method follows the same wrap, call and unwrap sequence as the Add and Set variants;
        /// only the operation on the channel differs.
        /// </summary>
        public RemovePermissionGroupSubgroupsResponseType RemovePermissionGroupSubgroups(RemovePermissionGroupSubgroupsRequestType RemovePermissionGroupSubgroupsRequest1) {
            RemovePermissionGroupSubgroupsRequest request = new RemovePermissionGroupSubgroupsRequest();
            request.RemovePermissionGroupSubgroupsRequest1 = RemovePermissionGroupSubgroupsRequest1;
            // Because the property is read directly on the call result, a null reply message would
            // raise NullReferenceException here instead of returning null.
            return ((Dynect)this).RemovePermissionGroupSubgroups(request).RemovePermissionGroupSubgroupsResponse1;
        }
        
        /// <summary>
        /// The permission-group permission operations (Add, Set, Remove) use the same
        /// explicit/public split as the subgroup operations above.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddPermissionGroupPermissionsResponse Dynect.AddPermissionGroupPermissions(AddPermissionGroupPermissionsRequest request) {
            return base.Channel.AddPermissionGroupPermissions(request);
        }
        
        /// <summary>
        /// For example, AddPermissionGroupPermissions(body) puts body into
        /// AddPermissionGroupPermissionsRequest1 of a new request message and returns
        /// AddPermissionGroupPermissionsResponse1 from the reply.
        /// </summary>
        public AddPermissionGroupPermissionsResponseType AddPermissionGroupPermissions(AddPermissionGroupPermissionsRequestType AddPermissionGroupPermissionsRequest1) {
            AddPermissionGroupPermissionsRequest request = new AddPermissionGroupPermissionsRequest();
            request.AddPermissionGroupPermissionsRequest1 = AddPermissionGroupPermissionsRequest1;
            // The cast goes to the explicit member first. Dropping the cast and renaming the
            // parameter type could make the method call itself and recurse without end.
            return ((Dynect)this).AddPermissionGroupPermissions(request).AddPermissionGroupPermissionsResponse1;
        }
        
        /// <summary>
        /// The request object is handed to the channel as is; nothing here copies or changes it.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetPermissionGroupPermissionsResponse Dynect.SetPermissionGroupPermissions(SetPermissionGroupPermissionsRequest request) {
            return base.Channel.SetPermissionGroupPermissions(request);
        }
        
        /// <summary>
        /// Each call creates its own SetPermissionGroupPermissionsRequest, so concurrent callers do
        /// not share a wrapper instance.
        /// </summary>
        public SetPermissionGroupPermissionsResponseType SetPermissionGroupPermissions(SetPermissionGroupPermissionsRequestType SetPermissionGroupPermissionsRequest1) {
            SetPermissionGroupPermissionsRequest request = new SetPermissionGroupPermissionsRequest();
            request.SetPermissionGroupPermissionsRequest1 = SetPermissionGroupPermissionsRequest1;
            return ((Dynect)this).SetPermissionGroupPermissions(request).SetPermissionGroupPermissionsResponse1;
        }
        
        /// <summary>
        /// Remove works in the same direction of data flow as Add and Set: message in, message out,
        /// with no transformation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemovePermissionGroupPermissionsResponse Dynect.RemovePermissionGroupPermissions(RemovePermissionGroupPermissionsRequest request) {
            return base.Channel.RemovePermissionGroupPermissions(request);
        }
        
        /// <summary>
        /// This public overload is the one that ordinary callers see. It hides the message-contract
        /// wrapper types from them.
        /// </summary>
        public RemovePermissionGroupPermissionsResponseType RemovePermissionGroupPermissions(RemovePermissionGroupPermissionsRequestType RemovePermissionGroupPermissionsRequest1) {
            RemovePermissionGroupPermissionsRequest request = new RemovePermissionGroupPermissionsRequest();
            request.RemovePermissionGroupPermissionsRequest1 = RemovePermissionGroupPermissionsRequest1;
            // Any fault from the channel is thrown before the property access, so the caller never
            // receives a partial result.
            return ((Dynect)this).RemovePermissionGroupPermissions(request).RemovePermissionGroupPermissionsResponse1;
        }
        
        /// <summary>
        /// The permission-group zone operations begin here and repeat the established pair pattern.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddPermissionGroupZonesResponse Dynect.AddPermissionGroupZones(AddPermissionGroupZonesRequest request) {
            return base.Channel.AddPermissionGroupZones(request);
        }
        
        /// <summary>
        /// Worked trace: AddPermissionGroupZones(z) creates an AddPermissionGroupZonesRequest with
        /// AddPermissionGroupZonesRequest1 = z, sends it, and returns
        /// AddPermissionGroupZonesResponse1.
        /// </summary>
        public AddPermissionGroupZonesResponseType AddPermissionGroupZones(AddPermissionGroupZonesRequestType AddPermissionGroupZonesRequest1) {
            AddPermissionGroupZonesRequest request = new AddPermissionGroupZonesRequest();
            request.AddPermissionGroupZonesRequest1 = AddPermissionGroupZonesRequest1;
            return ((Dynect)this).AddPermissionGroupZones(request).AddPermissionGroupZonesResponse1;
        }
        
        /// <summary>
        /// The explicit member does nothing beyond forwarding, so any logging or validation would
        /// have to go in the public overload or in the channel pipeline.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetPermissionGroupZonesResponse Dynect.SetPermissionGroupZones(SetPermissionGroupZonesRequest request) {
            return base.Channel.SetPermissionGroupZones(request);
        }
        
        /// <summary>
        /// The body type is SetPermissionGroupZonesRequestType and the returned body type is
        /// SetPermissionGroupZonesResponseType; the wrapper classes are internal to the call.
        /// </summary>
        public SetPermissionGroupZonesResponseType SetPermissionGroupZones(SetPermissionGroupZonesRequestType SetPermissionGroupZonesRequest1) {
            SetPermissionGroupZonesRequest request = new SetPermissionGroupZonesRequest();
            request.SetPermissionGroupZonesRequest1 = SetPermissionGroupZonesRequest1;
            return ((Dynect)this).SetPermissionGroupZones(request).SetPermissionGroupZonesResponse1;
        }
        
        /// <summary>
        /// This member forwards the Remove request for permission-group zones directly to the
        /// channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemovePermissionGroupZonesResponse Dynect.RemovePermissionGroupZones(RemovePermissionGroupZonesRequest request) {
            return base.Channel.RemovePermissionGroupZones(request);
        }
        
        /// <summary>
        /// This method returns the unwrapped body of the Remove reply for permission-group zones.
        /// </summary>
        public RemovePermissionGroupZonesResponseType RemovePermissionGroupZones(RemovePermissionGroupZonesRequestType RemovePermissionGroupZonesRequest1) {
            RemovePermissionGroupZonesRequest request = new RemovePermissionGroupZonesRequest();
            request.RemovePermissionGroupZonesRequest1 = RemovePermissionGroupZonesRequest1;
            return ((Dynect)this).RemovePermissionGroupZones(request).RemovePermissionGroupZonesResponse1;
        }
        
        /// <summary>
        /// The user group operations (Add, Set, Remove) begin here, with the same forwarding
        /// explicit members.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddUserGroupsResponse Dynect.AddUserGroups(AddUserGroupsRequest request) {
            return base.Channel.AddUserGroups(request);
        }
        
        /// <summary>
        /// For example, AddUserGroups(g) sends an AddUserGroupsRequest carrying g in
        /// AddUserGroupsRequest1 and returns AddUserGroupsResponse1 from the reply.
        /// </summary>
        public AddUserGroupsResponseType AddUserGroups(AddUserGroupsRequestType AddUserGroupsRequest1) {
            AddUserGroupsRequest request = new AddUserGroupsRequest();
            request.AddUserGroupsRequest1 = AddUserGroupsRequest1;
            // The explicit member must be called before the reply can be unwrapped, so building,
            // sending and reading all happen in this single expression.
            return ((Dynect)this).AddUserGroups(request).AddUserGroupsResponse1;
        }
        
        /// <summary>
        /// As with the other explicit members, no try/catch or retry is applied here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetUserGroupsResponse Dynect.SetUserGroups(SetUserGroupsRequest request) {
            return base.Channel.SetUserGroups(request);
        }
        
        /// <summary>
        /// The body passed in becomes the only content of the new request message.
        /// </summary>
        public SetUserGroupsResponseType SetUserGroups(SetUserGroupsRequestType SetUserGroupsRequest1) {
            SetUserGroupsRequest request = new SetUserGroupsRequest();
            request.SetUserGroupsRequest1 = SetUserGroupsRequest1;
            return ((Dynect)this).SetUserGroups(request).SetUserGroupsResponse1;
        }
        
        /// <summary>
        /// This member forwards RemoveUserGroups to the channel and returns the message unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveUserGroupsResponse Dynect.RemoveUserGroups(RemoveUserGroupsRequest request) {
            return base.Channel.RemoveUserGroups(request);
        }
        
        /// <summary>
        /// The method blocks until the reply arrives, then hands back only
        /// RemoveUserGroupsResponse1.
        /// </summary>
        public RemoveUserGroupsResponseType RemoveUserGroups(RemoveUserGroupsRequestType RemoveUserGroupsRequest1) {
            RemoveUserGroupsRequest request = new RemoveUserGroupsRequest();
            request.RemoveUserGroupsRequest1 = RemoveUserGroupsRequest1;
            return ((Dynect)this).RemoveUserGroups(request).RemoveUserGroupsResponse1;
        }
        
        /// <summary>
        /// The user zone operations begin here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddUserZonesResponse Dynect.AddUserZones(AddUserZonesRequest request) {
            return base.Channel.AddUserZones(request);
        }
        
        /// <summary>
        /// Worked trace: AddUserZones(u) builds AddUserZonesRequest{AddUserZonesRequest1 = u},
        /// sends it through the explicit member, and returns AddUserZonesResponse1.
        /// </summary>
        public AddUserZonesResponseType AddUserZones(AddUserZonesRequestType AddUserZonesRequest1) {
            AddUserZonesRequest request = new AddUserZonesRequest();
            request.AddUserZonesRequest1 = AddUserZonesRequest1;
            return ((Dynect)this).AddUserZones(request).AddUserZonesResponse1;
        }
        
        /// <summary>
        /// The Set message goes to the channel unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetUserZonesResponse Dynect.SetUserZones(SetUserZonesRequest request) {
            return base.Channel.SetUserZones(request);
        }
        
        /// <summary>
        /// This method uses the same wrap, cast and unwrap sequence as the Add variant directly
        /// above.
        /// </summary>
        public SetUserZonesResponseType SetUserZones(SetUserZonesRequestType SetUserZonesRequest1) {
            SetUserZonesRequest request = new SetUserZonesRequest();
            request.SetUserZonesRequest1 = SetUserZonesRequest1;
            return ((Dynect)this).SetUserZones(request).SetUserZonesResponse1;
        }
        
        /// <summary>
        /// This member forwards RemoveUserZones without any processing.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveUserZonesResponse Dynect.RemoveUserZones(RemoveUserZonesRequest request) {
            return base.Channel.RemoveUserZones(request);
        }
        
        /// <summary>
        /// The method returns only the body of the Remove reply for user zones.
        /// </summary>
        public RemoveUserZonesResponseType RemoveUserZones(RemoveUserZonesRequestType RemoveUserZonesRequest1) {
            RemoveUserZonesRequest request = new RemoveUserZonesRequest();
            request.RemoveUserZonesRequest1 = RemoveUserZonesRequest1;
            return ((Dynect)this).RemoveUserZones(request).RemoveUserZonesResponse1;
        }
        
        /// <summary>
        /// The user permission operations begin here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddUserPermissionsResponse Dynect.AddUserPermissions(AddUserPermissionsRequest request) {
            return base.Channel.AddUserPermissions(request);
        }
        
        /// <summary>
        /// For example, AddUserPermissions(p) wraps p in AddUserPermissionsRequest1 and returns
        /// AddUserPermissionsResponse1.
        /// </summary>
        public AddUserPermissionsResponseType AddUserPermissions(AddUserPermissionsRequestType AddUserPermissionsRequest1) {
            AddUserPermissionsRequest request = new AddUserPermissionsRequest();
            request.AddUserPermissionsRequest1 = AddUserPermissionsRequest1;
            return ((Dynect)this).AddUserPermissions(request).AddUserPermissionsResponse1;
        }
        
        /// <summary>
        /// This member forwards SetUserPermissions to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetUserPermissionsResponse Dynect.SetUserPermissions(SetUserPermissionsRequest request) {
            return base.Channel.SetUserPermissions(request);
        }
        
        /// <summary>
        /// A new SetUserPermissionsRequest is created for each call, and the reply body is
        /// unwrapped on return.
        /// </summary>
        public SetUserPermissionsResponseType SetUserPermissions(SetUserPermissionsRequestType SetUserPermissionsRequest1) {
            SetUserPermissionsRequest request = new SetUserPermissionsRequest();
            request.SetUserPermissionsRequest1 = SetUserPermissionsRequest1;
            return ((Dynect)this).SetUserPermissions(request).SetUserPermissionsResponse1;
        }
        
        /// <summary>
        /// This member forwards RemoveUserPermissions to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveUserPermissionsResponse Dynect.RemoveUserPermissions(RemoveUserPermissionsRequest request) {
            return base.Channel.RemoveUserPermissions(request);
        }
        
        /// <summary>
        /// The method unwraps RemoveUserPermissionsResponse1 from the reply.
        /// </summary>
        public RemoveUserPermissionsResponseType RemoveUserPermissions(RemoveUserPermissionsRequestType RemoveUserPermissionsRequest1) {
            RemoveUserPermissionsRequest request = new RemoveUserPermissionsRequest();
            request.RemoveUserPermissionsRequest1 = RemoveUserPermissionsRequest1;
            return ((Dynect)this).RemoveUserPermissions(request).RemoveUserPermissionsResponse1;
        }
        
        /// <summary>
        /// The user forbid operations begin here and keep the same Add, Set, Remove triple.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddUserForbidsResponse Dynect.AddUserForbids(AddUserForbidsRequest request) {
            return base.Channel.AddUserForbids(request);
        }
        
        /// <summary>
        /// For example, AddUserForbids(f) sends AddUserForbidsRequest{AddUserForbidsRequest1 = f}
        /// and returns AddUserForbidsResponse1.
        /// </summary>
        public AddUserForbidsResponseType AddUserForbids(AddUserForbidsRequestType AddUserForbidsRequest1) {
            AddUserForbidsRequest request = new AddUserForbidsRequest();
            request.AddUserForbidsRequest1 = AddUserForbidsRequest1;
            return ((Dynect)this).AddUserForbids(request).AddUserForbidsResponse1;
        }
        
        /// <summary>
        /// This member forwards SetUserForbids to the channel unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetUserForbidsResponse Dynect.SetUserForbids(SetUserForbidsRequest request) {
            return base.Channel.SetUserForbids(request);
        }
        
        /// <summary>
        /// This method wraps the body, calls through the interface, and returns
        /// SetUserForbidsResponse1.
        /// </summary>
        public SetUserForbidsResponseType SetUserForbids(SetUserForbidsRequestType SetUserForbidsRequest1) {
            SetUserForbidsRequest request = new SetUserForbidsRequest();
            request.SetUserForbidsRequest1 = SetUserForbidsRequest1;
            return ((Dynect)this).SetUserForbids(request).SetUserForbidsResponse1;
        }
        
        /// <summary>
        /// This member forwards RemoveUserForbids to the channel unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveUserForbidsResponse Dynect.RemoveUserForbids(RemoveUserForbidsRequest request) {
            return base.Channel.RemoveUserForbids(request);
        }
        
        /// <summary>
        /// This method returns the body of the Remove reply for user forbids.
        /// </summary>
        public RemoveUserForbidsResponseType RemoveUserForbids(RemoveUserForbidsRequestType RemoveUserForbidsRequest1) {
            RemoveUserForbidsRequest request = new RemoveUserForbidsRequest();
            request.RemoveUserForbidsRequest1 = RemoveUserForbidsRequest1;
            return ((Dynect)this).RemoveUserForbids(request).RemoveUserForbidsResponse1;
        }
        
        /// <summary>
        /// The customer permission operations begin here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddCustomerPermissionsResponse Dynect.AddCustomerPermissions(AddCustomerPermissionsRequest request) {
            return base.Channel.AddCustomerPermissions(request);
        }
        
        /// <summary>
        /// For example, AddCustomerPermissions(c) places c in AddCustomerPermissionsRequest1 and
        /// returns AddCustomerPermissionsResponse1.
        /// </summary>
        public AddCustomerPermissionsResponseType AddCustomerPermissions(AddCustomerPermissionsRequestType AddCustomerPermissionsRequest1) {
            AddCustomerPermissionsRequest request = new AddCustomerPermissionsRequest();
            request.AddCustomerPermissionsRequest1 = AddCustomerPermissionsRequest1;
            return ((Dynect)this).AddCustomerPermissions(request).AddCustomerPermissionsResponse1;
        }
        
        /// <summary>
        /// This member forwards SetCustomerPermissions to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetCustomerPermissionsResponse Dynect.SetCustomerPermissions(SetCustomerPermissionsRequest request) {
            return base.Channel.SetCustomerPermissions(request);
        }
        
        /// <summary>
        /// This method uses the same wrap, cast and unwrap sequence; channel errors propagate to
        /// the caller.
        /// </summary>
        public SetCustomerPermissionsResponseType SetCustomerPermissions(SetCustomerPermissionsRequestType SetCustomerPermissionsRequest1) {
            SetCustomerPermissionsRequest request = new SetCustomerPermissionsRequest();
            request.SetCustomerPermissionsRequest1 = SetCustomerPermissionsRequest1;
            return ((Dynect)this).SetCustomerPermissions(request).SetCustomerPermissionsResponse1;
        }
        
        /// <summary>
        /// This member forwards RemoveCustomerPermissions to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveCustomerPermissionsResponse Dynect.RemoveCustomerPermissions(RemoveCustomerPermissionsRequest request) {
            return base.Channel.RemoveCustomerPermissions(request);
        }
        
        /// <summary>
        /// This method returns RemoveCustomerPermissionsResponse1 from the reply.
        /// </summary>
        public RemoveCustomerPermissionsResponseType RemoveCustomerPermissions(RemoveCustomerPermissionsRequestType RemoveCustomerPermissionsRequest1) {
            RemoveCustomerPermissionsRequest request = new RemoveCustomerPermissionsRequest();
            request.RemoveCustomerPermissionsRequest1 = RemoveCustomerPermissionsRequest1;
            return ((Dynect)this).RemoveCustomerPermissions(request).RemoveCustomerPermissionsResponse1;
        }
        
        /// <summary>
        /// The customer forbid operations begin here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddCustomerForbidsResponse Dynect.AddCustomerForbids(AddCustomerForbidsRequest request) {
            return base.Channel.AddCustomerForbids(request);
        }
        
        /// <summary>
        /// For example, AddCustomerForbids(c) wraps c in AddCustomerForbidsRequest1 and returns
        /// AddCustomerForbidsResponse1.
        /// </summary>
        public AddCustomerForbidsResponseType AddCustomerForbids(AddCustomerForbidsRequestType AddCustomerForbidsRequest1) {
            AddCustomerForbidsRequest request = new AddCustomerForbidsRequest();
            request.AddCustomerForbidsRequest1 = AddCustomerForbidsRequest1;
            return ((Dynect)this).AddCustomerForbids(request).AddCustomerForbidsResponse1;
        }
        
        /// <summary>
        /// This member forwards SetCustomerForbids to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetCustomerForbidsResponse Dynect.SetCustomerForbids(SetCustomerForbidsRequest request) {
            return base.Channel.SetCustomerForbids(request);
        }
        
        /// <summary>
        /// This method returns SetCustomerForbidsResponse1 after a blocking call.
        /// </summary>
        public SetCustomerForbidsResponseType SetCustomerForbids(SetCustomerForbidsRequestType SetCustomerForbidsRequest1) {
            SetCustomerForbidsRequest request = new SetCustomerForbidsRequest();
            request.SetCustomerForbidsRequest1 = SetCustomerForbidsRequest1;
            return ((Dynect)this).SetCustomerForbids(request).SetCustomerForbidsResponse1;
        }
        
        /// <summary>
        /// This member forwards RemoveCustomerForbids to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveCustomerForbidsResponse Dynect.RemoveCustomerForbids(RemoveCustomerForbidsRequest request) {
            return base.Channel.RemoveCustomerForbids(request);
        }
        
        /// <summary>
        /// This method returns the body of the Remove reply for customer forbids.
        /// </summary>
        public RemoveCustomerForbidsResponseType RemoveCustomerForbids(RemoveCustomerForbidsRequestType RemoveCustomerForbidsRequest1) {
            RemoveCustomerForbidsRequest request = new RemoveCustomerForbidsRequest();
            request.RemoveCustomerForbidsRequest1 = RemoveCustomerForbidsRequest1;
            return ((Dynect)this).RemoveCustomerForbids(request).RemoveCustomerForbidsResponse1;
        }
        
        /// <summary>
        /// The host stats flags operations are a Get/Set pair rather than an Add, Set, Remove
        /// triple.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetHostStatsFlagsResponse Dynect.GetHostStatsFlags(GetHostStatsFlagsRequest request) {
            return base.Channel.GetHostStatsFlags(request);
        }
        
        /// <summary>
        /// For example, GetHostStatsFlags(q) sends q inside GetHostStatsFlagsRequest1 and returns
        /// GetHostStatsFlagsResponse1.
        /// </summary>
        public GetHostStatsFlagsResponseType GetHostStatsFlags(GetHostStatsFlagsRequestType GetHostStatsFlagsRequest1) {
            GetHostStatsFlagsRequest request = new GetHostStatsFlagsRequest();
            request.GetHostStatsFlagsRequest1 = GetHostStatsFlagsRequest1;
            return ((Dynect)this).GetHostStatsFlags(request).GetHostStatsFlagsResponse1;
        }
        
        /// <summary>
        /// This member forwards SetHostStatsFlags to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetHostStatsFlagsResponse Dynect.SetHostStatsFlags(SetHostStatsFlagsRequest request) {
            return base.Channel.SetHostStatsFlags(request);
        }
        
        /// <summary>
        /// This method wraps the body and returns SetHostStatsFlagsResponse1.
        /// </summary>
        public SetHostStatsFlagsResponseType SetHostStatsFlags(SetHostStatsFlagsRequestType SetHostStatsFlagsRequest1) {
            SetHostStatsFlagsRequest request = new SetHostStatsFlagsRequest();
            request.SetHostStatsFlagsRequest1 = SetHostStatsFlagsRequest1;
            return ((Dynect)this).SetHostStatsFlags(request).SetHostStatsFlagsResponse1;
        }
        
        /// <summary>
        /// The TSIG key operations begin here: create, get one, get all, update and delete one.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateTSIGKeyResponse Dynect.CreateTSIGKey(CreateTSIGKeyRequest request) {
            return base.Channel.CreateTSIGKey(request);
        }
        
        /// <summary>
        /// For example, CreateTSIGKey(k) sends CreateTSIGKeyRequest{CreateTSIGKeyRequest1 = k} and
        /// returns CreateTSIGKeyResponse1.
        /// </summary>
        public CreateTSIGKeyResponseType CreateTSIGKey(CreateTSIGKeyRequestType CreateTSIGKeyRequest1) {
            CreateTSIGKeyRequest request = new CreateTSIGKeyRequest();
            request.CreateTSIGKeyRequest1 = CreateTSIGKeyRequest1;
            return ((Dynect)this).CreateTSIGKey(request).CreateTSIGKeyResponse1;
        }
        
        /// <summary>
        /// This member forwards GetOneTSIGKey to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneTSIGKeyResponse Dynect.GetOneTSIGKey(GetOneTSIGKeyRequest request) {
            return base.Channel.GetOneTSIGKey(request);
        }
        
        /// <summary>
        /// This method returns GetOneTSIGKeyResponse1 from the reply.
        /// </summary>
        public GetOneTSIGKeyResponseType GetOneTSIGKey(GetOneTSIGKeyRequestType GetOneTSIGKeyRequest1) {
            GetOneTSIGKeyRequest request = new GetOneTSIGKeyRequest();
            request.GetOneTSIGKeyRequest1 = GetOneTSIGKeyRequest1;
            return ((Dynect)this).GetOneTSIGKey(request).GetOneTSIGKeyResponse1;
        }
        
        /// <summary>
        /// GetTSIGKeys goes through the same channel forwarding as GetOneTSIGKey; any difference
        /// between the two lies only in the request and response types.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetTSIGKeysResponse Dynect.GetTSIGKeys(GetTSIGKeysRequest request) {
            return base.Channel.GetTSIGKeys(request);
        }
        
        /// <summary>
        /// This method wraps the body in GetTSIGKeysRequest1 and returns GetTSIGKeysResponse1.
        /// </summary>
        public GetTSIGKeysResponseType GetTSIGKeys(GetTSIGKeysRequestType GetTSIGKeysRequest1) {
            GetTSIGKeysRequest request = new GetTSIGKeysRequest();
            request.GetTSIGKeysRequest1 = GetTSIGKeysRequest1;
            return ((Dynect)this).GetTSIGKeys(request).GetTSIGKeysResponse1;
        }
        
        /// <summary>
        /// This member forwards UpdateTSIGKey to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateTSIGKeyResponse Dynect.UpdateTSIGKey(UpdateTSIGKeyRequest request) {
            return base.Channel.UpdateTSIGKey(request);
        }
        
        /// <summary>
        /// This method returns UpdateTSIGKeyResponse1 after the blocking call.
        /// </summary>
        public UpdateTSIGKeyResponseType UpdateTSIGKey(UpdateTSIGKeyRequestType UpdateTSIGKeyRequest1) {
            UpdateTSIGKeyRequest request = new UpdateTSIGKeyRequest();
            request.UpdateTSIGKeyRequest1 = UpdateTSIGKeyRequest1;
            return ((Dynect)this).UpdateTSIGKey(request).UpdateTSIGKeyResponse1;
        }
        
        /// <summary>
        /// This member forwards DeleteOneTSIGKey to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneTSIGKeyResponse Dynect.DeleteOneTSIGKey(DeleteOneTSIGKeyRequest request) {
            return base.Channel.DeleteOneTSIGKey(request);
        }
        
        /// <summary>
        /// This method returns DeleteOneTSIGKeyResponse1 from the reply.
        /// </summary>
        public DeleteOneTSIGKeyResponseType DeleteOneTSIGKey(DeleteOneTSIGKeyRequestType DeleteOneTSIGKeyRequest1) {
            DeleteOneTSIGKeyRequest request = new DeleteOneTSIGKeyRequest();
            request.DeleteOneTSIGKeyRequest1 = DeleteOneTSIGKeyRequest1;
            return ((Dynect)this).DeleteOneTSIGKey(request).DeleteOneTSIGKeyResponse1;
        }
        
        /// <summary>
        /// The zone operations begin here: create, get one, get all and delete one.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateZoneResponse Dynect.CreateZone(CreateZoneRequest request) {
            return base.Channel.CreateZone(request);
        }
        
        /// <summary>
        /// For example, CreateZone(z) sends CreateZoneRequest{CreateZoneRequest1 = z} and returns
        /// CreateZoneResponse1.
        /// </summary>
        public CreateZoneResponseType CreateZone(CreateZoneRequestType CreateZoneRequest1) {
            CreateZoneRequest request = new CreateZoneRequest();
            request.CreateZoneRequest1 = CreateZoneRequest1;
            return ((Dynect)this).CreateZone(request).CreateZoneResponse1;
        }
        
        /// <summary>
        /// This member forwards GetOneZone to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneZoneResponse Dynect.GetOneZone(GetOneZoneRequest request) {
            return base.Channel.GetOneZone(request);
        }
        
        /// <summary>
        /// This method wraps the body in GetOneZoneRequest1 and returns GetOneZoneResponse1.
        /// </summary>
        public GetOneZoneResponseType GetOneZone(GetOneZoneRequestType GetOneZoneRequest1) {
            GetOneZoneRequest request = new GetOneZoneRequest();
            request.GetOneZoneRequest1 = GetOneZoneRequest1;
            return ((Dynect)this).GetOneZone(request).GetOneZoneResponse1;
        }
        
        /// <summary>
        /// This member forwards GetZones to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetZonesResponse Dynect.GetZones(GetZonesRequest request) {
            return base.Channel.GetZones(request);
        }
        
        /// <summary>
        /// This method returns GetZonesResponse1 from the reply.
        /// </summary>
        public GetZonesResponseType GetZones(GetZonesRequestType GetZonesRequest1) {
            GetZonesRequest request = new GetZonesRequest();
            request.GetZonesRequest1 = GetZonesRequest1;
            return ((Dynect)this).GetZones(request).GetZonesResponse1;
        }
        
        /// <summary>
        /// This member forwards DeleteOneZone to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneZoneResponse Dynect.DeleteOneZone(DeleteOneZoneRequest request) {
            return base.Channel.DeleteOneZone(request);
        }
        
        /// <summary>
        /// This method returns DeleteOneZoneResponse1 after the blocking call.
        /// </summary>
        public DeleteOneZoneResponseType DeleteOneZone(DeleteOneZoneRequestType DeleteOneZoneRequest1) {
            DeleteOneZoneRequest request = new DeleteOneZoneRequest();
            request.DeleteOneZoneRequest1 = DeleteOneZoneRequest1;
            return ((Dynect)this).DeleteOneZone(request).DeleteOneZoneResponse1;
        }
        
        /// <summary>
        /// The secondary operations begin here: create, update, activate, deactivate, retransfer,
        /// get one and get all.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateSecondaryZoneResponse Dynect.CreateSecondaryZone(CreateSecondaryZoneRequest request) {
            return base.Channel.CreateSecondaryZone(request);
        }
        
        /// <summary>
        /// For example, CreateSecondaryZone(s) sends s inside CreateSecondaryZoneRequest1 and
        /// returns CreateSecondaryZoneResponse1.
        /// </summary>
        public CreateSecondaryZoneResponseType CreateSecondaryZone(CreateSecondaryZoneRequestType CreateSecondaryZoneRequest1) {
            CreateSecondaryZoneRequest request = new CreateSecondaryZoneRequest();
            request.CreateSecondaryZoneRequest1 = CreateSecondaryZoneRequest1;
            return ((Dynect)this).CreateSecondaryZone(request).CreateSecondaryZoneResponse1;
        }
        
        /// <summary>
        /// This member forwards UpdateSecondary to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateSecondaryResponse Dynect.UpdateSecondary(UpdateSecondaryRequest request) {
            return base.Channel.UpdateSecondary(request);
        }
        
        /// <summary>
        /// This method returns UpdateSecondaryResponse1.
        /// </summary>
        public UpdateSecondaryResponseType UpdateSecondary(UpdateSecondaryRequestType UpdateSecondaryRequest1) {
            UpdateSecondaryRequest request = new UpdateSecondaryRequest();
            request.UpdateSecondaryRequest1 = UpdateSecondaryRequest1;
            return ((Dynect)this).UpdateSecondary(request).UpdateSecondaryResponse1;
        }
        
        /// <summary>
        /// This member forwards ActivateSecondary to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateSecondaryResponse Dynect.ActivateSecondary(ActivateSecondaryRequest request) {
            return base.Channel.ActivateSecondary(request);
        }
        
        /// <summary>
        /// This method returns ActivateSecondaryResponse1.
        /// </summary>
        public ActivateSecondaryResponseType ActivateSecondary(ActivateSecondaryRequestType ActivateSecondaryRequest1) {
            ActivateSecondaryRequest request = new ActivateSecondaryRequest();
            request.ActivateSecondaryRequest1 = ActivateSecondaryRequest1;
            return ((Dynect)this).ActivateSecondary(request).ActivateSecondaryResponse1;
        }
        
        /// <summary>
        /// This member forwards DeactivateSecondary to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeactivateSecondaryResponse Dynect.DeactivateSecondary(DeactivateSecondaryRequest request) {
            return base.Channel.DeactivateSecondary(request);
        }
        
        /// <summary>
        /// This method returns DeactivateSecondaryResponse1.
        /// </summary>
        public DeactivateSecondaryResponseType DeactivateSecondary(DeactivateSecondaryRequestType DeactivateSecondaryRequest1) {
            DeactivateSecondaryRequest request = new DeactivateSecondaryRequest();
            request.DeactivateSecondaryRequest1 = DeactivateSecondaryRequest1;
            return ((Dynect)this).DeactivateSecondary(request).DeactivateSecondaryResponse1;
        }
        
        /// <summary>
        /// This member forwards RetransferSecondary to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RetransferSecondaryResponse Dynect.RetransferSecondary(RetransferSecondaryRequest request) {
            return base.Channel.RetransferSecondary(request);
        }
        
        /// <summary>
        /// This method returns RetransferSecondaryResponse1.
        /// </summary>
        public RetransferSecondaryResponseType RetransferSecondary(RetransferSecondaryRequestType RetransferSecondaryRequest1) {
            RetransferSecondaryRequest request = new RetransferSecondaryRequest();
            request.RetransferSecondaryRequest1 = RetransferSecondaryRequest1;
            return ((Dynect)this).RetransferSecondary(request).RetransferSecondaryResponse1;
        }
        
        /// <summary>
        /// This member forwards GetOneSecondary to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneSecondaryResponse Dynect.GetOneSecondary(GetOneSecondaryRequest request) {
            return base.Channel.GetOneSecondary(request);
        }
        
        /// <summary>
        /// This method wraps the body in GetOneSecondaryRequest1 and returns
        /// GetOneSecondaryResponse1.
        /// </summary>
        public GetOneSecondaryResponseType GetOneSecondary(GetOneSecondaryRequestType GetOneSecondaryRequest1) {
            GetOneSecondaryRequest request = new GetOneSecondaryRequest();
            request.GetOneSecondaryRequest1 = GetOneSecondaryRequest1;
            return ((Dynect)this).GetOneSecondary(request).GetOneSecondaryResponse1;
        }
        
        /// <summary>
        /// This member forwards GetSecondaries to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetSecondariesResponse Dynect.GetSecondaries(GetSecondariesRequest request) {
            return base.Channel.GetSecondaries(request);
        }
        
        /// <summary>
        /// This method returns GetSecondariesResponse1 from the reply.
        /// </summary>
        public GetSecondariesResponseType GetSecondaries(GetSecondariesRequestType GetSecondariesRequest1) {
            GetSecondariesRequest request = new GetSecondariesRequest();
            request.GetSecondariesRequest1 = GetSecondariesRequest1;
            return ((Dynect)this).GetSecondaries(request).GetSecondariesResponse1;
        }
        
        /// <summary>
        /// This member forwards GetZoneApex to the channel and returns the whole
        /// GetZoneApexResponse message. No public overload here unwraps it, so callers reach it
        /// through a Dynect reference, for example ((Dynect)client).GetZoneApex(request).
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetZoneApexResponse Dynect.GetZoneApex(GetZoneApexRequest request) {
            return base.Channel.GetZoneApex(request);
        }
    }
}
