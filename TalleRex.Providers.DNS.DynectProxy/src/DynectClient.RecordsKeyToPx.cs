/*
 * Sends DNS record operations to a remote service through a WCF channel. The record types covered
 * include KEY, KX, LOC, MX, NAPTR, NSAP, POLICY, PTR and PX, and most operations come as a pair of
 * methods. A public method takes a bare request body, puts it in a message wrapper, and calls the
 * matching explicit Dynect interface member. That member hands the wrapper to base.Channel, the
 * proxy that ClientBase builds for the Dynect contract. The reply wrapper comes back the same way,
 * and the public method returns only its body property.
 */
namespace TalleRex.Providers.DNS.DynectProxy
{
  
  
  public partial class DynectClient : System.ServiceModel.ClientBase<Dynect>, Dynect
  {
    /// <summary>
    /// Explicit implementation of a Dynect contract member, callable only through a Dynect-typed
    /// reference to the client. EditorBrowsableState.Advanced keeps it out of the default
    /// IntelliSense list, so callers usually see only the body-typed public overload below.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteKEYRecordsResponse Dynect.DeleteKEYRecords(DeleteKEYRecordsRequest request)
    {
      // base.Channel is the ClientBase proxy, and this call blocks until the service replies.
      // Nothing here catches anything, so communication, timeout and fault exceptions from the
      // channel reach the caller unchanged. After such an exception a WCF client can be left
      // Faulted, and later calls on that same instance then fail.
      return base.Channel.DeleteKEYRecords(request);
    }
    
    /// <summary>
    /// Worked example: passing a DeleteKEYRecordsRequestType r builds a DeleteKEYRecordsRequest
    /// whose DeleteKEYRecordsRequest1 is r. That wrapper is sent as the DeleteKEYRecords operation,
    /// and the method returns the DeleteKEYRecordsResponse1 property of the reply wrapper.
    /// </summary>
    public DeleteKEYRecordsResponseType DeleteKEYRecords(DeleteKEYRecordsRequestType DeleteKEYRecordsRequest1)
    {
      // A fresh wrapper is made on every call, so two calls running at once on one client never
      // write into the same request object.
      DeleteKEYRecordsRequest inValue = new DeleteKEYRecordsRequest();
      // The body is not checked for null; a null argument is placed in the wrapper as is, and what
      // happens to it next depends on the message contract and the service.
      inValue.DeleteKEYRecordsRequest1 = DeleteKEYRecordsRequest1;
      // The cast to Dynect is required. Without it, overload resolution sees only this public
      // method, whose parameter is the body type rather than the wrapper, so the call would not
      // compile. The cast is what reaches the explicit member that talks to the channel.
      DeleteKEYRecordsResponse retVal = ((Dynect)(this)).DeleteKEYRecords(inValue);
      // The reply wrapper is dereferenced without a check, so a null wrapper would surface here as
      // a NullReferenceException. A null body inside a non-null wrapper is simply returned to the
      // caller as null.
      return retVal.DeleteKEYRecordsResponse1;
    }
    
    /// <summary>
    /// Same forwarding as the KEY bulk delete above, but bound to a different contract operation,
    /// DeleteOneKEYRecord, with its own request and response wrappers.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteOneKEYRecordResponse Dynect.DeleteOneKEYRecord(DeleteOneKEYRecordRequest request)
    {
      return base.Channel.DeleteOneKEYRecord(request);
    }
    
    /// <summary>
    /// The request and reply body types here belong to DeleteOneKEYRecord alone, so a body built
    /// for DeleteKEYRecords cannot be passed in by mistake; the compiler rejects it.
    /// </summary>
    public DeleteOneKEYRecordResponseType DeleteOneKEYRecord(DeleteOneKEYRecordRequestType DeleteOneKEYRecordRequest1)
    {
      DeleteOneKEYRecordRequest inValue = new DeleteOneKEYRecordRequest();
      inValue.DeleteOneKEYRecordRequest1 = DeleteOneKEYRecordRequest1;
      DeleteOneKEYRecordResponse retVal = ((Dynect)(this)).DeleteOneKEYRecord(inValue);
      return retVal.DeleteOneKEYRecordResponse1;
    }
    
    /// <summary>
    /// First of the KX operations, which follow the pair shape used for KEY. Adding an operation
    /// means adding the contract member, wrappers whose body property names match the ones used
    /// here, and both methods.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    CreateKXRecordResponse Dynect.CreateKXRecord(CreateKXRecordRequest request)
    {
      return base.Channel.CreateKXRecord(request);
    }
    
    /// <summary>
    /// The assignment below depends on CreateKXRecordRequest having a property named
    /// CreateKXRecordRequest1. Renaming either side breaks compilation rather than changing
    /// behaviour silently.
    /// </summary>
    public CreateKXRecordResponseType CreateKXRecord(CreateKXRecordRequestType CreateKXRecordRequest1)
    {
      CreateKXRecordRequest inValue = new CreateKXRecordRequest();
      inValue.CreateKXRecordRequest1 = CreateKXRecordRequest1;
      CreateKXRecordResponse retVal = ((Dynect)(this)).CreateKXRecord(inValue);
      return retVal.CreateKXRecordResponse1;
    }
    
