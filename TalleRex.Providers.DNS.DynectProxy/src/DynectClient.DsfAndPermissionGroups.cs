/*
 * Exposes the Dynect service's DSF, notifier, config-limit and permission operations as
 * synchronous calls on a WCF client derived from ClientBase<Dynect>. Most operations appear twice.
 * One form is an explicit Dynect interface implementation that hands a message-contract request
 * straight to base.Channel and returns the message-contract response. The other is a public
 * overload that takes the bare body type, wraps it in a new request message, calls the explicit
 * form through a cast to Dynect, and returns the body held by the response message. The class
 * keeps no state between calls beyond the channel that ClientBase owns, and nothing here catches
 * exceptions, so faults and communication errors reach the caller unchanged.
 */
namespace TalleRex.Providers.DNS.DynectProxy {
    public partial class DynectClient : System.ServiceModel.ClientBase<TalleRex.Providers.DNS.DynectProxy.Dynect>, TalleRex.Providers.DNS.DynectProxy.Dynect {
        
        /// <summary>
        /// Lets callers pass and receive the bare body types, so they never build the
        /// GetDSFRecordSetFailoverChainsRequest or GetDSFRecordSetFailoverChainsResponse message
        /// wrappers themselves.
        /// </summary>
        public GetDSFRecordSetFailoverChainsResponseType GetDSFRecordSetFailoverChains(GetDSFRecordSetFailoverChainsRequestType GetDSFRecordSetFailoverChainsRequest1) {
            // A new wrapper is created on every call, so no request state carries over from one
            // call to the next.
            GetDSFRecordSetFailoverChainsRequest inValue = new GetDSFRecordSetFailoverChainsRequest();
            // There is no null check on the argument. A null body is wrapped and sent as is, and
            // the serializer and the service decide what happens next.
            inValue.GetDSFRecordSetFailoverChainsRequest1 = GetDSFRecordSetFailoverChainsRequest1;
            // Interface members that take wrapper types are implemented explicitly in this class.
            // They can be reached only through an expression of type Dynect, not through this.
            // Without the cast, no member would accept the wrapper type and the call would not
            // compile.
            GetDSFRecordSetFailoverChainsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetDSFRecordSetFailoverChains(inValue);
            // Unwraps the body from the response message. If the interface call returned null,
            // this property access would throw NullReferenceException.
            return retVal.GetDSFRecordSetFailoverChainsResponse1;
        }
        
        /// <summary>
        /// EditorBrowsableState.Advanced hides this wrapper-typed member in editors set to hide
        /// advanced members, which steers callers to the body-typed overload that follows.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneDSFRecordSetFailoverChainResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneDSFRecordSetFailoverChain(TalleRex.Providers.DNS.DynectProxy.GetOneDSFRecordSetFailoverChainRequest request) {
            // ClientBase opens the client on the first call if it is not already open. The call
            // blocks until a reply arrives or the binding's timeout expires, and a service fault
            // surfaces as an exception.
            return base.Channel.GetOneDSFRecordSetFailoverChain(request);
        }
        
        /// <summary>
        /// Follows the same wrap, forward and unwrap sequence as the failover-chain listing above.
        /// The body goes into a GetOneDSFRecordSetFailoverChainRequest, and the body held by the
        /// response message is returned.
        /// </summary>
        public GetOneDSFRecordSetFailoverChainResponseType GetOneDSFRecordSetFailoverChain(GetOneDSFRecordSetFailoverChainRequestType GetOneDSFRecordSetFailoverChainRequest1) {
            // The wrapper must be filled before the interface call below. Otherwise the message
            // would be sent with an empty body.
            GetOneDSFRecordSetFailoverChainRequest inValue = new GetOneDSFRecordSetFailoverChainRequest();
            inValue.GetOneDSFRecordSetFailoverChainRequest1 = GetOneDSFRecordSetFailoverChainRequest1;
            // Dispatches to the explicit implementation two members above, which forwards the
            // message unchanged to base.Channel.
            GetOneDSFRecordSetFailoverChainResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneDSFRecordSetFailoverChain(inValue);
            return retVal.GetOneDSFRecordSetFailoverChainResponse1;
        }
        
