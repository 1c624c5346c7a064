/*
 * Exposes remote service operations on a WCF client, each as a pair of methods. The explicit
 * Dynect implementation hands a message-contract request straight to the channel held by
 * ClientBase. The public method takes the inner request type, wraps it in that message, calls the
 * explicit member through an interface cast, and returns the single member of the response
 * message. Every call uses the one channel owned by this client instance, and no method catches
 * exceptions, so communication, timeout and fault exceptions from the channel reach the caller
 * unchanged.
 */
namespace TalleRex.Providers.DNS.DynectProxy {
    public partial class DynectClient : System.ServiceModel.ClientBase<TalleRex.Providers.DNS.DynectProxy.Dynect>, TalleRex.Providers.DNS.DynectProxy.Dynect {
        
        /// <summary>
        /// Stores the caller's object in the UpdateRTTMRegionRequest1 member of a new message. It
        /// then calls the interface member through a cast, because an explicit implementation
        /// cannot be reached through the class type, and returns only UpdateRTTMRegionResponse1,
        /// dropping the message wrapper.
        /// </summary>
        public UpdateRTTMRegionResponseType UpdateRTTMRegion(UpdateRTTMRegionRequestType UpdateRTTMRegionRequest1) {
            UpdateRTTMRegionRequest inValue = new UpdateRTTMRegionRequest();
            inValue.UpdateRTTMRegionRequest1 = UpdateRTTMRegionRequest1;
            UpdateRTTMRegionResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateRTTMRegion(inValue);
            return retVal.UpdateRTTMRegionResponse1;
        }
        
        /// <summary>
        /// The Advanced browsable state keeps this member out of ordinary IntelliSense listings,
        /// and it can be called only through a Dynect-typed reference. It adds no logic:
        /// base.Channel serializes the message and returns the reply or throws.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneRTTMRegionResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneRTTMRegion(TalleRex.Providers.DNS.DynectProxy.DeleteOneRTTMRegionRequest request) {
            return base.Channel.DeleteOneRTTMRegion(request);
        }
        
        /// <summary>
        /// A DeleteOneRTTMRegionRequestType argument becomes the DeleteOneRTTMRegionRequest1
        /// member, and DeleteOneRTTMRegionResponse1 is returned. A null argument is not checked
        /// here and is stored in the message as it is.
        /// </summary>
        public DeleteOneRTTMRegionResponseType DeleteOneRTTMRegion(DeleteOneRTTMRegionRequestType DeleteOneRTTMRegionRequest1) {
            DeleteOneRTTMRegionRequest inValue = new DeleteOneRTTMRegionRequest();
            inValue.DeleteOneRTTMRegionRequest1 = DeleteOneRTTMRegionRequest1;
            DeleteOneRTTMRegionResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneRTTMRegion(inValue);
            return retVal.DeleteOneRTTMRegionResponse1;
        }
        
