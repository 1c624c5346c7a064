/*
 * Exposes DNS record operations of a SOAP service as ordinary method calls on a WCF client. Each
 * public method wraps its argument in a message-contract request object, sends it through the
 * explicit Dynect interface member to the channel that the ClientBase base class manages, and
 * returns the body member of the response message. All operations share the single channel of one
 * client instance, so that channel's open, closed or faulted state governs every call made here.
 * No method catches exceptions, so transport failures, SOAP faults and timeouts reach the caller
 * unchanged.
 */
using System.ComponentModel;
using System.ServiceModel;
namespace TalleRex.Providers.DNS.DynectProxy
{
    public partial class DynectClient : System.ServiceModel.ClientBase<TalleRex.Providers.DNS.DynectProxy.Dynect>, TalleRex.Providers.DNS.DynectProxy.Dynect
    {
        /// <summary>
        /// Public entry point for GetOnePXRecord. It takes the bare request type, so callers never
        /// build the message-contract wrapper themselves, and it returns the unwrapped response
        /// type. Any exception raised by the channel passes straight to the caller.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetOnePXRecordResponseType GetOnePXRecord(TalleRex.Providers.DNS.DynectProxy.GetOnePXRecordRequestType GetOnePXRecordRequest1)
        {
            // A fresh wrapper is built on every call, so no request object is shared between calls
            // made on this client at the same time.
            TalleRex.Providers.DNS.DynectProxy.GetOnePXRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetOnePXRecordRequest();
            // The member ends in 1 because C# forbids a member that has the same name as its
            // enclosing class, GetOnePXRecordRequest. Its XmlElement attribute restores the name
            // GetOnePXRecordRequest on the wire, so the suffix never reaches the service.
            inValue.GetOnePXRecordRequest1 = GetOnePXRecordRequest1;
            // The cast to Dynect is required. The interface member that takes the wrapper is
            // implemented explicitly, so it cannot be seen on the class type. Without the cast,
            // overload resolution would find only this public method, whose parameter type does
            // not accept the wrapper, and the line would not compile.
            TalleRex.Providers.DNS.DynectProxy.GetOnePXRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOnePXRecord(inValue);
            // Only the body member is returned. The outer response wrapper exists just to shape
            // the SOAP message and is dropped here.
            return retVal.GetOnePXRecordResponse1;
        }

        /// <summary>
        /// Explicit implementation of the Dynect member for GetPXRecords. It keeps the
        /// wrapper-typed signature off the class's public surface, and EditorBrowsable Advanced
        /// hides it from completion lists when advanced members are filtered out.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetPXRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetPXRecords(TalleRex.Providers.DNS.DynectProxy.GetPXRecordsRequest request)
        {
            // base.Channel is the proxy that ClientBase builds for the Dynect contract. The call
            // blocks until a reply or fault arrives or the binding's send timeout expires. If the
            // client was not opened explicitly, ClientBase opens it on first use.
            return base.Channel.GetPXRecords(request);
        }

        /// <summary>
        /// Public GetPXRecords follows GetOnePXRecord step for step: it wraps the argument, routes
        /// it through the explicit member above and returns the inner response.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetPXRecordsResponseType GetPXRecords(TalleRex.Providers.DNS.DynectProxy.GetPXRecordsRequestType GetPXRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetPXRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetPXRecordsRequest();
            // No check rejects a null argument. It is stored in the wrapper as is and sent through
            // the channel.
            inValue.GetPXRecordsRequest1 = GetPXRecordsRequest1;
            // retVal holds the whole message-contract response. Going through the interface costs
            // one extra dispatch per call, and this is the only route from the public overload to
            // the channel.
            TalleRex.Providers.DNS.DynectProxy.GetPXRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetPXRecords(inValue);
            return retVal.GetPXRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for UpdatePXRecord. It forwards the wrapper unchanged, so the wire shape
        /// depends only on the message-contract attributes of the request and response types.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdatePXRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdatePXRecord(TalleRex.Providers.DNS.DynectProxy.UpdatePXRecordRequest request)
        {
            // Nothing here retries. If the channel throws, the caller sees the exception and
            // decides whether to send the update again.
            return base.Channel.UpdatePXRecord(request);
        }

        /// <summary>
        /// Public UpdatePXRecord accepts the plain request type and hides the wrapper in both
        /// directions, in the same way as the other public operations here.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.UpdatePXRecordResponseType UpdatePXRecord(TalleRex.Providers.DNS.DynectProxy.UpdatePXRecordRequestType UpdatePXRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.UpdatePXRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.UpdatePXRecordRequest();
            // The only step that moves data in is this assignment into the single body member.
            // Fields of the request type are not inspected or changed on the client side.
            inValue.UpdatePXRecordRequest1 = UpdatePXRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.UpdatePXRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdatePXRecord(inValue);
            return retVal.UpdatePXRecordResponse1;
        }

        /// <summary>
        /// Explicit member for DeletePXRecords, reachable only through a Dynect reference. The
        /// public overload below reaches it that way.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeletePXRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeletePXRecords(TalleRex.Providers.DNS.DynectProxy.DeletePXRecordsRequest request)
        {
            // Forwarded without any local bookkeeping, so the client keeps no record of what was
            // deleted. The caller gets only what the server returned.
            return base.Channel.DeletePXRecords(request);
        }