        /// <summary>
        /// This explicit member, like the others of its kind, adds nothing to the request. It only
        /// forwards the message and passes back what the channel returns.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneDSFRecordSetFailoverChainResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneDSFRecordSetFailoverChain(TalleRex.Providers.DNS.DynectProxy.DeleteOneDSFRecordSetFailoverChainRequest request) {
            // If the client is already in the Faulted state, this call throws
            // CommunicationObjectFaultedException instead of reaching the service. A new client
            // instance is then needed.
            return base.Channel.DeleteOneDSFRecordSetFailoverChain(request);
        }
        
        /// <summary>
        /// Wraps the delete body, calls the explicit member through the interface, and returns
        /// DeleteOneDSFRecordSetFailoverChainResponse1 from the reply.
        /// </summary>
        public DeleteOneDSFRecordSetFailoverChainResponseType DeleteOneDSFRecordSetFailoverChain(DeleteOneDSFRecordSetFailoverChainRequestType DeleteOneDSFRecordSetFailoverChainRequest1) {
            DeleteOneDSFRecordSetFailoverChainRequest inValue = new DeleteOneDSFRecordSetFailoverChainRequest();
            inValue.DeleteOneDSFRecordSetFailoverChainRequest1 = DeleteOneDSFRecordSetFailoverChainRequest1;
            // Any exception thrown by the channel passes through this line unchanged, because no
            // member in this class catches.
            DeleteOneDSFRecordSetFailoverChainResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneDSFRecordSetFailoverChain(inValue);
            return retVal.DeleteOneDSFRecordSetFailoverChainResponse1;
        }
        
        /// <summary>
        /// This explicit member receives the whole CreateDSFRecordSetRequest message, so any
        /// message-contract headers the type defines travel with it to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateDSFRecordSetResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateDSFRecordSet(TalleRex.Providers.DNS.DynectProxy.CreateDSFRecordSetRequest request) {
            // The response message is returned as received, without unwrapping, to whoever called
            // through the Dynect interface.
            return base.Channel.CreateDSFRecordSet(request);
        }
        
        /// <summary>
        /// Returns CreateDSFRecordSetResponse1 from the reply, so callers get the body type rather
        /// than the message wrapper.
        /// </summary>
        public CreateDSFRecordSetResponseType CreateDSFRecordSet(CreateDSFRecordSetRequestType CreateDSFRecordSetRequest1) {
            CreateDSFRecordSetRequest inValue = new CreateDSFRecordSetRequest();
            inValue.CreateDSFRecordSetRequest1 = CreateDSFRecordSetRequest1;
            // The cast picks the explicit CreateDSFRecordSet above. The public overload with the
            // same name is not chosen, because it takes the body type rather than the wrapper.
            CreateDSFRecordSetResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateDSFRecordSet(inValue);
            return retVal.CreateDSFRecordSetResponse1;
        }
        
        /// <summary>
        /// This explicit member is hidden as advanced for the same reason as the others: callers
        /// are meant to use the body-typed UpdateDSFRecordSet overload.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateDSFRecordSetResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateDSFRecordSet(TalleRex.Providers.DNS.DynectProxy.UpdateDSFRecordSetRequest request) {
            // Forwards the UpdateDSFRecordSetRequest message to the channel proxy that ClientBase
            // built from the Dynect contract.
            return base.Channel.UpdateDSFRecordSet(request);
        }
        
        /// <summary>
        /// Wraps the update body in UpdateDSFRecordSetRequest, calls the interface form, and
        /// returns UpdateDSFRecordSetResponse1.
        /// </summary>
        public UpdateDSFRecordSetResponseType UpdateDSFRecordSet(UpdateDSFRecordSetRequestType UpdateDSFRecordSetRequest1) {
            UpdateDSFRecordSetRequest inValue = new UpdateDSFRecordSetRequest();
            inValue.UpdateDSFRecordSetRequest1 = UpdateDSFRecordSetRequest1;
            // Blocks the calling thread until the service replies or the call fails; this overload
            // offers no asynchronous path.
            UpdateDSFRecordSetResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateDSFRecordSet(inValue);
            return retVal.UpdateDSFRecordSetResponse1;
        }
        
        /// <summary>
        /// Explicit single-record-set fetch. It sends the message and returns the
        /// GetOneDSFRecordSetResponse wrapper as the channel delivered it.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneDSFRecordSetResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneDSFRecordSet(TalleRex.Providers.DNS.DynectProxy.GetOneDSFRecordSetRequest request) {
            return base.Channel.GetOneDSFRecordSet(request);
        }
        
        /// <summary>
        /// The same body-to-wrapper round trip, for GetOneDSFRecordSet. The returned value is
        /// whatever the response message holds in GetOneDSFRecordSetResponse1, null included.
        /// </summary>
        public GetOneDSFRecordSetResponseType GetOneDSFRecordSet(GetOneDSFRecordSetRequestType GetOneDSFRecordSetRequest1) {
            GetOneDSFRecordSetRequest inValue = new GetOneDSFRecordSetRequest();
            inValue.GetOneDSFRecordSetRequest1 = GetOneDSFRecordSetRequest1;
            // Calls back into this instance through the interface, so both forms share the same
            // channel and client state.
            GetOneDSFRecordSetResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneDSFRecordSet(inValue);
            return retVal.GetOneDSFRecordSetResponse1;
        }
        
        /// <summary>
        /// The explicit listing operation that the body-typed GetDSFRecordSets overload reaches
        /// through its interface cast.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetDSFRecordSetsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetDSFRecordSets(TalleRex.Providers.DNS.DynectProxy.GetDSFRecordSetsRequest request) {
            return base.Channel.GetDSFRecordSets(request);
        }
        
        /// <summary>
        /// Returns GetDSFRecordSetsResponse1. How many items it holds depends entirely on the
        /// service reply, because nothing here filters or pages.
        /// </summary>
        public GetDSFRecordSetsResponseType GetDSFRecordSets(GetDSFRecordSetsRequestType GetDSFRecordSetsRequest1) {
            GetDSFRecordSetsRequest inValue = new GetDSFRecordSetsRequest();
            inValue.GetDSFRecordSetsRequest1 = GetDSFRecordSetsRequest1;
            // The wrapper built two lines above is the only argument, so the request carries
            // exactly the body the caller supplied.
            GetDSFRecordSetsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetDSFRecordSets(inValue);
            return retVal.GetDSFRecordSetsResponse1;
        }
        
        /// <summary>
        /// Explicit delete of one DSF record set. The response message returns unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneDSFRecordSetResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneDSFRecordSet(TalleRex.Providers.DNS.DynectProxy.DeleteOneDSFRecordSetRequest request) {
            // If the client was closed or aborted earlier, the channel call fails with an
            // exception instead of reaching the service.
            return base.Channel.DeleteOneDSFRecordSet(request);
        }
        
        /// <summary>
        /// Wraps the delete body in DeleteOneDSFRecordSetRequest and returns
        /// DeleteOneDSFRecordSetResponse1 from the reply.
        /// </summary>
        public DeleteOneDSFRecordSetResponseType DeleteOneDSFRecordSet(DeleteOneDSFRecordSetRequestType DeleteOneDSFRecordSetRequest1) {
            DeleteOneDSFRecordSetRequest inValue = new DeleteOneDSFRecordSetRequest();
            inValue.DeleteOneDSFRecordSetRequest1 = DeleteOneDSFRecordSetRequest1;
            DeleteOneDSFRecordSetResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneDSFRecordSet(inValue);
            return retVal.DeleteOneDSFRecordSetResponse1;
        }
        
        /// <summary>
        /// Explicit record creation, hidden as advanced. It forwards CreateDSFRecordRequest to
        /// base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateDSFRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateDSFRecord(TalleRex.Providers.DNS.DynectProxy.CreateDSFRecordRequest request) {
            return base.Channel.CreateDSFRecord(request);
        }
        
        /// <summary>
        /// Body-typed record creation. It performs the same three steps: build
        /// CreateDSFRecordRequest, call the interface form, read CreateDSFRecordResponse1.
        /// </summary>
        public CreateDSFRecordResponseType CreateDSFRecord(CreateDSFRecordRequestType CreateDSFRecordRequest1) {
            CreateDSFRecordRequest inValue = new CreateDSFRecordRequest();
            inValue.CreateDSFRecordRequest1 = CreateDSFRecordRequest1;
            // Reaches the explicit CreateDSFRecord two members above. Overload resolution against
            // this alone would not find it.
            CreateDSFRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateDSFRecord(inValue);
            return retVal.CreateDSFRecordResponse1;
        }
        
        /// <summary>
        /// Explicit record update. It passes the UpdateDSFRecordRequest message through without
        /// change.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateDSFRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateDSFRecord(TalleRex.Providers.DNS.DynectProxy.UpdateDSFRecordRequest request) {
            return base.Channel.UpdateDSFRecord(request);
        }
        
        /// <summary>
        /// Wraps the update body and returns UpdateDSFRecordResponse1. The argument is not
        /// validated here.
        /// </summary>
        public UpdateDSFRecordResponseType UpdateDSFRecord(UpdateDSFRecordRequestType UpdateDSFRecordRequest1) {
            UpdateDSFRecordRequest inValue = new UpdateDSFRecordRequest();
            inValue.UpdateDSFRecordRequest1 = UpdateDSFRecordRequest1;
            UpdateDSFRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateDSFRecord(inValue);
            return retVal.UpdateDSFRecordResponse1;
        }
        
        /// <summary>
        /// Explicit single-record fetch that forwards GetOneDSFRecordRequest to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneDSFRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneDSFRecord(TalleRex.Providers.DNS.DynectProxy.GetOneDSFRecordRequest request) {
            return base.Channel.GetOneDSFRecord(request);
        }
        
        /// <summary>
        /// Builds GetOneDSFRecordRequest around the caller's body and returns
        /// GetOneDSFRecordResponse1 from the reply message.
        /// </summary>
        public GetOneDSFRecordResponseType GetOneDSFRecord(GetOneDSFRecordRequestType GetOneDSFRecordRequest1) {
            GetOneDSFRecordRequest inValue = new GetOneDSFRecordRequest();
            inValue.GetOneDSFRecordRequest1 = GetOneDSFRecordRequest1;
            // Any timeout or communication exception raised by the channel surfaces here and
            // leaves the method before the unwrap on the next line.
            GetOneDSFRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneDSFRecord(inValue);
            return retVal.GetOneDSFRecordResponse1;
        }
        
        /// <summary>
        /// Explicit listing of DSF records, returning the GetDSFRecordsResponse message as
        /// received.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetDSFRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetDSFRecords(TalleRex.Providers.DNS.DynectProxy.GetDSFRecordsRequest request) {
            return base.Channel.GetDSFRecords(request);
        }
        
        /// <summary>
        /// Body-typed record listing. It wraps the body in GetDSFRecordsRequest and returns
        /// GetDSFRecordsResponse1.
        /// </summary>
        public GetDSFRecordsResponseType GetDSFRecords(GetDSFRecordsRequestType GetDSFRecordsRequest1) {
            GetDSFRecordsRequest inValue = new GetDSFRecordsRequest();
            inValue.GetDSFRecordsRequest1 = GetDSFRecordsRequest1;
            GetDSFRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetDSFRecords(inValue);
            return retVal.GetDSFRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit single-record delete, forwarded to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneDSFRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneDSFRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneDSFRecordRequest request) {
            return base.Channel.DeleteOneDSFRecord(request);
        }
        
        /// <summary>
        /// Wraps the body in DeleteOneDSFRecordRequest and returns DeleteOneDSFRecordResponse1,
        /// following the same order as every other body-typed overload in this class.
        /// </summary>
        public DeleteOneDSFRecordResponseType DeleteOneDSFRecord(DeleteOneDSFRecordRequestType DeleteOneDSFRecordRequest1) {
            DeleteOneDSFRecordRequest inValue = new DeleteOneDSFRecordRequest();
            inValue.DeleteOneDSFRecordRequest1 = DeleteOneDSFRecordRequest1;
            DeleteOneDSFRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneDSFRecord(inValue);
            return retVal.DeleteOneDSFRecordResponse1;
        }
        
        /// <summary>
        /// Explicit node addition. The AddDSFNodeRequest message goes to the channel unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.AddDSFNodeResponse TalleRex.Providers.DNS.DynectProxy.Dynect.AddDSFNode(TalleRex.Providers.DNS.DynectProxy.AddDSFNodeRequest request) {
            return base.Channel.AddDSFNode(request);
        }
        
        /// <summary>
        /// Returns AddDSFNodeResponse1 after routing the wrapped body through the explicit
        /// AddDSFNode member.
        /// </summary>
        public AddDSFNodeResponseType AddDSFNode(AddDSFNodeRequestType AddDSFNodeRequest1) {
            AddDSFNodeRequest inValue = new AddDSFNodeRequest();
            inValue.AddDSFNodeRequest1 = AddDSFNodeRequest1;
            // The cast to Dynect is what makes the explicit AddDSFNode reachable. Removing the
            // cast breaks compilation rather than changing behaviour.
            AddDSFNodeResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).AddDSFNode(inValue);
            return retVal.AddDSFNodeResponse1;
        }
        
        /// <summary>
        /// Explicit plural update of nodes. It forwards UpdateDSFNodesRequest to the channel proxy.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateDSFNodesResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateDSFNodes(TalleRex.Providers.DNS.DynectProxy.UpdateDSFNodesRequest request) {
            return base.Channel.UpdateDSFNodes(request);
        }
        
        /// <summary>
        /// Wraps the body in UpdateDSFNodesRequest and returns UpdateDSFNodesResponse1 from the
        /// reply.
        /// </summary>
        public UpdateDSFNodesResponseType UpdateDSFNodes(UpdateDSFNodesRequestType UpdateDSFNodesRequest1) {
            UpdateDSFNodesRequest inValue = new UpdateDSFNodesRequest();
            inValue.UpdateDSFNodesRequest1 = UpdateDSFNodesRequest1;
            UpdateDSFNodesResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateDSFNodes(inValue);
            return retVal.UpdateDSFNodesResponse1;
        }
        
        /// <summary>
        /// Explicit node listing, returning the GetDSFNodesResponse wrapper as the channel
        /// delivered it.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetDSFNodesResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetDSFNodes(TalleRex.Providers.DNS.DynectProxy.GetDSFNodesRequest request) {
            return base.Channel.GetDSFNodes(request);
        }
        
        /// <summary>
        /// Body-typed node listing, built from the same wrap, call and unwrap steps.
        /// </summary>
        public GetDSFNodesResponseType GetDSFNodes(GetDSFNodesRequestType GetDSFNodesRequest1) {
            GetDSFNodesRequest inValue = new GetDSFNodesRequest();
            inValue.GetDSFNodesRequest1 = GetDSFNodesRequest1;
            GetDSFNodesResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetDSFNodes(inValue);
            return retVal.GetDSFNodesResponse1;
        }
        
        /// <summary>
        /// Explicit node delete that forwards DeleteOneDSFNodeRequest.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneDSFNodeResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneDSFNode(TalleRex.Providers.DNS.DynectProxy.DeleteOneDSFNodeRequest request) {
            return base.Channel.DeleteOneDSFNode(request);
        }
        
        /// <summary>
        /// Wraps the body in DeleteOneDSFNodeRequest and returns DeleteOneDSFNodeResponse1.
        /// Exceptions from the channel propagate unchanged.
        /// </summary>
        public DeleteOneDSFNodeResponseType DeleteOneDSFNode(DeleteOneDSFNodeRequestType DeleteOneDSFNodeRequest1) {
            DeleteOneDSFNodeRequest inValue = new DeleteOneDSFNodeRequest();
            inValue.DeleteOneDSFNodeRequest1 = DeleteOneDSFNodeRequest1;
            DeleteOneDSFNodeResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneDSFNode(inValue);
            return retVal.DeleteOneDSFNodeResponse1;
        }
        
        /// <summary>
        /// Explicit monitor creation. It sends CreateDSFMonitorRequest and returns the response
        /// message unwrapped by nothing.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateDSFMonitorResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateDSFMonitor(TalleRex.Providers.DNS.DynectProxy.CreateDSFMonitorRequest request) {
            // As with every channel call here, a service fault arrives as an exception rather than
            // as a null or empty response.
            return base.Channel.CreateDSFMonitor(request);
        }
        
        /// <summary>
        /// Wraps the body in CreateDSFMonitorRequest, calls the interface form, and returns
        /// CreateDSFMonitorResponse1.
        /// </summary>
        public CreateDSFMonitorResponseType CreateDSFMonitor(CreateDSFMonitorRequestType CreateDSFMonitorRequest1) {
            CreateDSFMonitorRequest inValue = new CreateDSFMonitorRequest();
            inValue.CreateDSFMonitorRequest1 = CreateDSFMonitorRequest1;
            CreateDSFMonitorResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateDSFMonitor(inValue);
            return retVal.CreateDSFMonitorResponse1;
        }
        
        /// <summary>
        /// Explicit monitor update, forwarded as is to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateDSFMonitorResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateDSFMonitor(TalleRex.Providers.DNS.DynectProxy.UpdateDSFMonitorRequest request) {
            return base.Channel.UpdateDSFMonitor(request);
        }
        
        /// <summary>
        /// Body-typed monitor update that returns UpdateDSFMonitorResponse1.
        /// </summary>
        public UpdateDSFMonitorResponseType UpdateDSFMonitor(UpdateDSFMonitorRequestType UpdateDSFMonitorRequest1) {
            UpdateDSFMonitorRequest inValue = new UpdateDSFMonitorRequest();
            inValue.UpdateDSFMonitorRequest1 = UpdateDSFMonitorRequest1;
            // Dispatches to the explicit UpdateDSFMonitor above. Because that member only
            // forwards, this overload adds the wrapping and nothing more.
            UpdateDSFMonitorResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateDSFMonitor(inValue);
            return retVal.UpdateDSFMonitorResponse1;
        }
        
        /// <summary>
        /// Explicit single-monitor fetch through the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneDSFMonitorResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneDSFMonitor(TalleRex.Providers.DNS.DynectProxy.GetOneDSFMonitorRequest request) {
            return base.Channel.GetOneDSFMonitor(request);
        }
        
        /// <summary>
        /// Wraps the body in GetOneDSFMonitorRequest and returns GetOneDSFMonitorResponse1.
        /// </summary>
        public GetOneDSFMonitorResponseType GetOneDSFMonitor(GetOneDSFMonitorRequestType GetOneDSFMonitorRequest1) {
            GetOneDSFMonitorRequest inValue = new GetOneDSFMonitorRequest();
            inValue.GetOneDSFMonitorRequest1 = GetOneDSFMonitorRequest1;
            GetOneDSFMonitorResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneDSFMonitor(inValue);
            return retVal.GetOneDSFMonitorResponse1;
        }
        
        /// <summary>
        /// Explicit monitor listing that passes GetDSFMonitorsRequest to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetDSFMonitorsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetDSFMonitors(TalleRex.Providers.DNS.DynectProxy.GetDSFMonitorsRequest request) {
            return base.Channel.GetDSFMonitors(request);
        }
        
        /// <summary>
        /// Body-typed monitor listing. Its result is the GetDSFMonitorsResponse1 body of the reply.
        /// </summary>
        public GetDSFMonitorsResponseType GetDSFMonitors(GetDSFMonitorsRequestType GetDSFMonitorsRequest1) {
            GetDSFMonitorsRequest inValue = new GetDSFMonitorsRequest();
            inValue.GetDSFMonitorsRequest1 = GetDSFMonitorsRequest1;
            GetDSFMonitorsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetDSFMonitors(inValue);
            return retVal.GetDSFMonitorsResponse1;
        }
        
        /// <summary>
        /// Explicit monitor delete, hidden as advanced like every other wrapper-typed member.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneDSFMonitorResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneDSFMonitor(TalleRex.Providers.DNS.DynectProxy.DeleteOneDSFMonitorRequest request) {
            return base.Channel.DeleteOneDSFMonitor(request);
        }
        
        /// <summary>
        /// Wraps the body in DeleteOneDSFMonitorRequest and returns DeleteOneDSFMonitorResponse1.
        /// </summary>
        public DeleteOneDSFMonitorResponseType DeleteOneDSFMonitor(DeleteOneDSFMonitorRequestType DeleteOneDSFMonitorRequest1) {
            DeleteOneDSFMonitorRequest inValue = new DeleteOneDSFMonitorRequest();
            inValue.DeleteOneDSFMonitorRequest1 = DeleteOneDSFMonitorRequest1;
            DeleteOneDSFMonitorResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneDSFMonitor(inValue);
            return retVal.DeleteOneDSFMonitorResponse1;
        }
        
        /// <summary>
        /// Explicit notifier attachment to a monitor. It forwards AddDSFMonitorNotifierRequest.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.AddDSFMonitorNotifierResponse TalleRex.Providers.DNS.DynectProxy.Dynect.AddDSFMonitorNotifier(TalleRex.Providers.DNS.DynectProxy.AddDSFMonitorNotifierRequest request) {
            return base.Channel.AddDSFMonitorNotifier(request);
        }
        
        /// <summary>
        /// Returns AddDSFMonitorNotifierResponse1 after the wrapped body goes through the interface
        /// form.
        /// </summary>
        public AddDSFMonitorNotifierResponseType AddDSFMonitorNotifier(AddDSFMonitorNotifierRequestType AddDSFMonitorNotifierRequest1) {
            AddDSFMonitorNotifierRequest inValue = new AddDSFMonitorNotifierRequest();
            inValue.AddDSFMonitorNotifierRequest1 = AddDSFMonitorNotifierRequest1;
            AddDSFMonitorNotifierResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).AddDSFMonitorNotifier(inValue);
            return retVal.AddDSFMonitorNotifierResponse1;
        }
        
        /// <summary>
        /// Explicit fetch of monitor sites, passed straight to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetDSFMonitorSitesResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetDSFMonitorSites(TalleRex.Providers.DNS.DynectProxy.GetDSFMonitorSitesRequest request) {
            return base.Channel.GetDSFMonitorSites(request);
        }
        
        /// <summary>
        /// Wraps the body in GetDSFMonitorSitesRequest and returns GetDSFMonitorSitesResponse1.
        /// </summary>
        public GetDSFMonitorSitesResponseType GetDSFMonitorSites(GetDSFMonitorSitesRequestType GetDSFMonitorSitesRequest1) {
            GetDSFMonitorSitesRequest inValue = new GetDSFMonitorSitesRequest();
            inValue.GetDSFMonitorSitesRequest1 = GetDSFMonitorSitesRequest1;
            GetDSFMonitorSitesResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetDSFMonitorSites(inValue);
            return retVal.GetDSFMonitorSitesResponse1;
        }
        
        /// <summary>
        /// Explicit notifier creation that forwards CreateNotifierRequest.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateNotifierResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateNotifier(TalleRex.Providers.DNS.DynectProxy.CreateNotifierRequest request) {
            return base.Channel.CreateNotifier(request);
        }
        
        /// <summary>
        /// Body-typed notifier creation. It performs one blocking round trip per call, with no
        /// retry.
        /// </summary>
        public CreateNotifierResponseType CreateNotifier(CreateNotifierRequestType CreateNotifierRequest1) {
            CreateNotifierRequest inValue = new CreateNotifierRequest();
            inValue.CreateNotifierRequest1 = CreateNotifierRequest1;
            CreateNotifierResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateNotifier(inValue);
            return retVal.CreateNotifierResponse1;
        }
        
        /// <summary>
        /// Explicit notifier update, sent unchanged through base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateNotifierResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateNotifier(TalleRex.Providers.DNS.DynectProxy.UpdateNotifierRequest request) {
            return base.Channel.UpdateNotifier(request);
        }
        
        /// <summary>
        /// Wraps the body in UpdateNotifierRequest and returns UpdateNotifierResponse1.
        /// </summary>
        public UpdateNotifierResponseType UpdateNotifier(UpdateNotifierRequestType UpdateNotifierRequest1) {
            UpdateNotifierRequest inValue = new UpdateNotifierRequest();
            inValue.UpdateNotifierRequest1 = UpdateNotifierRequest1;
            UpdateNotifierResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateNotifier(inValue);
            return retVal.UpdateNotifierResponse1;
        }
        
        /// <summary>
        /// Explicit single-notifier fetch.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneNotifierResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneNotifier(TalleRex.Providers.DNS.DynectProxy.GetOneNotifierRequest request) {
            return base.Channel.GetOneNotifier(request);
        }
        
        /// <summary>
        /// Wraps the body in GetOneNotifierRequest and returns GetOneNotifierResponse1 from the
        /// reply.
        /// </summary>
        public GetOneNotifierResponseType GetOneNotifier(GetOneNotifierRequestType GetOneNotifierRequest1) {
            GetOneNotifierRequest inValue = new GetOneNotifierRequest();
            inValue.GetOneNotifierRequest1 = GetOneNotifierRequest1;
            GetOneNotifierResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneNotifier(inValue);
            return retVal.GetOneNotifierResponse1;
        }
        
        /// <summary>
        /// Explicit notifier listing that forwards GetNotifiersRequest.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetNotifiersResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetNotifiers(TalleRex.Providers.DNS.DynectProxy.GetNotifiersRequest request) {
            return base.Channel.GetNotifiers(request);
        }
        
        /// <summary>
        /// Body-typed notifier listing that returns GetNotifiersResponse1.
        /// </summary>
        public GetNotifiersResponseType GetNotifiers(GetNotifiersRequestType GetNotifiersRequest1) {
            GetNotifiersRequest inValue = new GetNotifiersRequest();
            inValue.GetNotifiersRequest1 = GetNotifiersRequest1;
            GetNotifiersResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetNotifiers(inValue);
            return retVal.GetNotifiersResponse1;
        }
        
        /// <summary>
        /// Explicit notifier delete through the channel proxy.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneNotifierResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneNotifier(TalleRex.Providers.DNS.DynectProxy.DeleteOneNotifierRequest request) {
            return base.Channel.DeleteOneNotifier(request);
        }
        
        /// <summary>
        /// Wraps the body in DeleteOneNotifierRequest and returns DeleteOneNotifierResponse1.
        /// </summary>
        public DeleteOneNotifierResponseType DeleteOneNotifier(DeleteOneNotifierRequestType DeleteOneNotifierRequest1) {
            DeleteOneNotifierRequest inValue = new DeleteOneNotifierRequest();
            inValue.DeleteOneNotifierRequest1 = DeleteOneNotifierRequest1;
            DeleteOneNotifierResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneNotifier(inValue);
            return retVal.DeleteOneNotifierResponse1;
        }
        
        /// <summary>
        /// Explicit config-limit creation. The CreateConfigLimitRequest message is forwarded as is.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateConfigLimitResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateConfigLimit(TalleRex.Providers.DNS.DynectProxy.CreateConfigLimitRequest request) {
            return base.Channel.CreateConfigLimit(request);
        }
        
        /// <summary>
        /// Wraps the body in CreateConfigLimitRequest and returns CreateConfigLimitResponse1.
        /// </summary>
        public CreateConfigLimitResponseType CreateConfigLimit(CreateConfigLimitRequestType CreateConfigLimitRequest1) {
            CreateConfigLimitRequest inValue = new CreateConfigLimitRequest();
            inValue.CreateConfigLimitRequest1 = CreateConfigLimitRequest1;
            CreateConfigLimitResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateConfigLimit(inValue);
            return retVal.CreateConfigLimitResponse1;
        }
        
        /// <summary>
        /// Explicit single config-limit fetch.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneConfigLimitResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneConfigLimit(TalleRex.Providers.DNS.DynectProxy.GetOneConfigLimitRequest request) {
            return base.Channel.GetOneConfigLimit(request);
        }
        
        /// <summary>
        /// Body-typed single config-limit fetch that returns GetOneConfigLimitResponse1.
        /// </summary>
        public GetOneConfigLimitResponseType GetOneConfigLimit(GetOneConfigLimitRequestType GetOneConfigLimitRequest1) {
            GetOneConfigLimitRequest inValue = new GetOneConfigLimitRequest();
            inValue.GetOneConfigLimitRequest1 = GetOneConfigLimitRequest1;
            GetOneConfigLimitResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneConfigLimit(inValue);
            return retVal.GetOneConfigLimitResponse1;
        }
        
        /// <summary>
        /// Explicit config-limit listing through base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetConfigLimitsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetConfigLimits(TalleRex.Providers.DNS.DynectProxy.GetConfigLimitsRequest request) {
            return base.Channel.GetConfigLimits(request);
        }
        
        /// <summary>
        /// Wraps the body in GetConfigLimitsRequest and returns GetConfigLimitsResponse1.
        /// </summary>
        public GetConfigLimitsResponseType GetConfigLimits(GetConfigLimitsRequestType GetConfigLimitsRequest1) {
            GetConfigLimitsRequest inValue = new GetConfigLimitsRequest();
            inValue.GetConfigLimitsRequest1 = GetConfigLimitsRequest1;
            GetConfigLimitsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetConfigLimits(inValue);
            return retVal.GetConfigLimitsResponse1;
        }
        
        /// <summary>
        /// Explicit config-limit update that forwards UpdateConfigLimitRequest.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateConfigLimitResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateConfigLimit(TalleRex.Providers.DNS.DynectProxy.UpdateConfigLimitRequest request) {
            return base.Channel.UpdateConfigLimit(request);
        }
        
        /// <summary>
        /// Returns UpdateConfigLimitResponse1 after the wrapped body passes through the interface
        /// form.
        /// </summary>
        public UpdateConfigLimitResponseType UpdateConfigLimit(UpdateConfigLimitRequestType UpdateConfigLimitRequest1) {
            UpdateConfigLimitRequest inValue = new UpdateConfigLimitRequest();
            inValue.UpdateConfigLimitRequest1 = UpdateConfigLimitRequest1;
            UpdateConfigLimitResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateConfigLimit(inValue);
            return retVal.UpdateConfigLimitResponse1;
        }
        
        /// <summary>
        /// Explicit config-limit delete.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneConfigLimitResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneConfigLimit(TalleRex.Providers.DNS.DynectProxy.DeleteOneConfigLimitRequest request) {
            return base.Channel.DeleteOneConfigLimit(request);
        }
        
        /// <summary>
        /// Wraps the body in DeleteOneConfigLimitRequest and returns DeleteOneConfigLimitResponse1.
        /// </summary>
        public DeleteOneConfigLimitResponseType DeleteOneConfigLimit(DeleteOneConfigLimitRequestType DeleteOneConfigLimitRequest1) {
            DeleteOneConfigLimitRequest inValue = new DeleteOneConfigLimitRequest();
            inValue.DeleteOneConfigLimitRequest1 = DeleteOneConfigLimitRequest1;
            DeleteOneConfigLimitResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneConfigLimit(inValue);
            return retVal.DeleteOneConfigLimitResponse1;
        }
        
        /// <summary>
        /// Explicit permission-group creation that forwards CreatePermissionGroupRequest to the
        /// channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreatePermissionGroupResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreatePermissionGroup(TalleRex.Providers.DNS.DynectProxy.CreatePermissionGroupRequest request) {
            return base.Channel.CreatePermissionGroup(request);
        }
        
        /// <summary>
        /// Wraps the body in CreatePermissionGroupRequest and returns
        /// CreatePermissionGroupResponse1.
        /// </summary>
        public CreatePermissionGroupResponseType CreatePermissionGroup(CreatePermissionGroupRequestType CreatePermissionGroupRequest1) {
            CreatePermissionGroupRequest inValue = new CreatePermissionGroupRequest();
            inValue.CreatePermissionGroupRequest1 = CreatePermissionGroupRequest1;
            CreatePermissionGroupResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreatePermissionGroup(inValue);
            return retVal.CreatePermissionGroupResponse1;
        }
        
        /// <summary>
        /// Explicit single permission-group fetch.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOnePermissionGroupResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOnePermissionGroup(TalleRex.Providers.DNS.DynectProxy.GetOnePermissionGroupRequest request) {
            return base.Channel.GetOnePermissionGroup(request);
        }
        
        /// <summary>
        /// Body-typed fetch that returns GetOnePermissionGroupResponse1 from the reply message.
        /// </summary>
        public GetOnePermissionGroupResponseType GetOnePermissionGroup(GetOnePermissionGroupRequestType GetOnePermissionGroupRequest1) {
            GetOnePermissionGroupRequest inValue = new GetOnePermissionGroupRequest();
            inValue.GetOnePermissionGroupRequest1 = GetOnePermissionGroupRequest1;
            GetOnePermissionGroupResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOnePermissionGroup(inValue);
            return retVal.GetOnePermissionGroupResponse1;
        }
        
        /// <summary>
        /// Explicit permission-group listing, passed through unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetPermissionGroupsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetPermissionGroups(TalleRex.Providers.DNS.DynectProxy.GetPermissionGroupsRequest request) {
            return base.Channel.GetPermissionGroups(request);
        }
        
        /// <summary>
        /// Wraps the body in GetPermissionGroupsRequest and returns GetPermissionGroupsResponse1.
        /// </summary>
        public GetPermissionGroupsResponseType GetPermissionGroups(GetPermissionGroupsRequestType GetPermissionGroupsRequest1) {
            GetPermissionGroupsRequest inValue = new GetPermissionGroupsRequest();
            inValue.GetPermissionGroupsRequest1 = GetPermissionGroupsRequest1;
            GetPermissionGroupsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetPermissionGroups(inValue);
            return retVal.GetPermissionGroupsResponse1;
        }
        
        /// <summary>
        /// Explicit permission-group delete through the channel proxy.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOnePermissionGroupResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOnePermissionGroup(TalleRex.Providers.DNS.DynectProxy.DeleteOnePermissionGroupRequest request) {
            return base.Channel.DeleteOnePermissionGroup(request);
        }
        
        /// <summary>
        /// Wraps the body in DeleteOnePermissionGroupRequest and returns
        /// DeleteOnePermissionGroupResponse1.
        /// </summary>
        public DeleteOnePermissionGroupResponseType DeleteOnePermissionGroup(DeleteOnePermissionGroupRequestType DeleteOnePermissionGroupRequest1) {
            DeleteOnePermissionGroupRequest inValue = new DeleteOnePermissionGroupRequest();
            inValue.DeleteOnePermissionGroupRequest1 = DeleteOnePermissionGroupRequest1;
            DeleteOnePermissionGroupResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOnePermissionGroup(inValue);
            return retVal.DeleteOnePermissionGroupResponse1;
        }
        
        /// <summary>
        /// Explicit permission-group update that forwards UpdatePermissionGroupRequest.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdatePermissionGroupResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdatePermissionGroup(TalleRex.Providers.DNS.DynectProxy.UpdatePermissionGroupRequest request) {
            return base.Channel.UpdatePermissionGroup(request);
        }
        
        /// <summary>
        /// Wraps the body in UpdatePermissionGroupRequest and returns
        /// UpdatePermissionGroupResponse1.
        /// </summary>
        public UpdatePermissionGroupResponseType UpdatePermissionGroup(UpdatePermissionGroupRequestType UpdatePermissionGroupRequest1) {
            UpdatePermissionGroupRequest inValue = new UpdatePermissionGroupRequest();
            inValue.UpdatePermissionGroupRequest1 = UpdatePermissionGroupRequest1;
            UpdatePermissionGroupResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdatePermissionGroup(inValue);
            return retVal.UpdatePermissionGroupResponse1;
        }
        
        /// <summary>
        /// Explicit customer-permissions query, forwarded to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetCustomerPermissionsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetCustomerPermissions(TalleRex.Providers.DNS.DynectProxy.GetCustomerPermissionsRequest request) {
            return base.Channel.GetCustomerPermissions(request);
        }
        
        /// <summary>
        /// Wraps the body in GetCustomerPermissionsRequest and returns
        /// GetCustomerPermissionsResponse1.
        /// </summary>
        public GetCustomerPermissionsResponseType GetCustomerPermissions(GetCustomerPermissionsRequestType GetCustomerPermissionsRequest1) {
            GetCustomerPermissionsRequest inValue = new GetCustomerPermissionsRequest();
            inValue.GetCustomerPermissionsRequest1 = GetCustomerPermissionsRequest1;
            GetCustomerPermissionsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetCustomerPermissions(inValue);
            return retVal.GetCustomerPermissionsResponse1;
        }
        
        /// <summary>
        /// Explicit user-permissions query that passes GetUserPermissionsRequest to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetUserPermissionsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetUserPermissions(TalleRex.Providers.DNS.DynectProxy.GetUserPermissionsRequest request) {
            return base.Channel.GetUserPermissions(request);
        }
        
        /// <summary>
        /// Body-typed user-permissions query that returns GetUserPermissionsResponse1.
        /// </summary>
        public GetUserPermissionsResponseType GetUserPermissions(GetUserPermissionsRequestType GetUserPermissionsRequest1) {
            GetUserPermissionsRequest inValue = new GetUserPermissionsRequest();
            inValue.GetUserPermissionsRequest1 = GetUserPermissionsRequest1;
            GetUserPermissionsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetUserPermissions(inValue);
            return retVal.GetUserPermissionsResponse1;
        }
        
        /// <summary>
        /// Explicit permission check. The CheckPermissionsResponse message is returned as received,
        /// with no interpretation of its contents here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CheckPermissionsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CheckPermissions(TalleRex.Providers.DNS.DynectProxy.CheckPermissionsRequest request) {
            return base.Channel.CheckPermissions(request);
        }
        
        /// <summary>
        /// Wraps the body in CheckPermissionsRequest and returns CheckPermissionsResponse1. Any
        /// decision based on the result is left to the caller.
        /// </summary>
        public CheckPermissionsResponseType CheckPermissions(CheckPermissionsRequestType CheckPermissionsRequest1) {
            CheckPermissionsRequest inValue = new CheckPermissionsRequest();
            inValue.CheckPermissionsRequest1 = CheckPermissionsRequest1;
            CheckPermissionsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CheckPermissions(inValue);
            return retVal.CheckPermissionsResponse1;
        }
        
        /// <summary>
        /// Explicit operation that adds users to a permission group. It forwards
        /// AddPermissionGroupUsersRequest.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.AddPermissionGroupUsersResponse TalleRex.Providers.DNS.DynectProxy.Dynect.AddPermissionGroupUsers(TalleRex.Providers.DNS.DynectProxy.AddPermissionGroupUsersRequest request) {
            return base.Channel.AddPermissionGroupUsers(request);
        }
        
        /// <summary>
        /// Wraps the body in AddPermissionGroupUsersRequest and returns
        /// AddPermissionGroupUsersResponse1.
        /// </summary>
        public AddPermissionGroupUsersResponseType AddPermissionGroupUsers(AddPermissionGroupUsersRequestType AddPermissionGroupUsersRequest1) {
            AddPermissionGroupUsersRequest inValue = new AddPermissionGroupUsersRequest();
            inValue.AddPermissionGroupUsersRequest1 = AddPermissionGroupUsersRequest1;
            AddPermissionGroupUsersResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).AddPermissionGroupUsers(inValue);
            return retVal.AddPermissionGroupUsersResponse1;
        }
        
        /// <summary>
        /// Explicit operation that sets the users of a permission group, forwarded unchanged to the
        /// channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.SetPermissionGroupUsersResponse TalleRex.Providers.DNS.DynectProxy.Dynect.SetPermissionGroupUsers(TalleRex.Providers.DNS.DynectProxy.SetPermissionGroupUsersRequest request) {
            return base.Channel.SetPermissionGroupUsers(request);
        }
        
        /// <summary>
        /// Wraps the body in SetPermissionGroupUsersRequest and returns
        /// SetPermissionGroupUsersResponse1. Like every body-typed overload here, it blocks until
        /// the reply arrives or an exception is thrown.
        /// </summary>
        public SetPermissionGroupUsersResponseType SetPermissionGroupUsers(SetPermissionGroupUsersRequestType SetPermissionGroupUsersRequest1) {
            SetPermissionGroupUsersRequest inValue = new SetPermissionGroupUsersRequest();
            inValue.SetPermissionGroupUsersRequest1 = SetPermissionGroupUsersRequest1;
            SetPermissionGroupUsersResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).SetPermissionGroupUsers(inValue);
            return retVal.SetPermissionGroupUsersResponse1;
        }
        
        /// <summary>
        /// Explicit operation that removes users from a permission group. It hands
        /// RemovePermissionGroupUsersRequest to the channel and returns the response message.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.RemovePermissionGroupUsersResponse TalleRex.Providers.DNS.DynectProxy.Dynect.RemovePermissionGroupUsers(TalleRex.Providers.DNS.DynectProxy.RemovePermissionGroupUsersRequest request) {
            // Like the other forwards, this passes the message straight to base.Channel, whose
            // first use opens the client if it is not already open.
            return base.Channel.RemovePermissionGroupUsers(request);
        }
    }
}