        /// <summary>
        /// Passes the CreateRTTMRegionPoolEntryRequest message to the shared channel unchanged. Any
        /// exception from the channel propagates to the public wrapper and on to its caller.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateRTTMRegionPoolEntryResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateRTTMRegionPoolEntry(TalleRex.Providers.DNS.DynectProxy.CreateRTTMRegionPoolEntryRequest request) {
            return base.Channel.CreateRTTMRegionPoolEntry(request);
        }
        
        /// <summary>
        /// Builds a fresh message object on every call, so concurrent calls share no request
        /// object, only the channel. Without the cast, the call below would not resolve to the
        /// explicit member taking CreateRTTMRegionPoolEntryRequest.
        /// </summary>
        public CreateRTTMRegionPoolEntryResponseType CreateRTTMRegionPoolEntry(CreateRTTMRegionPoolEntryRequestType CreateRTTMRegionPoolEntryRequest1) {
            CreateRTTMRegionPoolEntryRequest inValue = new CreateRTTMRegionPoolEntryRequest();
            inValue.CreateRTTMRegionPoolEntryRequest1 = CreateRTTMRegionPoolEntryRequest1;
            CreateRTTMRegionPoolEntryResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateRTTMRegionPoolEntry(inValue);
            return retVal.CreateRTTMRegionPoolEntryResponse1;
        }
        
        /// <summary>
        /// Sends the UpdateRTTMRegionPoolEntryRequest message through the channel and hands back
        /// the response message whole. Unwrapping it is left to the public overload.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateRTTMRegionPoolEntryResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateRTTMRegionPoolEntry(TalleRex.Providers.DNS.DynectProxy.UpdateRTTMRegionPoolEntryRequest request) {
            return base.Channel.UpdateRTTMRegionPoolEntry(request);
        }
        
        /// <summary>
        /// Wraps UpdateRTTMRegionPoolEntryRequest1, calls the explicit member, and returns the
        /// inner UpdateRTTMRegionPoolEntryResponse1 value, so callers never see the message
        /// contract types.
        /// </summary>
        public UpdateRTTMRegionPoolEntryResponseType UpdateRTTMRegionPoolEntry(UpdateRTTMRegionPoolEntryRequestType UpdateRTTMRegionPoolEntryRequest1) {
            UpdateRTTMRegionPoolEntryRequest inValue = new UpdateRTTMRegionPoolEntryRequest();
            inValue.UpdateRTTMRegionPoolEntryRequest1 = UpdateRTTMRegionPoolEntryRequest1;
            UpdateRTTMRegionPoolEntryResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateRTTMRegionPoolEntry(inValue);
            return retVal.UpdateRTTMRegionPoolEntryResponse1;
        }
        
        /// <summary>
        /// A direct channel call for GetOneRTTMRegionPoolEntry. Because the signature is
        /// synchronous, it returns only once the reply has been received or an exception has been
        /// raised.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneRTTMRegionPoolEntryResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneRTTMRegionPoolEntry(TalleRex.Providers.DNS.DynectProxy.GetOneRTTMRegionPoolEntryRequest request) {
            return base.Channel.GetOneRTTMRegionPoolEntry(request);
        }
        
        /// <summary>
        /// Follows the same three steps as every wrapper here: set
        /// GetOneRTTMRegionPoolEntryRequest1, invoke through the Dynect cast, and read
        /// GetOneRTTMRegionPoolEntryResponse1 from the returned message.
        /// </summary>
        public GetOneRTTMRegionPoolEntryResponseType GetOneRTTMRegionPoolEntry(GetOneRTTMRegionPoolEntryRequestType GetOneRTTMRegionPoolEntryRequest1) {
            GetOneRTTMRegionPoolEntryRequest inValue = new GetOneRTTMRegionPoolEntryRequest();
            inValue.GetOneRTTMRegionPoolEntryRequest1 = GetOneRTTMRegionPoolEntryRequest1;
            GetOneRTTMRegionPoolEntryResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneRTTMRegionPoolEntry(inValue);
            return retVal.GetOneRTTMRegionPoolEntryResponse1;
        }
        
        /// <summary>
        /// Forwards the GetRTTMRegionPoolEntriesRequest message to base.Channel and returns the
        /// channel's response message without inspecting it.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetRTTMRegionPoolEntriesResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetRTTMRegionPoolEntries(TalleRex.Providers.DNS.DynectProxy.GetRTTMRegionPoolEntriesRequest request) {
            return base.Channel.GetRTTMRegionPoolEntries(request);
        }
        
        /// <summary>
        /// Puts the argument into GetRTTMRegionPoolEntriesRequest1 and returns
        /// GetRTTMRegionPoolEntriesResponse1. Whatever the reply holds is passed back exactly as
        /// the channel deserialized it.
        /// </summary>
        public GetRTTMRegionPoolEntriesResponseType GetRTTMRegionPoolEntries(GetRTTMRegionPoolEntriesRequestType GetRTTMRegionPoolEntriesRequest1) {
            GetRTTMRegionPoolEntriesRequest inValue = new GetRTTMRegionPoolEntriesRequest();
            inValue.GetRTTMRegionPoolEntriesRequest1 = GetRTTMRegionPoolEntriesRequest1;
            GetRTTMRegionPoolEntriesResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetRTTMRegionPoolEntries(inValue);
            return retVal.GetRTTMRegionPoolEntriesResponse1;
        }
        
        /// <summary>
        /// Explicit channel pass-through for DeleteOneRTTMRegionPoolEntry, visible only through the
        /// interface type.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneRTTMRegionPoolEntryResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneRTTMRegionPoolEntry(TalleRex.Providers.DNS.DynectProxy.DeleteOneRTTMRegionPoolEntryRequest request) {
            return base.Channel.DeleteOneRTTMRegionPoolEntry(request);
        }
        
        /// <summary>
        /// Wraps the DeleteOneRTTMRegionPoolEntryRequestType argument in a new message. It
        /// dispatches through the interface cast and returns the
        /// DeleteOneRTTMRegionPoolEntryResponse1 member of the reply.
        /// </summary>
        public DeleteOneRTTMRegionPoolEntryResponseType DeleteOneRTTMRegionPoolEntry(DeleteOneRTTMRegionPoolEntryRequestType DeleteOneRTTMRegionPoolEntryRequest1) {
            DeleteOneRTTMRegionPoolEntryRequest inValue = new DeleteOneRTTMRegionPoolEntryRequest();
            inValue.DeleteOneRTTMRegionPoolEntryRequest1 = DeleteOneRTTMRegionPoolEntryRequest1;
            DeleteOneRTTMRegionPoolEntryResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneRTTMRegionPoolEntry(inValue);
            return retVal.DeleteOneRTTMRegionPoolEntryResponse1;
        }
        
        /// <summary>
        /// Hands the CreateHTTPRedirectRequest message to the channel owned by this ClientBase
        /// instance. If that client has been closed or aborted, the failure surfaces here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateHTTPRedirectResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateHTTPRedirect(TalleRex.Providers.DNS.DynectProxy.CreateHTTPRedirectRequest request) {
            return base.Channel.CreateHTTPRedirect(request);
        }
        
        /// <summary>
        /// Sets CreateHTTPRedirectRequest1 on a new CreateHTTPRedirectRequest, calls the explicit
        /// member, and unwraps CreateHTTPRedirectResponse1. The argument itself is never copied or
        /// altered.
        /// </summary>
        public CreateHTTPRedirectResponseType CreateHTTPRedirect(CreateHTTPRedirectRequestType CreateHTTPRedirectRequest1) {
            CreateHTTPRedirectRequest inValue = new CreateHTTPRedirectRequest();
            inValue.CreateHTTPRedirectRequest1 = CreateHTTPRedirectRequest1;
            CreateHTTPRedirectResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateHTTPRedirect(inValue);
            return retVal.CreateHTTPRedirectResponse1;
        }
        
        /// <summary>
        /// Returns the channel's GetOneHTTPRedirectResponse message directly. This explicit member
        /// is the only place in this pair that touches base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneHTTPRedirectResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneHTTPRedirect(TalleRex.Providers.DNS.DynectProxy.GetOneHTTPRedirectRequest request) {
            return base.Channel.GetOneHTTPRedirect(request);
        }
        
        /// <summary>
        /// Converts between the inner types callers use and the message contract the interface
        /// declares. GetOneHTTPRedirectRequest1 goes in and GetOneHTTPRedirectResponse1 comes out.
        /// </summary>
        public GetOneHTTPRedirectResponseType GetOneHTTPRedirect(GetOneHTTPRedirectRequestType GetOneHTTPRedirectRequest1) {
            GetOneHTTPRedirectRequest inValue = new GetOneHTTPRedirectRequest();
            inValue.GetOneHTTPRedirectRequest1 = GetOneHTTPRedirectRequest1;
            GetOneHTTPRedirectResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneHTTPRedirect(inValue);
            return retVal.GetOneHTTPRedirectResponse1;
        }
        
        /// <summary>
        /// Sends GetHTTPRedirectsRequest through the shared channel and returns the raw response
        /// message.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetHTTPRedirectsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetHTTPRedirects(TalleRex.Providers.DNS.DynectProxy.GetHTTPRedirectsRequest request) {
            return base.Channel.GetHTTPRedirects(request);
        }
        
        /// <summary>
        /// Wraps the argument as GetHTTPRedirectsRequest1 and returns GetHTTPRedirectsResponse1.
        /// Any exception from the channel call reaches the caller before the unwrapping step runs.
        /// </summary>
        public GetHTTPRedirectsResponseType GetHTTPRedirects(GetHTTPRedirectsRequestType GetHTTPRedirectsRequest1) {
            GetHTTPRedirectsRequest inValue = new GetHTTPRedirectsRequest();
            inValue.GetHTTPRedirectsRequest1 = GetHTTPRedirectsRequest1;
            GetHTTPRedirectsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetHTTPRedirects(inValue);
            return retVal.GetHTTPRedirectsResponse1;
        }
        
        /// <summary>
        /// Explicit interface member that forwards UpdateHTTPRedirectRequest to base.Channel
        /// without checks or changes.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateHTTPRedirectResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateHTTPRedirect(TalleRex.Providers.DNS.DynectProxy.UpdateHTTPRedirectRequest request) {
            return base.Channel.UpdateHTTPRedirect(request);
        }
        
        /// <summary>
        /// Builds the UpdateHTTPRedirectRequest envelope and calls through the cast, so that the
        /// explicit member runs rather than this overload. It returns UpdateHTTPRedirectResponse1.
        /// </summary>
        public UpdateHTTPRedirectResponseType UpdateHTTPRedirect(UpdateHTTPRedirectRequestType UpdateHTTPRedirectRequest1) {
            UpdateHTTPRedirectRequest inValue = new UpdateHTTPRedirectRequest();
            inValue.UpdateHTTPRedirectRequest1 = UpdateHTTPRedirectRequest1;
            UpdateHTTPRedirectResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateHTTPRedirect(inValue);
            return retVal.UpdateHTTPRedirectResponse1;
        }
        
        /// <summary>
        /// Forwards DeleteOneHTTPRedirectRequest to the channel. The Advanced browsable state hides
        /// it from default member listings.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneHTTPRedirectResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneHTTPRedirect(TalleRex.Providers.DNS.DynectProxy.DeleteOneHTTPRedirectRequest request) {
            return base.Channel.DeleteOneHTTPRedirect(request);
        }
        
        /// <summary>
        /// Fills DeleteOneHTTPRedirectRequest1 with the caller's object, invokes the explicit
        /// member, and returns DeleteOneHTTPRedirectResponse1 from the reply message.
        /// </summary>
        public DeleteOneHTTPRedirectResponseType DeleteOneHTTPRedirect(DeleteOneHTTPRedirectRequestType DeleteOneHTTPRedirectRequest1) {
            DeleteOneHTTPRedirectRequest inValue = new DeleteOneHTTPRedirectRequest();
            inValue.DeleteOneHTTPRedirectRequest1 = DeleteOneHTTPRedirectRequest1;
            DeleteOneHTTPRedirectResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneHTTPRedirect(inValue);
            return retVal.DeleteOneHTTPRedirectResponse1;
        }
        
        /// <summary>
        /// Pass-through to base.Channel for CreateAdvRedirectRule, returning the full
        /// CreateAdvRedirectRuleResponse message.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateAdvRedirectRuleResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateAdvRedirectRule(TalleRex.Providers.DNS.DynectProxy.CreateAdvRedirectRuleRequest request) {
            return base.Channel.CreateAdvRedirectRule(request);
        }
        
        /// <summary>
        /// Wraps the request type in CreateAdvRedirectRuleRequest, dispatches through the Dynect
        /// cast, and returns only CreateAdvRedirectRuleResponse1. A null argument is sent as a null
        /// body member.
        /// </summary>
        public CreateAdvRedirectRuleResponseType CreateAdvRedirectRule(CreateAdvRedirectRuleRequestType CreateAdvRedirectRuleRequest1) {
            CreateAdvRedirectRuleRequest inValue = new CreateAdvRedirectRuleRequest();
            inValue.CreateAdvRedirectRuleRequest1 = CreateAdvRedirectRuleRequest1;
            CreateAdvRedirectRuleResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateAdvRedirectRule(inValue);
            return retVal.CreateAdvRedirectRuleResponse1;
        }
        
        /// <summary>
        /// Sends the UpdateAdvRedirectRuleRequest message through the channel unchanged and returns
        /// its reply.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateAdvRedirectRuleResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateAdvRedirectRule(TalleRex.Providers.DNS.DynectProxy.UpdateAdvRedirectRuleRequest request) {
            return base.Channel.UpdateAdvRedirectRule(request);
        }
        
        /// <summary>
        /// Sets UpdateAdvRedirectRuleRequest1 on a new message per call, goes through the explicit
        /// member, and unwraps UpdateAdvRedirectRuleResponse1 for the caller.
        /// </summary>
        public UpdateAdvRedirectRuleResponseType UpdateAdvRedirectRule(UpdateAdvRedirectRuleRequestType UpdateAdvRedirectRuleRequest1) {
            UpdateAdvRedirectRuleRequest inValue = new UpdateAdvRedirectRuleRequest();
            inValue.UpdateAdvRedirectRuleRequest1 = UpdateAdvRedirectRuleRequest1;
            UpdateAdvRedirectRuleResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateAdvRedirectRule(inValue);
            return retVal.UpdateAdvRedirectRuleResponse1;
        }
        
        /// <summary>
        /// Explicit forwarding of GetOneAdvRedirectRuleRequest to base.Channel. Exceptions pass
        /// upward untouched.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneAdvRedirectRuleResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneAdvRedirectRule(TalleRex.Providers.DNS.DynectProxy.GetOneAdvRedirectRuleRequest request) {
            return base.Channel.GetOneAdvRedirectRule(request);
        }
        
        /// <summary>
        /// Places the argument in GetOneAdvRedirectRuleRequest1, calls the interface member through
        /// the cast, and returns GetOneAdvRedirectRuleResponse1.
        /// </summary>
        public GetOneAdvRedirectRuleResponseType GetOneAdvRedirectRule(GetOneAdvRedirectRuleRequestType GetOneAdvRedirectRuleRequest1) {
            GetOneAdvRedirectRuleRequest inValue = new GetOneAdvRedirectRuleRequest();
            inValue.GetOneAdvRedirectRuleRequest1 = GetOneAdvRedirectRuleRequest1;
            GetOneAdvRedirectRuleResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneAdvRedirectRule(inValue);
            return retVal.GetOneAdvRedirectRuleResponse1;
        }
        
        /// <summary>
        /// Hands GetAdvRedirectRulesRequest to the shared channel and returns the channel's
        /// response message as received.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetAdvRedirectRulesResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetAdvRedirectRules(TalleRex.Providers.DNS.DynectProxy.GetAdvRedirectRulesRequest request) {
            return base.Channel.GetAdvRedirectRules(request);
        }
        
        /// <summary>
        /// Wraps the argument as GetAdvRedirectRulesRequest1 and returns
        /// GetAdvRedirectRulesResponse1. The cast is required because the explicit member is not
        /// visible through this class type.
        /// </summary>
        public GetAdvRedirectRulesResponseType GetAdvRedirectRules(GetAdvRedirectRulesRequestType GetAdvRedirectRulesRequest1) {
            GetAdvRedirectRulesRequest inValue = new GetAdvRedirectRulesRequest();
            inValue.GetAdvRedirectRulesRequest1 = GetAdvRedirectRulesRequest1;
            GetAdvRedirectRulesResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetAdvRedirectRules(inValue);
            return retVal.GetAdvRedirectRulesResponse1;
        }
        
        /// <summary>
        /// Channel pass-through for DeleteOneAdvRedirectRule, callable only through a Dynect
        /// reference.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneAdvRedirectRuleResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneAdvRedirectRule(TalleRex.Providers.DNS.DynectProxy.DeleteOneAdvRedirectRuleRequest request) {
            return base.Channel.DeleteOneAdvRedirectRule(request);
        }
        
        /// <summary>
        /// Builds DeleteOneAdvRedirectRuleRequest around the caller's object, calls the explicit
        /// member, and returns the DeleteOneAdvRedirectRuleResponse1 member of the reply.
        /// </summary>
        public DeleteOneAdvRedirectRuleResponseType DeleteOneAdvRedirectRule(DeleteOneAdvRedirectRuleRequestType DeleteOneAdvRedirectRuleRequest1) {
            DeleteOneAdvRedirectRuleRequest inValue = new DeleteOneAdvRedirectRuleRequest();
            inValue.DeleteOneAdvRedirectRuleRequest1 = DeleteOneAdvRedirectRuleRequest1;
            DeleteOneAdvRedirectRuleResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneAdvRedirectRule(inValue);
            return retVal.DeleteOneAdvRedirectRuleResponse1;
        }
        
        /// <summary>
        /// Forwards the CreateAdvRedirectRequest message to base.Channel and returns the reply
        /// message whole.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateAdvRedirectResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateAdvRedirect(TalleRex.Providers.DNS.DynectProxy.CreateAdvRedirectRequest request) {
            return base.Channel.CreateAdvRedirect(request);
        }
        
        /// <summary>
        /// Sets CreateAdvRedirectRequest1, dispatches through the interface cast, and unwraps
        /// CreateAdvRedirectResponse1, keeping message contract types away from callers.
        /// </summary>
        public CreateAdvRedirectResponseType CreateAdvRedirect(CreateAdvRedirectRequestType CreateAdvRedirectRequest1) {
            CreateAdvRedirectRequest inValue = new CreateAdvRedirectRequest();
            inValue.CreateAdvRedirectRequest1 = CreateAdvRedirectRequest1;
            CreateAdvRedirectResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateAdvRedirect(inValue);
            return retVal.CreateAdvRedirectResponse1;
        }
        
        /// <summary>
        /// Explicit member that sends GetOneAdvRedirectRequest through the channel and returns the
        /// response message.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneAdvRedirectResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneAdvRedirect(TalleRex.Providers.DNS.DynectProxy.GetOneAdvRedirectRequest request) {
            return base.Channel.GetOneAdvRedirect(request);
        }
        
        /// <summary>
        /// Wraps the argument in GetOneAdvRedirectRequest, invokes the explicit member, and returns
        /// GetOneAdvRedirectResponse1 without checking it.
        /// </summary>
        public GetOneAdvRedirectResponseType GetOneAdvRedirect(GetOneAdvRedirectRequestType GetOneAdvRedirectRequest1) {
            GetOneAdvRedirectRequest inValue = new GetOneAdvRedirectRequest();
            inValue.GetOneAdvRedirectRequest1 = GetOneAdvRedirectRequest1;
            GetOneAdvRedirectResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneAdvRedirect(inValue);
            return retVal.GetOneAdvRedirectResponse1;
        }
        
        /// <summary>
        /// Passes GetAdvRedirectsRequest straight to the channel owned by this client instance.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetAdvRedirectsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetAdvRedirects(TalleRex.Providers.DNS.DynectProxy.GetAdvRedirectsRequest request) {
            return base.Channel.GetAdvRedirects(request);
        }
        
        /// <summary>
        /// Places the request in GetAdvRedirectsRequest1 and returns GetAdvRedirectsResponse1. A
        /// fresh message object is created on each call.
        /// </summary>
        public GetAdvRedirectsResponseType GetAdvRedirects(GetAdvRedirectsRequestType GetAdvRedirectsRequest1) {
            GetAdvRedirectsRequest inValue = new GetAdvRedirectsRequest();
            inValue.GetAdvRedirectsRequest1 = GetAdvRedirectsRequest1;
            GetAdvRedirectsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetAdvRedirects(inValue);
            return retVal.GetAdvRedirectsResponse1;
        }
        
        /// <summary>
        /// Sends UpdateAdvRedirectRequest via base.Channel and returns the reply message, adding no
        /// behavior of its own.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateAdvRedirectResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateAdvRedirect(TalleRex.Providers.DNS.DynectProxy.UpdateAdvRedirectRequest request) {
            return base.Channel.UpdateAdvRedirect(request);
        }
        
        /// <summary>
        /// Builds the UpdateAdvRedirectRequest envelope, calls through the Dynect cast, and returns
        /// the UpdateAdvRedirectResponse1 member.
        /// </summary>
        public UpdateAdvRedirectResponseType UpdateAdvRedirect(UpdateAdvRedirectRequestType UpdateAdvRedirectRequest1) {
            UpdateAdvRedirectRequest inValue = new UpdateAdvRedirectRequest();
            inValue.UpdateAdvRedirectRequest1 = UpdateAdvRedirectRequest1;
            UpdateAdvRedirectResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateAdvRedirect(inValue);
            return retVal.UpdateAdvRedirectResponse1;
        }
        
        /// <summary>
        /// Explicit channel pass-through for DeleteOneAdvRedirect. Any exception thrown by the
        /// channel propagates to the caller.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneAdvRedirectResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneAdvRedirect(TalleRex.Providers.DNS.DynectProxy.DeleteOneAdvRedirectRequest request) {
            return base.Channel.DeleteOneAdvRedirect(request);
        }
        
        /// <summary>
        /// Fills DeleteOneAdvRedirectRequest1, calls the explicit member, and returns
        /// DeleteOneAdvRedirectResponse1. A null argument is not checked here.
        /// </summary>
        public DeleteOneAdvRedirectResponseType DeleteOneAdvRedirect(DeleteOneAdvRedirectRequestType DeleteOneAdvRedirectRequest1) {
            DeleteOneAdvRedirectRequest inValue = new DeleteOneAdvRedirectRequest();
            inValue.DeleteOneAdvRedirectRequest1 = DeleteOneAdvRedirectRequest1;
            DeleteOneAdvRedirectResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneAdvRedirect(inValue);
            return retVal.DeleteOneAdvRedirectResponse1;
        }
        
        /// <summary>
        /// Forwards the CreateCDNManagerRequest message to the shared channel and returns its
        /// response message.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateCDNManagerResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateCDNManager(TalleRex.Providers.DNS.DynectProxy.CreateCDNManagerRequest request) {
            return base.Channel.CreateCDNManager(request);
        }
        
        /// <summary>
        /// Wraps the caller's object in CreateCDNManagerRequest, dispatches via the interface cast,
        /// and returns only CreateCDNManagerResponse1.
        /// </summary>
        public CreateCDNManagerResponseType CreateCDNManager(CreateCDNManagerRequestType CreateCDNManagerRequest1) {
            CreateCDNManagerRequest inValue = new CreateCDNManagerRequest();
            inValue.CreateCDNManagerRequest1 = CreateCDNManagerRequest1;
            CreateCDNManagerResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateCDNManager(inValue);
            return retVal.CreateCDNManagerResponse1;
        }
        
        /// <summary>
        /// Hands GetOneCDNManagerRequest to base.Channel unchanged. It is reachable only through
        /// the interface type.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneCDNManagerResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneCDNManager(TalleRex.Providers.DNS.DynectProxy.GetOneCDNManagerRequest request) {
            return base.Channel.GetOneCDNManager(request);
        }
        
        /// <summary>
        /// Sets GetOneCDNManagerRequest1, calls the explicit member, and unwraps
        /// GetOneCDNManagerResponse1 from the reply message.
        /// </summary>
        public GetOneCDNManagerResponseType GetOneCDNManager(GetOneCDNManagerRequestType GetOneCDNManagerRequest1) {
            GetOneCDNManagerRequest inValue = new GetOneCDNManagerRequest();
            inValue.GetOneCDNManagerRequest1 = GetOneCDNManagerRequest1;
            GetOneCDNManagerResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneCDNManager(inValue);
            return retVal.GetOneCDNManagerResponse1;
        }
        
        /// <summary>
        /// Pass-through to the channel for GetCDNManagers, returning the full
        /// GetCDNManagersResponse message.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetCDNManagersResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetCDNManagers(TalleRex.Providers.DNS.DynectProxy.GetCDNManagersRequest request) {
            return base.Channel.GetCDNManagers(request);
        }
        
        /// <summary>
        /// Places the argument in GetCDNManagersRequest1 and returns GetCDNManagersResponse1.
        /// Without the cast the call would not compile against the explicit member.
        /// </summary>
        public GetCDNManagersResponseType GetCDNManagers(GetCDNManagersRequestType GetCDNManagersRequest1) {
            GetCDNManagersRequest inValue = new GetCDNManagersRequest();
            inValue.GetCDNManagersRequest1 = GetCDNManagersRequest1;
            GetCDNManagersResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetCDNManagers(inValue);
            return retVal.GetCDNManagersResponse1;
        }
        
        /// <summary>
        /// Sends UpdateCDNManagerRequest through the shared channel and returns the reply message
        /// as received.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateCDNManagerResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateCDNManager(TalleRex.Providers.DNS.DynectProxy.UpdateCDNManagerRequest request) {
            return base.Channel.UpdateCDNManager(request);
        }
        
        /// <summary>
        /// Builds UpdateCDNManagerRequest per call, invokes the explicit member through the cast,
        /// and returns the UpdateCDNManagerResponse1 member.
        /// </summary>
        public UpdateCDNManagerResponseType UpdateCDNManager(UpdateCDNManagerRequestType UpdateCDNManagerRequest1) {
            UpdateCDNManagerRequest inValue = new UpdateCDNManagerRequest();
            inValue.UpdateCDNManagerRequest1 = UpdateCDNManagerRequest1;
            UpdateCDNManagerResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateCDNManager(inValue);
            return retVal.UpdateCDNManagerResponse1;
        }
        
        /// <summary>
        /// Explicit forwarding of DeleteOneCDNManagerRequest to base.Channel, with no checks or
        /// changes.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneCDNManagerResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneCDNManager(TalleRex.Providers.DNS.DynectProxy.DeleteOneCDNManagerRequest request) {
            return base.Channel.DeleteOneCDNManager(request);
        }
        
        /// <summary>
        /// Wraps the argument as DeleteOneCDNManagerRequest1 and returns
        /// DeleteOneCDNManagerResponse1 from the reply.
        /// </summary>
        public DeleteOneCDNManagerResponseType DeleteOneCDNManager(DeleteOneCDNManagerRequestType DeleteOneCDNManagerRequest1) {
            DeleteOneCDNManagerRequest inValue = new DeleteOneCDNManagerRequest();
            inValue.DeleteOneCDNManagerRequest1 = DeleteOneCDNManagerRequest1;
            DeleteOneCDNManagerResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneCDNManager(inValue);
            return retVal.DeleteOneCDNManagerResponse1;
        }
        
        /// <summary>
        /// Hands FailoverCDNManagerRequest to the channel and returns the response message. This
        /// member adds no retry and no state of its own.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.FailoverCDNManagerResponse TalleRex.Providers.DNS.DynectProxy.Dynect.FailoverCDNManager(TalleRex.Providers.DNS.DynectProxy.FailoverCDNManagerRequest request) {
            return base.Channel.FailoverCDNManager(request);
        }
        
        /// <summary>
        /// Sets FailoverCDNManagerRequest1, dispatches through the Dynect cast, and returns
        /// FailoverCDNManagerResponse1. Channel exceptions reach the caller unchanged.
        /// </summary>
        public FailoverCDNManagerResponseType FailoverCDNManager(FailoverCDNManagerRequestType FailoverCDNManagerRequest1) {
            FailoverCDNManagerRequest inValue = new FailoverCDNManagerRequest();
            inValue.FailoverCDNManagerRequest1 = FailoverCDNManagerRequest1;
            FailoverCDNManagerResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).FailoverCDNManager(inValue);
            return retVal.FailoverCDNManagerResponse1;
        }
        
        /// <summary>
        /// Channel pass-through for RecoverCDNManager, hidden from default member listings by the
        /// Advanced browsable state.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.RecoverCDNManagerResponse TalleRex.Providers.DNS.DynectProxy.Dynect.RecoverCDNManager(TalleRex.Providers.DNS.DynectProxy.RecoverCDNManagerRequest request) {
            return base.Channel.RecoverCDNManager(request);
        }
        
        /// <summary>
        /// Wraps the caller's object in RecoverCDNManagerRequest, calls the explicit member, and
        /// returns RecoverCDNManagerResponse1.
        /// </summary>
        public RecoverCDNManagerResponseType RecoverCDNManager(RecoverCDNManagerRequestType RecoverCDNManagerRequest1) {
            RecoverCDNManagerRequest inValue = new RecoverCDNManagerRequest();
            inValue.RecoverCDNManagerRequest1 = RecoverCDNManagerRequest1;
            RecoverCDNManagerResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).RecoverCDNManager(inValue);
            return retVal.RecoverCDNManagerResponse1;
        }
        
        /// <summary>
        /// Forwards GetNodeListRequest to base.Channel and returns the GetNodeListResponse message
        /// whole.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetNodeListResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetNodeList(TalleRex.Providers.DNS.DynectProxy.GetNodeListRequest request) {
            return base.Channel.GetNodeList(request);
        }
        
        /// <summary>
        /// Places the argument in GetNodeListRequest1, invokes through the interface cast, and
        /// unwraps GetNodeListResponse1 for the caller.
        /// </summary>
        public GetNodeListResponseType GetNodeList(GetNodeListRequestType GetNodeListRequest1) {
            GetNodeListRequest inValue = new GetNodeListRequest();
            inValue.GetNodeListRequest1 = GetNodeListRequest1;
            GetNodeListResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetNodeList(inValue);
            return retVal.GetNodeListResponse1;
        }
        
        /// <summary>
        /// Sends the PublishZoneRequest message via the shared channel. Control returns only after
        /// the reply arrives or an exception is raised.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.PublishZoneResponse TalleRex.Providers.DNS.DynectProxy.Dynect.PublishZone(TalleRex.Providers.DNS.DynectProxy.PublishZoneRequest request) {
            return base.Channel.PublishZone(request);
        }
        
        /// <summary>
        /// Builds PublishZoneRequest around the argument, calls the explicit member, and returns
        /// PublishZoneResponse1 without inspecting it.
        /// </summary>
        public PublishZoneResponseType PublishZone(PublishZoneRequestType PublishZoneRequest1) {
            PublishZoneRequest inValue = new PublishZoneRequest();
            inValue.PublishZoneRequest1 = PublishZoneRequest1;
            PublishZoneResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).PublishZone(inValue);
            return retVal.PublishZoneResponse1;
        }
        
        /// <summary>
        /// Explicit pass-through that hands PruneZoneRequest to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.PruneZoneResponse TalleRex.Providers.DNS.DynectProxy.Dynect.PruneZone(TalleRex.Providers.DNS.DynectProxy.PruneZoneRequest request) {
            return base.Channel.PruneZone(request);
        }
        
        /// <summary>
        /// Sets PruneZoneRequest1 on a fresh message, dispatches through the Dynect cast, and
        /// returns PruneZoneResponse1.
        /// </summary>
        public PruneZoneResponseType PruneZone(PruneZoneRequestType PruneZoneRequest1) {
            PruneZoneRequest inValue = new PruneZoneRequest();
            inValue.PruneZoneRequest1 = PruneZoneRequest1;
            PruneZoneResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).PruneZone(inValue);
            return retVal.PruneZoneResponse1;
        }
        
        /// <summary>
        /// Forwards FreezeZoneRequest to the channel owned by this client and returns the reply
        /// message unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.FreezeZoneResponse TalleRex.Providers.DNS.DynectProxy.Dynect.FreezeZone(TalleRex.Providers.DNS.DynectProxy.FreezeZoneRequest request) {
            return base.Channel.FreezeZone(request);
        }
        
        /// <summary>
        /// Wraps the argument as FreezeZoneRequest1, calls the explicit member, and returns
        /// FreezeZoneResponse1. A null argument is stored in the message as it is.
        /// </summary>
        public FreezeZoneResponseType FreezeZone(FreezeZoneRequestType FreezeZoneRequest1) {
            FreezeZoneRequest inValue = new FreezeZoneRequest();
            inValue.FreezeZoneRequest1 = FreezeZoneRequest1;
            FreezeZoneResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).FreezeZone(inValue);
            return retVal.FreezeZoneResponse1;
        }
        
        /// <summary>
        /// Channel pass-through for ThawZone, reachable only through a Dynect-typed reference.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ThawZoneResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ThawZone(TalleRex.Providers.DNS.DynectProxy.ThawZoneRequest request) {
            return base.Channel.ThawZone(request);
        }
        
        /// <summary>
        /// Builds ThawZoneRequest, invokes the explicit member via the cast, and returns the
        /// ThawZoneResponse1 member of the reply.
        /// </summary>
        public ThawZoneResponseType ThawZone(ThawZoneRequestType ThawZoneRequest1) {
            ThawZoneRequest inValue = new ThawZoneRequest();
            inValue.ThawZoneRequest1 = ThawZoneRequest1;
            ThawZoneResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ThawZone(inValue);
            return retVal.ThawZoneResponse1;
        }
        
        /// <summary>
        /// Sends RestoreZoneRequest through base.Channel and returns the full RestoreZoneResponse
        /// message.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.RestoreZoneResponse TalleRex.Providers.DNS.DynectProxy.Dynect.RestoreZone(TalleRex.Providers.DNS.DynectProxy.RestoreZoneRequest request) {
            return base.Channel.RestoreZone(request);
        }
        
        /// <summary>
        /// Places the caller's object in RestoreZoneRequest1 and returns RestoreZoneResponse1 once
        /// the explicit member completes.
        /// </summary>
        public RestoreZoneResponseType RestoreZone(RestoreZoneRequestType RestoreZoneRequest1) {
            RestoreZoneRequest inValue = new RestoreZoneRequest();
            inValue.RestoreZoneRequest1 = RestoreZoneRequest1;
            RestoreZoneResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).RestoreZone(inValue);
            return retVal.RestoreZoneResponse1;
        }
        
        /// <summary>
        /// Explicit forwarding of BlockZoneRequest to the shared channel, with any exception
        /// propagating to the caller.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.BlockZoneResponse TalleRex.Providers.DNS.DynectProxy.Dynect.BlockZone(TalleRex.Providers.DNS.DynectProxy.BlockZoneRequest request) {
            return base.Channel.BlockZone(request);
        }
        
        /// <summary>
        /// Wraps the argument in BlockZoneRequest, dispatches through the interface cast, and
        /// unwraps BlockZoneResponse1.
        /// </summary>
        public BlockZoneResponseType BlockZone(BlockZoneRequestType BlockZoneRequest1) {
            BlockZoneRequest inValue = new BlockZoneRequest();
            inValue.BlockZoneRequest1 = BlockZoneRequest1;
            BlockZoneResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).BlockZone(inValue);
            return retVal.BlockZoneResponse1;
        }
        
        /// <summary>
        /// Hands DeleteZoneChangesetRequest to base.Channel and returns the response message
        /// unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteZoneChangesetResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteZoneChangeset(TalleRex.Providers.DNS.DynectProxy.DeleteZoneChangesetRequest request) {
            return base.Channel.DeleteZoneChangeset(request);
        }
        
        /// <summary>
        /// Sets DeleteZoneChangesetRequest1, calls the explicit member, and returns
        /// DeleteZoneChangesetResponse1 to the caller.
        /// </summary>
        public DeleteZoneChangesetResponseType DeleteZoneChangeset(DeleteZoneChangesetRequestType DeleteZoneChangesetRequest1) {
            DeleteZoneChangesetRequest inValue = new DeleteZoneChangesetRequest();
            inValue.DeleteZoneChangesetRequest1 = DeleteZoneChangesetRequest1;
            DeleteZoneChangesetResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteZoneChangeset(inValue);
            return retVal.DeleteZoneChangesetResponse1;
        }
        
        /// <summary>
        /// Channel pass-through for GetZoneChangeset, hidden from ordinary listings by the Advanced
        /// browsable state.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetZoneChangesetResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetZoneChangeset(TalleRex.Providers.DNS.DynectProxy.GetZoneChangesetRequest request) {
            return base.Channel.GetZoneChangeset(request);
        }
        
        /// <summary>
        /// Builds GetZoneChangesetRequest per call, invokes through the Dynect cast, and returns
        /// GetZoneChangesetResponse1.
        /// </summary>
        public GetZoneChangesetResponseType GetZoneChangeset(GetZoneChangesetRequestType GetZoneChangesetRequest1) {
            GetZoneChangesetRequest inValue = new GetZoneChangesetRequest();
            inValue.GetZoneChangesetRequest1 = GetZoneChangesetRequest1;
            GetZoneChangesetResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetZoneChangeset(inValue);
            return retVal.GetZoneChangesetResponse1;
        }
        
        /// <summary>
        /// Forwards GetZoneNotesRequest to the shared channel and returns the reply message as
        /// received.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetZoneNotesResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetZoneNotes(TalleRex.Providers.DNS.DynectProxy.GetZoneNotesRequest request) {
            return base.Channel.GetZoneNotes(request);
        }
        
        /// <summary>
        /// Places the argument in GetZoneNotesRequest1, calls the explicit member, and unwraps
        /// GetZoneNotesResponse1.
        /// </summary>
        public GetZoneNotesResponseType GetZoneNotes(GetZoneNotesRequestType GetZoneNotesRequest1) {
            GetZoneNotesRequest inValue = new GetZoneNotesRequest();
            inValue.GetZoneNotesRequest1 = GetZoneNotesRequest1;
            GetZoneNotesResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetZoneNotes(inValue);
            return retVal.GetZoneNotesResponse1;
        }
        
        /// <summary>
        /// Sends UploadZoneFileRequest via base.Channel. Whatever the request type carries is
        /// serialized by the channel, not by this method.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UploadZoneFileResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UploadZoneFile(TalleRex.Providers.DNS.DynectProxy.UploadZoneFileRequest request) {
            return base.Channel.UploadZoneFile(request);
        }
        
        /// <summary>
        /// Wraps the caller's object as UploadZoneFileRequest1, dispatches through the interface
        /// cast, and returns UploadZoneFileResponse1.
        /// </summary>
        public UploadZoneFileResponseType UploadZoneFile(UploadZoneFileRequestType UploadZoneFileRequest1) {
            UploadZoneFileRequest inValue = new UploadZoneFileRequest();
            inValue.UploadZoneFileRequest1 = UploadZoneFileRequest1;
            UploadZoneFileResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UploadZoneFile(inValue);
            return retVal.UploadZoneFileResponse1;
        }
        
        /// <summary>
        /// Explicit pass-through that hands TransferZoneInRequest to the channel and returns its
        /// response message.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.TransferZoneInResponse TalleRex.Providers.DNS.DynectProxy.Dynect.TransferZoneIn(TalleRex.Providers.DNS.DynectProxy.TransferZoneInRequest request) {
            return base.Channel.TransferZoneIn(request);
        }
        
        /// <summary>
        /// Builds TransferZoneInRequest, invokes the explicit member, and returns the
        /// TransferZoneInResponse1 member without checks.
        /// </summary>
        public TransferZoneInResponseType TransferZoneIn(TransferZoneInRequestType TransferZoneInRequest1) {
            TransferZoneInRequest inValue = new TransferZoneInRequest();
            inValue.TransferZoneInRequest1 = TransferZoneInRequest1;
            TransferZoneInResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).TransferZoneIn(inValue);
            return retVal.TransferZoneInResponse1;
        }
        
        /// <summary>
        /// Forwards GetTransferStatusRequest to base.Channel unchanged. This is a separate
        /// synchronous call that shares no state with TransferZoneIn beyond the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetTransferStatusResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetTransferStatus(TalleRex.Providers.DNS.DynectProxy.GetTransferStatusRequest request) {
            return base.Channel.GetTransferStatus(request);
        }
        
        /// <summary>
        /// Sets GetTransferStatusRequest1, calls through the Dynect cast, and returns
        /// GetTransferStatusResponse1 from the reply.
        /// </summary>
        public GetTransferStatusResponseType GetTransferStatus(GetTransferStatusRequestType GetTransferStatusRequest1) {
            GetTransferStatusRequest inValue = new GetTransferStatusRequest();
            inValue.GetTransferStatusRequest1 = GetTransferStatusRequest1;
            GetTransferStatusResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetTransferStatus(inValue);
            return retVal.GetTransferStatusResponse1;
        }
        
        /// <summary>
        /// Channel pass-through for GetZoneConfigOptions, returning the whole response message.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetZoneConfigOptionsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetZoneConfigOptions(TalleRex.Providers.DNS.DynectProxy.GetZoneConfigOptionsRequest request) {
            return base.Channel.GetZoneConfigOptions(request);
        }
        
        /// <summary>
        /// Wraps the argument in GetZoneConfigOptionsRequest, invokes the explicit member, and
        /// unwraps GetZoneConfigOptionsResponse1.
        /// </summary>
        public GetZoneConfigOptionsResponseType GetZoneConfigOptions(GetZoneConfigOptionsRequestType GetZoneConfigOptionsRequest1) {
            GetZoneConfigOptionsRequest inValue = new GetZoneConfigOptionsRequest();
            inValue.GetZoneConfigOptionsRequest1 = GetZoneConfigOptionsRequest1;
            GetZoneConfigOptionsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetZoneConfigOptions(inValue);
            return retVal.GetZoneConfigOptionsResponse1;
        }
        
        /// <summary>
        /// Sends SetZoneConfigOptionsRequest through the shared channel and returns the reply
        /// message unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.SetZoneConfigOptionsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.SetZoneConfigOptions(TalleRex.Providers.DNS.DynectProxy.SetZoneConfigOptionsRequest request) {
            return base.Channel.SetZoneConfigOptions(request);
        }
        
        /// <summary>
        /// Places the caller's object in SetZoneConfigOptionsRequest1, dispatches through the cast,
        /// and returns SetZoneConfigOptionsResponse1.
        /// </summary>
        public SetZoneConfigOptionsResponseType SetZoneConfigOptions(SetZoneConfigOptionsRequestType SetZoneConfigOptionsRequest1) {
            SetZoneConfigOptionsRequest inValue = new SetZoneConfigOptionsRequest();
            inValue.SetZoneConfigOptionsRequest1 = SetZoneConfigOptionsRequest1;
            SetZoneConfigOptionsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).SetZoneConfigOptions(inValue);
            return retVal.SetZoneConfigOptionsResponse1;
        }
        
        /// <summary>
        /// Explicit forwarding of CreateIPTrackRequest to base.Channel. As with every explicit
        /// member here, channel exceptions are not caught.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateIPTrackResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateIPTrack(TalleRex.Providers.DNS.DynectProxy.CreateIPTrackRequest request) {
            return base.Channel.CreateIPTrack(request);
        }
        
        /// <summary>
        /// Builds CreateIPTrackRequest around the argument, calls the explicit member through the
        /// Dynect cast, and returns only CreateIPTrackResponse1.
        /// </summary>
        public CreateIPTrackResponseType CreateIPTrack(CreateIPTrackRequestType CreateIPTrackRequest1) {
            CreateIPTrackRequest inValue = new CreateIPTrackRequest();
            inValue.CreateIPTrackRequest1 = CreateIPTrackRequest1;
            CreateIPTrackResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateIPTrack(inValue);
            return retVal.CreateIPTrackResponse1;
        }
    }
}