        /// <summary>
        /// Public DeletePXRecords: wraps, dispatches through the interface and unwraps. No local
        /// state is read or written besides the shared channel.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeletePXRecordsResponseType DeletePXRecords(TalleRex.Providers.DNS.DynectProxy.DeletePXRecordsRequestType DeletePXRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeletePXRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeletePXRecordsRequest();
            inValue.DeletePXRecordsRequest1 = DeletePXRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeletePXRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeletePXRecords(inValue);
            // The body member is returned directly. When the call succeeds, whatever outcome the
            // service reports is inside this object, and it is not checked here.
            return retVal.DeletePXRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteOnePXRecord, a direct pass-through to the channel operation of
        /// the same name.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOnePXRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOnePXRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOnePXRecordRequest request)
        {
            return base.Channel.DeleteOnePXRecord(request);
        }

        /// <summary>
        /// Public DeleteOnePXRecord. Like the bulk delete above, it has its own request and
        /// response types, so the two operations cannot be swapped by passing the wrong object; the
        /// compiler rejects that.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteOnePXRecordResponseType DeleteOnePXRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOnePXRecordRequestType DeleteOnePXRecordRequest1)
        {
            // Each operation has its own wrapper class, with a body member named after the class
            // plus 1, following the same naming rule as GetOnePXRecordRequest.
            TalleRex.Providers.DNS.DynectProxy.DeleteOnePXRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteOnePXRecordRequest();
            inValue.DeleteOnePXRecordRequest1 = DeleteOnePXRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteOnePXRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOnePXRecord(inValue);
            return retVal.DeleteOnePXRecordResponse1;
        }

        /// <summary>
        /// Explicit member for CreateRPRecord. It starts the RP group, which repeats the create,
        /// get-one, get-all, update, delete-all and delete-one shape used for PX.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateRPRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateRPRecord(TalleRex.Providers.DNS.DynectProxy.CreateRPRecordRequest request)
        {
            // This is a synchronous send. The calling thread waits for the reply, so long-running
            // creates block it for the whole round trip.
            return base.Channel.CreateRPRecord(request);
        }

        /// <summary>
        /// Public CreateRPRecord wraps the typed request, dispatches through Dynect and returns the
        /// typed response. A SOAP fault surfaces as an exception, not as a null result.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.CreateRPRecordResponseType CreateRPRecord(TalleRex.Providers.DNS.DynectProxy.CreateRPRecordRequestType CreateRPRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.CreateRPRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.CreateRPRecordRequest();
            // The caller's object is placed into the wrapper by reference, so changing it on
            // another thread during the call would affect what gets serialized.
            inValue.CreateRPRecordRequest1 = CreateRPRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.CreateRPRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateRPRecord(inValue);
            return retVal.CreateRPRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetOneRPRecord, forwarding the wrapped request to the matching
        /// channel operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneRPRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneRPRecord(TalleRex.Providers.DNS.DynectProxy.GetOneRPRecordRequest request)
        {
            return base.Channel.GetOneRPRecord(request);
        }

        /// <summary>
        /// Public GetOneRPRecord unwraps the single body member of the response wrapper before
        /// returning it.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetOneRPRecordResponseType GetOneRPRecord(TalleRex.Providers.DNS.DynectProxy.GetOneRPRecordRequestType GetOneRPRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetOneRPRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetOneRPRecordRequest();
            inValue.GetOneRPRecordRequest1 = GetOneRPRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetOneRPRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneRPRecord(inValue);
            return retVal.GetOneRPRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetRPRecords. Like every explicit member here, it has a public
        /// overload of the same name that differs only in the wrapper versus bare parameter type.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetRPRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetRPRecords(TalleRex.Providers.DNS.DynectProxy.GetRPRecordsRequest request)
        {
            return base.Channel.GetRPRecords(request);
        }

        /// <summary>
        /// Public GetRPRecords. Because the overloads differ by parameter type, calling it with the
        /// bare request type always binds here, not to the explicit member.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetRPRecordsResponseType GetRPRecords(TalleRex.Providers.DNS.DynectProxy.GetRPRecordsRequestType GetRPRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetRPRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetRPRecordsRequest();
            inValue.GetRPRecordsRequest1 = GetRPRecordsRequest1;
            // The interface cast selects the explicit member. The argument type alone decides
            // which overload runs, and the cast makes the wrapper-typed one visible.
            TalleRex.Providers.DNS.DynectProxy.GetRPRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetRPRecords(inValue);
            return retVal.GetRPRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for UpdateRPRecord, a single-line hand-off to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateRPRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateRPRecord(TalleRex.Providers.DNS.DynectProxy.UpdateRPRecordRequest request)
        {
            return base.Channel.UpdateRPRecord(request);
        }

