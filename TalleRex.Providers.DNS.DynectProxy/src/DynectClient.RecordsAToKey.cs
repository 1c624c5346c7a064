/*
 * Gives the DNS client typed, one-call operations that read, create, update and delete zone apex
 * data and records of several record types over a WCF channel. Each operation comes as a pair: a
 * public method that takes and returns the bare body types, and an explicit interface
 * implementation that takes and returns message wrapper types. The public method puts its argument
 * into a new wrapper, calls the explicit member through a cast to the interface, and returns the
 * body held in the reply wrapper. The explicit member passes the wrapper unchanged to the channel
 * proxy that ClientBase builds from the endpoint. That channel is the only state these methods
 * share.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.ServiceModel;

namespace TalleRex.Providers.DNS.DynectProxy
{
    public partial class DynectClient : System.ServiceModel.ClientBase<DynectProxy.Dynect>, DynectProxy.Dynect {

        /// <summary>
        /// Returns only the inner response body, so callers never handle the GetZoneApexRequest and
        /// response wrapper pair that the interface contract exchanges.
        /// </summary>
        public DynectProxy.GetZoneApexResponseType GetZoneApex(DynectProxy.GetZoneApexRequestType GetZoneApexRequest1) {
            // A new wrapper is built on every call, so no request object is shared between calls,
            // or between threads, through this method.
            GetZoneApexRequest inValue = new GetZoneApexRequest();
            inValue.GetZoneApexRequest1 = GetZoneApexRequest1;
            // The cast reaches the explicit interface member. On the class itself, the only
            // visible GetZoneApex takes the body type, so an uncast call passing the wrapper would
            // not bind. Channel errors and SOAP faults surface here as exceptions, not as a
            // response value.
            return ((DynectProxy.Dynect)(this)).GetZoneApex(inValue).GetZoneApexResponse1;
        }

        /// <summary>
        /// Hides the wrapper-level member from IntelliSense so the body-level overload below is the
        /// one users see. The attribute changes neither accessibility nor runtime behaviour.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        CreateARecordResponse DynectProxy.Dynect.CreateARecord(CreateARecordRequest request) {
            // Forwards the wrapper unchanged. ClientBase opens itself on first use while still in
            // the Created state, so the first operation needs no explicit Open call beforehand.
            return base.Channel.CreateARecord(request);
        }

        /// <summary>
        /// Trace: a CreateARecordRequestType value x is stored in inValue.CreateARecordRequest1.
        /// The wrapper then travels through the explicit member to the channel, and the caller
        /// receives the reply's CreateARecordResponse1.
        /// </summary>
        public DynectProxy.CreateARecordResponseType CreateARecord(DynectProxy.CreateARecordRequestType CreateARecordRequest1) {
            CreateARecordRequest inValue = new CreateARecordRequest();
            inValue.CreateARecordRequest1 = CreateARecordRequest1;
            // Any exception thrown by the channel propagates unchanged, because this method adds
            // no catch, retry or logging. Once the underlying channel has faulted, later calls on
            // the same client instance also fail, and a new client is needed.
            return ((DynectProxy.Dynect)(this)).CreateARecord(inValue).CreateARecordResponse1;
        }

        /// <summary>
        /// Like every explicit member in this class, this one is reachable only through a reference
        /// typed as the Dynect interface. That restriction is why the public wrapper below casts
        /// this before calling it.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetOneARecordResponse DynectProxy.Dynect.GetOneARecord(GetOneARecordRequest request) {
            // The reply is returned exactly as the channel produced it. Unwrapping into the body
            // type happens only in the public overload.
            return base.Channel.GetOneARecord(request);
        }

        /// <summary>
        /// Single-record read for A records. The body type is wrapped, sent and unwrapped the same
        /// way as for every other operation in the class.
        /// </summary>
        public DynectProxy.GetOneARecordResponseType GetOneARecord(DynectProxy.GetOneARecordRequestType GetOneARecordRequest1) {
            GetOneARecordRequest inValue = new GetOneARecordRequest();
            inValue.GetOneARecordRequest1 = GetOneARecordRequest1;
            // Reads GetOneARecordResponse1 directly off the reply, so the caller gets the body
            // type and never sees GetOneARecordResponse.
            return ((DynectProxy.Dynect)(this)).GetOneARecord(inValue).GetOneARecordResponse1;
        }

        /// <summary>
        /// List read for A records, in the same two-layer shape: this member speaks in wrapper
        /// types, and the overload after it speaks in body types.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetARecordsResponse DynectProxy.Dynect.GetARecords(GetARecordsRequest request) {
            // No paging, filtering or caching happens here. Whatever the request body specifies
            // goes to the channel in one call, and the whole reply comes back.
            return base.Channel.GetARecords(request);
        }

        /// <summary>
        /// Bulk read counterpart of GetOneARecord, using the plural Records wrapper types instead
        /// of the One wrapper types.
        /// </summary>
        public DynectProxy.GetARecordsResponseType GetARecords(DynectProxy.GetARecordsRequestType GetARecordsRequest1) {
            GetARecordsRequest inValue = new GetARecordsRequest();
            inValue.GetARecordsRequest1 = GetARecordsRequest1;
            // Casting this to the interface type keeps the single code path through the explicit
            // member. Any behaviour placed there would therefore also apply to calls made through
            // this overload.
            return ((DynectProxy.Dynect)(this)).GetARecords(inValue).GetARecordsResponse1;
        }

        /// <summary>
        /// Update for A records. It relays its wrapper to the channel exactly as the create and
        /// read members do.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        UpdateARecordResponse DynectProxy.Dynect.UpdateARecord(UpdateARecordRequest request) {
            return base.Channel.UpdateARecord(request);
        }

        /// <summary>
        /// The public overload takes an UpdateARecordRequestType body, puts it in
        /// UpdateARecordRequest, and returns the UpdateARecordResponseType found inside the reply.
        /// </summary>
        public DynectProxy.UpdateARecordResponseType UpdateARecord(DynectProxy.UpdateARecordRequestType UpdateARecordRequest1) {
            UpdateARecordRequest inValue = new UpdateARecordRequest();
            inValue.UpdateARecordRequest1 = UpdateARecordRequest1;
            // The reply property name pairs with the request property name by the same suffix-1
            // pattern used throughout: UpdateARecordRequest1 goes out and UpdateARecordResponse1
            // comes back.
            return ((DynectProxy.Dynect)(this)).UpdateARecord(inValue).UpdateARecordResponse1;
        }

        /// <summary>
        /// Plural delete for A records. It is a separate contract operation from DeleteOneARecord,
        /// which follows, and each has its own wrapper types.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteARecordsResponse DynectProxy.Dynect.DeleteARecords(DeleteARecordsRequest request) {
            return base.Channel.DeleteARecords(request);
        }

        /// <summary>
        /// Wraps a DeleteARecordsRequestType body. The method itself does no client-side check of
        /// how many records the body selects.
        /// </summary>
        public DynectProxy.DeleteARecordsResponseType DeleteARecords(DynectProxy.DeleteARecordsRequestType DeleteARecordsRequest1) {
            DeleteARecordsRequest inValue = new DeleteARecordsRequest();
            inValue.DeleteARecordsRequest1 = DeleteARecordsRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteARecords(inValue).DeleteARecordsResponse1;
        }

        /// <summary>
        /// Singular delete for A records. It has the same forwarding role as the other explicit
        /// members, with DeleteOneARecord wrapper types.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteOneARecordResponse DynectProxy.Dynect.DeleteOneARecord(DeleteOneARecordRequest request) {
            return base.Channel.DeleteOneARecord(request);
        }

        /// <summary>
        /// Trace: body b is placed in inValue.DeleteOneARecordRequest1 and sent through the
        /// interface member to the channel. The caller then receives
        /// reply.DeleteOneARecordResponse1.
        /// </summary>
        public DynectProxy.DeleteOneARecordResponseType DeleteOneARecord(DynectProxy.DeleteOneARecordRequestType DeleteOneARecordRequest1) {
            DeleteOneARecordRequest inValue = new DeleteOneARecordRequest();
            inValue.DeleteOneARecordRequest1 = DeleteOneARecordRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteOneARecord(inValue).DeleteOneARecordResponse1;
        }

        /// <summary>
        /// Start of the AAAA group. It repeats the A group's operations (create, get one, get all,
        /// update, delete all, delete one) with AAAA wrapper and body types.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        CreateAAAARecordResponse DynectProxy.Dynect.CreateAAAARecord(CreateAAAARecordRequest request) {
            return base.Channel.CreateAAAARecord(request);
        }

        /// <summary>
        /// Creates AAAA records by wrapping CreateAAAARecordRequestType into
        /// CreateAAAARecordRequest before the interface call.
        /// </summary>
        public DynectProxy.CreateAAAARecordResponseType CreateAAAARecord(DynectProxy.CreateAAAARecordRequestType CreateAAAARecordRequest1) {
            CreateAAAARecordRequest inValue = new CreateAAAARecordRequest();
            inValue.CreateAAAARecordRequest1 = CreateAAAARecordRequest1;
            // Only the inner CreateAAAARecordResponse1 is handed back. The outer message wrapper
            // is discarded once the call returns.
            return ((DynectProxy.Dynect)(this)).CreateAAAARecord(inValue).CreateAAAARecordResponse1;
        }

        /// <summary>
        /// Channel pass-through for reading one AAAA record; the matching body-level overload
        /// follows.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetOneAAAARecordResponse DynectProxy.Dynect.GetOneAAAARecord(GetOneAAAARecordRequest request) {
            return base.Channel.GetOneAAAARecord(request);
        }

        /// <summary>
        /// A fresh GetOneAAAARecordRequest is built on each call, so concurrent callers do not
        /// share a wrapper here.
        /// </summary>
        public DynectProxy.GetOneAAAARecordResponseType GetOneAAAARecord(DynectProxy.GetOneAAAARecordRequestType GetOneAAAARecordRequest1) {
            GetOneAAAARecordRequest inValue = new GetOneAAAARecordRequest();
            inValue.GetOneAAAARecordRequest1 = GetOneAAAARecordRequest1;
            return ((DynectProxy.Dynect)(this)).GetOneAAAARecord(inValue).GetOneAAAARecordResponse1;
        }

        /// <summary>
        /// List read for AAAA records at the wrapper level, hidden from IntelliSense like the other
        /// explicit members.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetAAAARecordsResponse DynectProxy.Dynect.GetAAAARecords(GetAAAARecordsRequest request) {
            return base.Channel.GetAAAARecords(request);
        }

        /// <summary>
        /// The public list read for AAAA records returns the GetAAAARecordsResponseType body taken
        /// from the reply wrapper.
        /// </summary>
        public DynectProxy.GetAAAARecordsResponseType GetAAAARecords(DynectProxy.GetAAAARecordsRequestType GetAAAARecordsRequest1) {
            GetAAAARecordsRequest inValue = new GetAAAARecordsRequest();
            inValue.GetAAAARecordsRequest1 = GetAAAARecordsRequest1;
            return ((DynectProxy.Dynect)(this)).GetAAAARecords(inValue).GetAAAARecordsResponse1;
        }

        /// <summary>
        /// Update for AAAA records. It relays UpdateAAAARecordRequest to the channel unchanged.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        UpdateAAAARecordResponse DynectProxy.Dynect.UpdateAAAARecord(UpdateAAAARecordRequest request) {
            return base.Channel.UpdateAAAARecord(request);
        }

        /// <summary>
        /// Puts the UpdateAAAARecordRequestType body in the wrapper, calls through the interface,
        /// and returns UpdateAAAARecordResponse1.
        /// </summary>
        public DynectProxy.UpdateAAAARecordResponseType UpdateAAAARecord(DynectProxy.UpdateAAAARecordRequestType UpdateAAAARecordRequest1) {
            UpdateAAAARecordRequest inValue = new UpdateAAAARecordRequest();
            inValue.UpdateAAAARecordRequest1 = UpdateAAAARecordRequest1;
            return ((DynectProxy.Dynect)(this)).UpdateAAAARecord(inValue).UpdateAAAARecordResponse1;
        }

        /// <summary>
        /// Plural delete for AAAA records at the wrapper level.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteAAAARecordsResponse DynectProxy.Dynect.DeleteAAAARecords(DeleteAAAARecordsRequest request) {
            return base.Channel.DeleteAAAARecords(request);
        }

        /// <summary>
        /// Plural AAAA delete. Exceptions raised by the channel reach the caller directly.
        /// </summary>
        public DynectProxy.DeleteAAAARecordsResponseType DeleteAAAARecords(DynectProxy.DeleteAAAARecordsRequestType DeleteAAAARecordsRequest1) {
            DeleteAAAARecordsRequest inValue = new DeleteAAAARecordsRequest();
            inValue.DeleteAAAARecordsRequest1 = DeleteAAAARecordsRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteAAAARecords(inValue).DeleteAAAARecordsResponse1;
        }

        /// <summary>
        /// Singular delete for AAAA records at the wrapper level.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteOneAAAARecordResponse DynectProxy.Dynect.DeleteOneAAAARecord(DeleteOneAAAARecordRequest request) {
            return base.Channel.DeleteOneAAAARecord(request);
        }

        /// <summary>
        /// Singular AAAA delete, built from a new DeleteOneAAAARecordRequest wrapper on each call.
        /// </summary>
        public DynectProxy.DeleteOneAAAARecordResponseType DeleteOneAAAARecord(DynectProxy.DeleteOneAAAARecordRequestType DeleteOneAAAARecordRequest1) {
            DeleteOneAAAARecordRequest inValue = new DeleteOneAAAARecordRequest();
            inValue.DeleteOneAAAARecordRequest1 = DeleteOneAAAARecordRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteOneAAAARecord(inValue).DeleteOneAAAARecordResponse1;
        }

        /// <summary>
        /// Start of the ALIAS group. It has the same six operation pairs, using ALIAS wrapper and
        /// body types.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        CreateALIASRecordResponse DynectProxy.Dynect.CreateALIASRecord(CreateALIASRecordRequest request) {
            return base.Channel.CreateALIASRecord(request);
        }

        /// <summary>
        /// Wraps CreateALIASRecordRequestType and returns the CreateALIASRecordResponseType carried
        /// inside the reply.
        /// </summary>
        public DynectProxy.CreateALIASRecordResponseType CreateALIASRecord(DynectProxy.CreateALIASRecordRequestType CreateALIASRecordRequest1) {
            CreateALIASRecordRequest inValue = new CreateALIASRecordRequest();
            inValue.CreateALIASRecordRequest1 = CreateALIASRecordRequest1;
            return ((DynectProxy.Dynect)(this)).CreateALIASRecord(inValue).CreateALIASRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level read of one ALIAS record, forwarded directly to the channel.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetOneALIASRecordResponse DynectProxy.Dynect.GetOneALIASRecord(GetOneALIASRecordRequest request) {
            return base.Channel.GetOneALIASRecord(request);
        }

        /// <summary>
        /// Returns GetOneALIASRecordResponse1 from the reply. The wrapper built here lives only for
        /// the duration of this call.
        /// </summary>
        public DynectProxy.GetOneALIASRecordResponseType GetOneALIASRecord(DynectProxy.GetOneALIASRecordRequestType GetOneALIASRecordRequest1) {
            GetOneALIASRecordRequest inValue = new GetOneALIASRecordRequest();
            inValue.GetOneALIASRecordRequest1 = GetOneALIASRecordRequest1;
            return ((DynectProxy.Dynect)(this)).GetOneALIASRecord(inValue).GetOneALIASRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level read of all ALIAS records that match the request.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetALIASRecordsResponse DynectProxy.Dynect.GetALIASRecords(GetALIASRecordsRequest request) {
            return base.Channel.GetALIASRecords(request);
        }

        /// <summary>
        /// Public ALIAS list read. Like every public overload here, it does no work beyond wrap,
        /// call and unwrap.
        /// </summary>
        public DynectProxy.GetALIASRecordsResponseType GetALIASRecords(DynectProxy.GetALIASRecordsRequestType GetALIASRecordsRequest1) {
            GetALIASRecordsRequest inValue = new GetALIASRecordsRequest();
            inValue.GetALIASRecordsRequest1 = GetALIASRecordsRequest1;
            return ((DynectProxy.Dynect)(this)).GetALIASRecords(inValue).GetALIASRecordsResponse1;
        }

        /// <summary>
        /// Wrapper-level ALIAS update, passed to the channel unchanged.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        UpdateALIASRecordResponse DynectProxy.Dynect.UpdateALIASRecord(UpdateALIASRecordRequest request) {
            return base.Channel.UpdateALIASRecord(request);
        }

        /// <summary>
        /// Trace: body u is assigned to inValue.UpdateALIASRecordRequest1. The interface call
        /// reaches the channel, and the caller gets reply.UpdateALIASRecordResponse1.
        /// </summary>
        public DynectProxy.UpdateALIASRecordResponseType UpdateALIASRecord(DynectProxy.UpdateALIASRecordRequestType UpdateALIASRecordRequest1) {
            UpdateALIASRecordRequest inValue = new UpdateALIASRecordRequest();
            inValue.UpdateALIASRecordRequest1 = UpdateALIASRecordRequest1;
            return ((DynectProxy.Dynect)(this)).UpdateALIASRecord(inValue).UpdateALIASRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level plural ALIAS delete.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteALIASRecordsResponse DynectProxy.Dynect.DeleteALIASRecords(DeleteALIASRecordsRequest request) {
            return base.Channel.DeleteALIASRecords(request);
        }

        /// <summary>
        /// Public plural ALIAS delete, returning the DeleteALIASRecordsResponseType body.
        /// </summary>
        public DynectProxy.DeleteALIASRecordsResponseType DeleteALIASRecords(DynectProxy.DeleteALIASRecordsRequestType DeleteALIASRecordsRequest1) {
            DeleteALIASRecordsRequest inValue = new DeleteALIASRecordsRequest();
            inValue.DeleteALIASRecordsRequest1 = DeleteALIASRecordsRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteALIASRecords(inValue).DeleteALIASRecordsResponse1;
        }

        /// <summary>
        /// Wrapper-level singular ALIAS delete.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteOneALIASRecordResponse DynectProxy.Dynect.DeleteOneALIASRecord(DeleteOneALIASRecordRequest request) {
            return base.Channel.DeleteOneALIASRecord(request);
        }

        /// <summary>
        /// Public singular ALIAS delete. The interface cast is required to reach the explicit
        /// member above.
        /// </summary>
        public DynectProxy.DeleteOneALIASRecordResponseType DeleteOneALIASRecord(DynectProxy.DeleteOneALIASRecordRequestType DeleteOneALIASRecordRequest1) {
            DeleteOneALIASRecordRequest inValue = new DeleteOneALIASRecordRequest();
            inValue.DeleteOneALIASRecordRequest1 = DeleteOneALIASRecordRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteOneALIASRecord(inValue).DeleteOneALIASRecordResponse1;
        }

        /// <summary>
        /// Start of the CAA group, which uses CAA wrapper and body types in the same six-operation
        /// shape.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        CreateCAARecordResponse DynectProxy.Dynect.CreateCAARecord(CreateCAARecordRequest request) {
            return base.Channel.CreateCAARecord(request);
        }

        /// <summary>
        /// Creates CAA records. It wraps CreateCAARecordRequestType and unwraps
        /// CreateCAARecordResponse1.
        /// </summary>
        public DynectProxy.CreateCAARecordResponseType CreateCAARecord(DynectProxy.CreateCAARecordRequestType CreateCAARecordRequest1) {
            CreateCAARecordRequest inValue = new CreateCAARecordRequest();
            inValue.CreateCAARecordRequest1 = CreateCAARecordRequest1;
            return ((DynectProxy.Dynect)(this)).CreateCAARecord(inValue).CreateCAARecordResponse1;
        }

        /// <summary>
        /// Wrapper-level read of one CAA record.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetOneCAARecordResponse DynectProxy.Dynect.GetOneCAARecord(GetOneCAARecordRequest request) {
            return base.Channel.GetOneCAARecord(request);
        }

        /// <summary>
        /// Public single CAA read, returning the body found in GetOneCAARecordResponse1.
        /// </summary>
        public DynectProxy.GetOneCAARecordResponseType GetOneCAARecord(DynectProxy.GetOneCAARecordRequestType GetOneCAARecordRequest1) {
            GetOneCAARecordRequest inValue = new GetOneCAARecordRequest();
            inValue.GetOneCAARecordRequest1 = GetOneCAARecordRequest1;
            return ((DynectProxy.Dynect)(this)).GetOneCAARecord(inValue).GetOneCAARecordResponse1;
        }

        /// <summary>
        /// Wrapper-level CAA list read, forwarded unchanged.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetCAARecordsResponse DynectProxy.Dynect.GetCAARecords(GetCAARecordsRequest request) {
            return base.Channel.GetCAARecords(request);
        }

        /// <summary>
        /// Public CAA list read, using a fresh GetCAARecordsRequest for each call.
        /// </summary>
        public DynectProxy.GetCAARecordsResponseType GetCAARecords(DynectProxy.GetCAARecordsRequestType GetCAARecordsRequest1) {
            GetCAARecordsRequest inValue = new GetCAARecordsRequest();
            inValue.GetCAARecordsRequest1 = GetCAARecordsRequest1;
            return ((DynectProxy.Dynect)(this)).GetCAARecords(inValue).GetCAARecordsResponse1;
        }

        /// <summary>
        /// Wrapper-level CAA update.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        UpdateCAARecordResponse DynectProxy.Dynect.UpdateCAARecord(UpdateCAARecordRequest request) {
            return base.Channel.UpdateCAARecord(request);
        }

        /// <summary>
        /// Public CAA update, which returns UpdateCAARecordResponse1 from the reply.
        /// </summary>
        public DynectProxy.UpdateCAARecordResponseType UpdateCAARecord(DynectProxy.UpdateCAARecordRequestType UpdateCAARecordRequest1) {
            UpdateCAARecordRequest inValue = new UpdateCAARecordRequest();
            inValue.UpdateCAARecordRequest1 = UpdateCAARecordRequest1;
            return ((DynectProxy.Dynect)(this)).UpdateCAARecord(inValue).UpdateCAARecordResponse1;
        }

        /// <summary>
        /// Wrapper-level plural CAA delete.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteCAARecordsResponse DynectProxy.Dynect.DeleteCAARecords(DeleteCAARecordsRequest request) {
            return base.Channel.DeleteCAARecords(request);
        }

        /// <summary>
        /// Public plural CAA delete. Channel exceptions reach the caller unchanged.
        /// </summary>
        public DynectProxy.DeleteCAARecordsResponseType DeleteCAARecords(DynectProxy.DeleteCAARecordsRequestType DeleteCAARecordsRequest1) {
            DeleteCAARecordsRequest inValue = new DeleteCAARecordsRequest();
            inValue.DeleteCAARecordsRequest1 = DeleteCAARecordsRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteCAARecords(inValue).DeleteCAARecordsResponse1;
        }

        /// <summary>
        /// Wrapper-level singular CAA delete.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteOneCAARecordResponse DynectProxy.Dynect.DeleteOneCAARecord(DeleteOneCAARecordRequest request) {
            return base.Channel.DeleteOneCAARecord(request);
        }

        /// <summary>
        /// Public singular CAA delete, in the same wrap-call-unwrap sequence as its neighbours.
        /// </summary>
        public DynectProxy.DeleteOneCAARecordResponseType DeleteOneCAARecord(DynectProxy.DeleteOneCAARecordRequestType DeleteOneCAARecordRequest1) {
            DeleteOneCAARecordRequest inValue = new DeleteOneCAARecordRequest();
            inValue.DeleteOneCAARecordRequest1 = DeleteOneCAARecordRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteOneCAARecord(inValue).DeleteOneCAARecordResponse1;
        }

        /// <summary>
        /// Start of the CDNSKEY group, with the same six operation pairs using CDNSKEY types.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        CreateCDNSKEYRecordResponse DynectProxy.Dynect.CreateCDNSKEYRecord(CreateCDNSKEYRecordRequest request) {
            return base.Channel.CreateCDNSKEYRecord(request);
        }

        /// <summary>
        /// Wraps CreateCDNSKEYRecordRequestType into CreateCDNSKEYRecordRequest and returns the
        /// inner create response.
        /// </summary>
        public DynectProxy.CreateCDNSKEYRecordResponseType CreateCDNSKEYRecord(DynectProxy.CreateCDNSKEYRecordRequestType CreateCDNSKEYRecordRequest1) {
            CreateCDNSKEYRecordRequest inValue = new CreateCDNSKEYRecordRequest();
            inValue.CreateCDNSKEYRecordRequest1 = CreateCDNSKEYRecordRequest1;
            return ((DynectProxy.Dynect)(this)).CreateCDNSKEYRecord(inValue).CreateCDNSKEYRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level read of one CDNSKEY record.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetOneCDNSKEYRecordResponse DynectProxy.Dynect.GetOneCDNSKEYRecord(GetOneCDNSKEYRecordRequest request) {
            return base.Channel.GetOneCDNSKEYRecord(request);
        }

        /// <summary>
        /// Public single CDNSKEY read, returning GetOneCDNSKEYRecordResponse1.
        /// </summary>
        public DynectProxy.GetOneCDNSKEYRecordResponseType GetOneCDNSKEYRecord(DynectProxy.GetOneCDNSKEYRecordRequestType GetOneCDNSKEYRecordRequest1) {
            GetOneCDNSKEYRecordRequest inValue = new GetOneCDNSKEYRecordRequest();
            inValue.GetOneCDNSKEYRecordRequest1 = GetOneCDNSKEYRecordRequest1;
            return ((DynectProxy.Dynect)(this)).GetOneCDNSKEYRecord(inValue).GetOneCDNSKEYRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level CDNSKEY list read.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetCDNSKEYRecordsResponse DynectProxy.Dynect.GetCDNSKEYRecords(GetCDNSKEYRecordsRequest request) {
            return base.Channel.GetCDNSKEYRecords(request);
        }

        /// <summary>
        /// Public CDNSKEY list read. It does no client-side filtering of what the reply contains.
        /// </summary>
        public DynectProxy.GetCDNSKEYRecordsResponseType GetCDNSKEYRecords(DynectProxy.GetCDNSKEYRecordsRequestType GetCDNSKEYRecordsRequest1) {
            GetCDNSKEYRecordsRequest inValue = new GetCDNSKEYRecordsRequest();
            inValue.GetCDNSKEYRecordsRequest1 = GetCDNSKEYRecordsRequest1;
            return ((DynectProxy.Dynect)(this)).GetCDNSKEYRecords(inValue).GetCDNSKEYRecordsResponse1;
        }

        /// <summary>
        /// Wrapper-level CDNSKEY update.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        UpdateCDNSKEYRecordResponse DynectProxy.Dynect.UpdateCDNSKEYRecord(UpdateCDNSKEYRecordRequest request) {
            return base.Channel.UpdateCDNSKEYRecord(request);
        }

        /// <summary>
        /// Public CDNSKEY update. The body goes into UpdateCDNSKEYRecordRequest1 before the
        /// interface call.
        /// </summary>
        public DynectProxy.UpdateCDNSKEYRecordResponseType UpdateCDNSKEYRecord(DynectProxy.UpdateCDNSKEYRecordRequestType UpdateCDNSKEYRecordRequest1) {
            UpdateCDNSKEYRecordRequest inValue = new UpdateCDNSKEYRecordRequest();
            inValue.UpdateCDNSKEYRecordRequest1 = UpdateCDNSKEYRecordRequest1;
            return ((DynectProxy.Dynect)(this)).UpdateCDNSKEYRecord(inValue).UpdateCDNSKEYRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level plural CDNSKEY delete.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteCDNSKEYRecordsResponse DynectProxy.Dynect.DeleteCDNSKEYRecords(DeleteCDNSKEYRecordsRequest request) {
            return base.Channel.DeleteCDNSKEYRecords(request);
        }

        /// <summary>
        /// Public plural CDNSKEY delete, returning the DeleteCDNSKEYRecordsResponseType body.
        /// </summary>
        public DynectProxy.DeleteCDNSKEYRecordsResponseType DeleteCDNSKEYRecords(DynectProxy.DeleteCDNSKEYRecordsRequestType DeleteCDNSKEYRecordsRequest1) {
            DeleteCDNSKEYRecordsRequest inValue = new DeleteCDNSKEYRecordsRequest();
            inValue.DeleteCDNSKEYRecordsRequest1 = DeleteCDNSKEYRecordsRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteCDNSKEYRecords(inValue).DeleteCDNSKEYRecordsResponse1;
        }

        /// <summary>
        /// Wrapper-level singular CDNSKEY delete.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteOneCDNSKEYRecordResponse DynectProxy.Dynect.DeleteOneCDNSKEYRecord(DeleteOneCDNSKEYRecordRequest request) {
            return base.Channel.DeleteOneCDNSKEYRecord(request);
        }

        /// <summary>
        /// Public singular CDNSKEY delete, following the same wrap-call-unwrap path.
        /// </summary>
        public DynectProxy.DeleteOneCDNSKEYRecordResponseType DeleteOneCDNSKEYRecord(DynectProxy.DeleteOneCDNSKEYRecordRequestType DeleteOneCDNSKEYRecordRequest1) {
            DeleteOneCDNSKEYRecordRequest inValue = new DeleteOneCDNSKEYRecordRequest();
            inValue.DeleteOneCDNSKEYRecordRequest1 = DeleteOneCDNSKEYRecordRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteOneCDNSKEYRecord(inValue).DeleteOneCDNSKEYRecordResponse1;
        }

        /// <summary>
        /// Start of the CDS group, with six operation pairs using CDS wrapper and body types.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        CreateCDSRecordResponse DynectProxy.Dynect.CreateCDSRecord(CreateCDSRecordRequest request) {
            return base.Channel.CreateCDSRecord(request);
        }

        /// <summary>
        /// Creates CDS records by wrapping the body, calling through the interface and returning
        /// CreateCDSRecordResponse1.
        /// </summary>
        public DynectProxy.CreateCDSRecordResponseType CreateCDSRecord(DynectProxy.CreateCDSRecordRequestType CreateCDSRecordRequest1) {
            CreateCDSRecordRequest inValue = new CreateCDSRecordRequest();
            inValue.CreateCDSRecordRequest1 = CreateCDSRecordRequest1;
            return ((DynectProxy.Dynect)(this)).CreateCDSRecord(inValue).CreateCDSRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level read of one CDS record.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetOneCDSRecordResponse DynectProxy.Dynect.GetOneCDSRecord(GetOneCDSRecordRequest request) {
            return base.Channel.GetOneCDSRecord(request);
        }

        /// <summary>
        /// Public single CDS read.
        /// </summary>
        public DynectProxy.GetOneCDSRecordResponseType GetOneCDSRecord(DynectProxy.GetOneCDSRecordRequestType GetOneCDSRecordRequest1) {
            GetOneCDSRecordRequest inValue = new GetOneCDSRecordRequest();
            inValue.GetOneCDSRecordRequest1 = GetOneCDSRecordRequest1;
            return ((DynectProxy.Dynect)(this)).GetOneCDSRecord(inValue).GetOneCDSRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level CDS list read.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetCDSRecordsResponse DynectProxy.Dynect.GetCDSRecords(GetCDSRecordsRequest request) {
            return base.Channel.GetCDSRecords(request);
        }

        /// <summary>
        /// Public CDS list read, returning GetCDSRecordsResponse1 from the reply.
        /// </summary>
        public DynectProxy.GetCDSRecordsResponseType GetCDSRecords(DynectProxy.GetCDSRecordsRequestType GetCDSRecordsRequest1) {
            GetCDSRecordsRequest inValue = new GetCDSRecordsRequest();
            inValue.GetCDSRecordsRequest1 = GetCDSRecordsRequest1;
            return ((DynectProxy.Dynect)(this)).GetCDSRecords(inValue).GetCDSRecordsResponse1;
        }

        /// <summary>
        /// Wrapper-level CDS update.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        UpdateCDSRecordResponse DynectProxy.Dynect.UpdateCDSRecord(UpdateCDSRecordRequest request) {
            return base.Channel.UpdateCDSRecord(request);
        }

        /// <summary>
        /// Public CDS update, which builds a new UpdateCDSRecordRequest on each call.
        /// </summary>
        public DynectProxy.UpdateCDSRecordResponseType UpdateCDSRecord(DynectProxy.UpdateCDSRecordRequestType UpdateCDSRecordRequest1) {
            UpdateCDSRecordRequest inValue = new UpdateCDSRecordRequest();
            inValue.UpdateCDSRecordRequest1 = UpdateCDSRecordRequest1;
            return ((DynectProxy.Dynect)(this)).UpdateCDSRecord(inValue).UpdateCDSRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level plural CDS delete.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteCDSRecordsResponse DynectProxy.Dynect.DeleteCDSRecords(DeleteCDSRecordsRequest request) {
            return base.Channel.DeleteCDSRecords(request);
        }

        /// <summary>
        /// Public plural CDS delete.
        /// </summary>
        public DynectProxy.DeleteCDSRecordsResponseType DeleteCDSRecords(DynectProxy.DeleteCDSRecordsRequestType DeleteCDSRecordsRequest1) {
            DeleteCDSRecordsRequest inValue = new DeleteCDSRecordsRequest();
            inValue.DeleteCDSRecordsRequest1 = DeleteCDSRecordsRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteCDSRecords(inValue).DeleteCDSRecordsResponse1;
        }

        /// <summary>
        /// Wrapper-level singular CDS delete.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteOneCDSRecordResponse DynectProxy.Dynect.DeleteOneCDSRecord(DeleteOneCDSRecordRequest request) {
            return base.Channel.DeleteOneCDSRecord(request);
        }

        /// <summary>
        /// Public singular CDS delete, returning DeleteOneCDSRecordResponse1.
        /// </summary>
        public DynectProxy.DeleteOneCDSRecordResponseType DeleteOneCDSRecord(DynectProxy.DeleteOneCDSRecordRequestType DeleteOneCDSRecordRequest1) {
            DeleteOneCDSRecordRequest inValue = new DeleteOneCDSRecordRequest();
            inValue.DeleteOneCDSRecordRequest1 = DeleteOneCDSRecordRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteOneCDSRecord(inValue).DeleteOneCDSRecordResponse1;
        }

        /// <summary>
        /// Start of the CERT group, with the same six-operation layout using CERT types.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        CreateCERTRecordResponse DynectProxy.Dynect.CreateCERTRecord(CreateCERTRecordRequest request) {
            return base.Channel.CreateCERTRecord(request);
        }

        /// <summary>
        /// Creates CERT records through the same wrap, interface call and unwrap sequence.
        /// </summary>
        public DynectProxy.CreateCERTRecordResponseType CreateCERTRecord(DynectProxy.CreateCERTRecordRequestType CreateCERTRecordRequest1) {
            CreateCERTRecordRequest inValue = new CreateCERTRecordRequest();
            inValue.CreateCERTRecordRequest1 = CreateCERTRecordRequest1;
            return ((DynectProxy.Dynect)(this)).CreateCERTRecord(inValue).CreateCERTRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level read of one CERT record.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetOneCERTRecordResponse DynectProxy.Dynect.GetOneCERTRecord(GetOneCERTRecordRequest request) {
            return base.Channel.GetOneCERTRecord(request);
        }

        /// <summary>
        /// Public single CERT read.
        /// </summary>
        public DynectProxy.GetOneCERTRecordResponseType GetOneCERTRecord(DynectProxy.GetOneCERTRecordRequestType GetOneCERTRecordRequest1) {
            GetOneCERTRecordRequest inValue = new GetOneCERTRecordRequest();
            inValue.GetOneCERTRecordRequest1 = GetOneCERTRecordRequest1;
            return ((DynectProxy.Dynect)(this)).GetOneCERTRecord(inValue).GetOneCERTRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level CERT list read.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetCERTRecordsResponse DynectProxy.Dynect.GetCERTRecords(GetCERTRecordsRequest request) {
            return base.Channel.GetCERTRecords(request);
        }

        /// <summary>
        /// Public CERT list read, returning the GetCERTRecordsResponseType body.
        /// </summary>
        public DynectProxy.GetCERTRecordsResponseType GetCERTRecords(DynectProxy.GetCERTRecordsRequestType GetCERTRecordsRequest1) {
            GetCERTRecordsRequest inValue = new GetCERTRecordsRequest();
            inValue.GetCERTRecordsRequest1 = GetCERTRecordsRequest1;
            return ((DynectProxy.Dynect)(this)).GetCERTRecords(inValue).GetCERTRecordsResponse1;
        }

        /// <summary>
        /// Wrapper-level CERT update.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        UpdateCERTRecordResponse DynectProxy.Dynect.UpdateCERTRecord(UpdateCERTRecordRequest request) {
            return base.Channel.UpdateCERTRecord(request);
        }

        /// <summary>
        /// Public CERT update, returning UpdateCERTRecordResponse1.
        /// </summary>
        public DynectProxy.UpdateCERTRecordResponseType UpdateCERTRecord(DynectProxy.UpdateCERTRecordRequestType UpdateCERTRecordRequest1) {
            UpdateCERTRecordRequest inValue = new UpdateCERTRecordRequest();
            inValue.UpdateCERTRecordRequest1 = UpdateCERTRecordRequest1;
            return ((DynectProxy.Dynect)(this)).UpdateCERTRecord(inValue).UpdateCERTRecordResponse1;
        }

        /// <summary>
        /// Wrapper-level plural CERT delete.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteCERTRecordsResponse DynectProxy.Dynect.DeleteCERTRecords(DeleteCERTRecordsRequest request) {
            return base.Channel.DeleteCERTRecords(request);
        }

        /// <summary>
        /// Public plural CERT delete.
        /// </summary>
        public DynectProxy.DeleteCERTRecordsResponseType DeleteCERTRecords(DynectProxy.DeleteCERTRecordsRequestType DeleteCERTRecordsRequest1) {
            DeleteCERTRecordsRequest inValue = new DeleteCERTRecordsRequest();
            inValue.DeleteCERTRecordsRequest1 = DeleteCERTRecordsRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteCERTRecords(inValue).DeleteCERTRecordsResponse1;
        }

        /// <summary>
        /// Wrapper-level singular CERT delete.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteOneCERTRecordResponse DynectProxy.Dynect.DeleteOneCERTRecord(DeleteOneCERTRecordRequest request) {
            return base.Channel.DeleteOneCERTRecord(request);
        }

        /// <summary>
        /// Public singular CERT delete. Failures from the channel surface as exceptions, not as a
        /// response body.
        /// </summary>
        public DynectProxy.DeleteOneCERTRecordResponseType DeleteOneCERTRecord(DynectProxy.DeleteOneCERTRecordRequestType DeleteOneCERTRecordRequest1) {
            DeleteOneCERTRecordRequest inValue = new DeleteOneCERTRecordRequest();
            inValue.DeleteOneCERTRecordRequest1 = DeleteOneCERTRecordRequest1;
            return ((DynectProxy.Dynect)(this)).DeleteOneCERTRecord(inValue).DeleteOneCERTRecordResponse1;
        }

        /// <summary>
        /// Start of the CNAME group, using CNAME wrapper and body types.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        CreateCNAMERecordResponse DynectProxy.Dynect.CreateCNAMERecord(CreateCNAMERecordRequest request) {
            return base.Channel.CreateCNAMERecord(request);
        }

        /// <summary>
        /// Creates CNAME records by wrapping CreateCNAMERecordRequestType and returning the inner
        /// create response.
        /// </summary>
        public DynectProxy.CreateCNAMERecordResponseType CreateCNAMERecord(DynectProxy.CreateCNAMERecordRequestType CreateCNAMERecordRequest1) {
            CreateCNAMERecordRequest inValue = new CreateCNAMERecordRequest();
            inValue.CreateCNAMERecordRequest1 = CreateCNAMERecordRequest1;
            return ((DynectProxy.Dynect)(this)).CreateCNAMERecord(inValue).CreateCNAMERecordResponse1;
        }

        /// <summary>
        /// Wrapper-level read of one CNAME record.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetOneCNAMERecordResponse DynectProxy.Dynect.GetOneCNAMERecord(GetOneCNAMERecordRequest request) {
            return base.Channel.GetOneCNAMERecord(request);
        }

        /// <summary>
        /// Public single CNAME read, returning GetOneCNAMERecordResponse1.
        /// </summary>
        public DynectProxy.GetOneCNAMERecordResponseType GetOneCNAMERecord(DynectProxy.GetOneCNAMERecordRequestType GetOneCNAMERecordRequest1) {
            GetOneCNAMERecordRequest inValue = new GetOneCNAMERecordRequest();
            inValue.GetOneCNAMERecordRequest1 = GetOneCNAMERecordRequest1;
            return ((DynectProxy.Dynect)(this)).GetOneCNAMERecord(inValue).GetOneCNAMERecordResponse1;
        }

        /// <summary>
        /// Wrapper-level CNAME list read.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetCNAMERecordsResponse DynectProxy.Dynect.GetCNAMERecords(GetCNAMERecordsRequest request) {
            return base.Channel.GetCNAMERecords(request);
        }

        /// <summary>
        /// Public CNAME list read, in the same wrap-call-unwrap shape as the other list reads.
        /// </summary>
        public DynectProxy.GetCNAMERecordsResponseType GetCNAMERecords(DynectProxy.GetCNAMERecordsRequestType GetCNAMERecordsRequest1) {
            GetCNAMERecordsRequest inValue = new GetCNAMERecordsRequest();
            inValue.GetCNAMERecordsRequest1 = GetCNAMERecordsRequest1;
            return ((DynectProxy.Dynect)(this)).GetCNAMERecords(inValue).GetCNAMERecordsResponse1;
        }

        /// <summary>
        /// Wrapper-level CNAME update. It forwards UpdateCNAMERecordRequest to the channel and
        /// returns the reply wrapper as received.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        UpdateCNAMERecordResponse DynectProxy.Dynect.UpdateCNAMERecord(UpdateCNAMERecordRequest request) {
            return base.Channel.UpdateCNAMERecord(request);
        }
    }
}
