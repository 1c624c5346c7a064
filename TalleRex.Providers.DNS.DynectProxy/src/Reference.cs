/*
 * Gives a WCF client for DNS record operations, with two members per operation. Each public method
 * takes a plain request body, wraps it in a new request wrapper object, and calls the matching
 * explicitly implemented Dynect member through an interface cast. That explicit member hands the
 * wrapper to base.Channel, the contract proxy that ClientBase creates. The proxy makes the remote
 * call and returns a response wrapper. The public method then returns only the body property read
 * from that wrapper. The class holds no fields of its own, so the only state shared between calls
 * is the channel that ClientBase keeps.
 */
namespace TalleRex.Providers.DNS.DynectProxy {
    public partial class DynectClient : System.ServiceModel.ClientBase<Dynect>, Dynect {

        /// <summary>
        /// Builds a fresh UpdateCNAMERecordRequest because the contract member takes and returns
        /// wrapper messages, not the body types. The cast to Dynect is what reaches the explicit
        /// implementation. A plain call on this would look only at the public overloads, find none
        /// that accepts the wrapper type, and fail to compile. A null body is not checked here; it
        /// is placed in the wrapper and sent as is.
        /// </summary>
        public UpdateCNAMERecordResponseType UpdateCNAMERecord(UpdateCNAMERecordRequestType UpdateCNAMERecordRequest1) {
            UpdateCNAMERecordRequest inValue = new UpdateCNAMERecordRequest();
            inValue.UpdateCNAMERecordRequest1 = UpdateCNAMERecordRequest1;
            // If the contract call returned a null wrapper, reading UpdateCNAMERecordResponse1
            // would throw NullReferenceException. A null body inside a non-null wrapper is
            // returned to the caller unchanged. Channel exceptions, such as communication errors
            // or timeouts, are not caught anywhere in this class and reach the caller directly.
            return ((Dynect)(this)).UpdateCNAMERecord(inValue).UpdateCNAMERecordResponse1;
        }

        /// <summary>
        /// EditorBrowsableState.Advanced hides this wrapper-typed member from default editor
        /// completion lists, so callers are steered to the body-typed DeleteCNAMERecords below. The
        /// attribute has no effect at run time. Because the member is an explicit interface
        /// implementation, it is reachable only through a Dynect-typed reference.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteCNAMERecordsResponse Dynect.DeleteCNAMERecords(DeleteCNAMERecordsRequest request) {
            // base.Channel is the proxy that ClientBase owns for the Dynect contract. The call is
            // synchronous, so the thread blocks until the reply wrapper arrives or the channel
            // throws. The reply is passed back untouched.
            return base.Channel.DeleteCNAMERecords(request);
        }

        /// <summary>
        /// Follows the same wrap, dispatch and unwrap path as UpdateCNAMERecord, but targets the
        /// plural-named CNAME delete. Which records the service removes depends only on the fields
        /// of DeleteCNAMERecordsRequestType; this method reads none of them.
        /// </summary>
        public DeleteCNAMERecordsResponseType DeleteCNAMERecords(DeleteCNAMERecordsRequestType DeleteCNAMERecordsRequest1) {
            DeleteCNAMERecordsRequest inValue = new DeleteCNAMERecordsRequest();
            inValue.DeleteCNAMERecordsRequest1 = DeleteCNAMERecordsRequest1;
            // The response wrapper lives only for this statement. Only its
            // DeleteCNAMERecordsResponse1 body is kept and returned.
            return ((Dynect)(this)).DeleteCNAMERecords(inValue).DeleteCNAMERecordsResponse1;
        }