        /// <summary>
        /// Public UpdateRPRecord. No validation happens on the client, so malformed input is only
        /// rejected, if at all, by the service's reply.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.UpdateRPRecordResponseType UpdateRPRecord(TalleRex.Providers.DNS.DynectProxy.UpdateRPRecordRequestType UpdateRPRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.UpdateRPRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.UpdateRPRecordRequest();
            inValue.UpdateRPRecordRequest1 = UpdateRPRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.UpdateRPRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateRPRecord(inValue);
            return retVal.UpdateRPRecordResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteRPRecords. It is forwarded as is, and the response wrapper is
        /// returned to the public overload.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteRPRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteRPRecords(TalleRex.Providers.DNS.DynectProxy.DeleteRPRecordsRequest request)
        {
            return base.Channel.DeleteRPRecords(request);
        }

        /// <summary>
        /// Public DeleteRPRecords turns the bare request into a wrapped message and returns the
        /// bare response, with nothing added in between.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteRPRecordsResponseType DeleteRPRecords(TalleRex.Providers.DNS.DynectProxy.DeleteRPRecordsRequestType DeleteRPRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteRPRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteRPRecordsRequest();
            inValue.DeleteRPRecordsRequest1 = DeleteRPRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteRPRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteRPRecords(inValue);
            return retVal.DeleteRPRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteOneRPRecord, going straight to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneRPRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneRPRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneRPRecordRequest request)
        {
            return base.Channel.DeleteOneRPRecord(request);
        }

        /// <summary>
        /// Public DeleteOneRPRecord. Exceptions from the channel are not caught, so a failed delete
        /// is reported only by an exception propagating to the caller.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteOneRPRecordResponseType DeleteOneRPRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneRPRecordRequestType DeleteOneRPRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteOneRPRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteOneRPRecordRequest();
            inValue.DeleteOneRPRecordRequest1 = DeleteOneRPRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteOneRPRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneRPRecord(inValue);
            return retVal.DeleteOneRPRecordResponse1;
        }

        /// <summary>
        /// Explicit member for CreateSPFRecord. It starts the SPF group, which has the same
        /// six-operation shape as RP.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateSPFRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateSPFRecord(TalleRex.Providers.DNS.DynectProxy.CreateSPFRecordRequest request)
        {
            // Every call in this group uses the same channel instance as all the others, so a
            // channel faulted by an earlier operation makes this one throw too, until a new client
            // is created.
            return base.Channel.CreateSPFRecord(request);
        }

        /// <summary>
        /// Public CreateSPFRecord: builds the wrapper, sends it through the interface member above
        /// and returns the unwrapped response.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.CreateSPFRecordResponseType CreateSPFRecord(TalleRex.Providers.DNS.DynectProxy.CreateSPFRecordRequestType CreateSPFRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.CreateSPFRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.CreateSPFRecordRequest();
            // Only the one body member is set. The wrapper has no other fields to fill.
            inValue.CreateSPFRecordRequest1 = CreateSPFRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.CreateSPFRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateSPFRecord(inValue);
            return retVal.CreateSPFRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetOneSPFRecord, forwarding to the channel operation of the same
        /// name.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneSPFRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneSPFRecord(TalleRex.Providers.DNS.DynectProxy.GetOneSPFRecordRequest request)
        {
            return base.Channel.GetOneSPFRecord(request);
        }

        /// <summary>
        /// Public GetOneSPFRecord returns the body member of the response message; the wrapper
        /// object does not escape this method.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetOneSPFRecordResponseType GetOneSPFRecord(TalleRex.Providers.DNS.DynectProxy.GetOneSPFRecordRequestType GetOneSPFRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetOneSPFRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetOneSPFRecordRequest();
            inValue.GetOneSPFRecordRequest1 = GetOneSPFRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetOneSPFRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneSPFRecord(inValue);
            return retVal.GetOneSPFRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetSPFRecords. It is a direct relay, so paging or filtering, if any,
        /// comes entirely from fields in the request type.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetSPFRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetSPFRecords(TalleRex.Providers.DNS.DynectProxy.GetSPFRecordsRequest request)
        {
            return base.Channel.GetSPFRecords(request);
        }

        /// <summary>
        /// Public GetSPFRecords, which follows the same wrap, dispatch and unwrap steps as every
        /// public method in this class.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetSPFRecordsResponseType GetSPFRecords(TalleRex.Providers.DNS.DynectProxy.GetSPFRecordsRequestType GetSPFRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetSPFRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetSPFRecordsRequest();
            inValue.GetSPFRecordsRequest1 = GetSPFRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetSPFRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetSPFRecords(inValue);
            return retVal.GetSPFRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for UpdateSPFRecord, passing the wrapped request to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateSPFRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateSPFRecord(TalleRex.Providers.DNS.DynectProxy.UpdateSPFRecordRequest request)
        {
            return base.Channel.UpdateSPFRecord(request);
        }

        /// <summary>
        /// Public UpdateSPFRecord. The request is sent exactly as the caller built it, with no
        /// defaults filled in here.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.UpdateSPFRecordResponseType UpdateSPFRecord(TalleRex.Providers.DNS.DynectProxy.UpdateSPFRecordRequestType UpdateSPFRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.UpdateSPFRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.UpdateSPFRecordRequest();
            inValue.UpdateSPFRecordRequest1 = UpdateSPFRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.UpdateSPFRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateSPFRecord(inValue);
            return retVal.UpdateSPFRecordResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteSPFRecords, a relay to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteSPFRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteSPFRecords(TalleRex.Providers.DNS.DynectProxy.DeleteSPFRecordsRequest request)
        {
            return base.Channel.DeleteSPFRecords(request);
        }

        /// <summary>
        /// Public DeleteSPFRecords hides the message-contract wrapper in both directions.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteSPFRecordsResponseType DeleteSPFRecords(TalleRex.Providers.DNS.DynectProxy.DeleteSPFRecordsRequestType DeleteSPFRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteSPFRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteSPFRecordsRequest();
            inValue.DeleteSPFRecordsRequest1 = DeleteSPFRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteSPFRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteSPFRecords(inValue);
            return retVal.DeleteSPFRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteOneSPFRecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneSPFRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneSPFRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneSPFRecordRequest request)
        {
            return base.Channel.DeleteOneSPFRecord(request);
        }

        /// <summary>
        /// Public DeleteOneSPFRecord: the typed request goes in and the typed response comes out,
        /// through the interface dispatch.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteOneSPFRecordResponseType DeleteOneSPFRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneSPFRecordRequestType DeleteOneSPFRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteOneSPFRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteOneSPFRecordRequest();
            inValue.DeleteOneSPFRecordRequest1 = DeleteOneSPFRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteOneSPFRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneSPFRecord(inValue);
            return retVal.DeleteOneSPFRecordResponse1;
        }

        /// <summary>
        /// Explicit member for CreateSRVRecord. It starts the SRV group, with the same six
        /// operations and the same forwarding shape.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateSRVRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateSRVRecord(TalleRex.Providers.DNS.DynectProxy.CreateSRVRecordRequest request)
        {
            // The channel serializes the wrapper with the message-contract attributes of
            // CreateSRVRecordRequest. Changing those attributes changes the wire format without
            // any edit to this method.
            return base.Channel.CreateSRVRecord(request);
        }

        /// <summary>
        /// Public CreateSRVRecord. Returning the body member alone means callers never depend on
        /// the wrapper type.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.CreateSRVRecordResponseType CreateSRVRecord(TalleRex.Providers.DNS.DynectProxy.CreateSRVRecordRequestType CreateSRVRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.CreateSRVRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.CreateSRVRecordRequest();
            // The same rule applies here: the body member is named with a trailing 1, and its
            // element name on the wire comes from the wrapper's XmlElement attribute.
            inValue.CreateSRVRecordRequest1 = CreateSRVRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.CreateSRVRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateSRVRecord(inValue);
            return retVal.CreateSRVRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetOneSRVRecord, forwarded unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneSRVRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneSRVRecord(TalleRex.Providers.DNS.DynectProxy.GetOneSRVRecordRequest request)
        {
            return base.Channel.GetOneSRVRecord(request);
        }

        /// <summary>
        /// Public GetOneSRVRecord wraps the request, calls through Dynect and unwraps the reply.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetOneSRVRecordResponseType GetOneSRVRecord(TalleRex.Providers.DNS.DynectProxy.GetOneSRVRecordRequestType GetOneSRVRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetOneSRVRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetOneSRVRecordRequest();
            inValue.GetOneSRVRecordRequest1 = GetOneSRVRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetOneSRVRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneSRVRecord(inValue);
            return retVal.GetOneSRVRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetSRVRecords. Like its siblings, it holds no state of its own.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetSRVRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetSRVRecords(TalleRex.Providers.DNS.DynectProxy.GetSRVRecordsRequest request)
        {
            return base.Channel.GetSRVRecords(request);
        }

        /// <summary>
        /// Public GetSRVRecords. The whole call is synchronous, and its cost is one network round
        /// trip plus serialization.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetSRVRecordsResponseType GetSRVRecords(TalleRex.Providers.DNS.DynectProxy.GetSRVRecordsRequestType GetSRVRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetSRVRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetSRVRecordsRequest();
            inValue.GetSRVRecordsRequest1 = GetSRVRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetSRVRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetSRVRecords(inValue);
            return retVal.GetSRVRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for UpdateSRVRecord, relaying to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateSRVRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateSRVRecord(TalleRex.Providers.DNS.DynectProxy.UpdateSRVRecordRequest request)
        {
            return base.Channel.UpdateSRVRecord(request);
        }

        /// <summary>
        /// Public UpdateSRVRecord. If the send times out, an exception is thrown, and the code here
        /// cannot tell whether the server applied the update.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.UpdateSRVRecordResponseType UpdateSRVRecord(TalleRex.Providers.DNS.DynectProxy.UpdateSRVRecordRequestType UpdateSRVRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.UpdateSRVRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.UpdateSRVRecordRequest();
            inValue.UpdateSRVRecordRequest1 = UpdateSRVRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.UpdateSRVRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateSRVRecord(inValue);
            return retVal.UpdateSRVRecordResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteSRVRecords.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteSRVRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteSRVRecords(TalleRex.Providers.DNS.DynectProxy.DeleteSRVRecordsRequest request)
        {
            return base.Channel.DeleteSRVRecords(request);
        }

        /// <summary>
        /// Public DeleteSRVRecords, made of the same four steps: create the wrapper, set the body,
        /// dispatch and return the body of the reply.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteSRVRecordsResponseType DeleteSRVRecords(TalleRex.Providers.DNS.DynectProxy.DeleteSRVRecordsRequestType DeleteSRVRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteSRVRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteSRVRecordsRequest();
            inValue.DeleteSRVRecordsRequest1 = DeleteSRVRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteSRVRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteSRVRecords(inValue);
            return retVal.DeleteSRVRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteOneSRVRecord, forwarded to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneSRVRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneSRVRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneSRVRecordRequest request)
        {
            return base.Channel.DeleteOneSRVRecord(request);
        }

        /// <summary>
        /// Public DeleteOneSRVRecord, exposing the plain request and response types.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteOneSRVRecordResponseType DeleteOneSRVRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneSRVRecordRequestType DeleteOneSRVRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteOneSRVRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteOneSRVRecordRequest();
            inValue.DeleteOneSRVRecordRequest1 = DeleteOneSRVRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteOneSRVRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneSRVRecord(inValue);
            return retVal.DeleteOneSRVRecordResponse1;
        }

        /// <summary>
        /// Explicit member for CreateSSHFPRecord. It starts the SSHFP group, with the same
        /// six-operation shape.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateSSHFPRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateSSHFPRecord(TalleRex.Providers.DNS.DynectProxy.CreateSSHFPRecordRequest request)
        {
            // If the client has been closed or aborted, ClientBase refuses the call with an
            // exception before anything is sent.
            return base.Channel.CreateSSHFPRecord(request);
        }

        /// <summary>
        /// Public CreateSSHFPRecord wraps the typed request and unwraps the typed response around a
        /// single channel call.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.CreateSSHFPRecordResponseType CreateSSHFPRecord(TalleRex.Providers.DNS.DynectProxy.CreateSSHFPRecordRequestType CreateSSHFPRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.CreateSSHFPRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.CreateSSHFPRecordRequest();
            inValue.CreateSSHFPRecordRequest1 = CreateSSHFPRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.CreateSSHFPRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateSSHFPRecord(inValue);
            return retVal.CreateSSHFPRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetOneSSHFPRecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneSSHFPRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneSSHFPRecord(TalleRex.Providers.DNS.DynectProxy.GetOneSSHFPRecordRequest request)
        {
            return base.Channel.GetOneSSHFPRecord(request);
        }

        /// <summary>
        /// Public GetOneSSHFPRecord, passing its result through as received.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetOneSSHFPRecordResponseType GetOneSSHFPRecord(TalleRex.Providers.DNS.DynectProxy.GetOneSSHFPRecordRequestType GetOneSSHFPRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetOneSSHFPRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetOneSSHFPRecordRequest();
            inValue.GetOneSSHFPRecordRequest1 = GetOneSSHFPRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetOneSSHFPRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneSSHFPRecord(inValue);
            return retVal.GetOneSSHFPRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetSSHFPRecords, relaying to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetSSHFPRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetSSHFPRecords(TalleRex.Providers.DNS.DynectProxy.GetSSHFPRecordsRequest request)
        {
            return base.Channel.GetSSHFPRecords(request);
        }

        /// <summary>
        /// Public GetSSHFPRecords, with the same wrap and unwrap steps as every other public
        /// operation.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetSSHFPRecordsResponseType GetSSHFPRecords(TalleRex.Providers.DNS.DynectProxy.GetSSHFPRecordsRequestType GetSSHFPRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetSSHFPRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetSSHFPRecordsRequest();
            inValue.GetSSHFPRecordsRequest1 = GetSSHFPRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetSSHFPRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetSSHFPRecords(inValue);
            return retVal.GetSSHFPRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for UpdateSSHFPRecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateSSHFPRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateSSHFPRecord(TalleRex.Providers.DNS.DynectProxy.UpdateSSHFPRecordRequest request)
        {
            return base.Channel.UpdateSSHFPRecord(request);
        }

        /// <summary>
        /// Public UpdateSSHFPRecord. The argument is not copied, so the wrapper references the
        /// caller's object for the duration of the send.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.UpdateSSHFPRecordResponseType UpdateSSHFPRecord(TalleRex.Providers.DNS.DynectProxy.UpdateSSHFPRecordRequestType UpdateSSHFPRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.UpdateSSHFPRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.UpdateSSHFPRecordRequest();
            inValue.UpdateSSHFPRecordRequest1 = UpdateSSHFPRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.UpdateSSHFPRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateSSHFPRecord(inValue);
            return retVal.UpdateSSHFPRecordResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteSSHFPRecords, forwarding to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteSSHFPRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteSSHFPRecords(TalleRex.Providers.DNS.DynectProxy.DeleteSSHFPRecordsRequest request)
        {
            return base.Channel.DeleteSSHFPRecords(request);
        }

        /// <summary>
        /// Public DeleteSSHFPRecords, with no handling of its own for faults or empty results.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteSSHFPRecordsResponseType DeleteSSHFPRecords(TalleRex.Providers.DNS.DynectProxy.DeleteSSHFPRecordsRequestType DeleteSSHFPRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteSSHFPRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteSSHFPRecordsRequest();
            inValue.DeleteSSHFPRecordsRequest1 = DeleteSSHFPRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteSSHFPRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteSSHFPRecords(inValue);
            return retVal.DeleteSSHFPRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteOneSSHFPRecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneSSHFPRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneSSHFPRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneSSHFPRecordRequest request)
        {
            return base.Channel.DeleteOneSSHFPRecord(request);
        }

        /// <summary>
        /// Public DeleteOneSSHFPRecord, the last of the SSHFP operations, built the same way.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteOneSSHFPRecordResponseType DeleteOneSSHFPRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneSSHFPRecordRequestType DeleteOneSSHFPRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteOneSSHFPRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteOneSSHFPRecordRequest();
            inValue.DeleteOneSSHFPRecordRequest1 = DeleteOneSSHFPRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteOneSSHFPRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneSSHFPRecord(inValue);
            return retVal.DeleteOneSSHFPRecordResponse1;
        }

        /// <summary>
        /// Explicit member for CreateTLSARecord. It starts the TLSA group, which repeats the same
        /// six operations.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateTLSARecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateTLSARecord(TalleRex.Providers.DNS.DynectProxy.CreateTLSARecordRequest request)
        {
            // The response object comes back from the channel already deserialized, and the public
            // overload only reads its body member.
            return base.Channel.CreateTLSARecord(request);
        }

        /// <summary>
        /// Public CreateTLSARecord: a single channel round trip through the interface member above.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.CreateTLSARecordResponseType CreateTLSARecord(TalleRex.Providers.DNS.DynectProxy.CreateTLSARecordRequestType CreateTLSARecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.CreateTLSARecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.CreateTLSARecordRequest();
            inValue.CreateTLSARecordRequest1 = CreateTLSARecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.CreateTLSARecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateTLSARecord(inValue);
            return retVal.CreateTLSARecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetOneTLSARecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneTLSARecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneTLSARecord(TalleRex.Providers.DNS.DynectProxy.GetOneTLSARecordRequest request)
        {
            return base.Channel.GetOneTLSARecord(request);
        }

        /// <summary>
        /// Public GetOneTLSARecord, which unwraps GetOneTLSARecordResponse1 for the caller.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetOneTLSARecordResponseType GetOneTLSARecord(TalleRex.Providers.DNS.DynectProxy.GetOneTLSARecordRequestType GetOneTLSARecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetOneTLSARecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetOneTLSARecordRequest();
            inValue.GetOneTLSARecordRequest1 = GetOneTLSARecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetOneTLSARecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneTLSARecord(inValue);
            return retVal.GetOneTLSARecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetTLSARecords, relaying the wrapper.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetTLSARecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetTLSARecords(TalleRex.Providers.DNS.DynectProxy.GetTLSARecordsRequest request)
        {
            return base.Channel.GetTLSARecords(request);
        }

        /// <summary>
        /// Public GetTLSARecords. No caching is done, so each call goes to the service again.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetTLSARecordsResponseType GetTLSARecords(TalleRex.Providers.DNS.DynectProxy.GetTLSARecordsRequestType GetTLSARecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetTLSARecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetTLSARecordsRequest();
            inValue.GetTLSARecordsRequest1 = GetTLSARecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetTLSARecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetTLSARecords(inValue);
            return retVal.GetTLSARecordsResponse1;
        }

        /// <summary>
        /// Explicit member for UpdateTLSARecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateTLSARecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateTLSARecord(TalleRex.Providers.DNS.DynectProxy.UpdateTLSARecordRequest request)
        {
            return base.Channel.UpdateTLSARecord(request);
        }

        /// <summary>
        /// Public UpdateTLSARecord, following the same wrap, dispatch and unwrap steps.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.UpdateTLSARecordResponseType UpdateTLSARecord(TalleRex.Providers.DNS.DynectProxy.UpdateTLSARecordRequestType UpdateTLSARecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.UpdateTLSARecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.UpdateTLSARecordRequest();
            inValue.UpdateTLSARecordRequest1 = UpdateTLSARecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.UpdateTLSARecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateTLSARecord(inValue);
            return retVal.UpdateTLSARecordResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteTLSARecords, forwarded to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteTLSARecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteTLSARecords(TalleRex.Providers.DNS.DynectProxy.DeleteTLSARecordsRequest request)
        {
            return base.Channel.DeleteTLSARecords(request);
        }

        /// <summary>
        /// Public DeleteTLSARecords, with the typed request in and the typed response out.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteTLSARecordsResponseType DeleteTLSARecords(TalleRex.Providers.DNS.DynectProxy.DeleteTLSARecordsRequestType DeleteTLSARecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteTLSARecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteTLSARecordsRequest();
            inValue.DeleteTLSARecordsRequest1 = DeleteTLSARecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteTLSARecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteTLSARecords(inValue);
            return retVal.DeleteTLSARecordsResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteOneTLSARecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneTLSARecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneTLSARecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneTLSARecordRequest request)
        {
            return base.Channel.DeleteOneTLSARecord(request);
        }

        /// <summary>
        /// Public DeleteOneTLSARecord, the last TLSA operation.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteOneTLSARecordResponseType DeleteOneTLSARecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneTLSARecordRequestType DeleteOneTLSARecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteOneTLSARecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteOneTLSARecordRequest();
            inValue.DeleteOneTLSARecordRequest1 = DeleteOneTLSARecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteOneTLSARecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneTLSARecord(inValue);
            return retVal.DeleteOneTLSARecordResponse1;
        }

        /// <summary>
        /// Explicit member for CreateTXTRecord. It starts the TXT group, which has the same
        /// six-operation layout.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateTXTRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateTXTRecord(TalleRex.Providers.DNS.DynectProxy.CreateTXTRecordRequest request)
        {
            // Channel calls from different threads share this one proxy, so a fault caused by one
            // call is seen by all later calls on the same client.
            return base.Channel.CreateTXTRecord(request);
        }

        /// <summary>
        /// Public CreateTXTRecord wraps the request, dispatches through Dynect and returns the body
        /// of the reply.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.CreateTXTRecordResponseType CreateTXTRecord(TalleRex.Providers.DNS.DynectProxy.CreateTXTRecordRequestType CreateTXTRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.CreateTXTRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.CreateTXTRecordRequest();
            inValue.CreateTXTRecordRequest1 = CreateTXTRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.CreateTXTRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateTXTRecord(inValue);
            return retVal.CreateTXTRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetOneTXTRecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneTXTRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneTXTRecord(TalleRex.Providers.DNS.DynectProxy.GetOneTXTRecordRequest request)
        {
            return base.Channel.GetOneTXTRecord(request);
        }

        /// <summary>
        /// Public GetOneTXTRecord, unwrapping the single body member of the response.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetOneTXTRecordResponseType GetOneTXTRecord(TalleRex.Providers.DNS.DynectProxy.GetOneTXTRecordRequestType GetOneTXTRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetOneTXTRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetOneTXTRecordRequest();
            inValue.GetOneTXTRecordRequest1 = GetOneTXTRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetOneTXTRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneTXTRecord(inValue);
            return retVal.GetOneTXTRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetTXTRecords, a straight relay.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetTXTRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetTXTRecords(TalleRex.Providers.DNS.DynectProxy.GetTXTRecordsRequest request)
        {
            return base.Channel.GetTXTRecords(request);
        }

        /// <summary>
        /// Public GetTXTRecords, using the same four-step pattern as its siblings.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetTXTRecordsResponseType GetTXTRecords(TalleRex.Providers.DNS.DynectProxy.GetTXTRecordsRequestType GetTXTRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetTXTRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetTXTRecordsRequest();
            inValue.GetTXTRecordsRequest1 = GetTXTRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetTXTRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetTXTRecords(inValue);
            return retVal.GetTXTRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for UpdateTXTRecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateTXTRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateTXTRecord(TalleRex.Providers.DNS.DynectProxy.UpdateTXTRecordRequest request)
        {
            return base.Channel.UpdateTXTRecord(request);
        }

        /// <summary>
        /// Public UpdateTXTRecord. Nothing is retried or compensated here if the call throws.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.UpdateTXTRecordResponseType UpdateTXTRecord(TalleRex.Providers.DNS.DynectProxy.UpdateTXTRecordRequestType UpdateTXTRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.UpdateTXTRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.UpdateTXTRecordRequest();
            inValue.UpdateTXTRecordRequest1 = UpdateTXTRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.UpdateTXTRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateTXTRecord(inValue);
            return retVal.UpdateTXTRecordResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteTXTRecords, forwarded to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteTXTRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteTXTRecords(TalleRex.Providers.DNS.DynectProxy.DeleteTXTRecordsRequest request)
        {
            return base.Channel.DeleteTXTRecords(request);
        }

        /// <summary>
        /// Public DeleteTXTRecords, which returns whatever the service reports inside the response
        /// body.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteTXTRecordsResponseType DeleteTXTRecords(TalleRex.Providers.DNS.DynectProxy.DeleteTXTRecordsRequestType DeleteTXTRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteTXTRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteTXTRecordsRequest();
            inValue.DeleteTXTRecordsRequest1 = DeleteTXTRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteTXTRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteTXTRecords(inValue);
            return retVal.DeleteTXTRecordsResponse1;
        }

        /// <summary>
        /// Explicit member for DeleteOneTXTRecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.DeleteOneTXTRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.DeleteOneTXTRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneTXTRecordRequest request)
        {
            return base.Channel.DeleteOneTXTRecord(request);
        }

        /// <summary>
        /// Public DeleteOneTXTRecord, closing the TXT group.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.DeleteOneTXTRecordResponseType DeleteOneTXTRecord(TalleRex.Providers.DNS.DynectProxy.DeleteOneTXTRecordRequestType DeleteOneTXTRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.DeleteOneTXTRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.DeleteOneTXTRecordRequest();
            inValue.DeleteOneTXTRecordRequest1 = DeleteOneTXTRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.DeleteOneTXTRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).DeleteOneTXTRecord(inValue);
            return retVal.DeleteOneTXTRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetOneSOARecord. The SOA group in this class has get-one, get-all
        /// and update operations.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneSOARecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneSOARecord(TalleRex.Providers.DNS.DynectProxy.GetOneSOARecordRequest request)
        {
            return base.Channel.GetOneSOARecord(request);
        }

        /// <summary>
        /// Public GetOneSOARecord wraps and unwraps in the same way as the other record types.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetOneSOARecordResponseType GetOneSOARecord(TalleRex.Providers.DNS.DynectProxy.GetOneSOARecordRequestType GetOneSOARecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetOneSOARecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetOneSOARecordRequest();
            inValue.GetOneSOARecordRequest1 = GetOneSOARecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetOneSOARecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneSOARecord(inValue);
            return retVal.GetOneSOARecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetSOARecords, relaying to base.Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetSOARecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetSOARecords(TalleRex.Providers.DNS.DynectProxy.GetSOARecordsRequest request)
        {
            return base.Channel.GetSOARecords(request);
        }

        /// <summary>
        /// Public GetSOARecords, built from the same wrap, dispatch and unwrap steps.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetSOARecordsResponseType GetSOARecords(TalleRex.Providers.DNS.DynectProxy.GetSOARecordsRequestType GetSOARecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetSOARecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetSOARecordsRequest();
            inValue.GetSOARecordsRequest1 = GetSOARecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetSOARecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetSOARecords(inValue);
            return retVal.GetSOARecordsResponse1;
        }

        /// <summary>
        /// Explicit member for UpdateSOARecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.UpdateSOARecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.UpdateSOARecord(TalleRex.Providers.DNS.DynectProxy.UpdateSOARecordRequest request)
        {
            return base.Channel.UpdateSOARecord(request);
        }

        /// <summary>
        /// Public UpdateSOARecord. The request type alone decides what is changed, since this
        /// method adds nothing to it.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.UpdateSOARecordResponseType UpdateSOARecord(TalleRex.Providers.DNS.DynectProxy.UpdateSOARecordRequestType UpdateSOARecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.UpdateSOARecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.UpdateSOARecordRequest();
            inValue.UpdateSOARecordRequest1 = UpdateSOARecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.UpdateSOARecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).UpdateSOARecord(inValue);
            return retVal.UpdateSOARecordResponse1;
        }

        /// <summary>
        /// Explicit member for CreateNSRecord. The NS group here has create, get-one and get-all
        /// operations.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.CreateNSRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.CreateNSRecord(TalleRex.Providers.DNS.DynectProxy.CreateNSRecordRequest request)
        {
            return base.Channel.CreateNSRecord(request);
        }

        /// <summary>
        /// Public CreateNSRecord, a single channel call through the interface member above.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.CreateNSRecordResponseType CreateNSRecord(TalleRex.Providers.DNS.DynectProxy.CreateNSRecordRequestType CreateNSRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.CreateNSRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.CreateNSRecordRequest();
            inValue.CreateNSRecordRequest1 = CreateNSRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.CreateNSRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).CreateNSRecord(inValue);
            return retVal.CreateNSRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetOneNSRecord.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetOneNSRecordResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetOneNSRecord(TalleRex.Providers.DNS.DynectProxy.GetOneNSRecordRequest request)
        {
            return base.Channel.GetOneNSRecord(request);
        }

        /// <summary>
        /// Public GetOneNSRecord, which returns the unwrapped response body.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetOneNSRecordResponseType GetOneNSRecord(TalleRex.Providers.DNS.DynectProxy.GetOneNSRecordRequestType GetOneNSRecordRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetOneNSRecordRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetOneNSRecordRequest();
            inValue.GetOneNSRecordRequest1 = GetOneNSRecordRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetOneNSRecordResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetOneNSRecord(inValue);
            return retVal.GetOneNSRecordResponse1;
        }

        /// <summary>
        /// Explicit member for GetNSRecords, the last relay to base.Channel in this class.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TalleRex.Providers.DNS.DynectProxy.GetNSRecordsResponse TalleRex.Providers.DNS.DynectProxy.Dynect.GetNSRecords(TalleRex.Providers.DNS.DynectProxy.GetNSRecordsRequest request)
        {
            return base.Channel.GetNSRecords(request);
        }

        /// <summary>
        /// Public GetNSRecords, the last operation here, built exactly like the rest: it wraps the
        /// argument, dispatches through Dynect and returns GetNSRecordsResponse1.
        /// </summary>
        public TalleRex.Providers.DNS.DynectProxy.GetNSRecordsResponseType GetNSRecords(TalleRex.Providers.DNS.DynectProxy.GetNSRecordsRequestType GetNSRecordsRequest1)
        {
            TalleRex.Providers.DNS.DynectProxy.GetNSRecordsRequest inValue = new TalleRex.Providers.DNS.DynectProxy.GetNSRecordsRequest();
            inValue.GetNSRecordsRequest1 = GetNSRecordsRequest1;
            TalleRex.Providers.DNS.DynectProxy.GetNSRecordsResponse retVal = ((TalleRex.Providers.DNS.DynectProxy.Dynect)(this)).GetNSRecords(inValue);
            return retVal.GetNSRecordsResponse1;
        }
    }
}
