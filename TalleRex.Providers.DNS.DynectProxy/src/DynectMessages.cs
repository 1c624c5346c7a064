// The message contracts of the Dynect operations (in the form of GetOnePXRecordRequest.cs): each wraps the body type of one request or response under its own element in the urn:dynect namespace.
namespace TalleRex.Providers.DNS.DynectProxy {
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneRTTMRegionRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneRTTMRegionRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneRTTMRegionRequest")]
        public DeleteOneRTTMRegionRequestType DeleteOneRTTMRegionRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneRTTMRegionResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneRTTMRegionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneRTTMRegionResponse")]
        public DeleteOneRTTMRegionResponseType DeleteOneRTTMRegionResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateRTTMRegionPoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateRTTMRegionPoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateRTTMRegionPoolEntryRequest")]
        public CreateRTTMRegionPoolEntryRequestType CreateRTTMRegionPoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateRTTMRegionPoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateRTTMRegionPoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateRTTMRegionPoolEntryResponse")]
        public CreateRTTMRegionPoolEntryResponseType CreateRTTMRegionPoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateRTTMRegionPoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateRTTMRegionPoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateRTTMRegionPoolEntryRequest")]
        public UpdateRTTMRegionPoolEntryRequestType UpdateRTTMRegionPoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateRTTMRegionPoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateRTTMRegionPoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateRTTMRegionPoolEntryResponse")]
        public UpdateRTTMRegionPoolEntryResponseType UpdateRTTMRegionPoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneRTTMRegionPoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneRTTMRegionPoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneRTTMRegionPoolEntryRequest")]
        public GetOneRTTMRegionPoolEntryRequestType GetOneRTTMRegionPoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneRTTMRegionPoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneRTTMRegionPoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneRTTMRegionPoolEntryResponse")]
        public GetOneRTTMRegionPoolEntryResponseType GetOneRTTMRegionPoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRTTMRegionPoolEntriesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRTTMRegionPoolEntriesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRTTMRegionPoolEntriesRequest")]
        public GetRTTMRegionPoolEntriesRequestType GetRTTMRegionPoolEntriesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRTTMRegionPoolEntriesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRTTMRegionPoolEntriesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRTTMRegionPoolEntriesResponse")]
        public GetRTTMRegionPoolEntriesResponseType GetRTTMRegionPoolEntriesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneRTTMRegionPoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneRTTMRegionPoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneRTTMRegionPoolEntryRequest")]
        public DeleteOneRTTMRegionPoolEntryRequestType DeleteOneRTTMRegionPoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneRTTMRegionPoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneRTTMRegionPoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneRTTMRegionPoolEntryResponse")]
        public DeleteOneRTTMRegionPoolEntryResponseType DeleteOneRTTMRegionPoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateHTTPRedirectRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateHTTPRedirectRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateHTTPRedirectRequest")]
        public CreateHTTPRedirectRequestType CreateHTTPRedirectRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateHTTPRedirectResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateHTTPRedirectResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateHTTPRedirectResponse")]
        public CreateHTTPRedirectResponseType CreateHTTPRedirectResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneHTTPRedirectRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneHTTPRedirectRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneHTTPRedirectRequest")]
        public GetOneHTTPRedirectRequestType GetOneHTTPRedirectRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneHTTPRedirectResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneHTTPRedirectResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneHTTPRedirectResponse")]
        public GetOneHTTPRedirectResponseType GetOneHTTPRedirectResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetHTTPRedirectsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetHTTPRedirectsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetHTTPRedirectsRequest")]
        public GetHTTPRedirectsRequestType GetHTTPRedirectsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetHTTPRedirectsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetHTTPRedirectsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetHTTPRedirectsResponse")]
        public GetHTTPRedirectsResponseType GetHTTPRedirectsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateHTTPRedirectRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateHTTPRedirectRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateHTTPRedirectRequest")]
        public UpdateHTTPRedirectRequestType UpdateHTTPRedirectRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateHTTPRedirectResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateHTTPRedirectResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateHTTPRedirectResponse")]
        public UpdateHTTPRedirectResponseType UpdateHTTPRedirectResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneHTTPRedirectRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneHTTPRedirectRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneHTTPRedirectRequest")]
        public DeleteOneHTTPRedirectRequestType DeleteOneHTTPRedirectRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneHTTPRedirectResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneHTTPRedirectResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneHTTPRedirectResponse")]
        public DeleteOneHTTPRedirectResponseType DeleteOneHTTPRedirectResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateAdvRedirectRuleRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateAdvRedirectRuleRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateAdvRedirectRuleRequest")]
        public CreateAdvRedirectRuleRequestType CreateAdvRedirectRuleRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateAdvRedirectRuleResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateAdvRedirectRuleResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateAdvRedirectRuleResponse")]
        public CreateAdvRedirectRuleResponseType CreateAdvRedirectRuleResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateAdvRedirectRuleRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateAdvRedirectRuleRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateAdvRedirectRuleRequest")]
        public UpdateAdvRedirectRuleRequestType UpdateAdvRedirectRuleRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateAdvRedirectRuleResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateAdvRedirectRuleResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateAdvRedirectRuleResponse")]
        public UpdateAdvRedirectRuleResponseType UpdateAdvRedirectRuleResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneAdvRedirectRuleRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneAdvRedirectRuleRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneAdvRedirectRuleRequest")]
        public GetOneAdvRedirectRuleRequestType GetOneAdvRedirectRuleRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneAdvRedirectRuleResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneAdvRedirectRuleResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneAdvRedirectRuleResponse")]
        public GetOneAdvRedirectRuleResponseType GetOneAdvRedirectRuleResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAdvRedirectRulesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetAdvRedirectRulesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetAdvRedirectRulesRequest")]
        public GetAdvRedirectRulesRequestType GetAdvRedirectRulesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAdvRedirectRulesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetAdvRedirectRulesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetAdvRedirectRulesResponse")]
        public GetAdvRedirectRulesResponseType GetAdvRedirectRulesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneAdvRedirectRuleRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneAdvRedirectRuleRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneAdvRedirectRuleRequest")]
        public DeleteOneAdvRedirectRuleRequestType DeleteOneAdvRedirectRuleRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneAdvRedirectRuleResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneAdvRedirectRuleResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneAdvRedirectRuleResponse")]
        public DeleteOneAdvRedirectRuleResponseType DeleteOneAdvRedirectRuleResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateAdvRedirectRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateAdvRedirectRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateAdvRedirectRequest")]
        public CreateAdvRedirectRequestType CreateAdvRedirectRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateAdvRedirectResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateAdvRedirectResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateAdvRedirectResponse")]
        public CreateAdvRedirectResponseType CreateAdvRedirectResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneAdvRedirectRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneAdvRedirectRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneAdvRedirectRequest")]
        public GetOneAdvRedirectRequestType GetOneAdvRedirectRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneAdvRedirectResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneAdvRedirectResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneAdvRedirectResponse")]
        public GetOneAdvRedirectResponseType GetOneAdvRedirectResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAdvRedirectsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetAdvRedirectsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetAdvRedirectsRequest")]
        public GetAdvRedirectsRequestType GetAdvRedirectsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAdvRedirectsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetAdvRedirectsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetAdvRedirectsResponse")]
        public GetAdvRedirectsResponseType GetAdvRedirectsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateAdvRedirectRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateAdvRedirectRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateAdvRedirectRequest")]
        public UpdateAdvRedirectRequestType UpdateAdvRedirectRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateAdvRedirectResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateAdvRedirectResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateAdvRedirectResponse")]
        public UpdateAdvRedirectResponseType UpdateAdvRedirectResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneAdvRedirectRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneAdvRedirectRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneAdvRedirectRequest")]
        public DeleteOneAdvRedirectRequestType DeleteOneAdvRedirectRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneAdvRedirectResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneAdvRedirectResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneAdvRedirectResponse")]
        public DeleteOneAdvRedirectResponseType DeleteOneAdvRedirectResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCDNManagerRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCDNManagerRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCDNManagerRequest")]
        public CreateCDNManagerRequestType CreateCDNManagerRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCDNManagerResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCDNManagerResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCDNManagerResponse")]
        public CreateCDNManagerResponseType CreateCDNManagerResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCDNManagerRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCDNManagerRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCDNManagerRequest")]
        public GetOneCDNManagerRequestType GetOneCDNManagerRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCDNManagerResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCDNManagerResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCDNManagerResponse")]
        public GetOneCDNManagerResponseType GetOneCDNManagerResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCDNManagersRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCDNManagersRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCDNManagersRequest")]
        public GetCDNManagersRequestType GetCDNManagersRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCDNManagersResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCDNManagersResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCDNManagersResponse")]
        public GetCDNManagersResponseType GetCDNManagersResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCDNManagerRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCDNManagerRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCDNManagerRequest")]
        public UpdateCDNManagerRequestType UpdateCDNManagerRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCDNManagerResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCDNManagerResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCDNManagerResponse")]
        public UpdateCDNManagerResponseType UpdateCDNManagerResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCDNManagerRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCDNManagerRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCDNManagerRequest")]
        public DeleteOneCDNManagerRequestType DeleteOneCDNManagerRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCDNManagerResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCDNManagerResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCDNManagerResponse")]
        public DeleteOneCDNManagerResponseType DeleteOneCDNManagerResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="FailoverCDNManagerRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class FailoverCDNManagerRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("FailoverCDNManagerRequest")]
        public FailoverCDNManagerRequestType FailoverCDNManagerRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="FailoverCDNManagerResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class FailoverCDNManagerResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("FailoverCDNManagerResponse")]
        public FailoverCDNManagerResponseType FailoverCDNManagerResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverCDNManagerRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverCDNManagerRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverCDNManagerRequest")]
        public RecoverCDNManagerRequestType RecoverCDNManagerRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverCDNManagerResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverCDNManagerResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverCDNManagerResponse")]
        public RecoverCDNManagerResponseType RecoverCDNManagerResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNodeListRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetNodeListRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetNodeListRequest")]
        public GetNodeListRequestType GetNodeListRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNodeListResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetNodeListResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetNodeListResponse")]
        public GetNodeListResponseType GetNodeListResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="PublishZoneRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class PublishZoneRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PublishZoneRequest")]
        public PublishZoneRequestType PublishZoneRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="PublishZoneResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class PublishZoneResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PublishZoneResponse")]
        public PublishZoneResponseType PublishZoneResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="PruneZoneRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class PruneZoneRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PruneZoneRequest")]
        public PruneZoneRequestType PruneZoneRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="PruneZoneResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class PruneZoneResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PruneZoneResponse")]
        public PruneZoneResponseType PruneZoneResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="FreezeZoneRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class FreezeZoneRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("FreezeZoneRequest")]
        public FreezeZoneRequestType FreezeZoneRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="FreezeZoneResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class FreezeZoneResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("FreezeZoneResponse")]
        public FreezeZoneResponseType FreezeZoneResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ThawZoneRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ThawZoneRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ThawZoneRequest")]
        public ThawZoneRequestType ThawZoneRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ThawZoneResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ThawZoneResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ThawZoneResponse")]
        public ThawZoneResponseType ThawZoneResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RestoreZoneRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RestoreZoneRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RestoreZoneRequest")]
        public RestoreZoneRequestType RestoreZoneRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RestoreZoneResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RestoreZoneResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RestoreZoneResponse")]
        public RestoreZoneResponseType RestoreZoneResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="BlockZoneRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class BlockZoneRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("BlockZoneRequest")]
        public BlockZoneRequestType BlockZoneRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="BlockZoneResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class BlockZoneResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("BlockZoneResponse")]
        public BlockZoneResponseType BlockZoneResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteZoneChangesetRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteZoneChangesetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteZoneChangesetRequest")]
        public DeleteZoneChangesetRequestType DeleteZoneChangesetRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteZoneChangesetResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteZoneChangesetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteZoneChangesetResponse")]
        public DeleteZoneChangesetResponseType DeleteZoneChangesetResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZoneChangesetRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZoneChangesetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZoneChangesetRequest")]
        public GetZoneChangesetRequestType GetZoneChangesetRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZoneChangesetResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZoneChangesetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZoneChangesetResponse")]
        public GetZoneChangesetResponseType GetZoneChangesetResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZoneNotesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZoneNotesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZoneNotesRequest")]
        public GetZoneNotesRequestType GetZoneNotesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZoneNotesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZoneNotesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZoneNotesResponse")]
        public GetZoneNotesResponseType GetZoneNotesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UploadZoneFileRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UploadZoneFileRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UploadZoneFileRequest")]
        public UploadZoneFileRequestType UploadZoneFileRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UploadZoneFileResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UploadZoneFileResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UploadZoneFileResponse")]
        public UploadZoneFileResponseType UploadZoneFileResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="TransferZoneInRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class TransferZoneInRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("TransferZoneInRequest")]
        public TransferZoneInRequestType TransferZoneInRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="TransferZoneInResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class TransferZoneInResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("TransferZoneInResponse")]
        public TransferZoneInResponseType TransferZoneInResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTransferStatusRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetTransferStatusRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetTransferStatusRequest")]
        public GetTransferStatusRequestType GetTransferStatusRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTransferStatusResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetTransferStatusResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetTransferStatusResponse")]
        public GetTransferStatusResponseType GetTransferStatusResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZoneConfigOptionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZoneConfigOptionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZoneConfigOptionsRequest")]
        public GetZoneConfigOptionsRequestType GetZoneConfigOptionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZoneConfigOptionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZoneConfigOptionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZoneConfigOptionsResponse")]
        public GetZoneConfigOptionsResponseType GetZoneConfigOptionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetZoneConfigOptionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetZoneConfigOptionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetZoneConfigOptionsRequest")]
        public SetZoneConfigOptionsRequestType SetZoneConfigOptionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetZoneConfigOptionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetZoneConfigOptionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetZoneConfigOptionsResponse")]
        public SetZoneConfigOptionsResponseType SetZoneConfigOptionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateIPTrackRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateIPTrackRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateIPTrackRequest")]
        public CreateIPTrackRequestType CreateIPTrackRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateIPTrackResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateIPTrackResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateIPTrackResponse")]
        public CreateIPTrackResponseType CreateIPTrackResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFRecordSetFailoverChainRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFRecordSetFailoverChainRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFRecordSetFailoverChainRequest")]
        public GetOneDSFRecordSetFailoverChainRequestType GetOneDSFRecordSetFailoverChainRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFRecordSetFailoverChainResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFRecordSetFailoverChainResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFRecordSetFailoverChainResponse")]
        public GetOneDSFRecordSetFailoverChainResponseType GetOneDSFRecordSetFailoverChainResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFRecordSetFailoverChainRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFRecordSetFailoverChainRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFRecordSetFailoverChainRequest")]
        public DeleteOneDSFRecordSetFailoverChainRequestType DeleteOneDSFRecordSetFailoverChainRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFRecordSetFailoverChainResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFRecordSetFailoverChainResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFRecordSetFailoverChainResponse")]
        public DeleteOneDSFRecordSetFailoverChainResponseType DeleteOneDSFRecordSetFailoverChainResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFRecordSetRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFRecordSetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFRecordSetRequest")]
        public CreateDSFRecordSetRequestType CreateDSFRecordSetRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFRecordSetResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFRecordSetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFRecordSetResponse")]
        public CreateDSFRecordSetResponseType CreateDSFRecordSetResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFRecordSetRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFRecordSetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFRecordSetRequest")]
        public UpdateDSFRecordSetRequestType UpdateDSFRecordSetRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFRecordSetResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFRecordSetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFRecordSetResponse")]
        public UpdateDSFRecordSetResponseType UpdateDSFRecordSetResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFRecordSetRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFRecordSetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFRecordSetRequest")]
        public GetOneDSFRecordSetRequestType GetOneDSFRecordSetRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFRecordSetResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFRecordSetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFRecordSetResponse")]
        public GetOneDSFRecordSetResponseType GetOneDSFRecordSetResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFRecordSetsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFRecordSetsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFRecordSetsRequest")]
        public GetDSFRecordSetsRequestType GetDSFRecordSetsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFRecordSetsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFRecordSetsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFRecordSetsResponse")]
        public GetDSFRecordSetsResponseType GetDSFRecordSetsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFRecordSetRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFRecordSetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFRecordSetRequest")]
        public DeleteOneDSFRecordSetRequestType DeleteOneDSFRecordSetRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFRecordSetResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFRecordSetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFRecordSetResponse")]
        public DeleteOneDSFRecordSetResponseType DeleteOneDSFRecordSetResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFRecordRequest")]
        public CreateDSFRecordRequestType CreateDSFRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFRecordResponse")]
        public CreateDSFRecordResponseType CreateDSFRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFRecordRequest")]
        public UpdateDSFRecordRequestType UpdateDSFRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFRecordResponse")]
        public UpdateDSFRecordResponseType UpdateDSFRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFRecordRequest")]
        public GetOneDSFRecordRequestType GetOneDSFRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFRecordResponse")]
        public GetOneDSFRecordResponseType GetOneDSFRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFRecordsRequest")]
        public GetDSFRecordsRequestType GetDSFRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFRecordsResponse")]
        public GetDSFRecordsResponseType GetDSFRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFRecordRequest")]
        public DeleteOneDSFRecordRequestType DeleteOneDSFRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFRecordResponse")]
        public DeleteOneDSFRecordResponseType DeleteOneDSFRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddDSFNodeRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddDSFNodeRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddDSFNodeRequest")]
        public AddDSFNodeRequestType AddDSFNodeRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddDSFNodeResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddDSFNodeResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddDSFNodeResponse")]
        public AddDSFNodeResponseType AddDSFNodeResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFNodesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFNodesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFNodesRequest")]
        public UpdateDSFNodesRequestType UpdateDSFNodesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFNodesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFNodesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFNodesResponse")]
        public UpdateDSFNodesResponseType UpdateDSFNodesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFNodesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFNodesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFNodesRequest")]
        public GetDSFNodesRequestType GetDSFNodesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFNodesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFNodesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFNodesResponse")]
        public GetDSFNodesResponseType GetDSFNodesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFNodeRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFNodeRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFNodeRequest")]
        public DeleteOneDSFNodeRequestType DeleteOneDSFNodeRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFNodeResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFNodeResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFNodeResponse")]
        public DeleteOneDSFNodeResponseType DeleteOneDSFNodeResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFMonitorRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFMonitorRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFMonitorRequest")]
        public CreateDSFMonitorRequestType CreateDSFMonitorRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFMonitorResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFMonitorResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFMonitorResponse")]
        public CreateDSFMonitorResponseType CreateDSFMonitorResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFMonitorRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFMonitorRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFMonitorRequest")]
        public UpdateDSFMonitorRequestType UpdateDSFMonitorRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFMonitorResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFMonitorResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFMonitorResponse")]
        public UpdateDSFMonitorResponseType UpdateDSFMonitorResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFMonitorRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFMonitorRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFMonitorRequest")]
        public GetOneDSFMonitorRequestType GetOneDSFMonitorRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFMonitorResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFMonitorResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFMonitorResponse")]
        public GetOneDSFMonitorResponseType GetOneDSFMonitorResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFMonitorsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFMonitorsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFMonitorsRequest")]
        public GetDSFMonitorsRequestType GetDSFMonitorsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFMonitorsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFMonitorsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFMonitorsResponse")]
        public GetDSFMonitorsResponseType GetDSFMonitorsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFMonitorRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFMonitorRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFMonitorRequest")]
        public DeleteOneDSFMonitorRequestType DeleteOneDSFMonitorRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFMonitorResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFMonitorResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFMonitorResponse")]
        public DeleteOneDSFMonitorResponseType DeleteOneDSFMonitorResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddDSFMonitorNotifierRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddDSFMonitorNotifierRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddDSFMonitorNotifierRequest")]
        public AddDSFMonitorNotifierRequestType AddDSFMonitorNotifierRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddDSFMonitorNotifierResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddDSFMonitorNotifierResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddDSFMonitorNotifierResponse")]
        public AddDSFMonitorNotifierResponseType AddDSFMonitorNotifierResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFMonitorSitesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFMonitorSitesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFMonitorSitesRequest")]
        public GetDSFMonitorSitesRequestType GetDSFMonitorSitesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFMonitorSitesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFMonitorSitesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFMonitorSitesResponse")]
        public GetDSFMonitorSitesResponseType GetDSFMonitorSitesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateNotifierRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateNotifierRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateNotifierRequest")]
        public CreateNotifierRequestType CreateNotifierRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateNotifierResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateNotifierResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateNotifierResponse")]
        public CreateNotifierResponseType CreateNotifierResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateNotifierRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateNotifierRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateNotifierRequest")]
        public UpdateNotifierRequestType UpdateNotifierRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateNotifierResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateNotifierResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateNotifierResponse")]
        public UpdateNotifierResponseType UpdateNotifierResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneNotifierRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneNotifierRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneNotifierRequest")]
        public GetOneNotifierRequestType GetOneNotifierRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneNotifierResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneNotifierResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneNotifierResponse")]
        public GetOneNotifierResponseType GetOneNotifierResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNotifiersRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetNotifiersRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetNotifiersRequest")]
        public GetNotifiersRequestType GetNotifiersRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNotifiersResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetNotifiersResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetNotifiersResponse")]
        public GetNotifiersResponseType GetNotifiersResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneNotifierRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneNotifierRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneNotifierRequest")]
        public DeleteOneNotifierRequestType DeleteOneNotifierRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneNotifierResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneNotifierResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneNotifierResponse")]
        public DeleteOneNotifierResponseType DeleteOneNotifierResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateConfigLimitRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateConfigLimitRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateConfigLimitRequest")]
        public CreateConfigLimitRequestType CreateConfigLimitRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateConfigLimitResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateConfigLimitResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateConfigLimitResponse")]
        public CreateConfigLimitResponseType CreateConfigLimitResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneConfigLimitRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneConfigLimitRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneConfigLimitRequest")]
        public GetOneConfigLimitRequestType GetOneConfigLimitRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneConfigLimitResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneConfigLimitResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneConfigLimitResponse")]
        public GetOneConfigLimitResponseType GetOneConfigLimitResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigLimitsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetConfigLimitsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetConfigLimitsRequest")]
        public GetConfigLimitsRequestType GetConfigLimitsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigLimitsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetConfigLimitsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetConfigLimitsResponse")]
        public GetConfigLimitsResponseType GetConfigLimitsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateConfigLimitRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateConfigLimitRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateConfigLimitRequest")]
        public UpdateConfigLimitRequestType UpdateConfigLimitRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateConfigLimitResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateConfigLimitResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateConfigLimitResponse")]
        public UpdateConfigLimitResponseType UpdateConfigLimitResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneConfigLimitRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneConfigLimitRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneConfigLimitRequest")]
        public DeleteOneConfigLimitRequestType DeleteOneConfigLimitRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneConfigLimitResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneConfigLimitResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneConfigLimitResponse")]
        public DeleteOneConfigLimitResponseType DeleteOneConfigLimitResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreatePermissionGroupRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreatePermissionGroupRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreatePermissionGroupRequest")]
        public CreatePermissionGroupRequestType CreatePermissionGroupRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreatePermissionGroupResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreatePermissionGroupResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreatePermissionGroupResponse")]
        public CreatePermissionGroupResponseType CreatePermissionGroupResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOnePermissionGroupRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOnePermissionGroupRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOnePermissionGroupRequest")]
        public GetOnePermissionGroupRequestType GetOnePermissionGroupRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOnePermissionGroupResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOnePermissionGroupResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOnePermissionGroupResponse")]
        public GetOnePermissionGroupResponseType GetOnePermissionGroupResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPermissionGroupsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetPermissionGroupsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetPermissionGroupsRequest")]
        public GetPermissionGroupsRequestType GetPermissionGroupsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPermissionGroupsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetPermissionGroupsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetPermissionGroupsResponse")]
        public GetPermissionGroupsResponseType GetPermissionGroupsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOnePermissionGroupRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOnePermissionGroupRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOnePermissionGroupRequest")]
        public DeleteOnePermissionGroupRequestType DeleteOnePermissionGroupRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOnePermissionGroupResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOnePermissionGroupResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOnePermissionGroupResponse")]
        public DeleteOnePermissionGroupResponseType DeleteOnePermissionGroupResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdatePermissionGroupRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdatePermissionGroupRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdatePermissionGroupRequest")]
        public UpdatePermissionGroupRequestType UpdatePermissionGroupRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdatePermissionGroupResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdatePermissionGroupResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdatePermissionGroupResponse")]
        public UpdatePermissionGroupResponseType UpdatePermissionGroupResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCustomerPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCustomerPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCustomerPermissionsRequest")]
        public GetCustomerPermissionsRequestType GetCustomerPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCustomerPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCustomerPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCustomerPermissionsResponse")]
        public GetCustomerPermissionsResponseType GetCustomerPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetUserPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetUserPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetUserPermissionsRequest")]
        public GetUserPermissionsRequestType GetUserPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetUserPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetUserPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetUserPermissionsResponse")]
        public GetUserPermissionsResponseType GetUserPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CheckPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CheckPermissionsRequest")]
        public CheckPermissionsRequestType CheckPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CheckPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CheckPermissionsResponse")]
        public CheckPermissionsResponseType CheckPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddPermissionGroupUsersRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddPermissionGroupUsersRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddPermissionGroupUsersRequest")]
        public AddPermissionGroupUsersRequestType AddPermissionGroupUsersRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddPermissionGroupUsersResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddPermissionGroupUsersResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddPermissionGroupUsersResponse")]
        public AddPermissionGroupUsersResponseType AddPermissionGroupUsersResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPermissionGroupUsersRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetPermissionGroupUsersRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetPermissionGroupUsersRequest")]
        public SetPermissionGroupUsersRequestType SetPermissionGroupUsersRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPermissionGroupUsersResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetPermissionGroupUsersResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetPermissionGroupUsersResponse")]
        public SetPermissionGroupUsersResponseType SetPermissionGroupUsersResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePermissionGroupUsersRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemovePermissionGroupUsersRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemovePermissionGroupUsersRequest")]
        public RemovePermissionGroupUsersRequestType RemovePermissionGroupUsersRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePermissionGroupUsersResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemovePermissionGroupUsersResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemovePermissionGroupUsersResponse")]
        public RemovePermissionGroupUsersResponseType RemovePermissionGroupUsersResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddPermissionGroupSubgroupsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddPermissionGroupSubgroupsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddPermissionGroupSubgroupsRequest")]
        public AddPermissionGroupSubgroupsRequestType AddPermissionGroupSubgroupsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddPermissionGroupSubgroupsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddPermissionGroupSubgroupsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddPermissionGroupSubgroupsResponse")]
        public AddPermissionGroupSubgroupsResponseType AddPermissionGroupSubgroupsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPermissionGroupSubgroupsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetPermissionGroupSubgroupsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetPermissionGroupSubgroupsRequest")]
        public SetPermissionGroupSubgroupsRequestType SetPermissionGroupSubgroupsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPermissionGroupSubgroupsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetPermissionGroupSubgroupsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetPermissionGroupSubgroupsResponse")]
        public SetPermissionGroupSubgroupsResponseType SetPermissionGroupSubgroupsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePermissionGroupSubgroupsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemovePermissionGroupSubgroupsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemovePermissionGroupSubgroupsRequest")]
        public RemovePermissionGroupSubgroupsRequestType RemovePermissionGroupSubgroupsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePermissionGroupSubgroupsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemovePermissionGroupSubgroupsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemovePermissionGroupSubgroupsResponse")]
        public RemovePermissionGroupSubgroupsResponseType RemovePermissionGroupSubgroupsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddPermissionGroupPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddPermissionGroupPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddPermissionGroupPermissionsRequest")]
        public AddPermissionGroupPermissionsRequestType AddPermissionGroupPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddPermissionGroupPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddPermissionGroupPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddPermissionGroupPermissionsResponse")]
        public AddPermissionGroupPermissionsResponseType AddPermissionGroupPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPermissionGroupPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetPermissionGroupPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetPermissionGroupPermissionsRequest")]
        public SetPermissionGroupPermissionsRequestType SetPermissionGroupPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPermissionGroupPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetPermissionGroupPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetPermissionGroupPermissionsResponse")]
        public SetPermissionGroupPermissionsResponseType SetPermissionGroupPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePermissionGroupPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemovePermissionGroupPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemovePermissionGroupPermissionsRequest")]
        public RemovePermissionGroupPermissionsRequestType RemovePermissionGroupPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePermissionGroupPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemovePermissionGroupPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemovePermissionGroupPermissionsResponse")]
        public RemovePermissionGroupPermissionsResponseType RemovePermissionGroupPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddPermissionGroupZonesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddPermissionGroupZonesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddPermissionGroupZonesRequest")]
        public AddPermissionGroupZonesRequestType AddPermissionGroupZonesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddPermissionGroupZonesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddPermissionGroupZonesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddPermissionGroupZonesResponse")]
        public AddPermissionGroupZonesResponseType AddPermissionGroupZonesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPermissionGroupZonesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetPermissionGroupZonesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetPermissionGroupZonesRequest")]
        public SetPermissionGroupZonesRequestType SetPermissionGroupZonesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPermissionGroupZonesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetPermissionGroupZonesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetPermissionGroupZonesResponse")]
        public SetPermissionGroupZonesResponseType SetPermissionGroupZonesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePermissionGroupZonesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemovePermissionGroupZonesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemovePermissionGroupZonesRequest")]
        public RemovePermissionGroupZonesRequestType RemovePermissionGroupZonesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePermissionGroupZonesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemovePermissionGroupZonesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemovePermissionGroupZonesResponse")]
        public RemovePermissionGroupZonesResponseType RemovePermissionGroupZonesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddUserGroupsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddUserGroupsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddUserGroupsRequest")]
        public AddUserGroupsRequestType AddUserGroupsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddUserGroupsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddUserGroupsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddUserGroupsResponse")]
        public AddUserGroupsResponseType AddUserGroupsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUserGroupsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetUserGroupsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetUserGroupsRequest")]
        public SetUserGroupsRequestType SetUserGroupsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUserGroupsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetUserGroupsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetUserGroupsResponse")]
        public SetUserGroupsResponseType SetUserGroupsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveUserGroupsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveUserGroupsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveUserGroupsRequest")]
        public RemoveUserGroupsRequestType RemoveUserGroupsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveUserGroupsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveUserGroupsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveUserGroupsResponse")]
        public RemoveUserGroupsResponseType RemoveUserGroupsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddUserZonesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddUserZonesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddUserZonesRequest")]
        public AddUserZonesRequestType AddUserZonesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddUserZonesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddUserZonesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddUserZonesResponse")]
        public AddUserZonesResponseType AddUserZonesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUserZonesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetUserZonesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetUserZonesRequest")]
        public SetUserZonesRequestType SetUserZonesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUserZonesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetUserZonesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetUserZonesResponse")]
        public SetUserZonesResponseType SetUserZonesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveUserZonesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveUserZonesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveUserZonesRequest")]
        public RemoveUserZonesRequestType RemoveUserZonesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveUserZonesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveUserZonesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveUserZonesResponse")]
        public RemoveUserZonesResponseType RemoveUserZonesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddUserPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddUserPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddUserPermissionsRequest")]
        public AddUserPermissionsRequestType AddUserPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddUserPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddUserPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddUserPermissionsResponse")]
        public AddUserPermissionsResponseType AddUserPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUserPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetUserPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetUserPermissionsRequest")]
        public SetUserPermissionsRequestType SetUserPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUserPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetUserPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetUserPermissionsResponse")]
        public SetUserPermissionsResponseType SetUserPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveUserPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveUserPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveUserPermissionsRequest")]
        public RemoveUserPermissionsRequestType RemoveUserPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveUserPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveUserPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveUserPermissionsResponse")]
        public RemoveUserPermissionsResponseType RemoveUserPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddUserForbidsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddUserForbidsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddUserForbidsRequest")]
        public AddUserForbidsRequestType AddUserForbidsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddUserForbidsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddUserForbidsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddUserForbidsResponse")]
        public AddUserForbidsResponseType AddUserForbidsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUserForbidsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetUserForbidsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetUserForbidsRequest")]
        public SetUserForbidsRequestType SetUserForbidsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUserForbidsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetUserForbidsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetUserForbidsResponse")]
        public SetUserForbidsResponseType SetUserForbidsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveUserForbidsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveUserForbidsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveUserForbidsRequest")]
        public RemoveUserForbidsRequestType RemoveUserForbidsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveUserForbidsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveUserForbidsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveUserForbidsResponse")]
        public RemoveUserForbidsResponseType RemoveUserForbidsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddCustomerPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddCustomerPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddCustomerPermissionsRequest")]
        public AddCustomerPermissionsRequestType AddCustomerPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddCustomerPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddCustomerPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddCustomerPermissionsResponse")]
        public AddCustomerPermissionsResponseType AddCustomerPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCustomerPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetCustomerPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetCustomerPermissionsRequest")]
        public SetCustomerPermissionsRequestType SetCustomerPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCustomerPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetCustomerPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetCustomerPermissionsResponse")]
        public SetCustomerPermissionsResponseType SetCustomerPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveCustomerPermissionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveCustomerPermissionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveCustomerPermissionsRequest")]
        public RemoveCustomerPermissionsRequestType RemoveCustomerPermissionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveCustomerPermissionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveCustomerPermissionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveCustomerPermissionsResponse")]
        public RemoveCustomerPermissionsResponseType RemoveCustomerPermissionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddCustomerForbidsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddCustomerForbidsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddCustomerForbidsRequest")]
        public AddCustomerForbidsRequestType AddCustomerForbidsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddCustomerForbidsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddCustomerForbidsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddCustomerForbidsResponse")]
        public AddCustomerForbidsResponseType AddCustomerForbidsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCustomerForbidsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetCustomerForbidsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetCustomerForbidsRequest")]
        public SetCustomerForbidsRequestType SetCustomerForbidsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCustomerForbidsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetCustomerForbidsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetCustomerForbidsResponse")]
        public SetCustomerForbidsResponseType SetCustomerForbidsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveCustomerForbidsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveCustomerForbidsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveCustomerForbidsRequest")]
        public RemoveCustomerForbidsRequestType RemoveCustomerForbidsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveCustomerForbidsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveCustomerForbidsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveCustomerForbidsResponse")]
        public RemoveCustomerForbidsResponseType RemoveCustomerForbidsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetHostStatsFlagsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetHostStatsFlagsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetHostStatsFlagsRequest")]
        public GetHostStatsFlagsRequestType GetHostStatsFlagsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetHostStatsFlagsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetHostStatsFlagsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetHostStatsFlagsResponse")]
        public GetHostStatsFlagsResponseType GetHostStatsFlagsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetHostStatsFlagsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetHostStatsFlagsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetHostStatsFlagsRequest")]
        public SetHostStatsFlagsRequestType SetHostStatsFlagsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetHostStatsFlagsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetHostStatsFlagsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetHostStatsFlagsResponse")]
        public SetHostStatsFlagsResponseType SetHostStatsFlagsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateTSIGKeyRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateTSIGKeyRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateTSIGKeyRequest")]
        public CreateTSIGKeyRequestType CreateTSIGKeyRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateTSIGKeyResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateTSIGKeyResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateTSIGKeyResponse")]
        public CreateTSIGKeyResponseType CreateTSIGKeyResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneTSIGKeyRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneTSIGKeyRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneTSIGKeyRequest")]
        public GetOneTSIGKeyRequestType GetOneTSIGKeyRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneTSIGKeyResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneTSIGKeyResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneTSIGKeyResponse")]
        public GetOneTSIGKeyResponseType GetOneTSIGKeyResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTSIGKeysRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetTSIGKeysRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetTSIGKeysRequest")]
        public GetTSIGKeysRequestType GetTSIGKeysRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTSIGKeysResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetTSIGKeysResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetTSIGKeysResponse")]
        public GetTSIGKeysResponseType GetTSIGKeysResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateTSIGKeyRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateTSIGKeyRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateTSIGKeyRequest")]
        public UpdateTSIGKeyRequestType UpdateTSIGKeyRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateTSIGKeyResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateTSIGKeyResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateTSIGKeyResponse")]
        public UpdateTSIGKeyResponseType UpdateTSIGKeyResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneTSIGKeyRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneTSIGKeyRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneTSIGKeyRequest")]
        public DeleteOneTSIGKeyRequestType DeleteOneTSIGKeyRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneTSIGKeyResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneTSIGKeyResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneTSIGKeyResponse")]
        public DeleteOneTSIGKeyResponseType DeleteOneTSIGKeyResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateZoneRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateZoneRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateZoneRequest")]
        public CreateZoneRequestType CreateZoneRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateZoneResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateZoneResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateZoneResponse")]
        public CreateZoneResponseType CreateZoneResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneZoneRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneZoneRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneZoneRequest")]
        public GetOneZoneRequestType GetOneZoneRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneZoneResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneZoneResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneZoneResponse")]
        public GetOneZoneResponseType GetOneZoneResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZonesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZonesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZonesRequest")]
        public GetZonesRequestType GetZonesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZonesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZonesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZonesResponse")]
        public GetZonesResponseType GetZonesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneZoneRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneZoneRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneZoneRequest")]
        public DeleteOneZoneRequestType DeleteOneZoneRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneZoneResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneZoneResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneZoneResponse")]
        public DeleteOneZoneResponseType DeleteOneZoneResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateSecondaryZoneRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateSecondaryZoneRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateSecondaryZoneRequest")]
        public CreateSecondaryZoneRequestType CreateSecondaryZoneRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateSecondaryZoneResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateSecondaryZoneResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateSecondaryZoneResponse")]
        public CreateSecondaryZoneResponseType CreateSecondaryZoneResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateSecondaryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateSecondaryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateSecondaryRequest")]
        public UpdateSecondaryRequestType UpdateSecondaryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateSecondaryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateSecondaryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateSecondaryResponse")]
        public UpdateSecondaryResponseType UpdateSecondaryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateSecondaryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateSecondaryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateSecondaryRequest")]
        public ActivateSecondaryRequestType ActivateSecondaryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateSecondaryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateSecondaryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateSecondaryResponse")]
        public ActivateSecondaryResponseType ActivateSecondaryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateSecondaryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateSecondaryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateSecondaryRequest")]
        public DeactivateSecondaryRequestType DeactivateSecondaryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateSecondaryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateSecondaryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateSecondaryResponse")]
        public DeactivateSecondaryResponseType DeactivateSecondaryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RetransferSecondaryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RetransferSecondaryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RetransferSecondaryRequest")]
        public RetransferSecondaryRequestType RetransferSecondaryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RetransferSecondaryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RetransferSecondaryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RetransferSecondaryResponse")]
        public RetransferSecondaryResponseType RetransferSecondaryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneSecondaryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneSecondaryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneSecondaryRequest")]
        public GetOneSecondaryRequestType GetOneSecondaryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneSecondaryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneSecondaryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneSecondaryResponse")]
        public GetOneSecondaryResponseType GetOneSecondaryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSecondariesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetSecondariesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetSecondariesRequest")]
        public GetSecondariesRequestType GetSecondariesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSecondariesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetSecondariesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetSecondariesResponse")]
        public GetSecondariesResponseType GetSecondariesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZoneApexRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZoneApexRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZoneApexRequest")]
        public GetZoneApexRequestType GetZoneApexRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZoneApexResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZoneApexResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZoneApexResponse")]
        public GetZoneApexResponseType GetZoneApexResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateARecordRequest")]
        public CreateARecordRequestType CreateARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateARecordResponse")]
        public CreateARecordResponseType CreateARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneARecordRequest")]
        public GetOneARecordRequestType GetOneARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneARecordResponse")]
        public GetOneARecordResponseType GetOneARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetARecordsRequest")]
        public GetARecordsRequestType GetARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetARecordsResponse")]
        public GetARecordsResponseType GetARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateARecordRequest")]
        public UpdateARecordRequestType UpdateARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateARecordResponse")]
        public UpdateARecordResponseType UpdateARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteARecordsRequest")]
        public DeleteARecordsRequestType DeleteARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteARecordsResponse")]
        public DeleteARecordsResponseType DeleteARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneARecordRequest")]
        public DeleteOneARecordRequestType DeleteOneARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneARecordResponse")]
        public DeleteOneARecordResponseType DeleteOneARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateAAAARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateAAAARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateAAAARecordRequest")]
        public CreateAAAARecordRequestType CreateAAAARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateAAAARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateAAAARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateAAAARecordResponse")]
        public CreateAAAARecordResponseType CreateAAAARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneAAAARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneAAAARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneAAAARecordRequest")]
        public GetOneAAAARecordRequestType GetOneAAAARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneAAAARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneAAAARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneAAAARecordResponse")]
        public GetOneAAAARecordResponseType GetOneAAAARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAAAARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetAAAARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetAAAARecordsRequest")]
        public GetAAAARecordsRequestType GetAAAARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAAAARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetAAAARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetAAAARecordsResponse")]
        public GetAAAARecordsResponseType GetAAAARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateAAAARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateAAAARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateAAAARecordRequest")]
        public UpdateAAAARecordRequestType UpdateAAAARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateAAAARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateAAAARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateAAAARecordResponse")]
        public UpdateAAAARecordResponseType UpdateAAAARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteAAAARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteAAAARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteAAAARecordsRequest")]
        public DeleteAAAARecordsRequestType DeleteAAAARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteAAAARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteAAAARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteAAAARecordsResponse")]
        public DeleteAAAARecordsResponseType DeleteAAAARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneAAAARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneAAAARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneAAAARecordRequest")]
        public DeleteOneAAAARecordRequestType DeleteOneAAAARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneAAAARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneAAAARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneAAAARecordResponse")]
        public DeleteOneAAAARecordResponseType DeleteOneAAAARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateALIASRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateALIASRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateALIASRecordRequest")]
        public CreateALIASRecordRequestType CreateALIASRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateALIASRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateALIASRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateALIASRecordResponse")]
        public CreateALIASRecordResponseType CreateALIASRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneALIASRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneALIASRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneALIASRecordRequest")]
        public GetOneALIASRecordRequestType GetOneALIASRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneALIASRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneALIASRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneALIASRecordResponse")]
        public GetOneALIASRecordResponseType GetOneALIASRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetALIASRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetALIASRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetALIASRecordsRequest")]
        public GetALIASRecordsRequestType GetALIASRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetALIASRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetALIASRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetALIASRecordsResponse")]
        public GetALIASRecordsResponseType GetALIASRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateALIASRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateALIASRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateALIASRecordRequest")]
        public UpdateALIASRecordRequestType UpdateALIASRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateALIASRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateALIASRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateALIASRecordResponse")]
        public UpdateALIASRecordResponseType UpdateALIASRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteALIASRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteALIASRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteALIASRecordsRequest")]
        public DeleteALIASRecordsRequestType DeleteALIASRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteALIASRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteALIASRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteALIASRecordsResponse")]
        public DeleteALIASRecordsResponseType DeleteALIASRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneALIASRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneALIASRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneALIASRecordRequest")]
        public DeleteOneALIASRecordRequestType DeleteOneALIASRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneALIASRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneALIASRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneALIASRecordResponse")]
        public DeleteOneALIASRecordResponseType DeleteOneALIASRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCAARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCAARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCAARecordRequest")]
        public CreateCAARecordRequestType CreateCAARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCAARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCAARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCAARecordResponse")]
        public CreateCAARecordResponseType CreateCAARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCAARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCAARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCAARecordRequest")]
        public GetOneCAARecordRequestType GetOneCAARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCAARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCAARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCAARecordResponse")]
        public GetOneCAARecordResponseType GetOneCAARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCAARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCAARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCAARecordsRequest")]
        public GetCAARecordsRequestType GetCAARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCAARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCAARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCAARecordsResponse")]
        public GetCAARecordsResponseType GetCAARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCAARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCAARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCAARecordRequest")]
        public UpdateCAARecordRequestType UpdateCAARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCAARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCAARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCAARecordResponse")]
        public UpdateCAARecordResponseType UpdateCAARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCAARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCAARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCAARecordsRequest")]
        public DeleteCAARecordsRequestType DeleteCAARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCAARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCAARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCAARecordsResponse")]
        public DeleteCAARecordsResponseType DeleteCAARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCAARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCAARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCAARecordRequest")]
        public DeleteOneCAARecordRequestType DeleteOneCAARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCAARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCAARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCAARecordResponse")]
        public DeleteOneCAARecordResponseType DeleteOneCAARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCDNSKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCDNSKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCDNSKEYRecordRequest")]
        public CreateCDNSKEYRecordRequestType CreateCDNSKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCDNSKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCDNSKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCDNSKEYRecordResponse")]
        public CreateCDNSKEYRecordResponseType CreateCDNSKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCDNSKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCDNSKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCDNSKEYRecordRequest")]
        public GetOneCDNSKEYRecordRequestType GetOneCDNSKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCDNSKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCDNSKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCDNSKEYRecordResponse")]
        public GetOneCDNSKEYRecordResponseType GetOneCDNSKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCDNSKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCDNSKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCDNSKEYRecordsRequest")]
        public GetCDNSKEYRecordsRequestType GetCDNSKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCDNSKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCDNSKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCDNSKEYRecordsResponse")]
        public GetCDNSKEYRecordsResponseType GetCDNSKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCDNSKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCDNSKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCDNSKEYRecordRequest")]
        public UpdateCDNSKEYRecordRequestType UpdateCDNSKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCDNSKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCDNSKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCDNSKEYRecordResponse")]
        public UpdateCDNSKEYRecordResponseType UpdateCDNSKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCDNSKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCDNSKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCDNSKEYRecordsRequest")]
        public DeleteCDNSKEYRecordsRequestType DeleteCDNSKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCDNSKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCDNSKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCDNSKEYRecordsResponse")]
        public DeleteCDNSKEYRecordsResponseType DeleteCDNSKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCDNSKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCDNSKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCDNSKEYRecordRequest")]
        public DeleteOneCDNSKEYRecordRequestType DeleteOneCDNSKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCDNSKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCDNSKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCDNSKEYRecordResponse")]
        public DeleteOneCDNSKEYRecordResponseType DeleteOneCDNSKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCDSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCDSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCDSRecordRequest")]
        public CreateCDSRecordRequestType CreateCDSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCDSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCDSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCDSRecordResponse")]
        public CreateCDSRecordResponseType CreateCDSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCDSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCDSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCDSRecordRequest")]
        public GetOneCDSRecordRequestType GetOneCDSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCDSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCDSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCDSRecordResponse")]
        public GetOneCDSRecordResponseType GetOneCDSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCDSRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCDSRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCDSRecordsRequest")]
        public GetCDSRecordsRequestType GetCDSRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCDSRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCDSRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCDSRecordsResponse")]
        public GetCDSRecordsResponseType GetCDSRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCDSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCDSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCDSRecordRequest")]
        public UpdateCDSRecordRequestType UpdateCDSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCDSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCDSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCDSRecordResponse")]
        public UpdateCDSRecordResponseType UpdateCDSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCDSRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCDSRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCDSRecordsRequest")]
        public DeleteCDSRecordsRequestType DeleteCDSRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCDSRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCDSRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCDSRecordsResponse")]
        public DeleteCDSRecordsResponseType DeleteCDSRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCDSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCDSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCDSRecordRequest")]
        public DeleteOneCDSRecordRequestType DeleteOneCDSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCDSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCDSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCDSRecordResponse")]
        public DeleteOneCDSRecordResponseType DeleteOneCDSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCERTRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCERTRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCERTRecordRequest")]
        public CreateCERTRecordRequestType CreateCERTRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCERTRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCERTRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCERTRecordResponse")]
        public CreateCERTRecordResponseType CreateCERTRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCERTRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCERTRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCERTRecordRequest")]
        public GetOneCERTRecordRequestType GetOneCERTRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCERTRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCERTRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCERTRecordResponse")]
        public GetOneCERTRecordResponseType GetOneCERTRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCERTRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCERTRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCERTRecordsRequest")]
        public GetCERTRecordsRequestType GetCERTRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCERTRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCERTRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCERTRecordsResponse")]
        public GetCERTRecordsResponseType GetCERTRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCERTRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCERTRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCERTRecordRequest")]
        public UpdateCERTRecordRequestType UpdateCERTRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCERTRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCERTRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCERTRecordResponse")]
        public UpdateCERTRecordResponseType UpdateCERTRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCERTRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCERTRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCERTRecordsRequest")]
        public DeleteCERTRecordsRequestType DeleteCERTRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCERTRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCERTRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCERTRecordsResponse")]
        public DeleteCERTRecordsResponseType DeleteCERTRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCERTRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCERTRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCERTRecordRequest")]
        public DeleteOneCERTRecordRequestType DeleteOneCERTRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCERTRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCERTRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCERTRecordResponse")]
        public DeleteOneCERTRecordResponseType DeleteOneCERTRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCNAMERecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCNAMERecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCNAMERecordRequest")]
        public CreateCNAMERecordRequestType CreateCNAMERecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCNAMERecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCNAMERecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCNAMERecordResponse")]
        public CreateCNAMERecordResponseType CreateCNAMERecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCNAMERecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCNAMERecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCNAMERecordRequest")]
        public GetOneCNAMERecordRequestType GetOneCNAMERecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCNAMERecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCNAMERecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCNAMERecordResponse")]
        public GetOneCNAMERecordResponseType GetOneCNAMERecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCNAMERecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCNAMERecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCNAMERecordsRequest")]
        public GetCNAMERecordsRequestType GetCNAMERecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCNAMERecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCNAMERecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCNAMERecordsResponse")]
        public GetCNAMERecordsResponseType GetCNAMERecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCNAMERecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCNAMERecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCNAMERecordRequest")]
        public UpdateCNAMERecordRequestType UpdateCNAMERecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCNAMERecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCNAMERecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCNAMERecordResponse")]
        public UpdateCNAMERecordResponseType UpdateCNAMERecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteKEYRecordsRequest")]
        public DeleteKEYRecordsRequestType DeleteKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteKEYRecordsResponse")]
        public DeleteKEYRecordsResponseType DeleteKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneKEYRecordRequest")]
        public DeleteOneKEYRecordRequestType DeleteOneKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneKEYRecordResponse")]
        public DeleteOneKEYRecordResponseType DeleteOneKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateKXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateKXRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateKXRecordRequest")]
        public CreateKXRecordRequestType CreateKXRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateKXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateKXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateKXRecordResponse")]
        public CreateKXRecordResponseType CreateKXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneKXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneKXRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneKXRecordRequest")]
        public GetOneKXRecordRequestType GetOneKXRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneKXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneKXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneKXRecordResponse")]
        public GetOneKXRecordResponseType GetOneKXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetKXRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetKXRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetKXRecordsRequest")]
        public GetKXRecordsRequestType GetKXRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetKXRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetKXRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetKXRecordsResponse")]
        public GetKXRecordsResponseType GetKXRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateKXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateKXRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateKXRecordRequest")]
        public UpdateKXRecordRequestType UpdateKXRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateKXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateKXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateKXRecordResponse")]
        public UpdateKXRecordResponseType UpdateKXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteKXRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteKXRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteKXRecordsRequest")]
        public DeleteKXRecordsRequestType DeleteKXRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteKXRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteKXRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteKXRecordsResponse")]
        public DeleteKXRecordsResponseType DeleteKXRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneKXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneKXRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneKXRecordRequest")]
        public DeleteOneKXRecordRequestType DeleteOneKXRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneKXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneKXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneKXRecordResponse")]
        public DeleteOneKXRecordResponseType DeleteOneKXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateLOCRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateLOCRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateLOCRecordRequest")]
        public CreateLOCRecordRequestType CreateLOCRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateLOCRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateLOCRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateLOCRecordResponse")]
        public CreateLOCRecordResponseType CreateLOCRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneLOCRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneLOCRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneLOCRecordRequest")]
        public GetOneLOCRecordRequestType GetOneLOCRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneLOCRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneLOCRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneLOCRecordResponse")]
        public GetOneLOCRecordResponseType GetOneLOCRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLOCRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetLOCRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetLOCRecordsRequest")]
        public GetLOCRecordsRequestType GetLOCRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLOCRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetLOCRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetLOCRecordsResponse")]
        public GetLOCRecordsResponseType GetLOCRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateLOCRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateLOCRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateLOCRecordRequest")]
        public UpdateLOCRecordRequestType UpdateLOCRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateLOCRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateLOCRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateLOCRecordResponse")]
        public UpdateLOCRecordResponseType UpdateLOCRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteLOCRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteLOCRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteLOCRecordsRequest")]
        public DeleteLOCRecordsRequestType DeleteLOCRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteLOCRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteLOCRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteLOCRecordsResponse")]
        public DeleteLOCRecordsResponseType DeleteLOCRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneLOCRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneLOCRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneLOCRecordRequest")]
        public DeleteOneLOCRecordRequestType DeleteOneLOCRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneLOCRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneLOCRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneLOCRecordResponse")]
        public DeleteOneLOCRecordResponseType DeleteOneLOCRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateMXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateMXRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateMXRecordRequest")]
        public CreateMXRecordRequestType CreateMXRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateMXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateMXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateMXRecordResponse")]
        public CreateMXRecordResponseType CreateMXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneMXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneMXRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneMXRecordRequest")]
        public GetOneMXRecordRequestType GetOneMXRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneMXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneMXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneMXRecordResponse")]
        public GetOneMXRecordResponseType GetOneMXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMXRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetMXRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetMXRecordsRequest")]
        public GetMXRecordsRequestType GetMXRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMXRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetMXRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetMXRecordsResponse")]
        public GetMXRecordsResponseType GetMXRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateMXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateMXRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateMXRecordRequest")]
        public UpdateMXRecordRequestType UpdateMXRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateMXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateMXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateMXRecordResponse")]
        public UpdateMXRecordResponseType UpdateMXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteMXRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteMXRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteMXRecordsRequest")]
        public DeleteMXRecordsRequestType DeleteMXRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteMXRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteMXRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteMXRecordsResponse")]
        public DeleteMXRecordsResponseType DeleteMXRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneMXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneMXRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneMXRecordRequest")]
        public DeleteOneMXRecordRequestType DeleteOneMXRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneMXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneMXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneMXRecordResponse")]
        public DeleteOneMXRecordResponseType DeleteOneMXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateNAPTRRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateNAPTRRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateNAPTRRecordRequest")]
        public CreateNAPTRRecordRequestType CreateNAPTRRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateNAPTRRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateNAPTRRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateNAPTRRecordResponse")]
        public CreateNAPTRRecordResponseType CreateNAPTRRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneNAPTRRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneNAPTRRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneNAPTRRecordRequest")]
        public GetOneNAPTRRecordRequestType GetOneNAPTRRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneNAPTRRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneNAPTRRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneNAPTRRecordResponse")]
        public GetOneNAPTRRecordResponseType GetOneNAPTRRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNAPTRRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetNAPTRRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetNAPTRRecordsRequest")]
        public GetNAPTRRecordsRequestType GetNAPTRRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNAPTRRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetNAPTRRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetNAPTRRecordsResponse")]
        public GetNAPTRRecordsResponseType GetNAPTRRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateNAPTRRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateNAPTRRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateNAPTRRecordRequest")]
        public UpdateNAPTRRecordRequestType UpdateNAPTRRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateNAPTRRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateNAPTRRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateNAPTRRecordResponse")]
        public UpdateNAPTRRecordResponseType UpdateNAPTRRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteNAPTRRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteNAPTRRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteNAPTRRecordsRequest")]
        public DeleteNAPTRRecordsRequestType DeleteNAPTRRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteNAPTRRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteNAPTRRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteNAPTRRecordsResponse")]
        public DeleteNAPTRRecordsResponseType DeleteNAPTRRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneNAPTRRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneNAPTRRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneNAPTRRecordRequest")]
        public DeleteOneNAPTRRecordRequestType DeleteOneNAPTRRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneNAPTRRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneNAPTRRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneNAPTRRecordResponse")]
        public DeleteOneNAPTRRecordResponseType DeleteOneNAPTRRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateNSAPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateNSAPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateNSAPRecordRequest")]
        public CreateNSAPRecordRequestType CreateNSAPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateNSAPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateNSAPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateNSAPRecordResponse")]
        public CreateNSAPRecordResponseType CreateNSAPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneNSAPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneNSAPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneNSAPRecordRequest")]
        public GetOneNSAPRecordRequestType GetOneNSAPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneNSAPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneNSAPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneNSAPRecordResponse")]
        public GetOneNSAPRecordResponseType GetOneNSAPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNSAPRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetNSAPRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetNSAPRecordsRequest")]
        public GetNSAPRecordsRequestType GetNSAPRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNSAPRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetNSAPRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetNSAPRecordsResponse")]
        public GetNSAPRecordsResponseType GetNSAPRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateNSAPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateNSAPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateNSAPRecordRequest")]
        public UpdateNSAPRecordRequestType UpdateNSAPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateNSAPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateNSAPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateNSAPRecordResponse")]
        public UpdateNSAPRecordResponseType UpdateNSAPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteNSAPRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteNSAPRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteNSAPRecordsRequest")]
        public DeleteNSAPRecordsRequestType DeleteNSAPRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteNSAPRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteNSAPRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteNSAPRecordsResponse")]
        public DeleteNSAPRecordsResponseType DeleteNSAPRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneNSAPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneNSAPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneNSAPRecordRequest")]
        public DeleteOneNSAPRecordRequestType DeleteOneNSAPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneNSAPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneNSAPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneNSAPRecordResponse")]
        public DeleteOneNSAPRecordResponseType DeleteOneNSAPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreatePOLICYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreatePOLICYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreatePOLICYRecordRequest")]
        public CreatePOLICYRecordRequestType CreatePOLICYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreatePOLICYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreatePOLICYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreatePOLICYRecordResponse")]
        public CreatePOLICYRecordResponseType CreatePOLICYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOnePOLICYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOnePOLICYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOnePOLICYRecordRequest")]
        public GetOnePOLICYRecordRequestType GetOnePOLICYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOnePOLICYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOnePOLICYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOnePOLICYRecordResponse")]
        public GetOnePOLICYRecordResponseType GetOnePOLICYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPOLICYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetPOLICYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetPOLICYRecordsRequest")]
        public GetPOLICYRecordsRequestType GetPOLICYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPOLICYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetPOLICYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetPOLICYRecordsResponse")]
        public GetPOLICYRecordsResponseType GetPOLICYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdatePOLICYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdatePOLICYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdatePOLICYRecordRequest")]
        public UpdatePOLICYRecordRequestType UpdatePOLICYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdatePOLICYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdatePOLICYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdatePOLICYRecordResponse")]
        public UpdatePOLICYRecordResponseType UpdatePOLICYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeletePOLICYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeletePOLICYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeletePOLICYRecordsRequest")]
        public DeletePOLICYRecordsRequestType DeletePOLICYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeletePOLICYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeletePOLICYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeletePOLICYRecordsResponse")]
        public DeletePOLICYRecordsResponseType DeletePOLICYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOnePOLICYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOnePOLICYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOnePOLICYRecordRequest")]
        public DeleteOnePOLICYRecordRequestType DeleteOnePOLICYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOnePOLICYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOnePOLICYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOnePOLICYRecordResponse")]
        public DeleteOnePOLICYRecordResponseType DeleteOnePOLICYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreatePTRRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreatePTRRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreatePTRRecordRequest")]
        public CreatePTRRecordRequestType CreatePTRRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreatePTRRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreatePTRRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreatePTRRecordResponse")]
        public CreatePTRRecordResponseType CreatePTRRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOnePTRRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOnePTRRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOnePTRRecordRequest")]
        public GetOnePTRRecordRequestType GetOnePTRRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOnePTRRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOnePTRRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOnePTRRecordResponse")]
        public GetOnePTRRecordResponseType GetOnePTRRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPTRRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetPTRRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetPTRRecordsRequest")]
        public GetPTRRecordsRequestType GetPTRRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPTRRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetPTRRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetPTRRecordsResponse")]
        public GetPTRRecordsResponseType GetPTRRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdatePTRRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdatePTRRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdatePTRRecordRequest")]
        public UpdatePTRRecordRequestType UpdatePTRRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdatePTRRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdatePTRRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdatePTRRecordResponse")]
        public UpdatePTRRecordResponseType UpdatePTRRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeletePTRRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeletePTRRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeletePTRRecordsRequest")]
        public DeletePTRRecordsRequestType DeletePTRRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeletePTRRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeletePTRRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeletePTRRecordsResponse")]
        public DeletePTRRecordsResponseType DeletePTRRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOnePTRRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOnePTRRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOnePTRRecordRequest")]
        public DeleteOnePTRRecordRequestType DeleteOnePTRRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOnePTRRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOnePTRRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOnePTRRecordResponse")]
        public DeleteOnePTRRecordResponseType DeleteOnePTRRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreatePXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreatePXRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreatePXRecordRequest")]
        public CreatePXRecordRequestType CreatePXRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreatePXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreatePXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreatePXRecordResponse")]
        public CreatePXRecordResponseType CreatePXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOnePXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOnePXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOnePXRecordResponse")]
        public GetOnePXRecordResponseType GetOnePXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPXRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetPXRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetPXRecordsRequest")]
        public GetPXRecordsRequestType GetPXRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPXRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetPXRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetPXRecordsResponse")]
        public GetPXRecordsResponseType GetPXRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdatePXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdatePXRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdatePXRecordRequest")]
        public UpdatePXRecordRequestType UpdatePXRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdatePXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdatePXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdatePXRecordResponse")]
        public UpdatePXRecordResponseType UpdatePXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeletePXRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeletePXRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeletePXRecordsRequest")]
        public DeletePXRecordsRequestType DeletePXRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeletePXRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeletePXRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeletePXRecordsResponse")]
        public DeletePXRecordsResponseType DeletePXRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOnePXRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOnePXRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOnePXRecordRequest")]
        public DeleteOnePXRecordRequestType DeleteOnePXRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOnePXRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOnePXRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOnePXRecordResponse")]
        public DeleteOnePXRecordResponseType DeleteOnePXRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateRPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateRPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateRPRecordRequest")]
        public CreateRPRecordRequestType CreateRPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateRPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateRPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateRPRecordResponse")]
        public CreateRPRecordResponseType CreateRPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneRPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneRPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneRPRecordRequest")]
        public GetOneRPRecordRequestType GetOneRPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneRPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneRPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneRPRecordResponse")]
        public GetOneRPRecordResponseType GetOneRPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRPRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRPRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRPRecordsRequest")]
        public GetRPRecordsRequestType GetRPRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRPRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRPRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRPRecordsResponse")]
        public GetRPRecordsResponseType GetRPRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateRPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateRPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateRPRecordRequest")]
        public UpdateRPRecordRequestType UpdateRPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateRPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateRPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateRPRecordResponse")]
        public UpdateRPRecordResponseType UpdateRPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteRPRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteRPRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteRPRecordsRequest")]
        public DeleteRPRecordsRequestType DeleteRPRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteRPRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteRPRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteRPRecordsResponse")]
        public DeleteRPRecordsResponseType DeleteRPRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneRPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneRPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneRPRecordRequest")]
        public DeleteOneRPRecordRequestType DeleteOneRPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneRPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneRPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneRPRecordResponse")]
        public DeleteOneRPRecordResponseType DeleteOneRPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateSPFRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateSPFRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateSPFRecordRequest")]
        public CreateSPFRecordRequestType CreateSPFRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateSPFRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateSPFRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateSPFRecordResponse")]
        public CreateSPFRecordResponseType CreateSPFRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneSPFRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneSPFRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneSPFRecordRequest")]
        public GetOneSPFRecordRequestType GetOneSPFRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneSPFRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneSPFRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneSPFRecordResponse")]
        public GetOneSPFRecordResponseType GetOneSPFRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSPFRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetSPFRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetSPFRecordsRequest")]
        public GetSPFRecordsRequestType GetSPFRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSPFRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetSPFRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetSPFRecordsResponse")]
        public GetSPFRecordsResponseType GetSPFRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateSPFRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateSPFRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateSPFRecordRequest")]
        public UpdateSPFRecordRequestType UpdateSPFRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateSPFRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateSPFRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateSPFRecordResponse")]
        public UpdateSPFRecordResponseType UpdateSPFRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteSPFRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteSPFRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteSPFRecordsRequest")]
        public DeleteSPFRecordsRequestType DeleteSPFRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteSPFRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteSPFRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteSPFRecordsResponse")]
        public DeleteSPFRecordsResponseType DeleteSPFRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneSPFRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneSPFRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneSPFRecordRequest")]
        public DeleteOneSPFRecordRequestType DeleteOneSPFRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneSPFRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneSPFRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneSPFRecordResponse")]
        public DeleteOneSPFRecordResponseType DeleteOneSPFRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateSRVRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateSRVRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateSRVRecordRequest")]
        public CreateSRVRecordRequestType CreateSRVRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateSRVRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateSRVRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateSRVRecordResponse")]
        public CreateSRVRecordResponseType CreateSRVRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneSRVRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneSRVRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneSRVRecordRequest")]
        public GetOneSRVRecordRequestType GetOneSRVRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneSRVRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneSRVRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneSRVRecordResponse")]
        public GetOneSRVRecordResponseType GetOneSRVRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSRVRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetSRVRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetSRVRecordsRequest")]
        public GetSRVRecordsRequestType GetSRVRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSRVRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetSRVRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetSRVRecordsResponse")]
        public GetSRVRecordsResponseType GetSRVRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateSRVRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateSRVRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateSRVRecordRequest")]
        public UpdateSRVRecordRequestType UpdateSRVRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateSRVRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateSRVRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateSRVRecordResponse")]
        public UpdateSRVRecordResponseType UpdateSRVRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteSRVRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteSRVRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteSRVRecordsRequest")]
        public DeleteSRVRecordsRequestType DeleteSRVRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteSRVRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteSRVRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteSRVRecordsResponse")]
        public DeleteSRVRecordsResponseType DeleteSRVRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneSRVRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneSRVRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneSRVRecordRequest")]
        public DeleteOneSRVRecordRequestType DeleteOneSRVRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneSRVRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneSRVRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneSRVRecordResponse")]
        public DeleteOneSRVRecordResponseType DeleteOneSRVRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateSSHFPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateSSHFPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateSSHFPRecordRequest")]
        public CreateSSHFPRecordRequestType CreateSSHFPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateSSHFPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateSSHFPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateSSHFPRecordResponse")]
        public CreateSSHFPRecordResponseType CreateSSHFPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneSSHFPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneSSHFPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneSSHFPRecordRequest")]
        public GetOneSSHFPRecordRequestType GetOneSSHFPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneSSHFPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneSSHFPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneSSHFPRecordResponse")]
        public GetOneSSHFPRecordResponseType GetOneSSHFPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSSHFPRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetSSHFPRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetSSHFPRecordsRequest")]
        public GetSSHFPRecordsRequestType GetSSHFPRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSSHFPRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetSSHFPRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetSSHFPRecordsResponse")]
        public GetSSHFPRecordsResponseType GetSSHFPRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateSSHFPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateSSHFPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateSSHFPRecordRequest")]
        public UpdateSSHFPRecordRequestType UpdateSSHFPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateSSHFPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateSSHFPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateSSHFPRecordResponse")]
        public UpdateSSHFPRecordResponseType UpdateSSHFPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteSSHFPRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteSSHFPRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteSSHFPRecordsRequest")]
        public DeleteSSHFPRecordsRequestType DeleteSSHFPRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteSSHFPRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteSSHFPRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteSSHFPRecordsResponse")]
        public DeleteSSHFPRecordsResponseType DeleteSSHFPRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneSSHFPRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneSSHFPRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneSSHFPRecordRequest")]
        public DeleteOneSSHFPRecordRequestType DeleteOneSSHFPRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneSSHFPRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneSSHFPRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneSSHFPRecordResponse")]
        public DeleteOneSSHFPRecordResponseType DeleteOneSSHFPRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateTLSARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateTLSARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateTLSARecordRequest")]
        public CreateTLSARecordRequestType CreateTLSARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateTLSARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateTLSARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateTLSARecordResponse")]
        public CreateTLSARecordResponseType CreateTLSARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneTLSARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneTLSARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneTLSARecordRequest")]
        public GetOneTLSARecordRequestType GetOneTLSARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneTLSARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneTLSARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneTLSARecordResponse")]
        public GetOneTLSARecordResponseType GetOneTLSARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTLSARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetTLSARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetTLSARecordsRequest")]
        public GetTLSARecordsRequestType GetTLSARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTLSARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetTLSARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetTLSARecordsResponse")]
        public GetTLSARecordsResponseType GetTLSARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateTLSARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateTLSARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateTLSARecordRequest")]
        public UpdateTLSARecordRequestType UpdateTLSARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateTLSARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateTLSARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateTLSARecordResponse")]
        public UpdateTLSARecordResponseType UpdateTLSARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteTLSARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteTLSARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteTLSARecordsRequest")]
        public DeleteTLSARecordsRequestType DeleteTLSARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteTLSARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteTLSARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteTLSARecordsResponse")]
        public DeleteTLSARecordsResponseType DeleteTLSARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneTLSARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneTLSARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneTLSARecordRequest")]
        public DeleteOneTLSARecordRequestType DeleteOneTLSARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneTLSARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneTLSARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneTLSARecordResponse")]
        public DeleteOneTLSARecordResponseType DeleteOneTLSARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateTXTRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateTXTRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateTXTRecordRequest")]
        public CreateTXTRecordRequestType CreateTXTRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateTXTRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateTXTRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateTXTRecordResponse")]
        public CreateTXTRecordResponseType CreateTXTRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneTXTRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneTXTRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneTXTRecordRequest")]
        public GetOneTXTRecordRequestType GetOneTXTRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneTXTRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneTXTRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneTXTRecordResponse")]
        public GetOneTXTRecordResponseType GetOneTXTRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTXTRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetTXTRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetTXTRecordsRequest")]
        public GetTXTRecordsRequestType GetTXTRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTXTRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetTXTRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetTXTRecordsResponse")]
        public GetTXTRecordsResponseType GetTXTRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateTXTRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateTXTRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateTXTRecordRequest")]
        public UpdateTXTRecordRequestType UpdateTXTRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateTXTRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateTXTRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateTXTRecordResponse")]
        public UpdateTXTRecordResponseType UpdateTXTRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteTXTRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteTXTRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteTXTRecordsRequest")]
        public DeleteTXTRecordsRequestType DeleteTXTRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteTXTRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteTXTRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteTXTRecordsResponse")]
        public DeleteTXTRecordsResponseType DeleteTXTRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneTXTRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneTXTRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneTXTRecordRequest")]
        public DeleteOneTXTRecordRequestType DeleteOneTXTRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneTXTRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneTXTRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneTXTRecordResponse")]
        public DeleteOneTXTRecordResponseType DeleteOneTXTRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneSOARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneSOARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneSOARecordRequest")]
        public GetOneSOARecordRequestType GetOneSOARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneSOARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneSOARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneSOARecordResponse")]
        public GetOneSOARecordResponseType GetOneSOARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSOARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetSOARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetSOARecordsRequest")]
        public GetSOARecordsRequestType GetSOARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSOARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetSOARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetSOARecordsResponse")]
        public GetSOARecordsResponseType GetSOARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateSOARecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateSOARecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateSOARecordRequest")]
        public UpdateSOARecordRequestType UpdateSOARecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateSOARecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateSOARecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateSOARecordResponse")]
        public UpdateSOARecordResponseType UpdateSOARecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateNSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateNSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateNSRecordRequest")]
        public CreateNSRecordRequestType CreateNSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateNSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateNSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateNSRecordResponse")]
        public CreateNSRecordResponseType CreateNSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneNSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneNSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneNSRecordRequest")]
        public GetOneNSRecordRequestType GetOneNSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneNSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneNSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneNSRecordResponse")]
        public GetOneNSRecordResponseType GetOneNSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNSRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetNSRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetNSRecordsRequest")]
        public GetNSRecordsRequestType GetNSRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNSRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetNSRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetNSRecordsResponse")]
        public GetNSRecordsResponseType GetNSRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateNSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateNSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateNSRecordRequest")]
        public UpdateNSRecordRequestType UpdateNSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateNSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateNSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateNSRecordResponse")]
        public UpdateNSRecordResponseType UpdateNSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteNSRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteNSRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteNSRecordsRequest")]
        public DeleteNSRecordsRequestType DeleteNSRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteNSRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteNSRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteNSRecordsResponse")]
        public DeleteNSRecordsResponseType DeleteNSRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneNSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneNSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneNSRecordRequest")]
        public DeleteOneNSRecordRequestType DeleteOneNSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneNSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneNSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneNSRecordResponse")]
        public DeleteOneNSRecordResponseType DeleteOneNSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceARecordsRequest")]
        public ReplaceARecordsRequestType ReplaceARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceARecordsResponse")]
        public ReplaceARecordsResponseType ReplaceARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceAAAARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceAAAARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceAAAARecordsRequest")]
        public ReplaceAAAARecordsRequestType ReplaceAAAARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceAAAARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceAAAARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceAAAARecordsResponse")]
        public ReplaceAAAARecordsResponseType ReplaceAAAARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceALIASRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceALIASRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceALIASRecordsRequest")]
        public ReplaceALIASRecordsRequestType ReplaceALIASRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceALIASRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceALIASRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceALIASRecordsResponse")]
        public ReplaceALIASRecordsResponseType ReplaceALIASRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCAARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCAARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCAARecordsRequest")]
        public ReplaceCAARecordsRequestType ReplaceCAARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCAARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCAARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCAARecordsResponse")]
        public ReplaceCAARecordsResponseType ReplaceCAARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCDNSKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCDNSKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCDNSKEYRecordsRequest")]
        public ReplaceCDNSKEYRecordsRequestType ReplaceCDNSKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCDNSKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCDNSKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCDNSKEYRecordsResponse")]
        public ReplaceCDNSKEYRecordsResponseType ReplaceCDNSKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCDSRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCDSRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCDSRecordsRequest")]
        public ReplaceCDSRecordsRequestType ReplaceCDSRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCDSRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCDSRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCDSRecordsResponse")]
        public ReplaceCDSRecordsResponseType ReplaceCDSRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCERTRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCERTRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCERTRecordsRequest")]
        public ReplaceCERTRecordsRequestType ReplaceCERTRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCERTRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCERTRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCERTRecordsResponse")]
        public ReplaceCERTRecordsResponseType ReplaceCERTRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCNAMERecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCNAMERecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCNAMERecordsRequest")]
        public ReplaceCNAMERecordsRequestType ReplaceCNAMERecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCNAMERecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCNAMERecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCNAMERecordsResponse")]
        public ReplaceCNAMERecordsResponseType ReplaceCNAMERecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCSYNCRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCSYNCRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCSYNCRecordsRequest")]
        public ReplaceCSYNCRecordsRequestType ReplaceCSYNCRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceCSYNCRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceCSYNCRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceCSYNCRecordsResponse")]
        public ReplaceCSYNCRecordsResponseType ReplaceCSYNCRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceDHCIDRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceDHCIDRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceDHCIDRecordsRequest")]
        public ReplaceDHCIDRecordsRequestType ReplaceDHCIDRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceDHCIDRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceDHCIDRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceDHCIDRecordsResponse")]
        public ReplaceDHCIDRecordsResponseType ReplaceDHCIDRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceDNAMERecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceDNAMERecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceDNAMERecordsRequest")]
        public ReplaceDNAMERecordsRequestType ReplaceDNAMERecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceDNAMERecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceDNAMERecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceDNAMERecordsResponse")]
        public ReplaceDNAMERecordsResponseType ReplaceDNAMERecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceDNSKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceDNSKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceDNSKEYRecordsRequest")]
        public ReplaceDNSKEYRecordsRequestType ReplaceDNSKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceDNSKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceDNSKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceDNSKEYRecordsResponse")]
        public ReplaceDNSKEYRecordsResponseType ReplaceDNSKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceDSRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceDSRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceDSRecordsRequest")]
        public ReplaceDSRecordsRequestType ReplaceDSRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceDSRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceDSRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceDSRecordsResponse")]
        public ReplaceDSRecordsResponseType ReplaceDSRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceIPSECKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceIPSECKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceIPSECKEYRecordsRequest")]
        public ReplaceIPSECKEYRecordsRequestType ReplaceIPSECKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceIPSECKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceIPSECKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceIPSECKEYRecordsResponse")]
        public ReplaceIPSECKEYRecordsResponseType ReplaceIPSECKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceKEYRecordsRequest")]
        public ReplaceKEYRecordsRequestType ReplaceKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceKEYRecordsResponse")]
        public ReplaceKEYRecordsResponseType ReplaceKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceKXRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceKXRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceKXRecordsRequest")]
        public ReplaceKXRecordsRequestType ReplaceKXRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceKXRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceKXRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceKXRecordsResponse")]
        public ReplaceKXRecordsResponseType ReplaceKXRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceLOCRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceLOCRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceLOCRecordsRequest")]
        public ReplaceLOCRecordsRequestType ReplaceLOCRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceLOCRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceLOCRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceLOCRecordsResponse")]
        public ReplaceLOCRecordsResponseType ReplaceLOCRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceMXRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceMXRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceMXRecordsRequest")]
        public ReplaceMXRecordsRequestType ReplaceMXRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceMXRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceMXRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceMXRecordsResponse")]
        public ReplaceMXRecordsResponseType ReplaceMXRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceNAPTRRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceNAPTRRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceNAPTRRecordsRequest")]
        public ReplaceNAPTRRecordsRequestType ReplaceNAPTRRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceNAPTRRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceNAPTRRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceNAPTRRecordsResponse")]
        public ReplaceNAPTRRecordsResponseType ReplaceNAPTRRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceNSAPRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceNSAPRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceNSAPRecordsRequest")]
        public ReplaceNSAPRecordsRequestType ReplaceNSAPRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceNSAPRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceNSAPRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceNSAPRecordsResponse")]
        public ReplaceNSAPRecordsResponseType ReplaceNSAPRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplacePOLICYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplacePOLICYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplacePOLICYRecordsRequest")]
        public ReplacePOLICYRecordsRequestType ReplacePOLICYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplacePOLICYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplacePOLICYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplacePOLICYRecordsResponse")]
        public ReplacePOLICYRecordsResponseType ReplacePOLICYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplacePTRRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplacePTRRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplacePTRRecordsRequest")]
        public ReplacePTRRecordsRequestType ReplacePTRRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplacePTRRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplacePTRRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplacePTRRecordsResponse")]
        public ReplacePTRRecordsResponseType ReplacePTRRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplacePXRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplacePXRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplacePXRecordsRequest")]
        public ReplacePXRecordsRequestType ReplacePXRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplacePXRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplacePXRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplacePXRecordsResponse")]
        public ReplacePXRecordsResponseType ReplacePXRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceRPRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceRPRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceRPRecordsRequest")]
        public ReplaceRPRecordsRequestType ReplaceRPRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceRPRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceRPRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceRPRecordsResponse")]
        public ReplaceRPRecordsResponseType ReplaceRPRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceSPFRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceSPFRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceSPFRecordsRequest")]
        public ReplaceSPFRecordsRequestType ReplaceSPFRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceSPFRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceSPFRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceSPFRecordsResponse")]
        public ReplaceSPFRecordsResponseType ReplaceSPFRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceSRVRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceSRVRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceSRVRecordsRequest")]
        public ReplaceSRVRecordsRequestType ReplaceSRVRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceSRVRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceSRVRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceSRVRecordsResponse")]
        public ReplaceSRVRecordsResponseType ReplaceSRVRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceSSHFPRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceSSHFPRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceSSHFPRecordsRequest")]
        public ReplaceSSHFPRecordsRequestType ReplaceSSHFPRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceSSHFPRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceSSHFPRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceSSHFPRecordsResponse")]
        public ReplaceSSHFPRecordsResponseType ReplaceSSHFPRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceTLSARecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceTLSARecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceTLSARecordsRequest")]
        public ReplaceTLSARecordsRequestType ReplaceTLSARecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceTLSARecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceTLSARecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceTLSARecordsResponse")]
        public ReplaceTLSARecordsResponseType ReplaceTLSARecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceTXTRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceTXTRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceTXTRecordsRequest")]
        public ReplaceTXTRecordsRequestType ReplaceTXTRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceTXTRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceTXTRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceTXTRecordsResponse")]
        public ReplaceTXTRecordsResponseType ReplaceTXTRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceNSRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceNSRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceNSRecordsRequest")]
        public ReplaceNSRecordsRequestType ReplaceNSRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReplaceNSRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ReplaceNSRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ReplaceNSRecordsResponse")]
        public ReplaceNSRecordsResponseType ReplaceNSRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetANYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetANYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetANYRecordsRequest")]
        public GetANYRecordsRequestType GetANYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetANYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetANYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetANYRecordsResponse")]
        public GetANYRecordsResponseType GetANYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAllRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetAllRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetAllRecordsRequest")]
        public GetAllRecordsRequestType GetAllRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAllRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetAllRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetAllRecordsResponse")]
        public GetAllRecordsResponseType GetAllRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAllAliasQNamesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetAllAliasQNamesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetAllAliasQNamesRequest")]
        public GetAllAliasQNamesRequestType GetAllAliasQNamesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAllAliasQNamesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetAllAliasQNamesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetAllAliasQNamesResponse")]
        public GetAllAliasQNamesResponseType GetAllAliasQNamesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneUserRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneUserRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneUserRequest")]
        public GetOneUserRequestType GetOneUserRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneUserResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneUserResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneUserResponse")]
        public GetOneUserResponseType GetOneUserResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneUserRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneUserRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneUserRequest")]
        public DeleteOneUserRequestType DeleteOneUserRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneUserResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneUserResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneUserResponse")]
        public DeleteOneUserResponseType DeleteOneUserResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateUserRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateUserRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateUserRequest")]
        public CreateUserRequestType CreateUserRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateUserResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateUserResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateUserResponse")]
        public CreateUserResponseType CreateUserResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateUserRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateUserRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateUserRequest")]
        public UpdateUserRequestType UpdateUserRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateUserResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateUserResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateUserResponse")]
        public UpdateUserResponseType UpdateUserResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetUsersRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetUsersRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetUsersRequest")]
        public GetUsersRequestType GetUsersRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetUsersResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetUsersResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetUsersResponse")]
        public GetUsersResponseType GetUsersResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetUpdateUsersRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetUpdateUsersRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetUpdateUsersRequest")]
        public GetUpdateUsersRequestType GetUpdateUsersRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetUpdateUsersResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetUpdateUsersResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetUpdateUsersResponse")]
        public GetUpdateUsersResponseType GetUpdateUsersResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateUpdateUserRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateUpdateUserRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateUpdateUserRequest")]
        public UpdateUpdateUserRequestType UpdateUpdateUserRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateUpdateUserResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateUpdateUserResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateUpdateUserResponse")]
        public UpdateUpdateUserResponseType UpdateUpdateUserResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneUpdateUserRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneUpdateUserRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneUpdateUserRequest")]
        public DeleteOneUpdateUserRequestType DeleteOneUpdateUserRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneUpdateUserResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneUpdateUserResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneUpdateUserResponse")]
        public DeleteOneUpdateUserResponseType DeleteOneUpdateUserResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateUserPasswordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateUserPasswordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateUserPasswordRequest")]
        public UpdateUserPasswordRequestType UpdateUserPasswordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateUserPasswordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateUserPasswordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateUserPasswordResponse")]
        public UpdateUserPasswordResponseType UpdateUserPasswordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="BlockUserRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class BlockUserRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("BlockUserRequest")]
        public BlockUserRequestType BlockUserRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="BlockUserResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class BlockUserResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("BlockUserResponse")]
        public BlockUserResponseType BlockUserResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UnblockUserRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UnblockUserRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UnblockUserRequest")]
        public UnblockUserRequestType UnblockUserRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UnblockUserResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UnblockUserResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UnblockUserResponse")]
        public UnblockUserResponseType UnblockUserResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateContactRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateContactRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateContactRequest")]
        public CreateContactRequestType CreateContactRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateContactResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateContactResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateContactResponse")]
        public CreateContactResponseType CreateContactResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneContactRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneContactRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneContactRequest")]
        public GetOneContactRequestType GetOneContactRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneContactResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneContactResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneContactResponse")]
        public GetOneContactResponseType GetOneContactResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetContactsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetContactsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetContactsRequest")]
        public GetContactsRequestType GetContactsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetContactsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetContactsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetContactsResponse")]
        public GetContactsResponseType GetContactsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneContactRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneContactRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneContactRequest")]
        public DeleteOneContactRequestType DeleteOneContactRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneContactResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneContactResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneContactResponse")]
        public DeleteOneContactResponseType DeleteOneContactResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateContactRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateContactRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateContactRequest")]
        public UpdateContactRequestType UpdateContactRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateContactResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateContactResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateContactResponse")]
        public UpdateContactResponseType UpdateContactResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCustomerRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCustomerRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCustomerRequest")]
        public CreateCustomerRequestType CreateCustomerRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCustomerResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCustomerResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCustomerResponse")]
        public CreateCustomerResponseType CreateCustomerResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCustomerRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCustomerRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCustomerRequest")]
        public UpdateCustomerRequestType UpdateCustomerRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCustomerResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCustomerResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCustomerResponse")]
        public UpdateCustomerResponseType UpdateCustomerResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCustomerRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCustomerRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCustomerRequest")]
        public GetOneCustomerRequestType GetOneCustomerRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCustomerResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCustomerResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCustomerResponse")]
        public GetOneCustomerResponseType GetOneCustomerResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCustomersRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCustomersRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCustomersRequest")]
        public GetCustomersRequestType GetCustomersRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCustomersResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCustomersResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCustomersResponse")]
        public GetCustomersResponseType GetCustomersResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCustomerRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCustomerRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCustomerRequest")]
        public DeleteOneCustomerRequestType DeleteOneCustomerRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCustomerResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCustomerResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCustomerResponse")]
        public DeleteOneCustomerResponseType DeleteOneCustomerResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCustomerPrefsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCustomerPrefsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCustomerPrefsRequest")]
        public GetCustomerPrefsRequestType GetCustomerPrefsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCustomerPrefsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCustomerPrefsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCustomerPrefsResponse")]
        public GetCustomerPrefsResponseType GetCustomerPrefsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCustomerPrefsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetCustomerPrefsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetCustomerPrefsRequest")]
        public SetCustomerPrefsRequestType SetCustomerPrefsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCustomerPrefsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetCustomerPrefsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetCustomerPrefsResponse")]
        public SetCustomerPrefsResponseType SetCustomerPrefsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCustomerIPACLRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCustomerIPACLRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCustomerIPACLRequest")]
        public GetCustomerIPACLRequestType GetCustomerIPACLRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCustomerIPACLResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCustomerIPACLResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCustomerIPACLResponse")]
        public GetCustomerIPACLResponseType GetCustomerIPACLResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCustomerIPACLRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetCustomerIPACLRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetCustomerIPACLRequest")]
        public SetCustomerIPACLRequestType SetCustomerIPACLRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCustomerIPACLResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SetCustomerIPACLResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SetCustomerIPACLResponse")]
        public SetCustomerIPACLResponseType SetCustomerIPACLResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCustomerOracleMetadataRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCustomerOracleMetadataRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCustomerOracleMetadataRequest")]
        public CreateCustomerOracleMetadataRequestType CreateCustomerOracleMetadataRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCustomerOracleMetadataResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCustomerOracleMetadataResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCustomerOracleMetadataResponse")]
        public CreateCustomerOracleMetadataResponseType CreateCustomerOracleMetadataResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCustomerOracleMetadataRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCustomerOracleMetadataRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCustomerOracleMetadataRequest")]
        public UpdateCustomerOracleMetadataRequestType UpdateCustomerOracleMetadataRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCustomerOracleMetadataResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCustomerOracleMetadataResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCustomerOracleMetadataResponse")]
        public UpdateCustomerOracleMetadataResponseType UpdateCustomerOracleMetadataResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCustomerOracleMetadataRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCustomerOracleMetadataRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCustomerOracleMetadataRequest")]
        public GetCustomerOracleMetadataRequestType GetCustomerOracleMetadataRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCustomerOracleMetadataResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCustomerOracleMetadataResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCustomerOracleMetadataResponse")]
        public GetCustomerOracleMetadataResponseType GetCustomerOracleMetadataResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCustomerOracleMetadataRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCustomerOracleMetadataRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCustomerOracleMetadataRequest")]
        public DeleteCustomerOracleMetadataRequestType DeleteCustomerOracleMetadataRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCustomerOracleMetadataResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCustomerOracleMetadataResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCustomerOracleMetadataResponse")]
        public DeleteCustomerOracleMetadataResponseType DeleteCustomerOracleMetadataResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateZoneOracleMetadataRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateZoneOracleMetadataRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateZoneOracleMetadataRequest")]
        public CreateZoneOracleMetadataRequestType CreateZoneOracleMetadataRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateZoneOracleMetadataResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateZoneOracleMetadataResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateZoneOracleMetadataResponse")]
        public CreateZoneOracleMetadataResponseType CreateZoneOracleMetadataResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateZoneOracleMetadataRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateZoneOracleMetadataRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateZoneOracleMetadataRequest")]
        public UpdateZoneOracleMetadataRequestType UpdateZoneOracleMetadataRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateZoneOracleMetadataResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateZoneOracleMetadataResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateZoneOracleMetadataResponse")]
        public UpdateZoneOracleMetadataResponseType UpdateZoneOracleMetadataResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZoneOracleMetadataRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZoneOracleMetadataRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZoneOracleMetadataRequest")]
        public GetZoneOracleMetadataRequestType GetZoneOracleMetadataRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZoneOracleMetadataResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetZoneOracleMetadataResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetZoneOracleMetadataResponse")]
        public GetZoneOracleMetadataResponseType GetZoneOracleMetadataResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteZoneOracleMetadataRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteZoneOracleMetadataRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteZoneOracleMetadataRequest")]
        public DeleteZoneOracleMetadataRequestType DeleteZoneOracleMetadataRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteZoneOracleMetadataResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteZoneOracleMetadataResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteZoneOracleMetadataResponse")]
        public DeleteZoneOracleMetadataResponseType DeleteZoneOracleMetadataResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDDNSRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDDNSRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDDNSRequest")]
        public CreateDDNSRequestType CreateDDNSRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDDNSResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDDNSResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDDNSResponse")]
        public CreateDDNSResponseType CreateDDNSResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDDNSRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDDNSRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDDNSRequest")]
        public GetOneDDNSRequestType GetOneDDNSRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDDNSResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDDNSResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDDNSResponse")]
        public GetOneDDNSResponseType GetOneDDNSResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDDNSsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDDNSsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDDNSsRequest")]
        public GetDDNSsRequestType GetDDNSsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDDNSsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDDNSsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDDNSsResponse")]
        public GetDDNSsResponseType GetDDNSsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDDNSRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDDNSRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDDNSRequest")]
        public UpdateDDNSRequestType UpdateDDNSRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDDNSResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDDNSResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDDNSResponse")]
        public UpdateDDNSResponseType UpdateDDNSResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDDNSRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDDNSRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDDNSRequest")]
        public DeleteOneDDNSRequestType DeleteOneDDNSRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDDNSResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDDNSResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDDNSResponse")]
        public DeleteOneDDNSResponseType DeleteOneDDNSResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateDDNSRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateDDNSRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateDDNSRequest")]
        public ActivateDDNSRequestType ActivateDDNSRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateDDNSResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateDDNSResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateDDNSResponse")]
        public ActivateDDNSResponseType ActivateDDNSResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateDDNSRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateDDNSRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateDDNSRequest")]
        public DeactivateDDNSRequestType DeactivateDDNSRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateDDNSResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateDDNSResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateDDNSResponse")]
        public DeactivateDDNSResponseType DeactivateDDNSResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ResetDDNSRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ResetDDNSRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ResetDDNSRequest")]
        public ResetDDNSRequestType ResetDDNSRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ResetDDNSResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ResetDDNSResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ResetDDNSResponse")]
        public ResetDDNSResponseType ResetDDNSResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetUpdateUserPasswordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetUpdateUserPasswordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetUpdateUserPasswordRequest")]
        public GetUpdateUserPasswordRequestType GetUpdateUserPasswordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetUpdateUserPasswordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetUpdateUserPasswordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetUpdateUserPasswordResponse")]
        public GetUpdateUserPasswordResponseType GetUpdateUserPasswordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDDNSHostRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDDNSHostRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDDNSHostRequest")]
        public CreateDDNSHostRequestType CreateDDNSHostRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDDNSHostResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDDNSHostResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDDNSHostResponse")]
        public CreateDDNSHostResponseType CreateDDNSHostResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateUpdateUserRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateUpdateUserRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateUpdateUserRequest")]
        public CreateUpdateUserRequestType CreateUpdateUserRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateUpdateUserResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateUpdateUserResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateUpdateUserResponse")]
        public CreateUpdateUserResponseType CreateUpdateUserResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddDDNSRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddDDNSRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddDDNSRequest")]
        public AddDDNSRequestType AddDDNSRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddDDNSResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddDDNSResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddDDNSResponse")]
        public AddDDNSResponseType AddDDNSResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateFailoverRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateFailoverRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateFailoverRequest")]
        public CreateFailoverRequestType CreateFailoverRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateFailoverResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateFailoverResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateFailoverResponse")]
        public CreateFailoverResponseType CreateFailoverResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneFailoverRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneFailoverRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneFailoverRequest")]
        public GetOneFailoverRequestType GetOneFailoverRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneFailoverResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneFailoverResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneFailoverResponse")]
        public GetOneFailoverResponseType GetOneFailoverResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetFailoversRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetFailoversRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetFailoversRequest")]
        public GetFailoversRequestType GetFailoversRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetFailoversResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetFailoversResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetFailoversResponse")]
        public GetFailoversResponseType GetFailoversResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateFailoverRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateFailoverRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateFailoverRequest")]
        public UpdateFailoverRequestType UpdateFailoverRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateFailoverResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateFailoverResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateFailoverResponse")]
        public UpdateFailoverResponseType UpdateFailoverResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneFailoverRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneFailoverRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneFailoverRequest")]
        public DeleteOneFailoverRequestType DeleteOneFailoverRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneFailoverResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneFailoverResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneFailoverResponse")]
        public DeleteOneFailoverResponseType DeleteOneFailoverResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateFailoverRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateFailoverRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateFailoverRequest")]
        public ActivateFailoverRequestType ActivateFailoverRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateFailoverResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateFailoverResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateFailoverResponse")]
        public ActivateFailoverResponseType ActivateFailoverResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateFailoverRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateFailoverRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateFailoverRequest")]
        public DeactivateFailoverRequestType DeactivateFailoverRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateFailoverResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateFailoverResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateFailoverResponse")]
        public DeactivateFailoverResponseType DeactivateFailoverResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverFailoverRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverFailoverRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverFailoverRequest")]
        public RecoverFailoverRequestType RecoverFailoverRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverFailoverResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverFailoverResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverFailoverResponse")]
        public RecoverFailoverResponseType RecoverFailoverResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateLoadBalanceRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateLoadBalanceRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateLoadBalanceRequest")]
        public CreateLoadBalanceRequestType CreateLoadBalanceRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateLoadBalanceResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateLoadBalanceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateLoadBalanceResponse")]
        public CreateLoadBalanceResponseType CreateLoadBalanceResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneLoadBalanceRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneLoadBalanceRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneLoadBalanceRequest")]
        public GetOneLoadBalanceRequestType GetOneLoadBalanceRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneLoadBalanceResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneLoadBalanceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneLoadBalanceResponse")]
        public GetOneLoadBalanceResponseType GetOneLoadBalanceResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLoadBalancesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetLoadBalancesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetLoadBalancesRequest")]
        public GetLoadBalancesRequestType GetLoadBalancesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLoadBalancesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetLoadBalancesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetLoadBalancesResponse")]
        public GetLoadBalancesResponseType GetLoadBalancesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateLoadBalanceRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateLoadBalanceRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateLoadBalanceRequest")]
        public UpdateLoadBalanceRequestType UpdateLoadBalanceRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateLoadBalanceResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateLoadBalanceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateLoadBalanceResponse")]
        public UpdateLoadBalanceResponseType UpdateLoadBalanceResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneLoadBalanceRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneLoadBalanceRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneLoadBalanceRequest")]
        public DeleteOneLoadBalanceRequestType DeleteOneLoadBalanceRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneLoadBalanceResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneLoadBalanceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneLoadBalanceResponse")]
        public DeleteOneLoadBalanceResponseType DeleteOneLoadBalanceResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateLoadBalanceRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateLoadBalanceRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateLoadBalanceRequest")]
        public ActivateLoadBalanceRequestType ActivateLoadBalanceRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateLoadBalanceResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateLoadBalanceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateLoadBalanceResponse")]
        public ActivateLoadBalanceResponseType ActivateLoadBalanceResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateLoadBalanceRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateLoadBalanceRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateLoadBalanceRequest")]
        public DeactivateLoadBalanceRequestType DeactivateLoadBalanceRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateLoadBalanceResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateLoadBalanceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateLoadBalanceResponse")]
        public DeactivateLoadBalanceResponseType DeactivateLoadBalanceResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverLoadBalanceRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverLoadBalanceRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverLoadBalanceRequest")]
        public RecoverLoadBalanceRequestType RecoverLoadBalanceRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverLoadBalanceResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverLoadBalanceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverLoadBalanceResponse")]
        public RecoverLoadBalanceResponseType RecoverLoadBalanceResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverLoadBalanceIPRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverLoadBalanceIPRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverLoadBalanceIPRequest")]
        public RecoverLoadBalanceIPRequestType RecoverLoadBalanceIPRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverLoadBalanceIPResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverLoadBalanceIPResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverLoadBalanceIPResponse")]
        public RecoverLoadBalanceIPResponseType RecoverLoadBalanceIPResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateLoadBalancePoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateLoadBalancePoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateLoadBalancePoolEntryRequest")]
        public CreateLoadBalancePoolEntryRequestType CreateLoadBalancePoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateLoadBalancePoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateLoadBalancePoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateLoadBalancePoolEntryResponse")]
        public CreateLoadBalancePoolEntryResponseType CreateLoadBalancePoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateLoadBalancePoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateLoadBalancePoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateLoadBalancePoolEntryRequest")]
        public UpdateLoadBalancePoolEntryRequestType UpdateLoadBalancePoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateLoadBalancePoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateLoadBalancePoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateLoadBalancePoolEntryResponse")]
        public UpdateLoadBalancePoolEntryResponseType UpdateLoadBalancePoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneLoadBalancePoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneLoadBalancePoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneLoadBalancePoolEntryRequest")]
        public GetOneLoadBalancePoolEntryRequestType GetOneLoadBalancePoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneLoadBalancePoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneLoadBalancePoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneLoadBalancePoolEntryResponse")]
        public GetOneLoadBalancePoolEntryResponseType GetOneLoadBalancePoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLoadBalancePoolEntriesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetLoadBalancePoolEntriesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetLoadBalancePoolEntriesRequest")]
        public GetLoadBalancePoolEntriesRequestType GetLoadBalancePoolEntriesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLoadBalancePoolEntriesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetLoadBalancePoolEntriesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetLoadBalancePoolEntriesResponse")]
        public GetLoadBalancePoolEntriesResponseType GetLoadBalancePoolEntriesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneLoadBalancePoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneLoadBalancePoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneLoadBalancePoolEntryRequest")]
        public DeleteOneLoadBalancePoolEntryRequestType DeleteOneLoadBalancePoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneLoadBalancePoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneLoadBalancePoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneLoadBalancePoolEntryResponse")]
        public DeleteOneLoadBalancePoolEntryResponseType DeleteOneLoadBalancePoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGSLBRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGSLBRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGSLBRequest")]
        public CreateGSLBRequestType CreateGSLBRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGSLBResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGSLBResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGSLBResponse")]
        public CreateGSLBResponseType CreateGSLBResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneGSLBRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneGSLBRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneGSLBRequest")]
        public GetOneGSLBRequestType GetOneGSLBRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneGSLBResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneGSLBResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneGSLBResponse")]
        public GetOneGSLBResponseType GetOneGSLBResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGSLBsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGSLBsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGSLBsRequest")]
        public GetGSLBsRequestType GetGSLBsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGSLBsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGSLBsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGSLBsResponse")]
        public GetGSLBsResponseType GetGSLBsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateGSLBRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateGSLBRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateGSLBRequest")]
        public UpdateGSLBRequestType UpdateGSLBRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateGSLBResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateGSLBResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateGSLBResponse")]
        public UpdateGSLBResponseType UpdateGSLBResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGSLBRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGSLBRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGSLBRequest")]
        public DeleteOneGSLBRequestType DeleteOneGSLBRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGSLBResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGSLBResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGSLBResponse")]
        public DeleteOneGSLBResponseType DeleteOneGSLBResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateGSLBRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateGSLBRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateGSLBRequest")]
        public ActivateGSLBRequestType ActivateGSLBRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateGSLBResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateGSLBResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateGSLBResponse")]
        public ActivateGSLBResponseType ActivateGSLBResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateGSLBRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateGSLBRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateGSLBRequest")]
        public DeactivateGSLBRequestType DeactivateGSLBRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateGSLBResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateGSLBResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateGSLBResponse")]
        public DeactivateGSLBResponseType DeactivateGSLBResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverGSLBRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverGSLBRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverGSLBRequest")]
        public RecoverGSLBRequestType RecoverGSLBRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverGSLBResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverGSLBResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverGSLBResponse")]
        public RecoverGSLBResponseType RecoverGSLBResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverGSLBIPRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverGSLBIPRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverGSLBIPRequest")]
        public RecoverGSLBIPRequestType RecoverGSLBIPRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverGSLBIPResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverGSLBIPResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverGSLBIPResponse")]
        public RecoverGSLBIPResponseType RecoverGSLBIPResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGSLBRegionRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGSLBRegionRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGSLBRegionRequest")]
        public CreateGSLBRegionRequestType CreateGSLBRegionRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGSLBRegionResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGSLBRegionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGSLBRegionResponse")]
        public CreateGSLBRegionResponseType CreateGSLBRegionResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneGSLBRegionRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneGSLBRegionRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneGSLBRegionRequest")]
        public GetOneGSLBRegionRequestType GetOneGSLBRegionRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneGSLBRegionResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneGSLBRegionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneGSLBRegionResponse")]
        public GetOneGSLBRegionResponseType GetOneGSLBRegionResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGSLBRegionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGSLBRegionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGSLBRegionsRequest")]
        public GetGSLBRegionsRequestType GetGSLBRegionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGSLBRegionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGSLBRegionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGSLBRegionsResponse")]
        public GetGSLBRegionsResponseType GetGSLBRegionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateGSLBRegionRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateGSLBRegionRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateGSLBRegionRequest")]
        public UpdateGSLBRegionRequestType UpdateGSLBRegionRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateGSLBRegionResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateGSLBRegionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateGSLBRegionResponse")]
        public UpdateGSLBRegionResponseType UpdateGSLBRegionResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGSLBRegionRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGSLBRegionRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGSLBRegionRequest")]
        public DeleteOneGSLBRegionRequestType DeleteOneGSLBRegionRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGSLBRegionResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGSLBRegionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGSLBRegionResponse")]
        public DeleteOneGSLBRegionResponseType DeleteOneGSLBRegionResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGSLBRegionPoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGSLBRegionPoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGSLBRegionPoolEntryRequest")]
        public CreateGSLBRegionPoolEntryRequestType CreateGSLBRegionPoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGSLBRegionPoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGSLBRegionPoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGSLBRegionPoolEntryResponse")]
        public CreateGSLBRegionPoolEntryResponseType CreateGSLBRegionPoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateGSLBRegionPoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateGSLBRegionPoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateGSLBRegionPoolEntryRequest")]
        public UpdateGSLBRegionPoolEntryRequestType UpdateGSLBRegionPoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateGSLBRegionPoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateGSLBRegionPoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateGSLBRegionPoolEntryResponse")]
        public UpdateGSLBRegionPoolEntryResponseType UpdateGSLBRegionPoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneGSLBRegionPoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneGSLBRegionPoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneGSLBRegionPoolEntryRequest")]
        public GetOneGSLBRegionPoolEntryRequestType GetOneGSLBRegionPoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneGSLBRegionPoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneGSLBRegionPoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneGSLBRegionPoolEntryResponse")]
        public GetOneGSLBRegionPoolEntryResponseType GetOneGSLBRegionPoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGSLBRegionPoolEntriesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGSLBRegionPoolEntriesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGSLBRegionPoolEntriesRequest")]
        public GetGSLBRegionPoolEntriesRequestType GetGSLBRegionPoolEntriesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGSLBRegionPoolEntriesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGSLBRegionPoolEntriesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGSLBRegionPoolEntriesResponse")]
        public GetGSLBRegionPoolEntriesResponseType GetGSLBRegionPoolEntriesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGSLBRegionPoolEntryRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGSLBRegionPoolEntryRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGSLBRegionPoolEntryRequest")]
        public DeleteOneGSLBRegionPoolEntryRequestType DeleteOneGSLBRegionPoolEntryRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGSLBRegionPoolEntryResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGSLBRegionPoolEntryResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGSLBRegionPoolEntryResponse")]
        public DeleteOneGSLBRegionPoolEntryResponseType DeleteOneGSLBRegionPoolEntryResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateRTTMRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateRTTMRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateRTTMRequest")]
        public CreateRTTMRequestType CreateRTTMRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateRTTMResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateRTTMResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateRTTMResponse")]
        public CreateRTTMResponseType CreateRTTMResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneRTTMRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneRTTMRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneRTTMRequest")]
        public GetOneRTTMRequestType GetOneRTTMRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneRTTMResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneRTTMResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneRTTMResponse")]
        public GetOneRTTMResponseType GetOneRTTMResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRTTMsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRTTMsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRTTMsRequest")]
        public GetRTTMsRequestType GetRTTMsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRTTMsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRTTMsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRTTMsResponse")]
        public GetRTTMsResponseType GetRTTMsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateRTTMRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateRTTMRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateRTTMRequest")]
        public UpdateRTTMRequestType UpdateRTTMRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateRTTMResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateRTTMResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateRTTMResponse")]
        public UpdateRTTMResponseType UpdateRTTMResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneRTTMRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneRTTMRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneRTTMRequest")]
        public DeleteOneRTTMRequestType DeleteOneRTTMRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneRTTMResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneRTTMResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneRTTMResponse")]
        public DeleteOneRTTMResponseType DeleteOneRTTMResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateRTTMRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateRTTMRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateRTTMRequest")]
        public ActivateRTTMRequestType ActivateRTTMRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateRTTMResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateRTTMResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateRTTMResponse")]
        public ActivateRTTMResponseType ActivateRTTMResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateRTTMRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateRTTMRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateRTTMRequest")]
        public DeactivateRTTMRequestType DeactivateRTTMRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateRTTMResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateRTTMResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateRTTMResponse")]
        public DeactivateRTTMResponseType DeactivateRTTMResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverRTTMRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverRTTMRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverRTTMRequest")]
        public RecoverRTTMRequestType RecoverRTTMRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverRTTMResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverRTTMResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverRTTMResponse")]
        public RecoverRTTMResponseType RecoverRTTMResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverRTTMIPRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverRTTMIPRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverRTTMIPRequest")]
        public RecoverRTTMIPRequestType RecoverRTTMIPRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RecoverRTTMIPResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RecoverRTTMIPResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecoverRTTMIPResponse")]
        public RecoverRTTMIPResponseType RecoverRTTMIPResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRTTMLogsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRTTMLogsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRTTMLogsRequest")]
        public GetRTTMLogsRequestType GetRTTMLogsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRTTMLogsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRTTMLogsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRTTMLogsResponse")]
        public GetRTTMLogsResponseType GetRTTMLogsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRTTMRRSetsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRTTMRRSetsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRTTMRRSetsRequest")]
        public GetRTTMRRSetsRequestType GetRTTMRRSetsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRTTMRRSetsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRTTMRRSetsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRTTMRRSetsResponse")]
        public GetRTTMRRSetsResponseType GetRTTMRRSetsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateRTTMRegionRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateRTTMRegionRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateRTTMRegionRequest")]
        public CreateRTTMRegionRequestType CreateRTTMRegionRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateRTTMRegionResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateRTTMRegionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateRTTMRegionResponse")]
        public CreateRTTMRegionResponseType CreateRTTMRegionResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneRTTMRegionRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneRTTMRegionRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneRTTMRegionRequest")]
        public GetOneRTTMRegionRequestType GetOneRTTMRegionRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneRTTMRegionResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneRTTMRegionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneRTTMRegionResponse")]
        public GetOneRTTMRegionResponseType GetOneRTTMRegionResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRTTMRegionsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRTTMRegionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRTTMRegionsRequest")]
        public GetRTTMRegionsRequestType GetRTTMRegionsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRTTMRegionsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetRTTMRegionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetRTTMRegionsResponse")]
        public GetRTTMRegionsResponseType GetRTTMRegionsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateRTTMRegionRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateRTTMRegionRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateRTTMRegionRequest")]
        public UpdateRTTMRegionRequestType UpdateRTTMRegionRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateRTTMRegionResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateRTTMRegionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateRTTMRegionResponse")]
        public UpdateRTTMRegionResponseType UpdateRTTMRegionResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetJobRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetJobRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetJobRequest")]
        public GetJobRequestType GetJobRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetJobResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetJobResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetJobResponse")]
        public GetJobResponseType GetJobResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SessionLoginRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SessionLoginRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SessionLoginRequest")]
        public SessionLoginRequestType SessionLoginRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SessionLoginResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SessionLoginResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SessionLoginResponse")]
        public SessionLoginResponseType SessionLoginResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SessionLogoutRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SessionLogoutRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SessionLogoutRequest")]
        public SessionLogoutRequestType SessionLogoutRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SessionLogoutResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SessionLogoutResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SessionLogoutResponse")]
        public SessionLogoutResponseType SessionLogoutResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SessionIsAliveRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SessionIsAliveRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SessionIsAliveRequest")]
        public SessionIsAliveRequestType SessionIsAliveRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SessionIsAliveResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SessionIsAliveResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SessionIsAliveResponse")]
        public SessionIsAliveResponseType SessionIsAliveResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SessionKeepAliveRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SessionKeepAliveRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SessionKeepAliveRequest")]
        public SessionKeepAliveRequestType SessionKeepAliveRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="SessionKeepAliveResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class SessionKeepAliveResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SessionKeepAliveResponse")]
        public SessionKeepAliveResponseType SessionKeepAliveResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ScopeInRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ScopeInRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ScopeInRequest")]
        public ScopeInRequestType ScopeInRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ScopeInResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ScopeInResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ScopeInResponse")]
        public ScopeInResponseType ScopeInResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ScopeAsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ScopeAsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ScopeAsRequest")]
        public ScopeAsRequestType ScopeAsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ScopeAsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ScopeAsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ScopeAsResponse")]
        public ScopeAsResponseType ScopeAsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UnscopeRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UnscopeRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UnscopeRequest")]
        public UnscopeRequestType UnscopeRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UnscopeResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UnscopeResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UnscopeResponse")]
        public UnscopeResponseType UnscopeResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetQueryStatsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetQueryStatsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetQueryStatsRequest")]
        public GetQueryStatsRequestType GetQueryStatsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetQueryStatsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetQueryStatsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetQueryStatsResponse")]
        public GetQueryStatsResponseType GetQueryStatsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGeoRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGeoRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGeoRequest")]
        public CreateGeoRequestType CreateGeoRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGeoResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGeoResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGeoResponse")]
        public CreateGeoResponseType CreateGeoResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateGeoRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateGeoRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateGeoRequest")]
        public UpdateGeoRequestType UpdateGeoRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateGeoResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateGeoResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateGeoResponse")]
        public UpdateGeoResponseType UpdateGeoResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGeosRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGeosRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGeosRequest")]
        public GetGeosRequestType GetGeosRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGeosResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGeosResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGeosResponse")]
        public GetGeosResponseType GetGeosResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneGeoRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneGeoRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneGeoRequest")]
        public GetOneGeoRequestType GetOneGeoRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneGeoResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneGeoResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneGeoResponse")]
        public GetOneGeoResponseType GetOneGeoResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGeoRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGeoRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGeoRequest")]
        public DeleteOneGeoRequestType DeleteOneGeoRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGeoResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGeoResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGeoResponse")]
        public DeleteOneGeoResponseType DeleteOneGeoResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateGeoRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateGeoRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateGeoRequest")]
        public ActivateGeoRequestType ActivateGeoRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateGeoResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class ActivateGeoResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ActivateGeoResponse")]
        public ActivateGeoResponseType ActivateGeoResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateGeoRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateGeoRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateGeoRequest")]
        public DeactivateGeoRequestType DeactivateGeoRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeactivateGeoResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeactivateGeoResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeactivateGeoResponse")]
        public DeactivateGeoResponseType DeactivateGeoResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGeoRegionGroupRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGeoRegionGroupRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGeoRegionGroupRequest")]
        public CreateGeoRegionGroupRequestType CreateGeoRegionGroupRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGeoRegionGroupResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGeoRegionGroupResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGeoRegionGroupResponse")]
        public CreateGeoRegionGroupResponseType CreateGeoRegionGroupResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateGeoRegionGroupRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateGeoRegionGroupRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateGeoRegionGroupRequest")]
        public UpdateGeoRegionGroupRequestType UpdateGeoRegionGroupRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateGeoRegionGroupResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateGeoRegionGroupResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateGeoRegionGroupResponse")]
        public UpdateGeoRegionGroupResponseType UpdateGeoRegionGroupResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGeoRegionGroupRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGeoRegionGroupRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGeoRegionGroupRequest")]
        public DeleteOneGeoRegionGroupRequestType DeleteOneGeoRegionGroupRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGeoRegionGroupResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGeoRegionGroupResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGeoRegionGroupResponse")]
        public DeleteOneGeoRegionGroupResponseType DeleteOneGeoRegionGroupResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGeoRegionGroupsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGeoRegionGroupsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGeoRegionGroupsRequest")]
        public GetGeoRegionGroupsRequestType GetGeoRegionGroupsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGeoRegionGroupsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGeoRegionGroupsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGeoRegionGroupsResponse")]
        public GetGeoRegionGroupsResponseType GetGeoRegionGroupsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneGeoRegionGroupRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneGeoRegionGroupRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneGeoRegionGroupRequest")]
        public GetOneGeoRegionGroupRequestType GetOneGeoRegionGroupRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneGeoRegionGroupResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneGeoRegionGroupResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneGeoRegionGroupResponse")]
        public GetOneGeoRegionGroupResponseType GetOneGeoRegionGroupResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGeoNodeRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGeoNodeRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGeoNodeRequest")]
        public CreateGeoNodeRequestType CreateGeoNodeRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateGeoNodeResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateGeoNodeResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateGeoNodeResponse")]
        public CreateGeoNodeResponseType CreateGeoNodeResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGeoNodeRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGeoNodeRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGeoNodeRequest")]
        public DeleteOneGeoNodeRequestType DeleteOneGeoNodeRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneGeoNodeResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneGeoNodeResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneGeoNodeResponse")]
        public DeleteOneGeoNodeResponseType DeleteOneGeoNodeResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGeoNodesRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGeoNodesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGeoNodesRequest")]
        public GetGeoNodesRequestType GetGeoNodesRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGeoNodesResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetGeoNodesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetGeoNodesResponse")]
        public GetGeoNodesResponseType GetGeoNodesResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFRequest")]
        public CreateDSFRequestType CreateDSFRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFResponse")]
        public CreateDSFResponseType CreateDSFResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFRequest")]
        public UpdateDSFRequestType UpdateDSFRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFResponse")]
        public UpdateDSFResponseType UpdateDSFResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFsRequest")]
        public GetDSFsRequestType GetDSFsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFsResponse")]
        public GetDSFsResponseType GetDSFsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFNotifiersRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFNotifiersRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFNotifiersRequest")]
        public GetDSFNotifiersRequestType GetDSFNotifiersRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFNotifiersResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFNotifiersResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFNotifiersResponse")]
        public GetDSFNotifiersResponseType GetDSFNotifiersResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFRequest")]
        public DeleteOneDSFRequestType DeleteOneDSFRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFResponse")]
        public DeleteOneDSFResponseType DeleteOneDSFResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFRequest")]
        public GetOneDSFRequestType GetOneDSFRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFResponse")]
        public GetOneDSFResponseType GetOneDSFResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RevertDSFRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RevertDSFRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RevertDSFRequest")]
        public RevertDSFRequestType RevertDSFRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RevertDSFResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RevertDSFResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RevertDSFResponse")]
        public RevertDSFResponseType RevertDSFResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="PublishDSFRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class PublishDSFRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PublishDSFRequest")]
        public PublishDSFRequestType PublishDSFRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="PublishDSFResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class PublishDSFResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PublishDSFResponse")]
        public PublishDSFResponseType PublishDSFResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddDSFNotifierRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddDSFNotifierRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddDSFNotifierRequest")]
        public AddDSFNotifierRequestType AddDSFNotifierRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddDSFNotifierResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class AddDSFNotifierResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AddDSFNotifierResponse")]
        public AddDSFNotifierResponseType AddDSFNotifierResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveDSFNotifierRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveDSFNotifierRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveDSFNotifierRequest")]
        public RemoveDSFNotifierRequestType RemoveDSFNotifierRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveDSFNotifierResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class RemoveDSFNotifierResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RemoveDSFNotifierResponse")]
        public RemoveDSFNotifierResponseType RemoveDSFNotifierResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFRulesetRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFRulesetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFRulesetRequest")]
        public CreateDSFRulesetRequestType CreateDSFRulesetRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFRulesetResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFRulesetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFRulesetResponse")]
        public CreateDSFRulesetResponseType CreateDSFRulesetResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFRulesetRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFRulesetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFRulesetRequest")]
        public UpdateDSFRulesetRequestType UpdateDSFRulesetRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFRulesetResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFRulesetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFRulesetResponse")]
        public UpdateDSFRulesetResponseType UpdateDSFRulesetResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFRulesetsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFRulesetsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFRulesetsRequest")]
        public GetDSFRulesetsRequestType GetDSFRulesetsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFRulesetsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFRulesetsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFRulesetsResponse")]
        public GetDSFRulesetsResponseType GetDSFRulesetsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFRulesetRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFRulesetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFRulesetRequest")]
        public GetOneDSFRulesetRequestType GetOneDSFRulesetRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFRulesetResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFRulesetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFRulesetResponse")]
        public GetOneDSFRulesetResponseType GetOneDSFRulesetResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFRulesetRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFRulesetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFRulesetRequest")]
        public DeleteOneDSFRulesetRequestType DeleteOneDSFRulesetRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFRulesetResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFRulesetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFRulesetResponse")]
        public DeleteOneDSFRulesetResponseType DeleteOneDSFRulesetResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFResponsePoolRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFResponsePoolRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFResponsePoolRequest")]
        public CreateDSFResponsePoolRequestType CreateDSFResponsePoolRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFResponsePoolResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFResponsePoolResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFResponsePoolResponse")]
        public CreateDSFResponsePoolResponseType CreateDSFResponsePoolResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFResponsePoolRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFResponsePoolRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFResponsePoolRequest")]
        public UpdateDSFResponsePoolRequestType UpdateDSFResponsePoolRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFResponsePoolResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFResponsePoolResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFResponsePoolResponse")]
        public UpdateDSFResponsePoolResponseType UpdateDSFResponsePoolResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFResponsePoolsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFResponsePoolsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFResponsePoolsRequest")]
        public GetDSFResponsePoolsRequestType GetDSFResponsePoolsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFResponsePoolsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFResponsePoolsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFResponsePoolsResponse")]
        public GetDSFResponsePoolsResponseType GetDSFResponsePoolsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFResponsePoolRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFResponsePoolRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFResponsePoolRequest")]
        public GetOneDSFResponsePoolRequestType GetOneDSFResponsePoolRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSFResponsePoolResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSFResponsePoolResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSFResponsePoolResponse")]
        public GetOneDSFResponsePoolResponseType GetOneDSFResponsePoolResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFResponsePoolRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFResponsePoolRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFResponsePoolRequest")]
        public DeleteOneDSFResponsePoolRequestType DeleteOneDSFResponsePoolRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSFResponsePoolResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSFResponsePoolResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSFResponsePoolResponse")]
        public DeleteOneDSFResponsePoolResponseType DeleteOneDSFResponsePoolResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFRecordSetFailoverChainRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFRecordSetFailoverChainRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFRecordSetFailoverChainRequest")]
        public CreateDSFRecordSetFailoverChainRequestType CreateDSFRecordSetFailoverChainRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSFRecordSetFailoverChainResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSFRecordSetFailoverChainResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSFRecordSetFailoverChainResponse")]
        public CreateDSFRecordSetFailoverChainResponseType CreateDSFRecordSetFailoverChainResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFRecordSetFailoverChainRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFRecordSetFailoverChainRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFRecordSetFailoverChainRequest")]
        public UpdateDSFRecordSetFailoverChainRequestType UpdateDSFRecordSetFailoverChainRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSFRecordSetFailoverChainResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSFRecordSetFailoverChainResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSFRecordSetFailoverChainResponse")]
        public UpdateDSFRecordSetFailoverChainResponseType UpdateDSFRecordSetFailoverChainResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFRecordSetFailoverChainsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFRecordSetFailoverChainsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFRecordSetFailoverChainsRequest")]
        public GetDSFRecordSetFailoverChainsRequestType GetDSFRecordSetFailoverChainsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSFRecordSetFailoverChainsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSFRecordSetFailoverChainsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSFRecordSetFailoverChainsResponse")]
        public GetDSFRecordSetFailoverChainsResponseType GetDSFRecordSetFailoverChainsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCNAMERecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCNAMERecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCNAMERecordsRequest")]
        public DeleteCNAMERecordsRequestType DeleteCNAMERecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCNAMERecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCNAMERecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCNAMERecordsResponse")]
        public DeleteCNAMERecordsResponseType DeleteCNAMERecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCNAMERecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCNAMERecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCNAMERecordRequest")]
        public DeleteOneCNAMERecordRequestType DeleteOneCNAMERecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCNAMERecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCNAMERecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCNAMERecordResponse")]
        public DeleteOneCNAMERecordResponseType DeleteOneCNAMERecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCSYNCRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCSYNCRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCSYNCRecordRequest")]
        public CreateCSYNCRecordRequestType CreateCSYNCRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCSYNCRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateCSYNCRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateCSYNCRecordResponse")]
        public CreateCSYNCRecordResponseType CreateCSYNCRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCSYNCRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCSYNCRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCSYNCRecordRequest")]
        public GetOneCSYNCRecordRequestType GetOneCSYNCRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneCSYNCRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneCSYNCRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneCSYNCRecordResponse")]
        public GetOneCSYNCRecordResponseType GetOneCSYNCRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCSYNCRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCSYNCRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCSYNCRecordsRequest")]
        public GetCSYNCRecordsRequestType GetCSYNCRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCSYNCRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetCSYNCRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetCSYNCRecordsResponse")]
        public GetCSYNCRecordsResponseType GetCSYNCRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCSYNCRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCSYNCRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCSYNCRecordRequest")]
        public UpdateCSYNCRecordRequestType UpdateCSYNCRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateCSYNCRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateCSYNCRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateCSYNCRecordResponse")]
        public UpdateCSYNCRecordResponseType UpdateCSYNCRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCSYNCRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCSYNCRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCSYNCRecordsRequest")]
        public DeleteCSYNCRecordsRequestType DeleteCSYNCRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCSYNCRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteCSYNCRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteCSYNCRecordsResponse")]
        public DeleteCSYNCRecordsResponseType DeleteCSYNCRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCSYNCRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCSYNCRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCSYNCRecordRequest")]
        public DeleteOneCSYNCRecordRequestType DeleteOneCSYNCRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneCSYNCRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneCSYNCRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneCSYNCRecordResponse")]
        public DeleteOneCSYNCRecordResponseType DeleteOneCSYNCRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDHCIDRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDHCIDRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDHCIDRecordRequest")]
        public CreateDHCIDRecordRequestType CreateDHCIDRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDHCIDRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDHCIDRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDHCIDRecordResponse")]
        public CreateDHCIDRecordResponseType CreateDHCIDRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDHCIDRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDHCIDRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDHCIDRecordRequest")]
        public GetOneDHCIDRecordRequestType GetOneDHCIDRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDHCIDRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDHCIDRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDHCIDRecordResponse")]
        public GetOneDHCIDRecordResponseType GetOneDHCIDRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDHCIDRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDHCIDRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDHCIDRecordsRequest")]
        public GetDHCIDRecordsRequestType GetDHCIDRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDHCIDRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDHCIDRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDHCIDRecordsResponse")]
        public GetDHCIDRecordsResponseType GetDHCIDRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDHCIDRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDHCIDRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDHCIDRecordRequest")]
        public UpdateDHCIDRecordRequestType UpdateDHCIDRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDHCIDRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDHCIDRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDHCIDRecordResponse")]
        public UpdateDHCIDRecordResponseType UpdateDHCIDRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteDHCIDRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteDHCIDRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteDHCIDRecordsRequest")]
        public DeleteDHCIDRecordsRequestType DeleteDHCIDRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteDHCIDRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteDHCIDRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteDHCIDRecordsResponse")]
        public DeleteDHCIDRecordsResponseType DeleteDHCIDRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDHCIDRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDHCIDRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDHCIDRecordRequest")]
        public DeleteOneDHCIDRecordRequestType DeleteOneDHCIDRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDHCIDRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDHCIDRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDHCIDRecordResponse")]
        public DeleteOneDHCIDRecordResponseType DeleteOneDHCIDRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDNAMERecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDNAMERecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDNAMERecordRequest")]
        public CreateDNAMERecordRequestType CreateDNAMERecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDNAMERecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDNAMERecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDNAMERecordResponse")]
        public CreateDNAMERecordResponseType CreateDNAMERecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDNAMERecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDNAMERecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDNAMERecordRequest")]
        public GetOneDNAMERecordRequestType GetOneDNAMERecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDNAMERecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDNAMERecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDNAMERecordResponse")]
        public GetOneDNAMERecordResponseType GetOneDNAMERecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDNAMERecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDNAMERecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDNAMERecordsRequest")]
        public GetDNAMERecordsRequestType GetDNAMERecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDNAMERecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDNAMERecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDNAMERecordsResponse")]
        public GetDNAMERecordsResponseType GetDNAMERecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDNAMERecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDNAMERecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDNAMERecordRequest")]
        public UpdateDNAMERecordRequestType UpdateDNAMERecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDNAMERecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDNAMERecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDNAMERecordResponse")]
        public UpdateDNAMERecordResponseType UpdateDNAMERecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteDNAMERecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteDNAMERecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteDNAMERecordsRequest")]
        public DeleteDNAMERecordsRequestType DeleteDNAMERecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteDNAMERecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteDNAMERecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteDNAMERecordsResponse")]
        public DeleteDNAMERecordsResponseType DeleteDNAMERecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDNAMERecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDNAMERecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDNAMERecordRequest")]
        public DeleteOneDNAMERecordRequestType DeleteOneDNAMERecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDNAMERecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDNAMERecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDNAMERecordResponse")]
        public DeleteOneDNAMERecordResponseType DeleteOneDNAMERecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDNSKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDNSKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDNSKEYRecordRequest")]
        public CreateDNSKEYRecordRequestType CreateDNSKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDNSKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDNSKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDNSKEYRecordResponse")]
        public CreateDNSKEYRecordResponseType CreateDNSKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDNSKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDNSKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDNSKEYRecordRequest")]
        public GetOneDNSKEYRecordRequestType GetOneDNSKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDNSKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDNSKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDNSKEYRecordResponse")]
        public GetOneDNSKEYRecordResponseType GetOneDNSKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDNSKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDNSKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDNSKEYRecordsRequest")]
        public GetDNSKEYRecordsRequestType GetDNSKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDNSKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDNSKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDNSKEYRecordsResponse")]
        public GetDNSKEYRecordsResponseType GetDNSKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDNSKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDNSKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDNSKEYRecordRequest")]
        public UpdateDNSKEYRecordRequestType UpdateDNSKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDNSKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDNSKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDNSKEYRecordResponse")]
        public UpdateDNSKEYRecordResponseType UpdateDNSKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteDNSKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteDNSKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteDNSKEYRecordsRequest")]
        public DeleteDNSKEYRecordsRequestType DeleteDNSKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteDNSKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteDNSKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteDNSKEYRecordsResponse")]
        public DeleteDNSKEYRecordsResponseType DeleteDNSKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDNSKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDNSKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDNSKEYRecordRequest")]
        public DeleteOneDNSKEYRecordRequestType DeleteOneDNSKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDNSKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDNSKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDNSKEYRecordResponse")]
        public DeleteOneDNSKEYRecordResponseType DeleteOneDNSKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSRecordRequest")]
        public CreateDSRecordRequestType CreateDSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateDSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateDSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateDSRecordResponse")]
        public CreateDSRecordResponseType CreateDSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSRecordRequest")]
        public GetOneDSRecordRequestType GetOneDSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneDSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneDSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneDSRecordResponse")]
        public GetOneDSRecordResponseType GetOneDSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSRecordsRequest")]
        public GetDSRecordsRequestType GetDSRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDSRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetDSRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetDSRecordsResponse")]
        public GetDSRecordsResponseType GetDSRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSRecordRequest")]
        public UpdateDSRecordRequestType UpdateDSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateDSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateDSRecordResponse")]
        public UpdateDSRecordResponseType UpdateDSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteDSRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteDSRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteDSRecordsRequest")]
        public DeleteDSRecordsRequestType DeleteDSRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteDSRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteDSRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteDSRecordsResponse")]
        public DeleteDSRecordsResponseType DeleteDSRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSRecordRequest")]
        public DeleteOneDSRecordRequestType DeleteOneDSRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneDSRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneDSRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneDSRecordResponse")]
        public DeleteOneDSRecordResponseType DeleteOneDSRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateIPSECKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateIPSECKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateIPSECKEYRecordRequest")]
        public CreateIPSECKEYRecordRequestType CreateIPSECKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateIPSECKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateIPSECKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateIPSECKEYRecordResponse")]
        public CreateIPSECKEYRecordResponseType CreateIPSECKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneIPSECKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneIPSECKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneIPSECKEYRecordRequest")]
        public GetOneIPSECKEYRecordRequestType GetOneIPSECKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneIPSECKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneIPSECKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneIPSECKEYRecordResponse")]
        public GetOneIPSECKEYRecordResponseType GetOneIPSECKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetIPSECKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetIPSECKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetIPSECKEYRecordsRequest")]
        public GetIPSECKEYRecordsRequestType GetIPSECKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetIPSECKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetIPSECKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetIPSECKEYRecordsResponse")]
        public GetIPSECKEYRecordsResponseType GetIPSECKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateIPSECKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateIPSECKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateIPSECKEYRecordRequest")]
        public UpdateIPSECKEYRecordRequestType UpdateIPSECKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateIPSECKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateIPSECKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateIPSECKEYRecordResponse")]
        public UpdateIPSECKEYRecordResponseType UpdateIPSECKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteIPSECKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteIPSECKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteIPSECKEYRecordsRequest")]
        public DeleteIPSECKEYRecordsRequestType DeleteIPSECKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteIPSECKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteIPSECKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteIPSECKEYRecordsResponse")]
        public DeleteIPSECKEYRecordsResponseType DeleteIPSECKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneIPSECKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneIPSECKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneIPSECKEYRecordRequest")]
        public DeleteOneIPSECKEYRecordRequestType DeleteOneIPSECKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteOneIPSECKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class DeleteOneIPSECKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DeleteOneIPSECKEYRecordResponse")]
        public DeleteOneIPSECKEYRecordResponseType DeleteOneIPSECKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateKEYRecordRequest")]
        public CreateKEYRecordRequestType CreateKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class CreateKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CreateKEYRecordResponse")]
        public CreateKEYRecordResponseType CreateKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneKEYRecordRequest")]
        public GetOneKEYRecordRequestType GetOneKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOneKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetOneKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetOneKEYRecordResponse")]
        public GetOneKEYRecordResponseType GetOneKEYRecordResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetKEYRecordsRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetKEYRecordsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetKEYRecordsRequest")]
        public GetKEYRecordsRequestType GetKEYRecordsRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetKEYRecordsResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class GetKEYRecordsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("GetKEYRecordsResponse")]
        public GetKEYRecordsResponseType GetKEYRecordsResponse1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateKEYRecordRequest", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateKEYRecordRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateKEYRecordRequest")]
        public UpdateKEYRecordRequestType UpdateKEYRecordRequest1;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateKEYRecordResponse", WrapperNamespace="urn:dynect", IsWrapped=true)]
    public partial class UpdateKEYRecordResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:dynect", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("UpdateKEYRecordResponse")]
        public UpdateKEYRecordResponseType UpdateKEYRecordResponse1;
    }
}