        /// <summary>
        /// The explicit member is the single path from any caller to base.Channel for this
        /// operation. Logging or retry code placed here would therefore cover both the public
        /// overload and callers that hold this object as a Dynect.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneCNAMERecordResponse Dynect.DeleteOneCNAMERecord(DeleteOneCNAMERecordRequest request) {
            return base.Channel.DeleteOneCNAMERecord(request);
        }

        /// <summary>
        /// Each call builds its own DeleteOneCNAMERecordRequest, so no request object is shared
        /// between calls or between threads at this level.
        /// </summary>
        public DeleteOneCNAMERecordResponseType DeleteOneCNAMERecord(DeleteOneCNAMERecordRequestType DeleteOneCNAMERecordRequest1) {
            DeleteOneCNAMERecordRequest inValue = new DeleteOneCNAMERecordRequest();
            inValue.DeleteOneCNAMERecordRequest1 = DeleteOneCNAMERecordRequest1;
            // The cast is repeated in every public method in this class. Removing it here would
            // break compilation, not silently recurse, because no public DeleteOneCNAMERecord
            // overload accepts the wrapper type.
            return ((Dynect)(this)).DeleteOneCNAMERecord(inValue).DeleteOneCNAMERecordResponse1;
        }

        /// <summary>
        /// Forwards the CSYNC create wrapper unchanged to the channel proxy. The shape of the
        /// message on the wire comes from the wrapper and body types, not from anything in this
        /// method.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateCSYNCRecordResponse Dynect.CreateCSYNCRecord(CreateCSYNCRecordRequest request) {
            return base.Channel.CreateCSYNCRecord(request);
        }

        /// <summary>
        /// Wraps a CSYNC create body and unwraps the response body. For a new operation, this
        /// member needs the interface member, both wrapper types and the explicit forwarder to
        /// exist with matching names; the wrapper property is named after the body parameter, here
        /// CreateCSYNCRecordRequest1.
        /// </summary>
        public CreateCSYNCRecordResponseType CreateCSYNCRecord(CreateCSYNCRecordRequestType CreateCSYNCRecordRequest1) {
            CreateCSYNCRecordRequest inValue = new CreateCSYNCRecordRequest();
            inValue.CreateCSYNCRecordRequest1 = CreateCSYNCRecordRequest1;
            return ((Dynect)(this)).CreateCSYNCRecord(inValue).CreateCSYNCRecordResponse1;
        }

        /// <summary>
        /// Forwards the single-record CSYNC lookup wrapper to the channel without inspecting it.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneCSYNCRecordResponse Dynect.GetOneCSYNCRecord(GetOneCSYNCRecordRequest request) {
            return base.Channel.GetOneCSYNCRecord(request);
        }

        /// <summary>
        /// Returns whatever GetOneCSYNCRecordResponse1 holds. Whether that can be null when no
        /// record matches is decided by the service and the response types, not here.
        /// </summary>
        public GetOneCSYNCRecordResponseType GetOneCSYNCRecord(GetOneCSYNCRecordRequestType GetOneCSYNCRecordRequest1) {
            GetOneCSYNCRecordRequest inValue = new GetOneCSYNCRecordRequest();
            inValue.GetOneCSYNCRecordRequest1 = GetOneCSYNCRecordRequest1;
            return ((Dynect)(this)).GetOneCSYNCRecord(inValue).GetOneCSYNCRecordResponse1;
        }

        /// <summary>
        /// Hidden from default completion like the other wrapper-typed members. It passes the
        /// plural CSYNC lookup wrapper straight to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCSYNCRecordsResponse Dynect.GetCSYNCRecords(GetCSYNCRecordsRequest request) {
            return base.Channel.GetCSYNCRecords(request);
        }

        /// <summary>
        /// Same wrap-and-cast sequence as the single lookup above. The plural body type,
        /// GetCSYNCRecordsRequestType, carries whatever filter the service expects.
        /// </summary>
        public GetCSYNCRecordsResponseType GetCSYNCRecords(GetCSYNCRecordsRequestType GetCSYNCRecordsRequest1) {
            GetCSYNCRecordsRequest inValue = new GetCSYNCRecordsRequest();
            inValue.GetCSYNCRecordsRequest1 = GetCSYNCRecordsRequest1;
            return ((Dynect)(this)).GetCSYNCRecords(inValue).GetCSYNCRecordsResponse1;
        }

        /// <summary>
        /// Forwards the CSYNC update wrapper. The channel call blocks until a reply wrapper arrives
        /// or an exception is thrown.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateCSYNCRecordResponse Dynect.UpdateCSYNCRecord(UpdateCSYNCRecordRequest request) {
            return base.Channel.UpdateCSYNCRecord(request);
        }

        /// <summary>
        /// Wraps the update body so it matches the contract signature, dispatches through the
        /// interface, and returns UpdateCSYNCRecordResponse1.
        /// </summary>
        public UpdateCSYNCRecordResponseType UpdateCSYNCRecord(UpdateCSYNCRecordRequestType UpdateCSYNCRecordRequest1) {
            UpdateCSYNCRecordRequest inValue = new UpdateCSYNCRecordRequest();
            inValue.UpdateCSYNCRecordRequest1 = UpdateCSYNCRecordRequest1;
            return ((Dynect)(this)).UpdateCSYNCRecord(inValue).UpdateCSYNCRecordResponse1;
        }

        /// <summary>
        /// Passes the plural CSYNC delete wrapper to base.Channel and returns its reply wrapper as
        /// is.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteCSYNCRecordsResponse Dynect.DeleteCSYNCRecords(DeleteCSYNCRecordsRequest request) {
            return base.Channel.DeleteCSYNCRecords(request);
        }

        /// <summary>
        /// A failed channel call leaves no partial result here: the exception propagates before the
        /// response body is read.
        /// </summary>
        public DeleteCSYNCRecordsResponseType DeleteCSYNCRecords(DeleteCSYNCRecordsRequestType DeleteCSYNCRecordsRequest1) {
            DeleteCSYNCRecordsRequest inValue = new DeleteCSYNCRecordsRequest();
            inValue.DeleteCSYNCRecordsRequest1 = DeleteCSYNCRecordsRequest1;
            return ((Dynect)(this)).DeleteCSYNCRecords(inValue).DeleteCSYNCRecordsResponse1;
        }

        /// <summary>
        /// Forwards the single CSYNC delete wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneCSYNCRecordResponse Dynect.DeleteOneCSYNCRecord(DeleteOneCSYNCRecordRequest request) {
            return base.Channel.DeleteOneCSYNCRecord(request);
        }

        /// <summary>
        /// Builds DeleteOneCSYNCRecordRequest, sets DeleteOneCSYNCRecordRequest1 to the caller's
        /// body, and returns DeleteOneCSYNCRecordResponse1 from the reply.
        /// </summary>
        public DeleteOneCSYNCRecordResponseType DeleteOneCSYNCRecord(DeleteOneCSYNCRecordRequestType DeleteOneCSYNCRecordRequest1) {
            DeleteOneCSYNCRecordRequest inValue = new DeleteOneCSYNCRecordRequest();
            inValue.DeleteOneCSYNCRecordRequest1 = DeleteOneCSYNCRecordRequest1;
            return ((Dynect)(this)).DeleteOneCSYNCRecord(inValue).DeleteOneCSYNCRecordResponse1;
        }

        /// <summary>
        /// Starts the DHCID group, which repeats the six-member pattern used for CSYNC: create,
        /// single get, plural get, update, plural delete and single delete, each with an explicit
        /// forwarder and a public wrapper.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateDHCIDRecordResponse Dynect.CreateDHCIDRecord(CreateDHCIDRecordRequest request) {
            return base.Channel.CreateDHCIDRecord(request);
        }

        /// <summary>
        /// Wraps the DHCID create body and returns the response body. The wrapper is created before
        /// the call, so even a null body still produces a non-null request wrapper for the channel.
        /// </summary>
        public CreateDHCIDRecordResponseType CreateDHCIDRecord(CreateDHCIDRecordRequestType CreateDHCIDRecordRequest1) {
            CreateDHCIDRecordRequest inValue = new CreateDHCIDRecordRequest();
            inValue.CreateDHCIDRecordRequest1 = CreateDHCIDRecordRequest1;
            return ((Dynect)(this)).CreateDHCIDRecord(inValue).CreateDHCIDRecordResponse1;
        }

        /// <summary>
        /// Forwards the single DHCID lookup wrapper to the channel proxy without changes.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneDHCIDRecordResponse Dynect.GetOneDHCIDRecord(GetOneDHCIDRecordRequest request) {
            return base.Channel.GetOneDHCIDRecord(request);
        }

        /// <summary>
        /// The wrapper type on the right of the assignment must be the one declared on the Dynect
        /// member. A mismatch would be a compile error, not a run-time one.
        /// </summary>
        public GetOneDHCIDRecordResponseType GetOneDHCIDRecord(GetOneDHCIDRecordRequestType GetOneDHCIDRecordRequest1) {
            GetOneDHCIDRecordRequest inValue = new GetOneDHCIDRecordRequest();
            inValue.GetOneDHCIDRecordRequest1 = GetOneDHCIDRecordRequest1;
            return ((Dynect)(this)).GetOneDHCIDRecord(inValue).GetOneDHCIDRecordResponse1;
        }

        /// <summary>
        /// Forwards the plural DHCID lookup wrapper. It is hidden from default completion so the
        /// body-typed overload is the one callers see.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDHCIDRecordsResponse Dynect.GetDHCIDRecords(GetDHCIDRecordsRequest request) {
            return base.Channel.GetDHCIDRecords(request);
        }

        /// <summary>
        /// Wraps, dispatches through the interface cast, and unwraps GetDHCIDRecordsResponse1.
        /// Nothing is cached, so every call goes to the service.
        /// </summary>
        public GetDHCIDRecordsResponseType GetDHCIDRecords(GetDHCIDRecordsRequestType GetDHCIDRecordsRequest1) {
            GetDHCIDRecordsRequest inValue = new GetDHCIDRecordsRequest();
            inValue.GetDHCIDRecordsRequest1 = GetDHCIDRecordsRequest1;
            return ((Dynect)(this)).GetDHCIDRecords(inValue).GetDHCIDRecordsResponse1;
        }

        /// <summary>
        /// Forwards the DHCID update wrapper as is.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateDHCIDRecordResponse Dynect.UpdateDHCIDRecord(UpdateDHCIDRecordRequest request) {
            return base.Channel.UpdateDHCIDRecord(request);
        }

        /// <summary>
        /// Same path as the other update methods. The reply body returned is whatever
        /// UpdateDHCIDRecordResponse1 holds after the call.
        /// </summary>
        public UpdateDHCIDRecordResponseType UpdateDHCIDRecord(UpdateDHCIDRecordRequestType UpdateDHCIDRecordRequest1) {
            UpdateDHCIDRecordRequest inValue = new UpdateDHCIDRecordRequest();
            inValue.UpdateDHCIDRecordRequest1 = UpdateDHCIDRecordRequest1;
            return ((Dynect)(this)).UpdateDHCIDRecord(inValue).UpdateDHCIDRecordResponse1;
        }

        /// <summary>
        /// Forwards the plural DHCID delete wrapper to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteDHCIDRecordsResponse Dynect.DeleteDHCIDRecords(DeleteDHCIDRecordsRequest request) {
            return base.Channel.DeleteDHCIDRecords(request);
        }

        /// <summary>
        /// Wraps the delete body and dispatches. Any selection of records happens on the service
        /// side using the body's fields.
        /// </summary>
        public DeleteDHCIDRecordsResponseType DeleteDHCIDRecords(DeleteDHCIDRecordsRequestType DeleteDHCIDRecordsRequest1) {
            DeleteDHCIDRecordsRequest inValue = new DeleteDHCIDRecordsRequest();
            inValue.DeleteDHCIDRecordsRequest1 = DeleteDHCIDRecordsRequest1;
            return ((Dynect)(this)).DeleteDHCIDRecords(inValue).DeleteDHCIDRecordsResponse1;
        }

        /// <summary>
        /// Forwards the single DHCID delete wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneDHCIDRecordResponse Dynect.DeleteOneDHCIDRecord(DeleteOneDHCIDRecordRequest request) {
            return base.Channel.DeleteOneDHCIDRecord(request);
        }

        /// <summary>
        /// Builds the single-delete wrapper and returns the reply body. Exceptions from the channel
        /// are not caught.
        /// </summary>
        public DeleteOneDHCIDRecordResponseType DeleteOneDHCIDRecord(DeleteOneDHCIDRecordRequestType DeleteOneDHCIDRecordRequest1) {
            DeleteOneDHCIDRecordRequest inValue = new DeleteOneDHCIDRecordRequest();
            inValue.DeleteOneDHCIDRecordRequest1 = DeleteOneDHCIDRecordRequest1;
            return ((Dynect)(this)).DeleteOneDHCIDRecord(inValue).DeleteOneDHCIDRecordResponse1;
        }

        /// <summary>
        /// Starts the DNAME group, with the same explicit-forwarder and public-wrapper pairing as
        /// the groups above.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateDNAMERecordResponse Dynect.CreateDNAMERecord(CreateDNAMERecordRequest request) {
            return base.Channel.CreateDNAMERecord(request);
        }

        /// <summary>
        /// Wraps the DNAME create body and returns CreateDNAMERecordResponse1 from the reply
        /// wrapper.
        /// </summary>
        public CreateDNAMERecordResponseType CreateDNAMERecord(CreateDNAMERecordRequestType CreateDNAMERecordRequest1) {
            CreateDNAMERecordRequest inValue = new CreateDNAMERecordRequest();
            inValue.CreateDNAMERecordRequest1 = CreateDNAMERecordRequest1;
            return ((Dynect)(this)).CreateDNAMERecord(inValue).CreateDNAMERecordResponse1;
        }

        /// <summary>
        /// Forwards the single DNAME lookup wrapper to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneDNAMERecordResponse Dynect.GetOneDNAMERecord(GetOneDNAMERecordRequest request) {
            return base.Channel.GetOneDNAMERecord(request);
        }

        /// <summary>
        /// Any null wrapper returned by the contract call would throw when
        /// GetOneDNAMERecordResponse1 is read. A null body inside the wrapper is returned as is.
        /// </summary>
        public GetOneDNAMERecordResponseType GetOneDNAMERecord(GetOneDNAMERecordRequestType GetOneDNAMERecordRequest1) {
            GetOneDNAMERecordRequest inValue = new GetOneDNAMERecordRequest();
            inValue.GetOneDNAMERecordRequest1 = GetOneDNAMERecordRequest1;
            return ((Dynect)(this)).GetOneDNAMERecord(inValue).GetOneDNAMERecordResponse1;
        }

        /// <summary>
        /// Forwards the plural DNAME lookup wrapper without inspecting it.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDNAMERecordsResponse Dynect.GetDNAMERecords(GetDNAMERecordsRequest request) {
            return base.Channel.GetDNAMERecords(request);
        }

        /// <summary>
        /// Wraps the plural lookup body and unwraps GetDNAMERecordsResponse1. The caller receives
        /// the response body type, never the wrapper.
        /// </summary>
        public GetDNAMERecordsResponseType GetDNAMERecords(GetDNAMERecordsRequestType GetDNAMERecordsRequest1) {
            GetDNAMERecordsRequest inValue = new GetDNAMERecordsRequest();
            inValue.GetDNAMERecordsRequest1 = GetDNAMERecordsRequest1;
            return ((Dynect)(this)).GetDNAMERecords(inValue).GetDNAMERecordsResponse1;
        }

        /// <summary>
        /// Forwards the DNAME update wrapper to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateDNAMERecordResponse Dynect.UpdateDNAMERecord(UpdateDNAMERecordRequest request) {
            return base.Channel.UpdateDNAMERecord(request);
        }

        /// <summary>
        /// Same sequence of steps: new wrapper, set the body property, cast to Dynect, call, then
        /// read the body property of the reply.
        /// </summary>
        public UpdateDNAMERecordResponseType UpdateDNAMERecord(UpdateDNAMERecordRequestType UpdateDNAMERecordRequest1) {
            UpdateDNAMERecordRequest inValue = new UpdateDNAMERecordRequest();
            inValue.UpdateDNAMERecordRequest1 = UpdateDNAMERecordRequest1;
            return ((Dynect)(this)).UpdateDNAMERecord(inValue).UpdateDNAMERecordResponse1;
        }

        /// <summary>
        /// Forwards the plural DNAME delete wrapper.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteDNAMERecordsResponse Dynect.DeleteDNAMERecords(DeleteDNAMERecordsRequest request) {
            return base.Channel.DeleteDNAMERecords(request);
        }

        /// <summary>
        /// Wraps and dispatches the plural DNAME delete body. No validation is done before sending.
        /// </summary>
        public DeleteDNAMERecordsResponseType DeleteDNAMERecords(DeleteDNAMERecordsRequestType DeleteDNAMERecordsRequest1) {
            DeleteDNAMERecordsRequest inValue = new DeleteDNAMERecordsRequest();
            inValue.DeleteDNAMERecordsRequest1 = DeleteDNAMERecordsRequest1;
            return ((Dynect)(this)).DeleteDNAMERecords(inValue).DeleteDNAMERecordsResponse1;
        }

        /// <summary>
        /// Forwards the single DNAME delete wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneDNAMERecordResponse Dynect.DeleteOneDNAMERecord(DeleteOneDNAMERecordRequest request) {
            return base.Channel.DeleteOneDNAMERecord(request);
        }

        /// <summary>
        /// Returns DeleteOneDNAMERecordResponse1 from the reply wrapper after the interface-cast
        /// call.
        /// </summary>
        public DeleteOneDNAMERecordResponseType DeleteOneDNAMERecord(DeleteOneDNAMERecordRequestType DeleteOneDNAMERecordRequest1) {
            DeleteOneDNAMERecordRequest inValue = new DeleteOneDNAMERecordRequest();
            inValue.DeleteOneDNAMERecordRequest1 = DeleteOneDNAMERecordRequest1;
            return ((Dynect)(this)).DeleteOneDNAMERecord(inValue).DeleteOneDNAMERecordResponse1;
        }

        /// <summary>
        /// Starts the DNSKEY group. Its members differ from the groups above only in the
        /// record-type part of each name.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateDNSKEYRecordResponse Dynect.CreateDNSKEYRecord(CreateDNSKEYRecordRequest request) {
            return base.Channel.CreateDNSKEYRecord(request);
        }

        /// <summary>
        /// Wraps the DNSKEY create body. The key data travels inside CreateDNSKEYRecordRequestType
        /// and is not read or checked here.
        /// </summary>
        public CreateDNSKEYRecordResponseType CreateDNSKEYRecord(CreateDNSKEYRecordRequestType CreateDNSKEYRecordRequest1) {
            CreateDNSKEYRecordRequest inValue = new CreateDNSKEYRecordRequest();
            inValue.CreateDNSKEYRecordRequest1 = CreateDNSKEYRecordRequest1;
            return ((Dynect)(this)).CreateDNSKEYRecord(inValue).CreateDNSKEYRecordResponse1;
        }

        /// <summary>
        /// Forwards the single DNSKEY lookup wrapper to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneDNSKEYRecordResponse Dynect.GetOneDNSKEYRecord(GetOneDNSKEYRecordRequest request) {
            return base.Channel.GetOneDNSKEYRecord(request);
        }

        /// <summary>
        /// Wraps the lookup body, calls through the interface cast, and returns the body read from
        /// the reply.
        /// </summary>
        public GetOneDNSKEYRecordResponseType GetOneDNSKEYRecord(GetOneDNSKEYRecordRequestType GetOneDNSKEYRecordRequest1) {
            GetOneDNSKEYRecordRequest inValue = new GetOneDNSKEYRecordRequest();
            inValue.GetOneDNSKEYRecordRequest1 = GetOneDNSKEYRecordRequest1;
            return ((Dynect)(this)).GetOneDNSKEYRecord(inValue).GetOneDNSKEYRecordResponse1;
        }

        /// <summary>
        /// Forwards the plural DNSKEY lookup wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDNSKEYRecordsResponse Dynect.GetDNSKEYRecords(GetDNSKEYRecordsRequest request) {
            return base.Channel.GetDNSKEYRecords(request);
        }

        /// <summary>
        /// Same wrap and unwrap path. Each call creates its own GetDNSKEYRecordsRequest.
        /// </summary>
        public GetDNSKEYRecordsResponseType GetDNSKEYRecords(GetDNSKEYRecordsRequestType GetDNSKEYRecordsRequest1) {
            GetDNSKEYRecordsRequest inValue = new GetDNSKEYRecordsRequest();
            inValue.GetDNSKEYRecordsRequest1 = GetDNSKEYRecordsRequest1;
            return ((Dynect)(this)).GetDNSKEYRecords(inValue).GetDNSKEYRecordsResponse1;
        }

        /// <summary>
        /// Forwards the DNSKEY update wrapper.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateDNSKEYRecordResponse Dynect.UpdateDNSKEYRecord(UpdateDNSKEYRecordRequest request) {
            return base.Channel.UpdateDNSKEYRecord(request);
        }

        /// <summary>
        /// Returns UpdateDNSKEYRecordResponse1. Channel failures propagate before this property is
        /// read.
        /// </summary>
        public UpdateDNSKEYRecordResponseType UpdateDNSKEYRecord(UpdateDNSKEYRecordRequestType UpdateDNSKEYRecordRequest1) {
            UpdateDNSKEYRecordRequest inValue = new UpdateDNSKEYRecordRequest();
            inValue.UpdateDNSKEYRecordRequest1 = UpdateDNSKEYRecordRequest1;
            return ((Dynect)(this)).UpdateDNSKEYRecord(inValue).UpdateDNSKEYRecordResponse1;
        }

        /// <summary>
        /// Forwards the plural DNSKEY delete wrapper to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteDNSKEYRecordsResponse Dynect.DeleteDNSKEYRecords(DeleteDNSKEYRecordsRequest request) {
            return base.Channel.DeleteDNSKEYRecords(request);
        }

        /// <summary>
        /// Wraps the plural delete body and returns the response body, following the same pattern
        /// as the other delete methods.
        /// </summary>
        public DeleteDNSKEYRecordsResponseType DeleteDNSKEYRecords(DeleteDNSKEYRecordsRequestType DeleteDNSKEYRecordsRequest1) {
            DeleteDNSKEYRecordsRequest inValue = new DeleteDNSKEYRecordsRequest();
            inValue.DeleteDNSKEYRecordsRequest1 = DeleteDNSKEYRecordsRequest1;
            return ((Dynect)(this)).DeleteDNSKEYRecords(inValue).DeleteDNSKEYRecordsResponse1;
        }

        /// <summary>
        /// Forwards the single DNSKEY delete wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneDNSKEYRecordResponse Dynect.DeleteOneDNSKEYRecord(DeleteOneDNSKEYRecordRequest request) {
            return base.Channel.DeleteOneDNSKEYRecord(request);
        }

        /// <summary>
        /// Builds DeleteOneDNSKEYRecordRequest around the caller's body, dispatches through Dynect,
        /// and unwraps the reply.
        /// </summary>
        public DeleteOneDNSKEYRecordResponseType DeleteOneDNSKEYRecord(DeleteOneDNSKEYRecordRequestType DeleteOneDNSKEYRecordRequest1) {
            DeleteOneDNSKEYRecordRequest inValue = new DeleteOneDNSKEYRecordRequest();
            inValue.DeleteOneDNSKEYRecordRequest1 = DeleteOneDNSKEYRecordRequest1;
            return ((Dynect)(this)).DeleteOneDNSKEYRecord(inValue).DeleteOneDNSKEYRecordResponse1;
        }

        /// <summary>
        /// Starts the DS group, with the same pairing of an explicit forwarder and a public
        /// body-typed wrapper.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateDSRecordResponse Dynect.CreateDSRecord(CreateDSRecordRequest request) {
            return base.Channel.CreateDSRecord(request);
        }

        /// <summary>
        /// Wraps the DS create body and returns CreateDSRecordResponse1.
        /// </summary>
        public CreateDSRecordResponseType CreateDSRecord(CreateDSRecordRequestType CreateDSRecordRequest1) {
            CreateDSRecordRequest inValue = new CreateDSRecordRequest();
            inValue.CreateDSRecordRequest1 = CreateDSRecordRequest1;
            return ((Dynect)(this)).CreateDSRecord(inValue).CreateDSRecordResponse1;
        }

        /// <summary>
        /// Forwards the single DS lookup wrapper to the channel proxy.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneDSRecordResponse Dynect.GetOneDSRecord(GetOneDSRecordRequest request) {
            return base.Channel.GetOneDSRecord(request);
        }

        /// <summary>
        /// Wraps the single lookup body. The interface cast is what selects the explicit member
        /// over this public overload.
        /// </summary>
        public GetOneDSRecordResponseType GetOneDSRecord(GetOneDSRecordRequestType GetOneDSRecordRequest1) {
            GetOneDSRecordRequest inValue = new GetOneDSRecordRequest();
            inValue.GetOneDSRecordRequest1 = GetOneDSRecordRequest1;
            return ((Dynect)(this)).GetOneDSRecord(inValue).GetOneDSRecordResponse1;
        }

        /// <summary>
        /// Forwards the plural DS lookup wrapper without changes.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDSRecordsResponse Dynect.GetDSRecords(GetDSRecordsRequest request) {
            return base.Channel.GetDSRecords(request);
        }

        /// <summary>
        /// Returns GetDSRecordsResponse1 from the reply. Nothing is stored on the client between
        /// calls.
        /// </summary>
        public GetDSRecordsResponseType GetDSRecords(GetDSRecordsRequestType GetDSRecordsRequest1) {
            GetDSRecordsRequest inValue = new GetDSRecordsRequest();
            inValue.GetDSRecordsRequest1 = GetDSRecordsRequest1;
            return ((Dynect)(this)).GetDSRecords(inValue).GetDSRecordsResponse1;
        }

        /// <summary>
        /// Forwards the DS update wrapper.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateDSRecordResponse Dynect.UpdateDSRecord(UpdateDSRecordRequest request) {
            return base.Channel.UpdateDSRecord(request);
        }

        /// <summary>
        /// Same wrap, dispatch and unwrap steps as the other update methods.
        /// </summary>
        public UpdateDSRecordResponseType UpdateDSRecord(UpdateDSRecordRequestType UpdateDSRecordRequest1) {
            UpdateDSRecordRequest inValue = new UpdateDSRecordRequest();
            inValue.UpdateDSRecordRequest1 = UpdateDSRecordRequest1;
            return ((Dynect)(this)).UpdateDSRecord(inValue).UpdateDSRecordResponse1;
        }

        /// <summary>
        /// Forwards the plural DS delete wrapper to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteDSRecordsResponse Dynect.DeleteDSRecords(DeleteDSRecordsRequest request) {
            return base.Channel.DeleteDSRecords(request);
        }

        /// <summary>
        /// Wraps the plural DS delete body. A null body is sent inside a non-null wrapper.
        /// </summary>
        public DeleteDSRecordsResponseType DeleteDSRecords(DeleteDSRecordsRequestType DeleteDSRecordsRequest1) {
            DeleteDSRecordsRequest inValue = new DeleteDSRecordsRequest();
            inValue.DeleteDSRecordsRequest1 = DeleteDSRecordsRequest1;
            return ((Dynect)(this)).DeleteDSRecords(inValue).DeleteDSRecordsResponse1;
        }

        /// <summary>
        /// Forwards the single DS delete wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneDSRecordResponse Dynect.DeleteOneDSRecord(DeleteOneDSRecordRequest request) {
            return base.Channel.DeleteOneDSRecord(request);
        }

        /// <summary>
        /// Returns DeleteOneDSRecordResponse1 after the contract call completes.
        /// </summary>
        public DeleteOneDSRecordResponseType DeleteOneDSRecord(DeleteOneDSRecordRequestType DeleteOneDSRecordRequest1) {
            DeleteOneDSRecordRequest inValue = new DeleteOneDSRecordRequest();
            inValue.DeleteOneDSRecordRequest1 = DeleteOneDSRecordRequest1;
            return ((Dynect)(this)).DeleteOneDSRecord(inValue).DeleteOneDSRecordResponse1;
        }

        /// <summary>
        /// Starts the IPSECKEY group, which follows the same six-operation pattern.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateIPSECKEYRecordResponse Dynect.CreateIPSECKEYRecord(CreateIPSECKEYRecordRequest request) {
            return base.Channel.CreateIPSECKEYRecord(request);
        }

        /// <summary>
        /// Wraps the IPSECKEY create body and returns the response body from the reply wrapper.
        /// </summary>
        public CreateIPSECKEYRecordResponseType CreateIPSECKEYRecord(CreateIPSECKEYRecordRequestType CreateIPSECKEYRecordRequest1) {
            CreateIPSECKEYRecordRequest inValue = new CreateIPSECKEYRecordRequest();
            inValue.CreateIPSECKEYRecordRequest1 = CreateIPSECKEYRecordRequest1;
            return ((Dynect)(this)).CreateIPSECKEYRecord(inValue).CreateIPSECKEYRecordResponse1;
        }

        /// <summary>
        /// Forwards the single IPSECKEY lookup wrapper to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneIPSECKEYRecordResponse Dynect.GetOneIPSECKEYRecord(GetOneIPSECKEYRecordRequest request) {
            return base.Channel.GetOneIPSECKEYRecord(request);
        }

        /// <summary>
        /// Builds the lookup wrapper, dispatches through the interface cast, and reads
        /// GetOneIPSECKEYRecordResponse1.
        /// </summary>
        public GetOneIPSECKEYRecordResponseType GetOneIPSECKEYRecord(GetOneIPSECKEYRecordRequestType GetOneIPSECKEYRecordRequest1) {
            GetOneIPSECKEYRecordRequest inValue = new GetOneIPSECKEYRecordRequest();
            inValue.GetOneIPSECKEYRecordRequest1 = GetOneIPSECKEYRecordRequest1;
            return ((Dynect)(this)).GetOneIPSECKEYRecord(inValue).GetOneIPSECKEYRecordResponse1;
        }

        /// <summary>
        /// Forwards the plural IPSECKEY lookup wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetIPSECKEYRecordsResponse Dynect.GetIPSECKEYRecords(GetIPSECKEYRecordsRequest request) {
            return base.Channel.GetIPSECKEYRecords(request);
        }

        /// <summary>
        /// Same wrap and unwrap steps. Exceptions from base.Channel reach the caller.
        /// </summary>
        public GetIPSECKEYRecordsResponseType GetIPSECKEYRecords(GetIPSECKEYRecordsRequestType GetIPSECKEYRecordsRequest1) {
            GetIPSECKEYRecordsRequest inValue = new GetIPSECKEYRecordsRequest();
            inValue.GetIPSECKEYRecordsRequest1 = GetIPSECKEYRecordsRequest1;
            return ((Dynect)(this)).GetIPSECKEYRecords(inValue).GetIPSECKEYRecordsResponse1;
        }

        /// <summary>
        /// Forwards the IPSECKEY update wrapper.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateIPSECKEYRecordResponse Dynect.UpdateIPSECKEYRecord(UpdateIPSECKEYRecordRequest request) {
            return base.Channel.UpdateIPSECKEYRecord(request);
        }

        /// <summary>
        /// Wraps the update body and returns UpdateIPSECKEYRecordResponse1.
        /// </summary>
        public UpdateIPSECKEYRecordResponseType UpdateIPSECKEYRecord(UpdateIPSECKEYRecordRequestType UpdateIPSECKEYRecordRequest1) {
            UpdateIPSECKEYRecordRequest inValue = new UpdateIPSECKEYRecordRequest();
            inValue.UpdateIPSECKEYRecordRequest1 = UpdateIPSECKEYRecordRequest1;
            return ((Dynect)(this)).UpdateIPSECKEYRecord(inValue).UpdateIPSECKEYRecordResponse1;
        }

        /// <summary>
        /// Forwards the plural IPSECKEY delete wrapper to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteIPSECKEYRecordsResponse Dynect.DeleteIPSECKEYRecords(DeleteIPSECKEYRecordsRequest request) {
            return base.Channel.DeleteIPSECKEYRecords(request);
        }

        /// <summary>
        /// Wraps and dispatches the plural delete. Which records are affected is defined by the
        /// body's fields on the service side.
        /// </summary>
        public DeleteIPSECKEYRecordsResponseType DeleteIPSECKEYRecords(DeleteIPSECKEYRecordsRequestType DeleteIPSECKEYRecordsRequest1) {
            DeleteIPSECKEYRecordsRequest inValue = new DeleteIPSECKEYRecordsRequest();
            inValue.DeleteIPSECKEYRecordsRequest1 = DeleteIPSECKEYRecordsRequest1;
            return ((Dynect)(this)).DeleteIPSECKEYRecords(inValue).DeleteIPSECKEYRecordsResponse1;
        }

        /// <summary>
        /// Forwards the single IPSECKEY delete wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneIPSECKEYRecordResponse Dynect.DeleteOneIPSECKEYRecord(DeleteOneIPSECKEYRecordRequest request) {
            return base.Channel.DeleteOneIPSECKEYRecord(request);
        }

        /// <summary>
        /// Returns DeleteOneIPSECKEYRecordResponse1 from the reply wrapper.
        /// </summary>
        public DeleteOneIPSECKEYRecordResponseType DeleteOneIPSECKEYRecord(DeleteOneIPSECKEYRecordRequestType DeleteOneIPSECKEYRecordRequest1) {
            DeleteOneIPSECKEYRecordRequest inValue = new DeleteOneIPSECKEYRecordRequest();
            inValue.DeleteOneIPSECKEYRecordRequest1 = DeleteOneIPSECKEYRecordRequest1;
            return ((Dynect)(this)).DeleteOneIPSECKEYRecord(inValue).DeleteOneIPSECKEYRecordResponse1;
        }

        /// <summary>
        /// Starts the KEY group, the last one here. It uses the same explicit forwarder and public
        /// wrapper shape.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateKEYRecordResponse Dynect.CreateKEYRecord(CreateKEYRecordRequest request) {
            return base.Channel.CreateKEYRecord(request);
        }

        /// <summary>
        /// Wraps the KEY create body, dispatches through the interface cast, and returns
        /// CreateKEYRecordResponse1.
        /// </summary>
        public CreateKEYRecordResponseType CreateKEYRecord(CreateKEYRecordRequestType CreateKEYRecordRequest1) {
            CreateKEYRecordRequest inValue = new CreateKEYRecordRequest();
            inValue.CreateKEYRecordRequest1 = CreateKEYRecordRequest1;
            return ((Dynect)(this)).CreateKEYRecord(inValue).CreateKEYRecordResponse1;
        }

        /// <summary>
        /// Forwards the single KEY lookup wrapper to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneKEYRecordResponse Dynect.GetOneKEYRecord(GetOneKEYRecordRequest request) {
            return base.Channel.GetOneKEYRecord(request);
        }

        /// <summary>
        /// Same steps as the other single lookups; a null reply wrapper would throw when its body
        /// is read.
        /// </summary>
        public GetOneKEYRecordResponseType GetOneKEYRecord(GetOneKEYRecordRequestType GetOneKEYRecordRequest1) {
            GetOneKEYRecordRequest inValue = new GetOneKEYRecordRequest();
            inValue.GetOneKEYRecordRequest1 = GetOneKEYRecordRequest1;
            return ((Dynect)(this)).GetOneKEYRecord(inValue).GetOneKEYRecordResponse1;
        }

        /// <summary>
        /// Forwards the plural KEY lookup wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetKEYRecordsResponse Dynect.GetKEYRecords(GetKEYRecordsRequest request) {
            return base.Channel.GetKEYRecords(request);
        }

        /// <summary>
        /// Wraps the plural lookup body and returns GetKEYRecordsResponse1.
        /// </summary>
        public GetKEYRecordsResponseType GetKEYRecords(GetKEYRecordsRequestType GetKEYRecordsRequest1) {
            GetKEYRecordsRequest inValue = new GetKEYRecordsRequest();
            inValue.GetKEYRecordsRequest1 = GetKEYRecordsRequest1;
            return ((Dynect)(this)).GetKEYRecords(inValue).GetKEYRecordsResponse1;
        }

        /// <summary>
        /// Forwards the KEY update wrapper to base.Channel. This is the last explicit forwarder in
        /// the class.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateKEYRecordResponse Dynect.UpdateKEYRecord(UpdateKEYRecordRequest request) {
            return base.Channel.UpdateKEYRecord(request);
        }

        /// <summary>
        /// Wraps the KEY update body and returns UpdateKEYRecordResponse1. Like every public method
        /// here, it adds no validation, retry or caching of its own.
        /// </summary>
        public UpdateKEYRecordResponseType UpdateKEYRecord(UpdateKEYRecordRequestType UpdateKEYRecordRequest1) {
            UpdateKEYRecordRequest inValue = new UpdateKEYRecordRequest();
            inValue.UpdateKEYRecordRequest1 = UpdateKEYRecordRequest1;
            return ((Dynect)(this)).UpdateKEYRecord(inValue).UpdateKEYRecordResponse1;
        }
    }
}
