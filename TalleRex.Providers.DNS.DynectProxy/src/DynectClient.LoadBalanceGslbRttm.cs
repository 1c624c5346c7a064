/*
 * Sends the load balance, GSLB and RTTM operations of the Dynect service contract through the WCF
 * channel that the ClientBase base class holds. Most operations appear as a pair of members. One
 * is an explicit implementation of the Dynect interface that passes a request message object
 * straight to base.Channel. The other is a public method that takes the bare request body, wraps
 * it in that message object, calls the explicit member through a cast of this to Dynect, and
 * returns the body taken out of the response message. No state is kept between calls apart from
 * the channel itself, and nothing here catches the exceptions that a channel call throws, so they
 * reach the caller unchanged.
 */
namespace TalleRex.Providers.DNS.DynectProxy {
    public partial class DynectClient : System.ServiceModel.ClientBase<Dynect>, Dynect {
        
        /// <summary>
        /// The Advanced browsable state hides this message-level member from ordinary code
        /// completion, so callers mostly see the body-level method below. Because it is an explicit
        /// interface implementation, it can only be called through a Dynect reference, never on a
        /// plain DynectClient variable.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneLoadBalanceResponse Dynect.DeleteOneLoadBalance(DeleteOneLoadBalanceRequest request) {
            // base.Channel is the proxy that ClientBase builds for the Dynect contract. The call
            // returns the response message directly, so it blocks until the service answers or the
            // call throws.
            return base.Channel.DeleteOneLoadBalance(request);
        }
        