    /// <summary>
    /// GetOneKXRecord and GetKXRecords go to separate contract operations with separate response
    /// types, so the result of one cannot be used where the other is expected.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetOneKXRecordResponse Dynect.GetOneKXRecord(GetOneKXRecordRequest request)
    {
      return base.Channel.GetOneKXRecord(request);
    }
    
    /// <summary>
    /// Nothing on the client is read or changed: the method builds one wrapper, makes one channel
    /// call, and returns the body of the reply.
    /// </summary>
    public GetOneKXRecordResponseType GetOneKXRecord(GetOneKXRecordRequestType GetOneKXRecordRequest1)
    {
      GetOneKXRecordRequest inValue = new GetOneKXRecordRequest();
      inValue.GetOneKXRecordRequest1 = GetOneKXRecordRequest1;
      GetOneKXRecordResponse retVal = ((Dynect)(this)).GetOneKXRecord(inValue);
      return retVal.GetOneKXRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetKXRecordsResponse Dynect.GetKXRecords(GetKXRecordsRequest request)
    {
      return base.Channel.GetKXRecords(request);
    }
    
    /// <summary>
    /// Trace: a GetKXRecordsRequestType g becomes inValue.GetKXRecordsRequest1 = g. The wrapper
    /// goes out as the GetKXRecords operation, and the returned GetKXRecordsResponse hands its
    /// GetKXRecordsResponse1 back to the caller.
    /// </summary>
    public GetKXRecordsResponseType GetKXRecords(GetKXRecordsRequestType GetKXRecordsRequest1)
    {
      GetKXRecordsRequest inValue = new GetKXRecordsRequest();
      inValue.GetKXRecordsRequest1 = GetKXRecordsRequest1;
      GetKXRecordsResponse retVal = ((Dynect)(this)).GetKXRecords(inValue);
      return retVal.GetKXRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    UpdateKXRecordResponse Dynect.UpdateKXRecord(UpdateKXRecordRequest request)
    {
      return base.Channel.UpdateKXRecord(request);
    }
    
    /// <summary>
    /// Update uses the same wrap, send and unwrap steps. No field of the update body is examined or
    /// changed before it goes out.
    /// </summary>
    public UpdateKXRecordResponseType UpdateKXRecord(UpdateKXRecordRequestType UpdateKXRecordRequest1)
    {
      UpdateKXRecordRequest inValue = new UpdateKXRecordRequest();
      inValue.UpdateKXRecordRequest1 = UpdateKXRecordRequest1;
      UpdateKXRecordResponse retVal = ((Dynect)(this)).UpdateKXRecord(inValue);
      return retVal.UpdateKXRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteKXRecordsResponse Dynect.DeleteKXRecords(DeleteKXRecordsRequest request)
    {
      return base.Channel.DeleteKXRecords(request);
    }
    
    /// <summary>
    /// The client does not inspect, merge or retry; one call to this method makes one call on the
    /// channel and returns whatever body comes back.
    /// </summary>
    public DeleteKXRecordsResponseType DeleteKXRecords(DeleteKXRecordsRequestType DeleteKXRecordsRequest1)
    {
      DeleteKXRecordsRequest inValue = new DeleteKXRecordsRequest();
      inValue.DeleteKXRecordsRequest1 = DeleteKXRecordsRequest1;
      DeleteKXRecordsResponse retVal = ((Dynect)(this)).DeleteKXRecords(inValue);
      return retVal.DeleteKXRecordsResponse1;
    }
    
    /// <summary>
    /// Sends the wrapper to the DeleteOneKXRecord contract operation. Each explicit member's
    /// parameter type is fixed by the contract, so handing it a DeleteKXRecordsRequest instead
    /// would not compile.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteOneKXRecordResponse Dynect.DeleteOneKXRecord(DeleteOneKXRecordRequest request)
    {
      return base.Channel.DeleteOneKXRecord(request);
    }
    
    /// <summary>
    /// A caller that catches FaultException around this method sees the same exception it would get
    /// from calling the channel directly, because this wrapper adds no handling of its own.
    /// </summary>
    public DeleteOneKXRecordResponseType DeleteOneKXRecord(DeleteOneKXRecordRequestType DeleteOneKXRecordRequest1)
    {
      DeleteOneKXRecordRequest inValue = new DeleteOneKXRecordRequest();
      inValue.DeleteOneKXRecordRequest1 = DeleteOneKXRecordRequest1;
      DeleteOneKXRecordResponse retVal = ((Dynect)(this)).DeleteOneKXRecord(inValue);
      return retVal.DeleteOneKXRecordResponse1;
    }
    
    /// <summary>
    /// LOC operations start here, with the same set as KX: create, single get, list get, update,
    /// bulk delete and single delete.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    CreateLOCRecordResponse Dynect.CreateLOCRecord(CreateLOCRecordRequest request)
    {
      return base.Channel.CreateLOCRecord(request);
    }
    
    /// <summary>
    /// The public overload has the same name as the explicit member. They are kept apart only by
    /// parameter type and by the explicit member being hidden on the class type, which is why the
    /// body casts this to Dynect.
    /// </summary>
    public CreateLOCRecordResponseType CreateLOCRecord(CreateLOCRecordRequestType CreateLOCRecordRequest1)
    {
      CreateLOCRecordRequest inValue = new CreateLOCRecordRequest();
      inValue.CreateLOCRecordRequest1 = CreateLOCRecordRequest1;
      CreateLOCRecordResponse retVal = ((Dynect)(this)).CreateLOCRecord(inValue);
      return retVal.CreateLOCRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetOneLOCRecordResponse Dynect.GetOneLOCRecord(GetOneLOCRecordRequest request)
    {
      return base.Channel.GetOneLOCRecord(request);
    }
    
    /// <summary>
    /// Only the GetOneLOCRecordResponse1 body is returned. A caller that needs the whole wrapper
    /// must call through a Dynect-typed reference to the client.
    /// </summary>
    public GetOneLOCRecordResponseType GetOneLOCRecord(GetOneLOCRecordRequestType GetOneLOCRecordRequest1)
    {
      GetOneLOCRecordRequest inValue = new GetOneLOCRecordRequest();
      inValue.GetOneLOCRecordRequest1 = GetOneLOCRecordRequest1;
      GetOneLOCRecordResponse retVal = ((Dynect)(this)).GetOneLOCRecord(inValue);
      return retVal.GetOneLOCRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetLOCRecordsResponse Dynect.GetLOCRecords(GetLOCRecordsRequest request)
    {
      return base.Channel.GetLOCRecords(request);
    }
    
    /// <summary>
    /// The GetLOCRecordsRequestType body is sent without any change, and the whole reply body comes
    /// back as one object, with no splitting or combining here.
    /// </summary>
    public GetLOCRecordsResponseType GetLOCRecords(GetLOCRecordsRequestType GetLOCRecordsRequest1)
    {
      GetLOCRecordsRequest inValue = new GetLOCRecordsRequest();
      inValue.GetLOCRecordsRequest1 = GetLOCRecordsRequest1;
      GetLOCRecordsResponse retVal = ((Dynect)(this)).GetLOCRecords(inValue);
      return retVal.GetLOCRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    UpdateLOCRecordResponse Dynect.UpdateLOCRecord(UpdateLOCRecordRequest request)
    {
      return base.Channel.UpdateLOCRecord(request);
    }
    
    /// <summary>
    /// Like the KX update, the body goes out as given. The explicit UpdateLOCRecord member above is
    /// the only place in this pair that touches the channel.
    /// </summary>
    public UpdateLOCRecordResponseType UpdateLOCRecord(UpdateLOCRecordRequestType UpdateLOCRecordRequest1)
    {
      UpdateLOCRecordRequest inValue = new UpdateLOCRecordRequest();
      inValue.UpdateLOCRecordRequest1 = UpdateLOCRecordRequest1;
      UpdateLOCRecordResponse retVal = ((Dynect)(this)).UpdateLOCRecord(inValue);
      return retVal.UpdateLOCRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteLOCRecordsResponse Dynect.DeleteLOCRecords(DeleteLOCRecordsRequest request)
    {
      return base.Channel.DeleteLOCRecords(request);
    }
    
    /// <summary>
    /// Bulk LOC delete. How many records the service removes depends only on the request body,
    /// since this method adds nothing to it.
    /// </summary>
    public DeleteLOCRecordsResponseType DeleteLOCRecords(DeleteLOCRecordsRequestType DeleteLOCRecordsRequest1)
    {
      DeleteLOCRecordsRequest inValue = new DeleteLOCRecordsRequest();
      inValue.DeleteLOCRecordsRequest1 = DeleteLOCRecordsRequest1;
      DeleteLOCRecordsResponse retVal = ((Dynect)(this)).DeleteLOCRecords(inValue);
      return retVal.DeleteLOCRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteOneLOCRecordResponse Dynect.DeleteOneLOCRecord(DeleteOneLOCRecordRequest request)
    {
      return base.Channel.DeleteOneLOCRecord(request);
    }
    
    /// <summary>
    /// Single LOC delete. A failure on the service side arrives as an exception from the channel
    /// call, not as a special return value from this method.
    /// </summary>
    public DeleteOneLOCRecordResponseType DeleteOneLOCRecord(DeleteOneLOCRecordRequestType DeleteOneLOCRecordRequest1)
    {
      DeleteOneLOCRecordRequest inValue = new DeleteOneLOCRecordRequest();
      inValue.DeleteOneLOCRecordRequest1 = DeleteOneLOCRecordRequest1;
      DeleteOneLOCRecordResponse retVal = ((Dynect)(this)).DeleteOneLOCRecord(inValue);
      return retVal.DeleteOneLOCRecordResponse1;
    }
    
    /// <summary>
    /// MX operations begin here, with the same set of operations as LOC. In each pair the explicit
    /// channel member comes first and its public body-typed overload right after it.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    CreateMXRecordResponse Dynect.CreateMXRecord(CreateMXRecordRequest request)
    {
      return base.Channel.CreateMXRecord(request);
    }
    
    /// <summary>
    /// Returns CreateMXRecordResponse1 from the reply wrapper. Any result data the service sends
    /// back for the new record is visible to the caller only through that body.
    /// </summary>
    public CreateMXRecordResponseType CreateMXRecord(CreateMXRecordRequestType CreateMXRecordRequest1)
    {
      CreateMXRecordRequest inValue = new CreateMXRecordRequest();
      inValue.CreateMXRecordRequest1 = CreateMXRecordRequest1;
      CreateMXRecordResponse retVal = ((Dynect)(this)).CreateMXRecord(inValue);
      return retVal.CreateMXRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetOneMXRecordResponse Dynect.GetOneMXRecord(GetOneMXRecordRequest request)
    {
      return base.Channel.GetOneMXRecord(request);
    }
    
    /// <summary>
    /// A single MX lookup follows the same three steps. The channel call is synchronous, so the
    /// calling thread waits for the reply.
    /// </summary>
    public GetOneMXRecordResponseType GetOneMXRecord(GetOneMXRecordRequestType GetOneMXRecordRequest1)
    {
      GetOneMXRecordRequest inValue = new GetOneMXRecordRequest();
      inValue.GetOneMXRecordRequest1 = GetOneMXRecordRequest1;
      GetOneMXRecordResponse retVal = ((Dynect)(this)).GetOneMXRecord(inValue);
      return retVal.GetOneMXRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetMXRecordsResponse Dynect.GetMXRecords(GetMXRecordsRequest request)
    {
      return base.Channel.GetMXRecords(request);
    }
    
    /// <summary>
    /// The list query goes to GetMXRecords, a different contract operation from GetOneMXRecord,
    /// even though both wrappers are built the same way.
    /// </summary>
    public GetMXRecordsResponseType GetMXRecords(GetMXRecordsRequestType GetMXRecordsRequest1)
    {
      GetMXRecordsRequest inValue = new GetMXRecordsRequest();
      inValue.GetMXRecordsRequest1 = GetMXRecordsRequest1;
      GetMXRecordsResponse retVal = ((Dynect)(this)).GetMXRecords(inValue);
      return retVal.GetMXRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    UpdateMXRecordResponse Dynect.UpdateMXRecord(UpdateMXRecordRequest request)
    {
      return base.Channel.UpdateMXRecord(request);
    }
    
    /// <summary>
    /// MX update. If the channel is already Faulted from an earlier failure, this call fails too,
    /// because it uses the same base.Channel as every other method.
    /// </summary>
    public UpdateMXRecordResponseType UpdateMXRecord(UpdateMXRecordRequestType UpdateMXRecordRequest1)
    {
      UpdateMXRecordRequest inValue = new UpdateMXRecordRequest();
      inValue.UpdateMXRecordRequest1 = UpdateMXRecordRequest1;
      UpdateMXRecordResponse retVal = ((Dynect)(this)).UpdateMXRecord(inValue);
      return retVal.UpdateMXRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteMXRecordsResponse Dynect.DeleteMXRecords(DeleteMXRecordsRequest request)
    {
      return base.Channel.DeleteMXRecords(request);
    }
    
    /// <summary>
    /// Bulk MX delete with the same wrap and unwrap; the reply body type
    /// DeleteMXRecordsResponseType is specific to this operation.
    /// </summary>
    public DeleteMXRecordsResponseType DeleteMXRecords(DeleteMXRecordsRequestType DeleteMXRecordsRequest1)
    {
      DeleteMXRecordsRequest inValue = new DeleteMXRecordsRequest();
      inValue.DeleteMXRecordsRequest1 = DeleteMXRecordsRequest1;
      DeleteMXRecordsResponse retVal = ((Dynect)(this)).DeleteMXRecords(inValue);
      return retVal.DeleteMXRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteOneMXRecordResponse Dynect.DeleteOneMXRecord(DeleteOneMXRecordRequest request)
    {
      return base.Channel.DeleteOneMXRecord(request);
    }
    
    /// <summary>
    /// Single MX delete, routed through the DeleteOneMXRecord explicit member by the cast to
    /// Dynect.
    /// </summary>
    public DeleteOneMXRecordResponseType DeleteOneMXRecord(DeleteOneMXRecordRequestType DeleteOneMXRecordRequest1)
    {
      DeleteOneMXRecordRequest inValue = new DeleteOneMXRecordRequest();
      inValue.DeleteOneMXRecordRequest1 = DeleteOneMXRecordRequest1;
      DeleteOneMXRecordResponse retVal = ((Dynect)(this)).DeleteOneMXRecord(inValue);
      return retVal.DeleteOneMXRecordResponse1;
    }
    
    /// <summary>
    /// NAPTR operations start here. The explicit members take the message wrapper types
    /// (CreateNAPTRRecordRequest), while the public ones take the body types ending in Type.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    CreateNAPTRRecordResponse Dynect.CreateNAPTRRecord(CreateNAPTRRecordRequest request)
    {
      return base.Channel.CreateNAPTRRecord(request);
    }
    
    /// <summary>
    /// Example: a CreateNAPTRRecordRequestType c is stored as inValue.CreateNAPTRRecordRequest1 and
    /// sent as the CreateNAPTRRecord operation. The reply's CreateNAPTRRecordResponse1 is what the
    /// caller receives.
    /// </summary>
    public CreateNAPTRRecordResponseType CreateNAPTRRecord(CreateNAPTRRecordRequestType CreateNAPTRRecordRequest1)
    {
      CreateNAPTRRecordRequest inValue = new CreateNAPTRRecordRequest();
      inValue.CreateNAPTRRecordRequest1 = CreateNAPTRRecordRequest1;
      CreateNAPTRRecordResponse retVal = ((Dynect)(this)).CreateNAPTRRecord(inValue);
      return retVal.CreateNAPTRRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetOneNAPTRRecordResponse Dynect.GetOneNAPTRRecord(GetOneNAPTRRecordRequest request)
    {
      return base.Channel.GetOneNAPTRRecord(request);
    }
    
    /// <summary>
    /// Single NAPTR lookup. A null reply body is passed back to the caller as null without any
    /// check.
    /// </summary>
    public GetOneNAPTRRecordResponseType GetOneNAPTRRecord(GetOneNAPTRRecordRequestType GetOneNAPTRRecordRequest1)
    {
      GetOneNAPTRRecordRequest inValue = new GetOneNAPTRRecordRequest();
      inValue.GetOneNAPTRRecordRequest1 = GetOneNAPTRRecordRequest1;
      GetOneNAPTRRecordResponse retVal = ((Dynect)(this)).GetOneNAPTRRecord(inValue);
      return retVal.GetOneNAPTRRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetNAPTRRecordsResponse Dynect.GetNAPTRRecords(GetNAPTRRecordsRequest request)
    {
      return base.Channel.GetNAPTRRecords(request);
    }
    
    /// <summary>
    /// NAPTR list query; the whole GetNAPTRRecordsResponse1 object is returned as one value.
    /// </summary>
    public GetNAPTRRecordsResponseType GetNAPTRRecords(GetNAPTRRecordsRequestType GetNAPTRRecordsRequest1)
    {
      GetNAPTRRecordsRequest inValue = new GetNAPTRRecordsRequest();
      inValue.GetNAPTRRecordsRequest1 = GetNAPTRRecordsRequest1;
      GetNAPTRRecordsResponse retVal = ((Dynect)(this)).GetNAPTRRecords(inValue);
      return retVal.GetNAPTRRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    UpdateNAPTRRecordResponse Dynect.UpdateNAPTRRecord(UpdateNAPTRRecordRequest request)
    {
      return base.Channel.UpdateNAPTRRecord(request);
    }
    
    /// <summary>
    /// NAPTR update, sending the caller's body unchanged through the UpdateNAPTRRecord contract
    /// operation.
    /// </summary>
    public UpdateNAPTRRecordResponseType UpdateNAPTRRecord(UpdateNAPTRRecordRequestType UpdateNAPTRRecordRequest1)
    {
      UpdateNAPTRRecordRequest inValue = new UpdateNAPTRRecordRequest();
      inValue.UpdateNAPTRRecordRequest1 = UpdateNAPTRRecordRequest1;
      UpdateNAPTRRecordResponse retVal = ((Dynect)(this)).UpdateNAPTRRecord(inValue);
      return retVal.UpdateNAPTRRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteNAPTRRecordsResponse Dynect.DeleteNAPTRRecords(DeleteNAPTRRecordsRequest request)
    {
      return base.Channel.DeleteNAPTRRecords(request);
    }
    
    /// <summary>
    /// Bulk NAPTR delete, one channel call per invocation.
    /// </summary>
    public DeleteNAPTRRecordsResponseType DeleteNAPTRRecords(DeleteNAPTRRecordsRequestType DeleteNAPTRRecordsRequest1)
    {
      DeleteNAPTRRecordsRequest inValue = new DeleteNAPTRRecordsRequest();
      inValue.DeleteNAPTRRecordsRequest1 = DeleteNAPTRRecordsRequest1;
      DeleteNAPTRRecordsResponse retVal = ((Dynect)(this)).DeleteNAPTRRecords(inValue);
      return retVal.DeleteNAPTRRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteOneNAPTRRecordResponse Dynect.DeleteOneNAPTRRecord(DeleteOneNAPTRRecordRequest request)
    {
      return base.Channel.DeleteOneNAPTRRecord(request);
    }
    
    /// <summary>
    /// Single NAPTR delete. Timeouts and faults come from the channel and propagate from here
    /// without change.
    /// </summary>
    public DeleteOneNAPTRRecordResponseType DeleteOneNAPTRRecord(DeleteOneNAPTRRecordRequestType DeleteOneNAPTRRecordRequest1)
    {
      DeleteOneNAPTRRecordRequest inValue = new DeleteOneNAPTRRecordRequest();
      inValue.DeleteOneNAPTRRecordRequest1 = DeleteOneNAPTRRecordRequest1;
      DeleteOneNAPTRRecordResponse retVal = ((Dynect)(this)).DeleteOneNAPTRRecord(inValue);
      return retVal.DeleteOneNAPTRRecordResponse1;
    }
    
    /// <summary>
    /// NSAP operations start here and repeat the same operations and method shape as the NAPTR set.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    CreateNSAPRecordResponse Dynect.CreateNSAPRecord(CreateNSAPRecordRequest request)
    {
      return base.Channel.CreateNSAPRecord(request);
    }
    
    /// <summary>
    /// Only CreateNSAPRecordResponse1 is returned; the reply wrapper object is dropped once its
    /// body has been read.
    /// </summary>
    public CreateNSAPRecordResponseType CreateNSAPRecord(CreateNSAPRecordRequestType CreateNSAPRecordRequest1)
    {
      CreateNSAPRecordRequest inValue = new CreateNSAPRecordRequest();
      inValue.CreateNSAPRecordRequest1 = CreateNSAPRecordRequest1;
      CreateNSAPRecordResponse retVal = ((Dynect)(this)).CreateNSAPRecord(inValue);
      return retVal.CreateNSAPRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetOneNSAPRecordResponse Dynect.GetOneNSAPRecord(GetOneNSAPRecordRequest request)
    {
      return base.Channel.GetOneNSAPRecord(request);
    }
    
    /// <summary>
    /// Single NSAP lookup through the GetOneNSAPRecord explicit member, reached by the cast to
    /// Dynect.
    /// </summary>
    public GetOneNSAPRecordResponseType GetOneNSAPRecord(GetOneNSAPRecordRequestType GetOneNSAPRecordRequest1)
    {
      GetOneNSAPRecordRequest inValue = new GetOneNSAPRecordRequest();
      inValue.GetOneNSAPRecordRequest1 = GetOneNSAPRecordRequest1;
      GetOneNSAPRecordResponse retVal = ((Dynect)(this)).GetOneNSAPRecord(inValue);
      return retVal.GetOneNSAPRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetNSAPRecordsResponse Dynect.GetNSAPRecords(GetNSAPRecordsRequest request)
    {
      return base.Channel.GetNSAPRecords(request);
    }
    
    /// <summary>
    /// NSAP list query. The request body type GetNSAPRecordsRequestType is distinct from the
    /// single-lookup body, so the two cannot be mixed up.
    /// </summary>
    public GetNSAPRecordsResponseType GetNSAPRecords(GetNSAPRecordsRequestType GetNSAPRecordsRequest1)
    {
      GetNSAPRecordsRequest inValue = new GetNSAPRecordsRequest();
      inValue.GetNSAPRecordsRequest1 = GetNSAPRecordsRequest1;
      GetNSAPRecordsResponse retVal = ((Dynect)(this)).GetNSAPRecords(inValue);
      return retVal.GetNSAPRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    UpdateNSAPRecordResponse Dynect.UpdateNSAPRecord(UpdateNSAPRecordRequest request)
    {
      return base.Channel.UpdateNSAPRecord(request);
    }
    
    /// <summary>
    /// NSAP update. No client state carries over between this and any other call.
    /// </summary>
    public UpdateNSAPRecordResponseType UpdateNSAPRecord(UpdateNSAPRecordRequestType UpdateNSAPRecordRequest1)
    {
      UpdateNSAPRecordRequest inValue = new UpdateNSAPRecordRequest();
      inValue.UpdateNSAPRecordRequest1 = UpdateNSAPRecordRequest1;
      UpdateNSAPRecordResponse retVal = ((Dynect)(this)).UpdateNSAPRecord(inValue);
      return retVal.UpdateNSAPRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteNSAPRecordsResponse Dynect.DeleteNSAPRecords(DeleteNSAPRecordsRequest request)
    {
      return base.Channel.DeleteNSAPRecords(request);
    }
    
    /// <summary>
    /// Bulk NSAP delete via DeleteNSAPRecords on the channel.
    /// </summary>
    public DeleteNSAPRecordsResponseType DeleteNSAPRecords(DeleteNSAPRecordsRequestType DeleteNSAPRecordsRequest1)
    {
      DeleteNSAPRecordsRequest inValue = new DeleteNSAPRecordsRequest();
      inValue.DeleteNSAPRecordsRequest1 = DeleteNSAPRecordsRequest1;
      DeleteNSAPRecordsResponse retVal = ((Dynect)(this)).DeleteNSAPRecords(inValue);
      return retVal.DeleteNSAPRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteOneNSAPRecordResponse Dynect.DeleteOneNSAPRecord(DeleteOneNSAPRecordRequest request)
    {
      return base.Channel.DeleteOneNSAPRecord(request);
    }
    
    /// <summary>
    /// Single NSAP delete. Like every public method here, it runs synchronously, with no async
    /// variant in this pair.
    /// </summary>
    public DeleteOneNSAPRecordResponseType DeleteOneNSAPRecord(DeleteOneNSAPRecordRequestType DeleteOneNSAPRecordRequest1)
    {
      DeleteOneNSAPRecordRequest inValue = new DeleteOneNSAPRecordRequest();
      inValue.DeleteOneNSAPRecordRequest1 = DeleteOneNSAPRecordRequest1;
      DeleteOneNSAPRecordResponse retVal = ((Dynect)(this)).DeleteOneNSAPRecord(inValue);
      return retVal.DeleteOneNSAPRecordResponse1;
    }
    
    /// <summary>
    /// POLICY operations start here, with the same set of operations as NSAP.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    CreatePOLICYRecordResponse Dynect.CreatePOLICYRecord(CreatePOLICYRecordRequest request)
    {
      return base.Channel.CreatePOLICYRecord(request);
    }
    
    /// <summary>
    /// POLICY create. A body passed in as null is placed in the wrapper unchecked, as in the other
    /// create methods.
    /// </summary>
    public CreatePOLICYRecordResponseType CreatePOLICYRecord(CreatePOLICYRecordRequestType CreatePOLICYRecordRequest1)
    {
      CreatePOLICYRecordRequest inValue = new CreatePOLICYRecordRequest();
      inValue.CreatePOLICYRecordRequest1 = CreatePOLICYRecordRequest1;
      CreatePOLICYRecordResponse retVal = ((Dynect)(this)).CreatePOLICYRecord(inValue);
      return retVal.CreatePOLICYRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetOnePOLICYRecordResponse Dynect.GetOnePOLICYRecord(GetOnePOLICYRecordRequest request)
    {
      return base.Channel.GetOnePOLICYRecord(request);
    }
    
    /// <summary>
    /// Single POLICY lookup, returning the GetOnePOLICYRecordResponse1 body.
    /// </summary>
    public GetOnePOLICYRecordResponseType GetOnePOLICYRecord(GetOnePOLICYRecordRequestType GetOnePOLICYRecordRequest1)
    {
      GetOnePOLICYRecordRequest inValue = new GetOnePOLICYRecordRequest();
      inValue.GetOnePOLICYRecordRequest1 = GetOnePOLICYRecordRequest1;
      GetOnePOLICYRecordResponse retVal = ((Dynect)(this)).GetOnePOLICYRecord(inValue);
      return retVal.GetOnePOLICYRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetPOLICYRecordsResponse Dynect.GetPOLICYRecords(GetPOLICYRecordsRequest request)
    {
      return base.Channel.GetPOLICYRecords(request);
    }
    
    /// <summary>
    /// POLICY list query, routed to the GetPOLICYRecords contract operation.
    /// </summary>
    public GetPOLICYRecordsResponseType GetPOLICYRecords(GetPOLICYRecordsRequestType GetPOLICYRecordsRequest1)
    {
      GetPOLICYRecordsRequest inValue = new GetPOLICYRecordsRequest();
      inValue.GetPOLICYRecordsRequest1 = GetPOLICYRecordsRequest1;
      GetPOLICYRecordsResponse retVal = ((Dynect)(this)).GetPOLICYRecords(inValue);
      return retVal.GetPOLICYRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    UpdatePOLICYRecordResponse Dynect.UpdatePOLICYRecord(UpdatePOLICYRecordRequest request)
    {
      return base.Channel.UpdatePOLICYRecord(request);
    }
    
    /// <summary>
    /// POLICY update. The wrapper property UpdatePOLICYRecordRequest1 must match the one the
    /// message contract serializes.
    /// </summary>
    public UpdatePOLICYRecordResponseType UpdatePOLICYRecord(UpdatePOLICYRecordRequestType UpdatePOLICYRecordRequest1)
    {
      UpdatePOLICYRecordRequest inValue = new UpdatePOLICYRecordRequest();
      inValue.UpdatePOLICYRecordRequest1 = UpdatePOLICYRecordRequest1;
      UpdatePOLICYRecordResponse retVal = ((Dynect)(this)).UpdatePOLICYRecord(inValue);
      return retVal.UpdatePOLICYRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeletePOLICYRecordsResponse Dynect.DeletePOLICYRecords(DeletePOLICYRecordsRequest request)
    {
      return base.Channel.DeletePOLICYRecords(request);
    }
    
    /// <summary>
    /// Bulk POLICY delete. Exceptions from the channel reach the caller directly.
    /// </summary>
    public DeletePOLICYRecordsResponseType DeletePOLICYRecords(DeletePOLICYRecordsRequestType DeletePOLICYRecordsRequest1)
    {
      DeletePOLICYRecordsRequest inValue = new DeletePOLICYRecordsRequest();
      inValue.DeletePOLICYRecordsRequest1 = DeletePOLICYRecordsRequest1;
      DeletePOLICYRecordsResponse retVal = ((Dynect)(this)).DeletePOLICYRecords(inValue);
      return retVal.DeletePOLICYRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteOnePOLICYRecordResponse Dynect.DeleteOnePOLICYRecord(DeleteOnePOLICYRecordRequest request)
    {
      return base.Channel.DeleteOnePOLICYRecord(request);
    }
    
    /// <summary>
    /// Single POLICY delete through DeleteOnePOLICYRecord.
    /// </summary>
    public DeleteOnePOLICYRecordResponseType DeleteOnePOLICYRecord(DeleteOnePOLICYRecordRequestType DeleteOnePOLICYRecordRequest1)
    {
      DeleteOnePOLICYRecordRequest inValue = new DeleteOnePOLICYRecordRequest();
      inValue.DeleteOnePOLICYRecordRequest1 = DeleteOnePOLICYRecordRequest1;
      DeleteOnePOLICYRecordResponse retVal = ((Dynect)(this)).DeleteOnePOLICYRecord(inValue);
      return retVal.DeleteOnePOLICYRecordResponse1;
    }
    
    /// <summary>
    /// PTR operations start here, again covering create, single get, list get, update, bulk delete
    /// and single delete.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    CreatePTRRecordResponse Dynect.CreatePTRRecord(CreatePTRRecordRequest request)
    {
      return base.Channel.CreatePTRRecord(request);
    }
    
    /// <summary>
    /// PTR create. Trace: the body goes into CreatePTRRecordRequest1, the wrapper goes over the
    /// channel, and CreatePTRRecordResponse1 comes back.
    /// </summary>
    public CreatePTRRecordResponseType CreatePTRRecord(CreatePTRRecordRequestType CreatePTRRecordRequest1)
    {
      CreatePTRRecordRequest inValue = new CreatePTRRecordRequest();
      inValue.CreatePTRRecordRequest1 = CreatePTRRecordRequest1;
      CreatePTRRecordResponse retVal = ((Dynect)(this)).CreatePTRRecord(inValue);
      return retVal.CreatePTRRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetOnePTRRecordResponse Dynect.GetOnePTRRecord(GetOnePTRRecordRequest request)
    {
      return base.Channel.GetOnePTRRecord(request);
    }
    
    /// <summary>
    /// Single PTR lookup. The call blocks on base.Channel until a reply or an exception arrives.
    /// </summary>
    public GetOnePTRRecordResponseType GetOnePTRRecord(GetOnePTRRecordRequestType GetOnePTRRecordRequest1)
    {
      GetOnePTRRecordRequest inValue = new GetOnePTRRecordRequest();
      inValue.GetOnePTRRecordRequest1 = GetOnePTRRecordRequest1;
      GetOnePTRRecordResponse retVal = ((Dynect)(this)).GetOnePTRRecord(inValue);
      return retVal.GetOnePTRRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetPTRRecordsResponse Dynect.GetPTRRecords(GetPTRRecordsRequest request)
    {
      return base.Channel.GetPTRRecords(request);
    }
    
    /// <summary>
    /// PTR list query via GetPTRRecords; the reply body is returned whole.
    /// </summary>
    public GetPTRRecordsResponseType GetPTRRecords(GetPTRRecordsRequestType GetPTRRecordsRequest1)
    {
      GetPTRRecordsRequest inValue = new GetPTRRecordsRequest();
      inValue.GetPTRRecordsRequest1 = GetPTRRecordsRequest1;
      GetPTRRecordsResponse retVal = ((Dynect)(this)).GetPTRRecords(inValue);
      return retVal.GetPTRRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    UpdatePTRRecordResponse Dynect.UpdatePTRRecord(UpdatePTRRecordRequest request)
    {
      return base.Channel.UpdatePTRRecord(request);
    }
    
    /// <summary>
    /// PTR update, forwarding the body without any change.
    /// </summary>
    public UpdatePTRRecordResponseType UpdatePTRRecord(UpdatePTRRecordRequestType UpdatePTRRecordRequest1)
    {
      UpdatePTRRecordRequest inValue = new UpdatePTRRecordRequest();
      inValue.UpdatePTRRecordRequest1 = UpdatePTRRecordRequest1;
      UpdatePTRRecordResponse retVal = ((Dynect)(this)).UpdatePTRRecord(inValue);
      return retVal.UpdatePTRRecordResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeletePTRRecordsResponse Dynect.DeletePTRRecords(DeletePTRRecordsRequest request)
    {
      return base.Channel.DeletePTRRecords(request);
    }
    
    /// <summary>
    /// Bulk PTR delete, sent to the DeletePTRRecords contract operation.
    /// </summary>
    public DeletePTRRecordsResponseType DeletePTRRecords(DeletePTRRecordsRequestType DeletePTRRecordsRequest1)
    {
      DeletePTRRecordsRequest inValue = new DeletePTRRecordsRequest();
      inValue.DeletePTRRecordsRequest1 = DeletePTRRecordsRequest1;
      DeletePTRRecordsResponse retVal = ((Dynect)(this)).DeletePTRRecords(inValue);
      return retVal.DeletePTRRecordsResponse1;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    DeleteOnePTRRecordResponse Dynect.DeleteOnePTRRecord(DeleteOnePTRRecordRequest request)
    {
      return base.Channel.DeleteOnePTRRecord(request);
    }
    
    /// <summary>
    /// Single PTR delete, using the cast to Dynect to reach the explicit member rather than calling
    /// itself.
    /// </summary>
    public DeleteOnePTRRecordResponseType DeleteOnePTRRecord(DeleteOnePTRRecordRequestType DeleteOnePTRRecordRequest1)
    {
      DeleteOnePTRRecordRequest inValue = new DeleteOnePTRRecordRequest();
      inValue.DeleteOnePTRRecordRequest1 = DeleteOnePTRRecordRequest1;
      DeleteOnePTRRecordResponse retVal = ((Dynect)(this)).DeleteOnePTRRecord(inValue);
      return retVal.DeleteOnePTRRecordResponse1;
    }
    
    /// <summary>
    /// PX create: the explicit member sends the CreatePXRecordRequest wrapper over the channel.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    CreatePXRecordResponse Dynect.CreatePXRecord(CreatePXRecordRequest request)
    {
      return base.Channel.CreatePXRecord(request);
    }
    
    /// <summary>
    /// Wraps the CreatePXRecordRequestType body and returns CreatePXRecordResponse1, as the other
    /// create methods do.
    /// </summary>
    public CreatePXRecordResponseType CreatePXRecord(CreatePXRecordRequestType CreatePXRecordRequest1)
    {
      CreatePXRecordRequest inValue = new CreatePXRecordRequest();
      inValue.CreatePXRecordRequest1 = CreatePXRecordRequest1;
      CreatePXRecordResponse retVal = ((Dynect)(this)).CreatePXRecord(inValue);
      return retVal.CreatePXRecordResponse1;
    }
    
    /// <summary>
    /// Callable through a Dynect-typed reference, for example
    /// ((Dynect)client).GetOnePXRecord(wrapper). It returns the GetOnePXRecordResponse wrapper
    /// itself, not just its body.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetOnePXRecordResponse Dynect.GetOnePXRecord(GetOnePXRecordRequest request)
    {
      // Same channel forwarding as every other explicit member, so the blocking behaviour and
      // exception propagation are the same too.
      return base.Channel.GetOnePXRecord(request);
    }
  }
}
