namespace TalleRex.Providers.DNS.DynectProxy {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOnePXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOnePXRecordRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOnePXRecordRequest")]
        public GetOnePXRecordRequestType GetOnePXRecordRequest1;
        
        public GetOnePXRecordRequest() {
        }
        
        public GetOnePXRecordRequest(GetOnePXRecordRequestType GetOnePXRecordRequest1) {
            this.GetOnePXRecordRequest1 = GetOnePXRecordRequest1;
        }
    }
}
