/*
 * Sends each operation of the Dynect service contract through a WCF ClientBase channel, using two
 * layers for every operation. A public method takes the bare body object, puts it into the
 * matching Request wrapper, and calls the explicit Dynect interface member by casting this. That
 * explicit member passes the wrapper to base.Channel. The public method then returns the body held
 * in the Response wrapper. Apart from the channel that ClientBase holds, nothing is cached or
 * shared between calls, so the operations can be called in any order. CS1591 missing-XML-comment
 * warnings are turned off for the class and restored after it.
 */
#pragma warning disable 1591

namespace TalleRex.Providers.DNS.DynectProxy {
    
    public partial class DynectClient : System.ServiceModel.ClientBase<TalleRex.Providers.DNS.DynectProxy.Dynect>, TalleRex.Providers.DNS.DynectProxy.Dynect {
        /// <summary>
        /// Explicit implementation of the Dynect contract member. The EditorBrowsable Advanced
        /// attribute keeps it out of default IntelliSense listings, so callers see the unwrapped
        /// overload first. It can be reached only through a Dynect-typed reference, which is why
        /// the public overload below casts this before calling it.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateNSRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateNSRecord(TalleRex.Providers.DNS.DynectProxy.UpdateNSRecordRequest request) {
            // Channel is the typed proxy that ClientBase exposes for the Dynect contract. The
            // request wrapper goes out as given and the response wrapper comes back unchanged.
            // There is no try/catch, so any fault or communication exception raised by the channel
            // reaches the caller directly.
            return base.Channel.UpdateNSRecord(request);
        }
        /// <summary>
        /// Public entry point that takes only the body object. Trace: body b becomes wrapper w with
        /// w.UpdateNSRecordRequest1 = b. The explicit member sends w through the channel, and the
        /// caller receives the UpdateNSRecordResponse1 body of the reply, never the wrapper.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.UpdateNSRecordResponseType UpdateNSRecord(TalleRex.Providers.DNS.DynectProxy.UpdateNSRecordRequestType UpdateNSRecordRequest1) {
            // A new wrapper is built on every call, so no request state carries over from one call
            // to the next.
            TalleRex.Providers.DNS.DynectProxy.UpdateNSRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.UpdateNSRecordRequest();
            inValue.UpdateNSRecordRequest1 = UpdateNSRecordRequest1;
            // The cast to Dynect is required because explicit interface members cannot be named
            // through the class type. Without the cast, the call would bind to this public
            // overload, whose parameter type does not accept the wrapper, and the code would not
            // compile.
            TalleRex.Providers.DNS.DynectProxy.UpdateNSRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateNSRecord(inValue);
            // Once its body has been read, the response wrapper is discarded, so callers never
            // hold a reference to it.
            return retVal.UpdateNSRecordResponse1;
        }
        
        /// <summary>
        /// Explicit member for DeleteNSRecords. Like the other explicit members here, it only
        /// passes its wrapper to the channel. Changes to the wire call belong in members like this
        /// one, while changes to what callers see belong in the public overload.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteNSRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteNSRecords(TalleRex.Providers.DNS.DynectProxy.DeleteNSRecordsRequest request) {
            return base.Channel.DeleteNSRecords(request);
        }
        
        /// <summary>
        /// Wraps the body as DeleteNSRecordsRequest1, calls through the interface and returns
        /// DeleteNSRecordsResponse1. No argument check runs before the assignment, so a null body
        /// is still placed inside a non-null wrapper.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteNSRecordsResponseType DeleteNSRecords(TalleRex.Providers.DNS.DynectProxy.DeleteNSRecordsRequestType DeleteNSRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.DeleteNSRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteNSRecordsRequest();
            inValue.DeleteNSRecordsRequest1 = DeleteNSRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteNSRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteNSRecords(inValue);
            return retVal.DeleteNSRecordsResponse1;
        }
        
        /// <summary>
        /// base.Channel is read on each call rather than kept in a field, so DeleteOneNSRecord
        /// always uses whichever channel ClientBase currently holds.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneNSRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneNSRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneNSRecordRequest request) {
            return base.Channel.DeleteOneNSRecord(request);
        }
        
        /// <summary>
        /// Trace for one call: body d is set as DeleteOneNSRecordRequest1 on a new wrapper, the
        /// explicit member sends that wrapper, and the reply's DeleteOneNSRecordResponse1 is handed
        /// back to the caller.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteOneNSRecordResponseType DeleteOneNSRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneNSRecordRequestType DeleteOneNSRecordRequest1) {
            TalleRex.Providers.DNS.DynectProxy.DeleteOneNSRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteOneNSRecordRequest();
            inValue.DeleteOneNSRecordRequest1 = DeleteOneNSRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteOneNSRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneNSRecord(inValue);
            return retVal.DeleteOneNSRecordResponse1;
        }

        /// <summary>
        /// First of the Replace*Records pairs. Each pair has the same forward-only body, and only
        /// the record type name changes from one pair to the next.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceARecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceARecords(TalleRex.Providers.DNS.DynectProxy.ReplaceARecordsRequest request) {
            return base.Channel.ReplaceARecords(request);
        }
        
        /// <summary>
        /// ReplaceARecords sends one ReplaceARecordsRequestType per call and has no batching or
        /// retry logic. A failed call surfaces once as an exception, and the caller must reissue it
        /// if needed.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceARecordsResponseType ReplaceARecords(TalleRex.Providers.DNS.DynectProxy.ReplaceARecordsRequestType ReplaceARecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceARecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceARecordsRequest();
            // Every wrapper property here ends in the 1 suffix. Adding an operation means matching
            // both the Request1 and Response1 names exactly, or the assignment and the return will
            // not compile.
            inValue.ReplaceARecordsRequest1 = ReplaceARecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceARecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceARecords(inValue);
            return retVal.ReplaceARecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceAAAARecords member. Like its siblings, it is hidden from default editor
        /// listings and is reached only through the interface cast in the overload that follows.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceAAAARecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceAAAARecords(TalleRex.Providers.DNS.DynectProxy.ReplaceAAAARecordsRequest request) {
            return base.Channel.ReplaceAAAARecords(request);
        }
        
        /// <summary>
        /// Example: ReplaceAAAARecords(x) builds new ReplaceAAAARecordsRequest with
        /// ReplaceAAAARecordsRequest1 = x, sends it, and returns reply.ReplaceAAAARecordsResponse1.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceAAAARecordsResponseType ReplaceAAAARecords(TalleRex.Providers.DNS.DynectProxy.ReplaceAAAARecordsRequestType ReplaceAAAARecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceAAAARecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceAAAARecordsRequest();
            inValue.ReplaceAAAARecordsRequest1 = ReplaceAAAARecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceAAAARecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceAAAARecords(inValue);
            return retVal.ReplaceAAAARecordsResponse1;
        }

        /// <summary>
        /// The channel call is synchronous. A thread calling ReplaceALIASRecords blocks until the
        /// channel returns the response wrapper or throws.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceALIASRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceALIASRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceALIASRecordsRequest request) {
            return base.Channel.ReplaceALIASRecords(request);
        }
        
        /// <summary>
        /// Request and response bodies for ReplaceALIASRecords are separate Type-suffixed classes,
        /// and only those are exposed to callers. The unsuffixed Request and Response classes are
        /// used only inside this method pair.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceALIASRecordsResponseType ReplaceALIASRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceALIASRecordsRequestType ReplaceALIASRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceALIASRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceALIASRecordsRequest();
            inValue.ReplaceALIASRecordsRequest1 = ReplaceALIASRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceALIASRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceALIASRecords(inValue);
            return retVal.ReplaceALIASRecordsResponse1;
        }
        
        /// <summary>
        /// ReplaceCAARecords explicit member. It returns the channel's result directly, so the
        /// response wrapper object is neither inspected nor altered here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceCAARecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceCAARecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCAARecordsRequest request) {
            return base.Channel.ReplaceCAARecords(request);
        }
        
        /// <summary>
        /// Builds the CAA wrapper, sends it through the interface cast, then unwraps
        /// ReplaceCAARecordsResponse1. Each step needs the result of the one before, so the three
        /// steps cannot be reordered.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceCAARecordsResponseType ReplaceCAARecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCAARecordsRequestType ReplaceCAARecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceCAARecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceCAARecordsRequest();
            inValue.ReplaceCAARecordsRequest1 = ReplaceCAARecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceCAARecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceCAARecords(inValue);
            return retVal.ReplaceCAARecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceCDNSKEYRecords member. Any exception from the channel passes through it
        /// unchanged, so the public overload sees the same failure the channel raised.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceCDNSKEYRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceCDNSKEYRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCDNSKEYRecordsRequest request) {
            return base.Channel.ReplaceCDNSKEYRecords(request);
        }
        
        /// <summary>
        /// Takes a ReplaceCDNSKEYRecordsRequestType and returns a
        /// ReplaceCDNSKEYRecordsResponseType. The wrapper and unwrapper types between them never
        /// reach the caller.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceCDNSKEYRecordsResponseType ReplaceCDNSKEYRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCDNSKEYRecordsRequestType ReplaceCDNSKEYRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceCDNSKEYRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceCDNSKEYRecordsRequest();
            inValue.ReplaceCDNSKEYRecordsRequest1 = ReplaceCDNSKEYRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceCDNSKEYRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceCDNSKEYRecords(inValue);
            return retVal.ReplaceCDNSKEYRecordsResponse1;
        }
        
        /// <summary>
        /// ReplaceCDSRecords goes straight to the channel. Once a WCF channel has faulted, later
        /// calls through the same client throw, so a caller that sees a fault here needs a new
        /// client before retrying.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceCDSRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceCDSRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCDSRecordsRequest request) {
            return base.Channel.ReplaceCDSRecords(request);
        }
        
        /// <summary>
        /// Wraps the CDS body in ReplaceCDSRecordsRequest.ReplaceCDSRecordsRequest1 and returns
        /// only ReplaceCDSRecordsResponse1 from the reply.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceCDSRecordsResponseType ReplaceCDSRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCDSRecordsRequestType ReplaceCDSRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceCDSRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceCDSRecordsRequest();
            inValue.ReplaceCDSRecordsRequest1 = ReplaceCDSRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceCDSRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceCDSRecords(inValue);
            return retVal.ReplaceCDSRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceCERTRecords member. Because it is an explicit implementation, renaming
        /// the public overload would leave it in place, and the overload's cast would still reach
        /// it.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceCERTRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceCERTRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCERTRecordsRequest request) {
            return base.Channel.ReplaceCERTRecords(request);
        }
        
        /// <summary>
        /// For a CERT body c, the call sends a wrapper holding c and returns the wrapper's
        /// ReplaceCERTRecordsResponse1. The local inValue lives only for this one call.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceCERTRecordsResponseType ReplaceCERTRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCERTRecordsRequestType ReplaceCERTRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceCERTRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceCERTRecordsRequest();
            inValue.ReplaceCERTRecordsRequest1 = ReplaceCERTRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceCERTRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceCERTRecords(inValue);
            return retVal.ReplaceCERTRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceCNAMERecords member, which keeps the Dynect interface fully implemented
        /// with the wrapper-typed signature the channel proxy expects.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceCNAMERecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceCNAMERecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCNAMERecordsRequest request) {
            return base.Channel.ReplaceCNAMERecords(request);
        }
        
        /// <summary>
        /// Public CNAME overload. The caller supplies a ReplaceCNAMERecordsRequestType, and the
        /// method does the wrapping and unwrapping so callers never build a
        /// ReplaceCNAMERecordsRequest themselves.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceCNAMERecordsResponseType ReplaceCNAMERecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCNAMERecordsRequestType ReplaceCNAMERecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceCNAMERecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceCNAMERecordsRequest();
            inValue.ReplaceCNAMERecordsRequest1 = ReplaceCNAMERecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceCNAMERecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceCNAMERecords(inValue);
            return retVal.ReplaceCNAMERecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceCSYNCRecords member. The wrapper it receives is exactly the object built
        /// in the overload below, with no copy made here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceCSYNCRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceCSYNCRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCSYNCRecordsRequest request) {
            return base.Channel.ReplaceCSYNCRecords(request);
        }
        
        /// <summary>
        /// Trace: body s, then new ReplaceCSYNCRecordsRequest with ReplaceCSYNCRecordsRequest1 = s,
        /// then channel call, then reply.ReplaceCSYNCRecordsResponse1 returned.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceCSYNCRecordsResponseType ReplaceCSYNCRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceCSYNCRecordsRequestType ReplaceCSYNCRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceCSYNCRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceCSYNCRecordsRequest();
            inValue.ReplaceCSYNCRecordsRequest1 = ReplaceCSYNCRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceCSYNCRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceCSYNCRecords(inValue);
            return retVal.ReplaceCSYNCRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceDHCIDRecords member, hidden with EditorBrowsable Advanced and forwarding
        /// to base.Channel without any checks of its own.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceDHCIDRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceDHCIDRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceDHCIDRecordsRequest request) {
            return base.Channel.ReplaceDHCIDRecords(request);
        }
        
        /// <summary>
        /// Public DHCID overload. Its name matches the explicit member's, and the two are told
        /// apart only by parameter type and by being reached through the class or through the
        /// interface.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceDHCIDRecordsResponseType ReplaceDHCIDRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceDHCIDRecordsRequestType ReplaceDHCIDRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceDHCIDRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceDHCIDRecordsRequest();
            inValue.ReplaceDHCIDRecordsRequest1 = ReplaceDHCIDRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceDHCIDRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceDHCIDRecords(inValue);
            return retVal.ReplaceDHCIDRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceDNAMERecords member. The channel performs the remote call, so the result
        /// depends entirely on the service's reply.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceDNAMERecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceDNAMERecords(TalleRex.Providers.DNS.DynectProxy.ReplaceDNAMERecordsRequest request) {
            return base.Channel.ReplaceDNAMERecords(request);
        }
        
        /// <summary>
        /// Wraps the DNAME body as ReplaceDNAMERecordsRequest1, sends it through the interface cast
        /// and returns ReplaceDNAMERecordsResponse1 from the reply.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceDNAMERecordsResponseType ReplaceDNAMERecords(TalleRex.Providers.DNS.DynectProxy.ReplaceDNAMERecordsRequestType ReplaceDNAMERecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceDNAMERecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceDNAMERecordsRequest();
            inValue.ReplaceDNAMERecordsRequest1 = ReplaceDNAMERecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceDNAMERecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceDNAMERecords(inValue);
            return retVal.ReplaceDNAMERecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceDNSKEYRecords member, forwarding the wrapper object it is given straight
        /// to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceDNSKEYRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceDNSKEYRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceDNSKEYRecordsRequest request) {
            return base.Channel.ReplaceDNSKEYRecords(request);
        }
        
        /// <summary>
        /// Public DNSKEY overload, called with the body type. Example: k goes into a new wrapper as
        /// ReplaceDNSKEYRecordsRequest1, and the result is reply.ReplaceDNSKEYRecordsResponse1.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceDNSKEYRecordsResponseType ReplaceDNSKEYRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceDNSKEYRecordsRequestType ReplaceDNSKEYRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceDNSKEYRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceDNSKEYRecordsRequest();
            inValue.ReplaceDNSKEYRecordsRequest1 = ReplaceDNSKEYRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceDNSKEYRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceDNSKEYRecords(inValue);
            return retVal.ReplaceDNSKEYRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceDSRecords member. The cast in the overload below resolves to this body,
        /// so any change here affects every caller of the public ReplaceDSRecords.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceDSRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceDSRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceDSRecordsRequest request) {
            return base.Channel.ReplaceDSRecords(request);
        }
        
        /// <summary>
        /// Wraps, sends and unwraps the DS operation. Only the ReplaceDSRecordsResponse1 body of
        /// the reply is returned.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceDSRecordsResponseType ReplaceDSRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceDSRecordsRequestType ReplaceDSRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceDSRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceDSRecordsRequest();
            inValue.ReplaceDSRecordsRequest1 = ReplaceDSRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceDSRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceDSRecords(inValue);
            return retVal.ReplaceDSRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceIPSECKEYRecords member, passing the wrapper to the channel and returning
        /// the channel's response wrapper as is.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceIPSECKEYRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceIPSECKEYRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceIPSECKEYRecordsRequest request) {
            return base.Channel.ReplaceIPSECKEYRecords(request);
        }
        
        /// <summary>
        /// Builds a ReplaceIPSECKEYRecordsRequest around the given body, calls through Dynect, and
        /// hands back the reply's ReplaceIPSECKEYRecordsResponse1.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceIPSECKEYRecordsResponseType ReplaceIPSECKEYRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceIPSECKEYRecordsRequestType ReplaceIPSECKEYRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceIPSECKEYRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceIPSECKEYRecordsRequest();
            inValue.ReplaceIPSECKEYRecordsRequest1 = ReplaceIPSECKEYRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceIPSECKEYRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceIPSECKEYRecords(inValue);
            return retVal.ReplaceIPSECKEYRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceKEYRecords member. Its return type is the wrapper, not the body, which
        /// is why the overload below has to unwrap it.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceKEYRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceKEYRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceKEYRecordsRequest request) {
            return base.Channel.ReplaceKEYRecords(request);
        }
        
        /// <summary>
        /// Public KEY overload. It places the caller's body in ReplaceKEYRecordsRequest1 and
        /// returns ReplaceKEYRecordsResponse1, and the blocking channel call sits between those two
        /// steps.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceKEYRecordsResponseType ReplaceKEYRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceKEYRecordsRequestType ReplaceKEYRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceKEYRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceKEYRecordsRequest();
            inValue.ReplaceKEYRecordsRequest1 = ReplaceKEYRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceKEYRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceKEYRecords(inValue);
            return retVal.ReplaceKEYRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceKXRecords member that sends the KX wrapper through base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceKXRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceKXRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceKXRecordsRequest request) {
            return base.Channel.ReplaceKXRecords(request);
        }
        
        /// <summary>
        /// Trace: body x is wrapped as ReplaceKXRecordsRequest1, sent, and the reply's
        /// ReplaceKXRecordsResponse1 is returned. Nothing is kept on the client afterwards.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceKXRecordsResponseType ReplaceKXRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceKXRecordsRequestType ReplaceKXRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceKXRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceKXRecordsRequest();
            inValue.ReplaceKXRecordsRequest1 = ReplaceKXRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceKXRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceKXRecords(inValue);
            return retVal.ReplaceKXRecordsResponse1;
        }

        /// <summary>
        /// Explicit ReplaceLOCRecords member, reached only through a Dynect-typed reference such as
        /// the cast in the overload below.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceLOCRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceLOCRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceLOCRecordsRequest request) {
            return base.Channel.ReplaceLOCRecords(request);
        }

        /// <summary>
        /// Public LOC overload. It performs the same three steps as every other overload here: wrap
        /// the body, call through the interface, return the inner response.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceLOCRecordsResponseType ReplaceLOCRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceLOCRecordsRequestType ReplaceLOCRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceLOCRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceLOCRecordsRequest();
            inValue.ReplaceLOCRecordsRequest1 = ReplaceLOCRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceLOCRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceLOCRecords(inValue);
            return retVal.ReplaceLOCRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceMXRecords member. Since this is the only place the MX call touches the
        /// channel, any channel-level change for this operation belongs here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceMXRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceMXRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceMXRecordsRequest request) {
            return base.Channel.ReplaceMXRecords(request);
        }
        
        /// <summary>
        /// Wraps the MX body as ReplaceMXRecordsRequest1, sends it, and returns
        /// ReplaceMXRecordsResponse1. Callers never see the ReplaceMXRecordsResponse wrapper.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceMXRecordsResponseType ReplaceMXRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceMXRecordsRequestType ReplaceMXRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceMXRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceMXRecordsRequest();
            inValue.ReplaceMXRecordsRequest1 = ReplaceMXRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceMXRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceMXRecords(inValue);
            return retVal.ReplaceMXRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceNAPTRRecords member, forwarding its wrapper to base.Channel and
        /// returning the result directly.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceNAPTRRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceNAPTRRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceNAPTRRecordsRequest request) {
            return base.Channel.ReplaceNAPTRRecords(request);
        }
        
        /// <summary>
        /// For a NAPTR body n, the method returns reply.ReplaceNAPTRRecordsResponse1, where reply
        /// is what the channel sent back for a wrapper holding n.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceNAPTRRecordsResponseType ReplaceNAPTRRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceNAPTRRecordsRequestType ReplaceNAPTRRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceNAPTRRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceNAPTRRecordsRequest();
            inValue.ReplaceNAPTRRecordsRequest1 = ReplaceNAPTRRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceNAPTRRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceNAPTRRecords(inValue);
            return retVal.ReplaceNAPTRRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceNSAPRecords member, hidden from default editor listings and used only
        /// through the interface.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceNSAPRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceNSAPRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceNSAPRecordsRequest request) {
            return base.Channel.ReplaceNSAPRecords(request);
        }
        
        /// <summary>
        /// Public NSAP overload. The local inValue is created, filled and sent within this call
        /// alone.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceNSAPRecordsResponseType ReplaceNSAPRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceNSAPRecordsRequestType ReplaceNSAPRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceNSAPRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceNSAPRecordsRequest();
            inValue.ReplaceNSAPRecordsRequest1 = ReplaceNSAPRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceNSAPRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceNSAPRecords(inValue);
            return retVal.ReplaceNSAPRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplacePOLICYRecords member that sends the POLICY wrapper over the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplacePOLICYRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplacePOLICYRecords(TalleRex.Providers.DNS.DynectProxy.ReplacePOLICYRecordsRequest request) {
            return base.Channel.ReplacePOLICYRecords(request);
        }
        
        /// <summary>
        /// Wraps the body as ReplacePOLICYRecordsRequest1, calls through the Dynect cast, and
        /// unwraps ReplacePOLICYRecordsResponse1 for the caller.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplacePOLICYRecordsResponseType ReplacePOLICYRecords(TalleRex.Providers.DNS.DynectProxy.ReplacePOLICYRecordsRequestType ReplacePOLICYRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplacePOLICYRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplacePOLICYRecordsRequest();
            inValue.ReplacePOLICYRecordsRequest1 = ReplacePOLICYRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplacePOLICYRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplacePOLICYRecords(inValue);
            return retVal.ReplacePOLICYRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplacePTRRecords member. Exceptions from the channel pass through without
        /// being caught.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplacePTRRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplacePTRRecords(TalleRex.Providers.DNS.DynectProxy.ReplacePTRRecordsRequest request) {
            return base.Channel.ReplacePTRRecords(request);
        }
        
        /// <summary>
        /// Public PTR overload. Example: p goes into a new ReplacePTRRecordsRequest, the channel
        /// reply comes back, and reply.ReplacePTRRecordsResponse1 is returned.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplacePTRRecordsResponseType ReplacePTRRecords(TalleRex.Providers.DNS.DynectProxy.ReplacePTRRecordsRequestType ReplacePTRRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplacePTRRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplacePTRRecordsRequest();
            inValue.ReplacePTRRecordsRequest1 = ReplacePTRRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplacePTRRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplacePTRRecords(inValue);
            return retVal.ReplacePTRRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplacePXRecords member, forwarding to base.Channel with the wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplacePXRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplacePXRecords(TalleRex.Providers.DNS.DynectProxy.ReplacePXRecordsRequest request) {
            return base.Channel.ReplacePXRecords(request);
        }
        
        /// <summary>
        /// Wraps, sends and unwraps the PX operation in the same order as its siblings. Only
        /// ReplacePXRecordsResponse1 leaves the method.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplacePXRecordsResponseType ReplacePXRecords(TalleRex.Providers.DNS.DynectProxy.ReplacePXRecordsRequestType ReplacePXRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplacePXRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplacePXRecordsRequest();
            inValue.ReplacePXRecordsRequest1 = ReplacePXRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplacePXRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplacePXRecords(inValue);
            return retVal.ReplacePXRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceRPRecords member for the RP operation, reached only through the
        /// interface cast.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceRPRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceRPRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceRPRecordsRequest request) {
            return base.Channel.ReplaceRPRecords(request);
        }
        
        /// <summary>
        /// Public RP overload. It assigns ReplaceRPRecordsRequest1 before sending, so the wrapper
        /// always carries the caller's body when it reaches the channel.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceRPRecordsResponseType ReplaceRPRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceRPRecordsRequestType ReplaceRPRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceRPRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceRPRecordsRequest();
            inValue.ReplaceRPRecordsRequest1 = ReplaceRPRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceRPRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceRPRecords(inValue);
            return retVal.ReplaceRPRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceSPFRecords member, passing the SPF wrapper to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceSPFRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceSPFRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceSPFRecordsRequest request) {
            return base.Channel.ReplaceSPFRecords(request);
        }
        
        /// <summary>
        /// Trace: body f, then wrapper with ReplaceSPFRecordsRequest1 = f, then channel call, then
        /// reply.ReplaceSPFRecordsResponse1 returned to the caller.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceSPFRecordsResponseType ReplaceSPFRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceSPFRecordsRequestType ReplaceSPFRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceSPFRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceSPFRecordsRequest();
            inValue.ReplaceSPFRecordsRequest1 = ReplaceSPFRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceSPFRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceSPFRecords(inValue);
            return retVal.ReplaceSPFRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceSRVRecords member. It blocks on the channel like every other synchronous
        /// call in this class.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceSRVRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceSRVRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceSRVRecordsRequest request) {
            return base.Channel.ReplaceSRVRecords(request);
        }
        
        /// <summary>
        /// Public SRV overload that builds a ReplaceSRVRecordsRequest, calls through Dynect and
        /// returns ReplaceSRVRecordsResponse1.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceSRVRecordsResponseType ReplaceSRVRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceSRVRecordsRequestType ReplaceSRVRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceSRVRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceSRVRecordsRequest();
            inValue.ReplaceSRVRecordsRequest1 = ReplaceSRVRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceSRVRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceSRVRecords(inValue);
            return retVal.ReplaceSRVRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceSSHFPRecords member, hidden with EditorBrowsable Advanced and forwarding
        /// straight to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceSSHFPRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceSSHFPRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceSSHFPRecordsRequest request) {
            return base.Channel.ReplaceSSHFPRecords(request);
        }
        
        /// <summary>
        /// Wraps the SSHFP body as ReplaceSSHFPRecordsRequest1 and returns
        /// ReplaceSSHFPRecordsResponse1 from the channel's reply wrapper.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceSSHFPRecordsResponseType ReplaceSSHFPRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceSSHFPRecordsRequestType ReplaceSSHFPRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceSSHFPRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceSSHFPRecordsRequest();
            inValue.ReplaceSSHFPRecordsRequest1 = ReplaceSSHFPRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceSSHFPRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceSSHFPRecords(inValue);
            return retVal.ReplaceSSHFPRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceTLSARecords member that sends the TLSA wrapper over base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceTLSARecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceTLSARecords(TalleRex.Providers.DNS.DynectProxy.ReplaceTLSARecordsRequest request) {
            return base.Channel.ReplaceTLSARecords(request);
        }
        
        /// <summary>
        /// Public TLSA overload. Example: t goes into a new wrapper as ReplaceTLSARecordsRequest1,
        /// and the returned value is reply.ReplaceTLSARecordsResponse1.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceTLSARecordsResponseType ReplaceTLSARecords(TalleRex.Providers.DNS.DynectProxy.ReplaceTLSARecordsRequestType ReplaceTLSARecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceTLSARecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceTLSARecordsRequest();
            inValue.ReplaceTLSARecordsRequest1 = ReplaceTLSARecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceTLSARecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceTLSARecords(inValue);
            return retVal.ReplaceTLSARecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceTXTRecords member, reached only through a Dynect-typed reference.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceTXTRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceTXTRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceTXTRecordsRequest request) {
            return base.Channel.ReplaceTXTRecords(request);
        }
        
        /// <summary>
        /// Wraps, sends and unwraps the TXT operation. The caller works only with the Type-suffixed
        /// body classes.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceTXTRecordsResponseType ReplaceTXTRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceTXTRecordsRequestType ReplaceTXTRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceTXTRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceTXTRecordsRequest();
            inValue.ReplaceTXTRecordsRequest1 = ReplaceTXTRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceTXTRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceTXTRecords(inValue);
            return retVal.ReplaceTXTRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit ReplaceNSRecords member. It sits after the TXT pair, and its shape is the same
        /// as the NS update and delete pairs at the top of the class.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.ReplaceNSRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.ReplaceNSRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceNSRecordsRequest request) {
            return base.Channel.ReplaceNSRecords(request);
        }
        
        /// <summary>
        /// Public NS overload. It wraps the body as ReplaceNSRecordsRequest1 and returns
        /// ReplaceNSRecordsResponse1 from the reply.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.ReplaceNSRecordsResponseType ReplaceNSRecords(TalleRex.Providers.DNS.DynectProxy.ReplaceNSRecordsRequestType ReplaceNSRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.ReplaceNSRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.ReplaceNSRecordsRequest();
            inValue.ReplaceNSRecordsRequest1 = ReplaceNSRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.ReplaceNSRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).ReplaceNSRecords(inValue);
            return retVal.ReplaceNSRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit GetANYRecords member, the first of the read operations. It passes the request
        /// wrapper to the channel the same way the replace operations do.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetANYRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetANYRecords(TalleRex.Providers.DNS.DynectProxy.GetANYRecordsRequest request) {
            return base.Channel.GetANYRecords(request);
        }
        
        /// <summary>
        /// Returns the GetANYRecordsResponse1 body. The method does not look at its contents, so
        /// shaping or filtering of the result is left to the caller.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetANYRecordsResponseType GetANYRecords(TalleRex.Providers.DNS.DynectProxy.GetANYRecordsRequestType GetANYRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.GetANYRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetANYRecordsRequest();
            inValue.GetANYRecordsRequest1 = GetANYRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetANYRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetANYRecords(inValue);
            return retVal.GetANYRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit GetAllRecords member, forwarding the wrapper to base.Channel and returning the
        /// reply wrapper as is.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetAllRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetAllRecords(TalleRex.Providers.DNS.DynectProxy.GetAllRecordsRequest request) {
            return base.Channel.GetAllRecords(request);
        }
        
        /// <summary>
        /// Trace: body g is wrapped as GetAllRecordsRequest1, sent, and the reply's
        /// GetAllRecordsResponse1 is returned. No result is cached, so each call reaches the
        /// service again.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetAllRecordsResponseType GetAllRecords(TalleRex.Providers.DNS.DynectProxy.GetAllRecordsRequestType GetAllRecordsRequest1) {
            TalleRex.Providers.DNS.DynectProxy.GetAllRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetAllRecordsRequest();
            inValue.GetAllRecordsRequest1 = GetAllRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetAllRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetAllRecords(inValue);
            return retVal.GetAllRecordsResponse1;
        }
        
        /// <summary>
        /// Explicit GetAllAliasQNames member that sends its wrapper over the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetAllAliasQNamesResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetAllAliasQNames(TalleRex.Providers.DNS.DynectProxy.GetAllAliasQNamesRequest request) {
            return base.Channel.GetAllAliasQNames(request);
        }
        
        /// <summary>
        /// Public overload that wraps the body as GetAllAliasQNamesRequest1 and returns
        /// GetAllAliasQNamesResponse1. Repeated calls each make a new remote request.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetAllAliasQNamesResponseType GetAllAliasQNames(TalleRex.Providers.DNS.DynectProxy.GetAllAliasQNamesRequestType GetAllAliasQNamesRequest1) {
            TalleRex.Providers.DNS.DynectProxy.GetAllAliasQNamesRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetAllAliasQNamesRequest();
            inValue.GetAllAliasQNamesRequest1 = GetAllAliasQNamesRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetAllAliasQNamesResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetAllAliasQNames(inValue);
            return retVal.GetAllAliasQNamesResponse1;
        }
        
        /// <summary>
        /// Explicit GetOneUser member, the first of the user operations. These use the same wrapper
        /// pattern as the record operations above.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneUserResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneUser(TalleRex.Providers.DNS.DynectProxy.GetOneUserRequest request) {
            return base.Channel.GetOneUser(request);
        }
        
        /// <summary>
        /// Wraps the user body as GetOneUserRequest1, calls through the Dynect cast and returns
        /// GetOneUserResponse1 from the reply.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetOneUserResponseType GetOneUser(TalleRex.Providers.DNS.DynectProxy.GetOneUserRequestType GetOneUserRequest1) {
            TalleRex.Providers.DNS.DynectProxy.GetOneUserRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetOneUserRequest();
            inValue.GetOneUserRequest1 = GetOneUserRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetOneUserResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneUser(inValue);
            return retVal.GetOneUserResponse1;
        }
        
        /// <summary>
        /// Explicit DeleteOneUser member, forwarding to base.Channel with no checks of its own.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneUserResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneUser(TalleRex.Providers.DNS.DynectProxy.DeleteOneUserRequest request) {
            return base.Channel.DeleteOneUser(request);
        }
        
        /// <summary>
        /// Public DeleteOneUser overload. Example: u goes into a new DeleteOneUserRequest, and the
        /// caller gets reply.DeleteOneUserResponse1 back.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteOneUserResponseType DeleteOneUser(TalleRex.Providers.DNS.DynectProxy.DeleteOneUserRequestType DeleteOneUserRequest1) {
            TalleRex.Providers.DNS.DynectProxy.DeleteOneUserRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteOneUserRequest();
            inValue.DeleteOneUserRequest1 = DeleteOneUserRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteOneUserResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneUser(inValue);
            return retVal.DeleteOneUserResponse1;
        }
        
        /// <summary>
        /// Explicit CreateUser member. It sends the wrapper once, and nothing here retries or
        /// deduplicates a create.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateUserResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateUser(TalleRex.Providers.DNS.DynectProxy.CreateUserRequest request) {
            return base.Channel.CreateUser(request);
        }
        
        /// <summary>
        /// Wraps the body as CreateUserRequest1, sends it through the interface and returns
        /// CreateUserResponse1.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.CreateUserResponseType CreateUser(TalleRex.Providers.DNS.DynectProxy.CreateUserRequestType CreateUserRequest1) {
            TalleRex.Providers.DNS.DynectProxy.CreateUserRequest inValue = new TalleRex.Providers.DNS.DynectProxy.CreateUserRequest();
            inValue.CreateUserRequest1 = CreateUserRequest1;
            TalleRex.Providers.DNS.DynectProxy.CreateUserResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateUser(inValue);
            return retVal.CreateUserResponse1;
        }
        
        /// <summary>
        /// Explicit UpdateUser member, hidden from default listings and reached only through the
        /// interface cast.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateUserResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateUser(TalleRex.Providers.DNS.DynectProxy.UpdateUserRequest request) {
            return base.Channel.UpdateUser(request);
        }
        
        /// <summary>
        /// Public UpdateUser overload. It builds the wrapper, sends it, and returns
        /// UpdateUserResponse1 in that fixed order.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.UpdateUserResponseType UpdateUser(TalleRex.Providers.DNS.DynectProxy.UpdateUserRequestType UpdateUserRequest1) {
            TalleRex.Providers.DNS.DynectProxy.UpdateUserRequest inValue = new TalleRex.Providers.DNS.DynectProxy.UpdateUserRequest();
            inValue.UpdateUserRequest1 = UpdateUserRequest1;
            TalleRex.Providers.DNS.DynectProxy.UpdateUserResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateUser(inValue);
            return retVal.UpdateUserResponse1;
        }
        
        /// <summary>
        /// Explicit GetUsers member, passing its wrapper to the channel and returning the reply
        /// wrapper.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetUsersResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetUsers(TalleRex.Providers.DNS.DynectProxy.GetUsersRequest request) {
            return base.Channel.GetUsers(request);
        }
        
        /// <summary>
        /// Trace: body q is wrapped as GetUsersRequest1, sent, and the reply's GetUsersResponse1 is
        /// returned to the caller.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetUsersResponseType GetUsers(TalleRex.Providers.DNS.DynectProxy.GetUsersRequestType GetUsersRequest1) {
            TalleRex.Providers.DNS.DynectProxy.GetUsersRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetUsersRequest();
            inValue.GetUsersRequest1 = GetUsersRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetUsersResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetUsers(inValue);
            return retVal.GetUsersResponse1;
        }
        
        /// <summary>
        /// Explicit GetUpdateUsers member, forwarding the GetUpdateUsers wrapper over base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetUpdateUsersResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetUpdateUsers(TalleRex.Providers.DNS.DynectProxy.GetUpdateUsersRequest request) {
            return base.Channel.GetUpdateUsers(request);
        }
        
        /// <summary>
        /// Wraps the body as GetUpdateUsersRequest1 and returns GetUpdateUsersResponse1. Nothing
        /// else from the reply wrapper reaches the caller.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetUpdateUsersResponseType GetUpdateUsers(TalleRex.Providers.DNS.DynectProxy.GetUpdateUsersRequestType GetUpdateUsersRequest1) {
            TalleRex.Providers.DNS.DynectProxy.GetUpdateUsersRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetUpdateUsersRequest();
            inValue.GetUpdateUsersRequest1 = GetUpdateUsersRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetUpdateUsersResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetUpdateUsers(inValue);
            return retVal.GetUpdateUsersResponse1;
        }
        
        /// <summary>
        /// Explicit UpdateUpdateUser member. It uses its own wrapper types, separate from those of
        /// UpdateUser.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateUpdateUserResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateUpdateUser(TalleRex.Providers.DNS.DynectProxy.UpdateUpdateUserRequest request) {
            return base.Channel.UpdateUpdateUser(request);
        }
        
        /// <summary>
        /// Public UpdateUpdateUser overload. It places the body in UpdateUpdateUserRequest1, calls
        /// through Dynect and returns UpdateUpdateUserResponse1.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.UpdateUpdateUserResponseType UpdateUpdateUser(TalleRex.Providers.DNS.DynectProxy.UpdateUpdateUserRequestType UpdateUpdateUserRequest1) {
            TalleRex.Providers.DNS.DynectProxy.UpdateUpdateUserRequest inValue = new TalleRex.Providers.DNS.DynectProxy.UpdateUpdateUserRequest();
            inValue.UpdateUpdateUserRequest1 = UpdateUpdateUserRequest1;
            TalleRex.Providers.DNS.DynectProxy.UpdateUpdateUserResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateUpdateUser(inValue);
            return retVal.UpdateUpdateUserResponse1;
        }

        /// <summary>
        /// Explicit DeleteOneUpdateUser member, forwarding its wrapper straight to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneUpdateUserResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneUpdateUser(TalleRex.Providers.DNS.DynectProxy.DeleteOneUpdateUserRequest request) {
            return base.Channel.DeleteOneUpdateUser(request);
        }
        
        /// <summary>
        /// Example: body v is set as DeleteOneUpdateUserRequest1 on a new wrapper, the channel
        /// reply comes back, and reply.DeleteOneUpdateUserResponse1 is returned.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteOneUpdateUserResponseType DeleteOneUpdateUser(TalleRex.Providers.DNS.DynectProxy.DeleteOneUpdateUserRequestType DeleteOneUpdateUserRequest1) {
            TalleRex.Providers.DNS.DynectProxy.DeleteOneUpdateUserRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteOneUpdateUserRequest();
            inValue.DeleteOneUpdateUserRequest1 = DeleteOneUpdateUserRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteOneUpdateUserResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneUpdateUser(inValue);
            return retVal.DeleteOneUpdateUserResponse1;
        }
        
        /// <summary>
        /// An explicit implementation cannot be named through the class type, so UpdateUserPassword
        /// is reachable here only through a Dynect-typed reference. It passes the wrapper straight
        /// to the channel and returns the response wrapper itself, not an unwrapped body.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateUserPasswordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateUserPassword(TalleRex.Providers.DNS.DynectProxy.UpdateUserPasswordRequest request) {
            return base.Channel.UpdateUserPassword(request);
        }
    }
}

#pragma warning restore 1591