        /// <summary>
        /// Public entry point for code holding a DynectClient. It takes and returns only the body
        /// types, so callers never build or unpack the message wrapper classes themselves.
        /// </summary>
        public DeleteOneLoadBalanceResponseType DeleteOneLoadBalance(DeleteOneLoadBalanceRequestType DeleteOneLoadBalanceRequest1) {
            // A new wrapper is built on every call and never stored, so separate calls do not
            // share request objects.
            DeleteOneLoadBalanceRequest inValue = new DeleteOneLoadBalanceRequest();
            // The wrapper's single field is given the caller's body as passed. The parameter name
            // matches that field name, so renaming the parameter would break callers that use
            // named arguments.
            inValue.DeleteOneLoadBalanceRequest1 = DeleteOneLoadBalanceRequest1;
            // The cast to Dynect is required to reach the explicit implementation above, because
            // explicit interface members are not visible through the class type. The argument is
            // the wrapper, not the body.
            DeleteOneLoadBalanceResponse retVal = ((Dynect)(this)).DeleteOneLoadBalance(inValue);
            // Only the body field of the response message reaches the caller. If the response
            // message itself were null, this member access would throw a NullReferenceException.
            return retVal.DeleteOneLoadBalanceResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateLoadBalanceResponse Dynect.ActivateLoadBalance(ActivateLoadBalanceRequest request) {
            // Like every explicit member in this class, it adds nothing between the caller and the
            // channel: it does no checks, logging or retries.
            return base.Channel.ActivateLoadBalance(request);
        }
        
        /// <summary>
        /// Follows the same wrap, call and unwrap steps as DeleteOneLoadBalance, using the Activate
        /// request and response types.
        /// </summary>
        public ActivateLoadBalanceResponseType ActivateLoadBalance(ActivateLoadBalanceRequestType ActivateLoadBalanceRequest1) {
            ActivateLoadBalanceRequest inValue = new ActivateLoadBalanceRequest();
            inValue.ActivateLoadBalanceRequest1 = ActivateLoadBalanceRequest1;
            // Trace: a caller passes body b, the line above sets
            // inValue.ActivateLoadBalanceRequest1 to b, this line sends inValue through the
            // explicit member to base.Channel, and the returned message's
            // ActivateLoadBalanceResponse1 is what the caller receives.
            ActivateLoadBalanceResponse retVal = ((Dynect)(this)).ActivateLoadBalance(inValue);
            return retVal.ActivateLoadBalanceResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeactivateLoadBalanceResponse Dynect.DeactivateLoadBalance(DeactivateLoadBalanceRequest request) {
            // Each operation has its own request and response message types, so the compiler
            // rejects any attempt to send an Activate message through the Deactivate member.
            return base.Channel.DeactivateLoadBalance(request);
        }
        
        public DeactivateLoadBalanceResponseType DeactivateLoadBalance(DeactivateLoadBalanceRequestType DeactivateLoadBalanceRequest1) {
            DeactivateLoadBalanceRequest inValue = new DeactivateLoadBalanceRequest();
            inValue.DeactivateLoadBalanceRequest1 = DeactivateLoadBalanceRequest1;
            // Any fault raised by the service, or any communication error, is thrown from this
            // line and is not caught anywhere in the method.
            DeactivateLoadBalanceResponse retVal = ((Dynect)(this)).DeactivateLoadBalance(inValue);
            return retVal.DeactivateLoadBalanceResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RecoverLoadBalanceResponse Dynect.RecoverLoadBalance(RecoverLoadBalanceRequest request) {
            // DynectClient implements Dynect, so removing an explicit member such as this one
            // fails compilation as long as the interface still declares the operation.
            return base.Channel.RecoverLoadBalance(request);
        }
        
        public RecoverLoadBalanceResponseType RecoverLoadBalance(RecoverLoadBalanceRequestType RecoverLoadBalanceRequest1) {
            RecoverLoadBalanceRequest inValue = new RecoverLoadBalanceRequest();
            inValue.RecoverLoadBalanceRequest1 = RecoverLoadBalanceRequest1;
            // Once an earlier call has left the channel faulted, WCF makes later calls through it
            // throw instead of reaching the service, and this wrapper does nothing to reopen the
            // channel.
            RecoverLoadBalanceResponse retVal = ((Dynect)(this)).RecoverLoadBalance(inValue);
            return retVal.RecoverLoadBalanceResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RecoverLoadBalanceIPResponse Dynect.RecoverLoadBalanceIP(RecoverLoadBalanceIPRequest request) {
            // RecoverLoadBalanceIP is a separate contract operation from RecoverLoadBalance, with
            // its own message pair. The two wrappers cannot be swapped for each other.
            return base.Channel.RecoverLoadBalanceIP(request);
        }
        
        /// <summary>
        /// The body type RecoverLoadBalanceIPRequestType is distinct from the RecoverLoadBalance
        /// body, so a body built for one operation cannot be passed to the other.
        /// </summary>
        public RecoverLoadBalanceIPResponseType RecoverLoadBalanceIP(RecoverLoadBalanceIPRequestType RecoverLoadBalanceIPRequest1) {
            RecoverLoadBalanceIPRequest inValue = new RecoverLoadBalanceIPRequest();
            inValue.RecoverLoadBalanceIPRequest1 = RecoverLoadBalanceIPRequest1;
            RecoverLoadBalanceIPResponse retVal = ((Dynect)(this)).RecoverLoadBalanceIP(inValue);
            // The returned body is whatever the channel deserialized. It is not validated or
            // converted here.
            return retVal.RecoverLoadBalanceIPResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateLoadBalancePoolEntryResponse Dynect.CreateLoadBalancePoolEntry(CreateLoadBalancePoolEntryRequest request) {
            // Pool entry operations begin here and use the same forwarding pattern as the load
            // balance operations above.
            return base.Channel.CreateLoadBalancePoolEntry(request);
        }
        
        /// <summary>
        /// Adding a new contract operation means adding both members of this pair: the explicit
        /// member to satisfy the interface, and the public wrapper for callers.
        /// </summary>
        public CreateLoadBalancePoolEntryResponseType CreateLoadBalancePoolEntry(CreateLoadBalancePoolEntryRequestType CreateLoadBalancePoolEntryRequest1) {
            CreateLoadBalancePoolEntryRequest inValue = new CreateLoadBalancePoolEntryRequest();
            inValue.CreateLoadBalancePoolEntryRequest1 = CreateLoadBalancePoolEntryRequest1;
            CreateLoadBalancePoolEntryResponse retVal = ((Dynect)(this)).CreateLoadBalancePoolEntry(inValue);
            // Returns the CreateLoadBalancePoolEntryResponse1 body, whose contents are decided by
            // the service reply.
            return retVal.CreateLoadBalancePoolEntryResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateLoadBalancePoolEntryResponse Dynect.UpdateLoadBalancePoolEntry(UpdateLoadBalancePoolEntryRequest request) {
            return base.Channel.UpdateLoadBalancePoolEntry(request);
        }
        
        /// <summary>
        /// The update body is sent exactly as given. Any decision about which fields to change is
        /// left to how the caller fills in UpdateLoadBalancePoolEntryRequestType.
        /// </summary>
        public UpdateLoadBalancePoolEntryResponseType UpdateLoadBalancePoolEntry(UpdateLoadBalancePoolEntryRequestType UpdateLoadBalancePoolEntryRequest1) {
            UpdateLoadBalancePoolEntryRequest inValue = new UpdateLoadBalancePoolEntryRequest();
            inValue.UpdateLoadBalancePoolEntryRequest1 = UpdateLoadBalancePoolEntryRequest1;
            UpdateLoadBalancePoolEntryResponse retVal = ((Dynect)(this)).UpdateLoadBalancePoolEntry(inValue);
            return retVal.UpdateLoadBalancePoolEntryResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneLoadBalancePoolEntryResponse Dynect.GetOneLoadBalancePoolEntry(GetOneLoadBalancePoolEntryRequest request) {
            // Reads go through the same channel as writes. Nothing is cached, so each call makes a
            // new service request.
            return base.Channel.GetOneLoadBalancePoolEntry(request);
        }
        
        public GetOneLoadBalancePoolEntryResponseType GetOneLoadBalancePoolEntry(GetOneLoadBalancePoolEntryRequestType GetOneLoadBalancePoolEntryRequest1) {
            GetOneLoadBalancePoolEntryRequest inValue = new GetOneLoadBalancePoolEntryRequest();
            inValue.GetOneLoadBalancePoolEntryRequest1 = GetOneLoadBalancePoolEntryRequest1;
            GetOneLoadBalancePoolEntryResponse retVal = ((Dynect)(this)).GetOneLoadBalancePoolEntry(inValue);
            // The single-entry read returns its body directly. Any shape of "not found" is
            // whatever the service and its message types produce.
            return retVal.GetOneLoadBalancePoolEntryResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetLoadBalancePoolEntriesResponse Dynect.GetLoadBalancePoolEntries(GetLoadBalancePoolEntriesRequest request) {
            // This is the list read for pool entries, forwarded unchanged like the single-entry
            // read.
            return base.Channel.GetLoadBalancePoolEntries(request);
        }
        
        public GetLoadBalancePoolEntriesResponseType GetLoadBalancePoolEntries(GetLoadBalancePoolEntriesRequestType GetLoadBalancePoolEntriesRequest1) {
            GetLoadBalancePoolEntriesRequest inValue = new GetLoadBalancePoolEntriesRequest();
            inValue.GetLoadBalancePoolEntriesRequest1 = GetLoadBalancePoolEntriesRequest1;
            GetLoadBalancePoolEntriesResponse retVal = ((Dynect)(this)).GetLoadBalancePoolEntries(inValue);
            // The list body is returned as received. No paging, filtering or sorting happens in
            // this wrapper.
            return retVal.GetLoadBalancePoolEntriesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneLoadBalancePoolEntryResponse Dynect.DeleteOneLoadBalancePoolEntry(DeleteOneLoadBalancePoolEntryRequest request) {
            // The delete message passes straight through. Whether the delete succeeded can only be
            // learned from the returned body or from a thrown fault.
            return base.Channel.DeleteOneLoadBalancePoolEntry(request);
        }
        
        public DeleteOneLoadBalancePoolEntryResponseType DeleteOneLoadBalancePoolEntry(DeleteOneLoadBalancePoolEntryRequestType DeleteOneLoadBalancePoolEntryRequest1) {
            DeleteOneLoadBalancePoolEntryRequest inValue = new DeleteOneLoadBalancePoolEntryRequest();
            inValue.DeleteOneLoadBalancePoolEntryRequest1 = DeleteOneLoadBalancePoolEntryRequest1;
            DeleteOneLoadBalancePoolEntryResponse retVal = ((Dynect)(this)).DeleteOneLoadBalancePoolEntry(inValue);
            // Returns DeleteOneLoadBalancePoolEntryResponse1, the last load balance body handled
            // before the GSLB operations start.
            return retVal.DeleteOneLoadBalancePoolEntryResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateGSLBResponse Dynect.CreateGSLB(CreateGSLBRequest request) {
            // GSLB operations start here. Their members have the same two-level layout as the load
            // balance ones, with GSLB message types.
            return base.Channel.CreateGSLB(request);
        }
        
        /// <summary>
        /// Because the public names match the operation names, a caller can switch between the load
        /// balance and GSLB wrappers by name alone, but the body types still have to match.
        /// </summary>
        public CreateGSLBResponseType CreateGSLB(CreateGSLBRequestType CreateGSLBRequest1) {
            CreateGSLBRequest inValue = new CreateGSLBRequest();
            inValue.CreateGSLBRequest1 = CreateGSLBRequest1;
            CreateGSLBResponse retVal = ((Dynect)(this)).CreateGSLB(inValue);
            // Yields the CreateGSLBResponse1 body. The CreateGSLBResponse wrapper is discarded
            // when this method returns.
            return retVal.CreateGSLBResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneGSLBResponse Dynect.GetOneGSLB(GetOneGSLBRequest request) {
            return base.Channel.GetOneGSLB(request);
        }
        
        /// <summary>
        /// A call with a GetOneGSLBRequestType body returns a GetOneGSLBResponseType body, and no
        /// other type can flow through this pair.
        /// </summary>
        public GetOneGSLBResponseType GetOneGSLB(GetOneGSLBRequestType GetOneGSLBRequest1) {
            GetOneGSLBRequest inValue = new GetOneGSLBRequest();
            inValue.GetOneGSLBRequest1 = GetOneGSLBRequest1;
            GetOneGSLBResponse retVal = ((Dynect)(this)).GetOneGSLB(inValue);
            return retVal.GetOneGSLBResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetGSLBsResponse Dynect.GetGSLBs(GetGSLBsRequest request) {
            // The plural read for GSLB is its own contract operation, separate from GetOneGSLB,
            // and has its own message types.
            return base.Channel.GetGSLBs(request);
        }
        
        public GetGSLBsResponseType GetGSLBs(GetGSLBsRequestType GetGSLBsRequest1) {
            GetGSLBsRequest inValue = new GetGSLBsRequest();
            inValue.GetGSLBsRequest1 = GetGSLBsRequest1;
            GetGSLBsResponse retVal = ((Dynect)(this)).GetGSLBs(inValue);
            // The GSLB list body is returned exactly as the channel produced it.
            return retVal.GetGSLBsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateGSLBResponse Dynect.UpdateGSLB(UpdateGSLBRequest request) {
            return base.Channel.UpdateGSLB(request);
        }
        
        /// <summary>
        /// The update wrapper takes the whole UpdateGSLBRequestType body. Building that body
        /// correctly is the caller's job.
        /// </summary>
        public UpdateGSLBResponseType UpdateGSLB(UpdateGSLBRequestType UpdateGSLBRequest1) {
            UpdateGSLBRequest inValue = new UpdateGSLBRequest();
            inValue.UpdateGSLBRequest1 = UpdateGSLBRequest1;
            UpdateGSLBResponse retVal = ((Dynect)(this)).UpdateGSLB(inValue);
            return retVal.UpdateGSLBResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneGSLBResponse Dynect.DeleteOneGSLB(DeleteOneGSLBRequest request) {
            return base.Channel.DeleteOneGSLB(request);
        }
        
        /// <summary>
        /// Like each public wrapper here, this method does not check its argument, so a null body
        /// is placed into the message and handed to the channel as is.
        /// </summary>
        public DeleteOneGSLBResponseType DeleteOneGSLB(DeleteOneGSLBRequestType DeleteOneGSLBRequest1) {
            DeleteOneGSLBRequest inValue = new DeleteOneGSLBRequest();
            inValue.DeleteOneGSLBRequest1 = DeleteOneGSLBRequest1;
            DeleteOneGSLBResponse retVal = ((Dynect)(this)).DeleteOneGSLB(inValue);
            return retVal.DeleteOneGSLBResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateGSLBResponse Dynect.ActivateGSLB(ActivateGSLBRequest request) {
            // Activation is forwarded exactly like the load balance and RTTM activations, but
            // through GSLB-specific message types.
            return base.Channel.ActivateGSLB(request);
        }
        
        public ActivateGSLBResponseType ActivateGSLB(ActivateGSLBRequestType ActivateGSLBRequest1) {
            ActivateGSLBRequest inValue = new ActivateGSLBRequest();
            inValue.ActivateGSLBRequest1 = ActivateGSLBRequest1;
            ActivateGSLBResponse retVal = ((Dynect)(this)).ActivateGSLB(inValue);
            return retVal.ActivateGSLBResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeactivateGSLBResponse Dynect.DeactivateGSLB(DeactivateGSLBRequest request) {
            // Deactivation forwards its DeactivateGSLBRequest message to the matching channel
            // operation unchanged.
            return base.Channel.DeactivateGSLB(request);
        }
        
        public DeactivateGSLBResponseType DeactivateGSLB(DeactivateGSLBRequestType DeactivateGSLBRequest1) {
            DeactivateGSLBRequest inValue = new DeactivateGSLBRequest();
            inValue.DeactivateGSLBRequest1 = DeactivateGSLBRequest1;
            DeactivateGSLBResponse retVal = ((Dynect)(this)).DeactivateGSLB(inValue);
            return retVal.DeactivateGSLBResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RecoverGSLBResponse Dynect.RecoverGSLB(RecoverGSLBRequest request) {
            return base.Channel.RecoverGSLB(request);
        }
        
        /// <summary>
        /// Recovery wrapper for GSLB; the separate IP-level recovery operation follows.
        /// </summary>
        public RecoverGSLBResponseType RecoverGSLB(RecoverGSLBRequestType RecoverGSLBRequest1) {
            RecoverGSLBRequest inValue = new RecoverGSLBRequest();
            inValue.RecoverGSLBRequest1 = RecoverGSLBRequest1;
            RecoverGSLBResponse retVal = ((Dynect)(this)).RecoverGSLB(inValue);
            return retVal.RecoverGSLBResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RecoverGSLBIPResponse Dynect.RecoverGSLBIP(RecoverGSLBIPRequest request) {
            return base.Channel.RecoverGSLBIP(request);
        }
        
        /// <summary>
        /// RecoverGSLBIP has its own body type, so a RecoverGSLBRequestType body does not compile
        /// here.
        /// </summary>
        public RecoverGSLBIPResponseType RecoverGSLBIP(RecoverGSLBIPRequestType RecoverGSLBIPRequest1) {
            RecoverGSLBIPRequest inValue = new RecoverGSLBIPRequest();
            inValue.RecoverGSLBIPRequest1 = RecoverGSLBIPRequest1;
            RecoverGSLBIPResponse retVal = ((Dynect)(this)).RecoverGSLBIP(inValue);
            return retVal.RecoverGSLBIPResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateGSLBRegionResponse Dynect.CreateGSLBRegion(CreateGSLBRegionRequest request) {
            // GSLB region operations start here and follow the same message forwarding.
            return base.Channel.CreateGSLBRegion(request);
        }
        
        /// <summary>
        /// The region create wrapper builds a CreateGSLBRegionRequest around the body and unwraps
        /// CreateGSLBRegionResponse1 from the reply.
        /// </summary>
        public CreateGSLBRegionResponseType CreateGSLBRegion(CreateGSLBRegionRequestType CreateGSLBRegionRequest1) {
            CreateGSLBRegionRequest inValue = new CreateGSLBRegionRequest();
            inValue.CreateGSLBRegionRequest1 = CreateGSLBRegionRequest1;
            CreateGSLBRegionResponse retVal = ((Dynect)(this)).CreateGSLBRegion(inValue);
            return retVal.CreateGSLBRegionResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneGSLBRegionResponse Dynect.GetOneGSLBRegion(GetOneGSLBRegionRequest request) {
            return base.Channel.GetOneGSLBRegion(request);
        }
        
        /// <summary>
        /// This is the single-region read. The plural GetGSLBRegions below is a separate operation.
        /// </summary>
        public GetOneGSLBRegionResponseType GetOneGSLBRegion(GetOneGSLBRegionRequestType GetOneGSLBRegionRequest1) {
            GetOneGSLBRegionRequest inValue = new GetOneGSLBRegionRequest();
            inValue.GetOneGSLBRegionRequest1 = GetOneGSLBRegionRequest1;
            GetOneGSLBRegionResponse retVal = ((Dynect)(this)).GetOneGSLBRegion(inValue);
            return retVal.GetOneGSLBRegionResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetGSLBRegionsResponse Dynect.GetGSLBRegions(GetGSLBRegionsRequest request) {
            return base.Channel.GetGSLBRegions(request);
        }
        
        /// <summary>
        /// The region list wrapper returns the GetGSLBRegionsResponse1 body unfiltered.
        /// </summary>
        public GetGSLBRegionsResponseType GetGSLBRegions(GetGSLBRegionsRequestType GetGSLBRegionsRequest1) {
            GetGSLBRegionsRequest inValue = new GetGSLBRegionsRequest();
            inValue.GetGSLBRegionsRequest1 = GetGSLBRegionsRequest1;
            GetGSLBRegionsResponse retVal = ((Dynect)(this)).GetGSLBRegions(inValue);
            return retVal.GetGSLBRegionsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateGSLBRegionResponse Dynect.UpdateGSLBRegion(UpdateGSLBRegionRequest request) {
            return base.Channel.UpdateGSLBRegion(request);
        }
        
        /// <summary>
        /// The region update body is sent unchanged, and the updated result comes back only inside
        /// UpdateGSLBRegionResponse1.
        /// </summary>
        public UpdateGSLBRegionResponseType UpdateGSLBRegion(UpdateGSLBRegionRequestType UpdateGSLBRegionRequest1) {
            UpdateGSLBRegionRequest inValue = new UpdateGSLBRegionRequest();
            inValue.UpdateGSLBRegionRequest1 = UpdateGSLBRegionRequest1;
            UpdateGSLBRegionResponse retVal = ((Dynect)(this)).UpdateGSLBRegion(inValue);
            return retVal.UpdateGSLBRegionResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneGSLBRegionResponse Dynect.DeleteOneGSLBRegion(DeleteOneGSLBRegionRequest request) {
            return base.Channel.DeleteOneGSLBRegion(request);
        }
        
        /// <summary>
        /// The region delete wrapper surfaces failures as exceptions from the channel call, not as
        /// a return code produced here.
        /// </summary>
        public DeleteOneGSLBRegionResponseType DeleteOneGSLBRegion(DeleteOneGSLBRegionRequestType DeleteOneGSLBRegionRequest1) {
            DeleteOneGSLBRegionRequest inValue = new DeleteOneGSLBRegionRequest();
            inValue.DeleteOneGSLBRegionRequest1 = DeleteOneGSLBRegionRequest1;
            DeleteOneGSLBRegionResponse retVal = ((Dynect)(this)).DeleteOneGSLBRegion(inValue);
            return retVal.DeleteOneGSLBRegionResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateGSLBRegionPoolEntryResponse Dynect.CreateGSLBRegionPoolEntry(CreateGSLBRegionPoolEntryRequest request) {
            // GSLB region pool entry operations start here and are the most deeply nested message
            // names in the contract.
            return base.Channel.CreateGSLBRegionPoolEntry(request);
        }
        
        /// <summary>
        /// The create wrapper for region pool entries takes a CreateGSLBRegionPoolEntryRequestType
        /// body and returns its matching response body.
        /// </summary>
        public CreateGSLBRegionPoolEntryResponseType CreateGSLBRegionPoolEntry(CreateGSLBRegionPoolEntryRequestType CreateGSLBRegionPoolEntryRequest1) {
            CreateGSLBRegionPoolEntryRequest inValue = new CreateGSLBRegionPoolEntryRequest();
            inValue.CreateGSLBRegionPoolEntryRequest1 = CreateGSLBRegionPoolEntryRequest1;
            CreateGSLBRegionPoolEntryResponse retVal = ((Dynect)(this)).CreateGSLBRegionPoolEntry(inValue);
            return retVal.CreateGSLBRegionPoolEntryResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateGSLBRegionPoolEntryResponse Dynect.UpdateGSLBRegionPoolEntry(UpdateGSLBRegionPoolEntryRequest request) {
            return base.Channel.UpdateGSLBRegionPoolEntry(request);
        }
        
        /// <summary>
        /// Forwards the update for a region pool entry with no changes to the body.
        /// </summary>
        public UpdateGSLBRegionPoolEntryResponseType UpdateGSLBRegionPoolEntry(UpdateGSLBRegionPoolEntryRequestType UpdateGSLBRegionPoolEntryRequest1) {
            UpdateGSLBRegionPoolEntryRequest inValue = new UpdateGSLBRegionPoolEntryRequest();
            inValue.UpdateGSLBRegionPoolEntryRequest1 = UpdateGSLBRegionPoolEntryRequest1;
            UpdateGSLBRegionPoolEntryResponse retVal = ((Dynect)(this)).UpdateGSLBRegionPoolEntry(inValue);
            return retVal.UpdateGSLBRegionPoolEntryResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneGSLBRegionPoolEntryResponse Dynect.GetOneGSLBRegionPoolEntry(GetOneGSLBRegionPoolEntryRequest request) {
            return base.Channel.GetOneGSLBRegionPoolEntry(request);
        }
        
        /// <summary>
        /// The single-entry read for region pools; the matching list read comes next.
        /// </summary>
        public GetOneGSLBRegionPoolEntryResponseType GetOneGSLBRegionPoolEntry(GetOneGSLBRegionPoolEntryRequestType GetOneGSLBRegionPoolEntryRequest1) {
            GetOneGSLBRegionPoolEntryRequest inValue = new GetOneGSLBRegionPoolEntryRequest();
            inValue.GetOneGSLBRegionPoolEntryRequest1 = GetOneGSLBRegionPoolEntryRequest1;
            GetOneGSLBRegionPoolEntryResponse retVal = ((Dynect)(this)).GetOneGSLBRegionPoolEntry(inValue);
            return retVal.GetOneGSLBRegionPoolEntryResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetGSLBRegionPoolEntriesResponse Dynect.GetGSLBRegionPoolEntries(GetGSLBRegionPoolEntriesRequest request) {
            return base.Channel.GetGSLBRegionPoolEntries(request);
        }
        
        /// <summary>
        /// Returns the list of region pool entries exactly as the service sent it.
        /// </summary>
        public GetGSLBRegionPoolEntriesResponseType GetGSLBRegionPoolEntries(GetGSLBRegionPoolEntriesRequestType GetGSLBRegionPoolEntriesRequest1) {
            GetGSLBRegionPoolEntriesRequest inValue = new GetGSLBRegionPoolEntriesRequest();
            inValue.GetGSLBRegionPoolEntriesRequest1 = GetGSLBRegionPoolEntriesRequest1;
            GetGSLBRegionPoolEntriesResponse retVal = ((Dynect)(this)).GetGSLBRegionPoolEntries(inValue);
            return retVal.GetGSLBRegionPoolEntriesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneGSLBRegionPoolEntryResponse Dynect.DeleteOneGSLBRegionPoolEntry(DeleteOneGSLBRegionPoolEntryRequest request) {
            return base.Channel.DeleteOneGSLBRegionPoolEntry(request);
        }
        
        /// <summary>
        /// The delete for a region pool entry is the last GSLB operation before the RTTM group.
        /// </summary>
        public DeleteOneGSLBRegionPoolEntryResponseType DeleteOneGSLBRegionPoolEntry(DeleteOneGSLBRegionPoolEntryRequestType DeleteOneGSLBRegionPoolEntryRequest1) {
            DeleteOneGSLBRegionPoolEntryRequest inValue = new DeleteOneGSLBRegionPoolEntryRequest();
            inValue.DeleteOneGSLBRegionPoolEntryRequest1 = DeleteOneGSLBRegionPoolEntryRequest1;
            DeleteOneGSLBRegionPoolEntryResponse retVal = ((Dynect)(this)).DeleteOneGSLBRegionPoolEntry(inValue);
            return retVal.DeleteOneGSLBRegionPoolEntryResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateRTTMResponse Dynect.CreateRTTM(CreateRTTMRequest request) {
            // RTTM operations start here. They have the same explicit-and-public pairing as the
            // earlier groups.
            return base.Channel.CreateRTTM(request);
        }
        
        /// <summary>
        /// The RTTM create body goes out inside a fresh CreateRTTMRequest, and the reply's
        /// CreateRTTMResponse1 is returned.
        /// </summary>
        public CreateRTTMResponseType CreateRTTM(CreateRTTMRequestType CreateRTTMRequest1) {
            CreateRTTMRequest inValue = new CreateRTTMRequest();
            inValue.CreateRTTMRequest1 = CreateRTTMRequest1;
            CreateRTTMResponse retVal = ((Dynect)(this)).CreateRTTM(inValue);
            return retVal.CreateRTTMResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneRTTMResponse Dynect.GetOneRTTM(GetOneRTTMRequest request) {
            return base.Channel.GetOneRTTM(request);
        }
        
        /// <summary>
        /// This single RTTM read sends one request per call and caches nothing.
        /// </summary>
        public GetOneRTTMResponseType GetOneRTTM(GetOneRTTMRequestType GetOneRTTMRequest1) {
            GetOneRTTMRequest inValue = new GetOneRTTMRequest();
            inValue.GetOneRTTMRequest1 = GetOneRTTMRequest1;
            GetOneRTTMResponse retVal = ((Dynect)(this)).GetOneRTTM(inValue);
            return retVal.GetOneRTTMResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRTTMsResponse Dynect.GetRTTMs(GetRTTMsRequest request) {
            return base.Channel.GetRTTMs(request);
        }
        
        /// <summary>
        /// The RTTM list wrapper returns GetRTTMsResponse1 as received.
        /// </summary>
        public GetRTTMsResponseType GetRTTMs(GetRTTMsRequestType GetRTTMsRequest1) {
            GetRTTMsRequest inValue = new GetRTTMsRequest();
            inValue.GetRTTMsRequest1 = GetRTTMsRequest1;
            GetRTTMsResponse retVal = ((Dynect)(this)).GetRTTMs(inValue);
            return retVal.GetRTTMsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateRTTMResponse Dynect.UpdateRTTM(UpdateRTTMRequest request) {
            return base.Channel.UpdateRTTM(request);
        }
        
        /// <summary>
        /// The RTTM update body is forwarded unchanged through the explicit UpdateRTTM member.
        /// </summary>
        public UpdateRTTMResponseType UpdateRTTM(UpdateRTTMRequestType UpdateRTTMRequest1) {
            UpdateRTTMRequest inValue = new UpdateRTTMRequest();
            inValue.UpdateRTTMRequest1 = UpdateRTTMRequest1;
            UpdateRTTMResponse retVal = ((Dynect)(this)).UpdateRTTM(inValue);
            return retVal.UpdateRTTMResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneRTTMResponse Dynect.DeleteOneRTTM(DeleteOneRTTMRequest request) {
            return base.Channel.DeleteOneRTTM(request);
        }
        
        /// <summary>
        /// The RTTM delete wrapper passes any channel exception straight to the caller.
        /// </summary>
        public DeleteOneRTTMResponseType DeleteOneRTTM(DeleteOneRTTMRequestType DeleteOneRTTMRequest1) {
            DeleteOneRTTMRequest inValue = new DeleteOneRTTMRequest();
            inValue.DeleteOneRTTMRequest1 = DeleteOneRTTMRequest1;
            DeleteOneRTTMResponse retVal = ((Dynect)(this)).DeleteOneRTTM(inValue);
            return retVal.DeleteOneRTTMResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateRTTMResponse Dynect.ActivateRTTM(ActivateRTTMRequest request) {
            return base.Channel.ActivateRTTM(request);
        }
        
        /// <summary>
        /// RTTM activation uses ActivateRTTMRequestType, which is distinct from the load balance
        /// and GSLB activation bodies.
        /// </summary>
        public ActivateRTTMResponseType ActivateRTTM(ActivateRTTMRequestType ActivateRTTMRequest1) {
            ActivateRTTMRequest inValue = new ActivateRTTMRequest();
            inValue.ActivateRTTMRequest1 = ActivateRTTMRequest1;
            ActivateRTTMResponse retVal = ((Dynect)(this)).ActivateRTTM(inValue);
            return retVal.ActivateRTTMResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeactivateRTTMResponse Dynect.DeactivateRTTM(DeactivateRTTMRequest request) {
            return base.Channel.DeactivateRTTM(request);
        }
        
        /// <summary>
        /// Deactivates through the DeactivateRTTM contract operation with no local state change.
        /// </summary>
        public DeactivateRTTMResponseType DeactivateRTTM(DeactivateRTTMRequestType DeactivateRTTMRequest1) {
            DeactivateRTTMRequest inValue = new DeactivateRTTMRequest();
            inValue.DeactivateRTTMRequest1 = DeactivateRTTMRequest1;
            DeactivateRTTMResponse retVal = ((Dynect)(this)).DeactivateRTTM(inValue);
            return retVal.DeactivateRTTMResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RecoverRTTMResponse Dynect.RecoverRTTM(RecoverRTTMRequest request) {
            return base.Channel.RecoverRTTM(request);
        }
        
        /// <summary>
        /// RTTM recovery at the whole-object level; the IP-level variant follows.
        /// </summary>
        public RecoverRTTMResponseType RecoverRTTM(RecoverRTTMRequestType RecoverRTTMRequest1) {
            RecoverRTTMRequest inValue = new RecoverRTTMRequest();
            inValue.RecoverRTTMRequest1 = RecoverRTTMRequest1;
            RecoverRTTMResponse retVal = ((Dynect)(this)).RecoverRTTM(inValue);
            return retVal.RecoverRTTMResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RecoverRTTMIPResponse Dynect.RecoverRTTMIP(RecoverRTTMIPRequest request) {
            return base.Channel.RecoverRTTMIP(request);
        }
        
        /// <summary>
        /// RecoverRTTMIP is its own operation with its own wrapper and body types.
        /// </summary>
        public RecoverRTTMIPResponseType RecoverRTTMIP(RecoverRTTMIPRequestType RecoverRTTMIPRequest1) {
            RecoverRTTMIPRequest inValue = new RecoverRTTMIPRequest();
            inValue.RecoverRTTMIPRequest1 = RecoverRTTMIPRequest1;
            RecoverRTTMIPResponse retVal = ((Dynect)(this)).RecoverRTTMIP(inValue);
            return retVal.RecoverRTTMIPResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRTTMLogsResponse Dynect.GetRTTMLogs(GetRTTMLogsRequest request) {
            // The log read is RTTM-only in this class, with no load balance or GSLB counterpart
            // here, and it forwards exactly like the others.
            return base.Channel.GetRTTMLogs(request);
        }
        
        /// <summary>
        /// Returns the GetRTTMLogsResponse1 body. No paging or trimming of its contents happens in
        /// this wrapper.
        /// </summary>
        public GetRTTMLogsResponseType GetRTTMLogs(GetRTTMLogsRequestType GetRTTMLogsRequest1) {
            GetRTTMLogsRequest inValue = new GetRTTMLogsRequest();
            inValue.GetRTTMLogsRequest1 = GetRTTMLogsRequest1;
            GetRTTMLogsResponse retVal = ((Dynect)(this)).GetRTTMLogs(inValue);
            return retVal.GetRTTMLogsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRTTMRRSetsResponse Dynect.GetRTTMRRSets(GetRTTMRRSetsRequest request) {
            return base.Channel.GetRTTMRRSets(request);
        }
        
        /// <summary>
        /// Wraps the body in a GetRTTMRRSetsRequest and returns GetRTTMRRSetsResponse1 from the
        /// reply.
        /// </summary>
        public GetRTTMRRSetsResponseType GetRTTMRRSets(GetRTTMRRSetsRequestType GetRTTMRRSetsRequest1) {
            GetRTTMRRSetsRequest inValue = new GetRTTMRRSetsRequest();
            inValue.GetRTTMRRSetsRequest1 = GetRTTMRRSetsRequest1;
            GetRTTMRRSetsResponse retVal = ((Dynect)(this)).GetRTTMRRSets(inValue);
            return retVal.GetRTTMRRSetsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateRTTMRegionResponse Dynect.CreateRTTMRegion(CreateRTTMRegionRequest request) {
            // RTTM region operations start here, matching the GSLB region group above.
            return base.Channel.CreateRTTMRegion(request);
        }
        
        /// <summary>
        /// The RTTM region create wrapper uses CreateRTTMRegionRequestType, not the GSLB region
        /// body.
        /// </summary>
        public CreateRTTMRegionResponseType CreateRTTMRegion(CreateRTTMRegionRequestType CreateRTTMRegionRequest1) {
            CreateRTTMRegionRequest inValue = new CreateRTTMRegionRequest();
            inValue.CreateRTTMRegionRequest1 = CreateRTTMRegionRequest1;
            CreateRTTMRegionResponse retVal = ((Dynect)(this)).CreateRTTMRegion(inValue);
            return retVal.CreateRTTMRegionResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneRTTMRegionResponse Dynect.GetOneRTTMRegion(GetOneRTTMRegionRequest request) {
            return base.Channel.GetOneRTTMRegion(request);
        }
        
        /// <summary>
        /// The single RTTM region read forwards one request and returns its body.
        /// </summary>
        public GetOneRTTMRegionResponseType GetOneRTTMRegion(GetOneRTTMRegionRequestType GetOneRTTMRegionRequest1) {
            GetOneRTTMRegionRequest inValue = new GetOneRTTMRegionRequest();
            inValue.GetOneRTTMRegionRequest1 = GetOneRTTMRegionRequest1;
            GetOneRTTMRegionResponse retVal = ((Dynect)(this)).GetOneRTTMRegion(inValue);
            return retVal.GetOneRTTMRegionResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRTTMRegionsResponse Dynect.GetRTTMRegions(GetRTTMRegionsRequest request) {
            return base.Channel.GetRTTMRegions(request);
        }
        
        /// <summary>
        /// The RTTM region list body is returned unchanged to the caller.
        /// </summary>
        public GetRTTMRegionsResponseType GetRTTMRegions(GetRTTMRegionsRequestType GetRTTMRegionsRequest1) {
            GetRTTMRegionsRequest inValue = new GetRTTMRegionsRequest();
            inValue.GetRTTMRegionsRequest1 = GetRTTMRegionsRequest1;
            GetRTTMRegionsResponse retVal = ((Dynect)(this)).GetRTTMRegions(inValue);
            return retVal.GetRTTMRegionsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateRTTMRegionResponse Dynect.UpdateRTTMRegion(UpdateRTTMRegionRequest request) {
            // Like every explicit member here, this passes the UpdateRTTMRegionRequest message
            // unchanged to the channel's UpdateRTTMRegion operation and returns the response
            // message as is. Unlike the other operations, it has no public body-level wrapper, so
            // callers reach it only through a Dynect reference.
            return base.Channel.UpdateRTTMRegion(request);
        }
    }
}
