namespace TalleRex.Providers.DNS.DynectProxy {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class DynectClient : System.ServiceModel.ClientBase<Dynect>, Dynect {
        
        public DynectClient() {
        }
        
#if NETFRAMEWORK
        public DynectClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public DynectClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DynectClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
#endif
        public DynectClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetJobResponse Dynect.GetJob(GetJobRequest request) {
            return base.Channel.GetJob(request);
        }
        
        public GetJobResponseType GetJob(GetJobRequestType GetJobRequest1) {
            GetJobRequest inValue = new GetJobRequest();
            inValue.GetJobRequest1 = GetJobRequest1;
            GetJobResponse retVal = ((Dynect)(this)).GetJob(inValue);
            return retVal.GetJobResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SessionLoginResponse Dynect.SessionLogin(SessionLoginRequest request) {
            return base.Channel.SessionLogin(request);
        }
        
        public SessionLoginResponseType SessionLogin(SessionLoginRequestType SessionLoginRequest1) {
            SessionLoginRequest inValue = new SessionLoginRequest();
            inValue.SessionLoginRequest1 = SessionLoginRequest1;
            SessionLoginResponse retVal = ((Dynect)(this)).SessionLogin(inValue);
            return retVal.SessionLoginResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SessionLogoutResponse Dynect.SessionLogout(SessionLogoutRequest request) {
            return base.Channel.SessionLogout(request);
        }
        
        public SessionLogoutResponseType SessionLogout(SessionLogoutRequestType SessionLogoutRequest1) {
            SessionLogoutRequest inValue = new SessionLogoutRequest();
            inValue.SessionLogoutRequest1 = SessionLogoutRequest1;
            SessionLogoutResponse retVal = ((Dynect)(this)).SessionLogout(inValue);
            return retVal.SessionLogoutResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SessionIsAliveResponse Dynect.SessionIsAlive(SessionIsAliveRequest request) {
            return base.Channel.SessionIsAlive(request);
        }
        
        public SessionIsAliveResponseType SessionIsAlive(SessionIsAliveRequestType SessionIsAliveRequest1) {
            SessionIsAliveRequest inValue = new SessionIsAliveRequest();
            inValue.SessionIsAliveRequest1 = SessionIsAliveRequest1;
            SessionIsAliveResponse retVal = ((Dynect)(this)).SessionIsAlive(inValue);
            return retVal.SessionIsAliveResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SessionKeepAliveResponse Dynect.SessionKeepAlive(SessionKeepAliveRequest request) {
            return base.Channel.SessionKeepAlive(request);
        }
        
        public SessionKeepAliveResponseType SessionKeepAlive(SessionKeepAliveRequestType SessionKeepAliveRequest1) {
            SessionKeepAliveRequest inValue = new SessionKeepAliveRequest();
            inValue.SessionKeepAliveRequest1 = SessionKeepAliveRequest1;
            SessionKeepAliveResponse retVal = ((Dynect)(this)).SessionKeepAlive(inValue);
            return retVal.SessionKeepAliveResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ScopeInResponse Dynect.ScopeIn(ScopeInRequest request) {
            return base.Channel.ScopeIn(request);
        }
        
        public ScopeInResponseType ScopeIn(ScopeInRequestType ScopeInRequest1) {
            ScopeInRequest inValue = new ScopeInRequest();
            inValue.ScopeInRequest1 = ScopeInRequest1;
            ScopeInResponse retVal = ((Dynect)(this)).ScopeIn(inValue);
            return retVal.ScopeInResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ScopeAsResponse Dynect.ScopeAs(ScopeAsRequest request) {
            return base.Channel.ScopeAs(request);
        }
        
        public ScopeAsResponseType ScopeAs(ScopeAsRequestType ScopeAsRequest1) {
            ScopeAsRequest inValue = new ScopeAsRequest();
            inValue.ScopeAsRequest1 = ScopeAsRequest1;
            ScopeAsResponse retVal = ((Dynect)(this)).ScopeAs(inValue);
            return retVal.ScopeAsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UnscopeResponse Dynect.Unscope(UnscopeRequest request) {
            return base.Channel.Unscope(request);
        }
        
        public UnscopeResponseType Unscope(UnscopeRequestType UnscopeRequest1) {
            UnscopeRequest inValue = new UnscopeRequest();
            inValue.UnscopeRequest1 = UnscopeRequest1;
            UnscopeResponse retVal = ((Dynect)(this)).Unscope(inValue);
            return retVal.UnscopeResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetQueryStatsResponse Dynect.GetQueryStats(GetQueryStatsRequest request) {
            return base.Channel.GetQueryStats(request);
        }
        
        public GetQueryStatsResponseType GetQueryStats(GetQueryStatsRequestType GetQueryStatsRequest1) {
            GetQueryStatsRequest inValue = new GetQueryStatsRequest();
            inValue.GetQueryStatsRequest1 = GetQueryStatsRequest1;
            GetQueryStatsResponse retVal = ((Dynect)(this)).GetQueryStats(inValue);
            return retVal.GetQueryStatsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateGeoResponse Dynect.CreateGeo(CreateGeoRequest request) {
            return base.Channel.CreateGeo(request);
        }
        
        public CreateGeoResponseType CreateGeo(CreateGeoRequestType CreateGeoRequest1) {
            CreateGeoRequest inValue = new CreateGeoRequest();
            inValue.CreateGeoRequest1 = CreateGeoRequest1;
            CreateGeoResponse retVal = ((Dynect)(this)).CreateGeo(inValue);
            return retVal.CreateGeoResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateGeoResponse Dynect.UpdateGeo(UpdateGeoRequest request) {
            return base.Channel.UpdateGeo(request);
        }
        
        public UpdateGeoResponseType UpdateGeo(UpdateGeoRequestType UpdateGeoRequest1) {
            UpdateGeoRequest inValue = new UpdateGeoRequest();
            inValue.UpdateGeoRequest1 = UpdateGeoRequest1;
            UpdateGeoResponse retVal = ((Dynect)(this)).UpdateGeo(inValue);
            return retVal.UpdateGeoResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetGeosResponse Dynect.GetGeos(GetGeosRequest request) {
            return base.Channel.GetGeos(request);
        }
        
        public GetGeosResponseType GetGeos(GetGeosRequestType GetGeosRequest1) {
            GetGeosRequest inValue = new GetGeosRequest();
            inValue.GetGeosRequest1 = GetGeosRequest1;
            GetGeosResponse retVal = ((Dynect)(this)).GetGeos(inValue);
            return retVal.GetGeosResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneGeoResponse Dynect.GetOneGeo(GetOneGeoRequest request) {
            return base.Channel.GetOneGeo(request);
        }
        
        public GetOneGeoResponseType GetOneGeo(GetOneGeoRequestType GetOneGeoRequest1) {
            GetOneGeoRequest inValue = new GetOneGeoRequest();
            inValue.GetOneGeoRequest1 = GetOneGeoRequest1;
            GetOneGeoResponse retVal = ((Dynect)(this)).GetOneGeo(inValue);
            return retVal.GetOneGeoResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneGeoResponse Dynect.DeleteOneGeo(DeleteOneGeoRequest request) {
            return base.Channel.DeleteOneGeo(request);
        }
        
        public DeleteOneGeoResponseType DeleteOneGeo(DeleteOneGeoRequestType DeleteOneGeoRequest1) {
            DeleteOneGeoRequest inValue = new DeleteOneGeoRequest();
            inValue.DeleteOneGeoRequest1 = DeleteOneGeoRequest1;
            DeleteOneGeoResponse retVal = ((Dynect)(this)).DeleteOneGeo(inValue);
            return retVal.DeleteOneGeoResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateGeoResponse Dynect.ActivateGeo(ActivateGeoRequest request) {
            return base.Channel.ActivateGeo(request);
        }
        
        public ActivateGeoResponseType ActivateGeo(ActivateGeoRequestType ActivateGeoRequest1) {
            ActivateGeoRequest inValue = new ActivateGeoRequest();
            inValue.ActivateGeoRequest1 = ActivateGeoRequest1;
            ActivateGeoResponse retVal = ((Dynect)(this)).ActivateGeo(inValue);
            return retVal.ActivateGeoResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeactivateGeoResponse Dynect.DeactivateGeo(DeactivateGeoRequest request) {
            return base.Channel.DeactivateGeo(request);
        }
        
        public DeactivateGeoResponseType DeactivateGeo(DeactivateGeoRequestType DeactivateGeoRequest1) {
            DeactivateGeoRequest inValue = new DeactivateGeoRequest();
            inValue.DeactivateGeoRequest1 = DeactivateGeoRequest1;
            DeactivateGeoResponse retVal = ((Dynect)(this)).DeactivateGeo(inValue);
            return retVal.DeactivateGeoResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateGeoRegionGroupResponse Dynect.CreateGeoRegionGroup(CreateGeoRegionGroupRequest request) {
            return base.Channel.CreateGeoRegionGroup(request);
        }
        
        public CreateGeoRegionGroupResponseType CreateGeoRegionGroup(CreateGeoRegionGroupRequestType CreateGeoRegionGroupRequest1) {
            CreateGeoRegionGroupRequest inValue = new CreateGeoRegionGroupRequest();
            inValue.CreateGeoRegionGroupRequest1 = CreateGeoRegionGroupRequest1;
            CreateGeoRegionGroupResponse retVal = ((Dynect)(this)).CreateGeoRegionGroup(inValue);
            return retVal.CreateGeoRegionGroupResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateGeoRegionGroupResponse Dynect.UpdateGeoRegionGroup(UpdateGeoRegionGroupRequest request) {
            return base.Channel.UpdateGeoRegionGroup(request);
        }
        
        public UpdateGeoRegionGroupResponseType UpdateGeoRegionGroup(UpdateGeoRegionGroupRequestType UpdateGeoRegionGroupRequest1) {
            UpdateGeoRegionGroupRequest inValue = new UpdateGeoRegionGroupRequest();
            inValue.UpdateGeoRegionGroupRequest1 = UpdateGeoRegionGroupRequest1;
            UpdateGeoRegionGroupResponse retVal = ((Dynect)(this)).UpdateGeoRegionGroup(inValue);
            return retVal.UpdateGeoRegionGroupResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneGeoRegionGroupResponse Dynect.DeleteOneGeoRegionGroup(DeleteOneGeoRegionGroupRequest request) {
            return base.Channel.DeleteOneGeoRegionGroup(request);
        }
        
        public DeleteOneGeoRegionGroupResponseType DeleteOneGeoRegionGroup(DeleteOneGeoRegionGroupRequestType DeleteOneGeoRegionGroupRequest1) {
            DeleteOneGeoRegionGroupRequest inValue = new DeleteOneGeoRegionGroupRequest();
            inValue.DeleteOneGeoRegionGroupRequest1 = DeleteOneGeoRegionGroupRequest1;
            DeleteOneGeoRegionGroupResponse retVal = ((Dynect)(this)).DeleteOneGeoRegionGroup(inValue);
            return retVal.DeleteOneGeoRegionGroupResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetGeoRegionGroupsResponse Dynect.GetGeoRegionGroups(GetGeoRegionGroupsRequest request) {
            return base.Channel.GetGeoRegionGroups(request);
        }
        
        public GetGeoRegionGroupsResponseType GetGeoRegionGroups(GetGeoRegionGroupsRequestType GetGeoRegionGroupsRequest1) {
            GetGeoRegionGroupsRequest inValue = new GetGeoRegionGroupsRequest();
            inValue.GetGeoRegionGroupsRequest1 = GetGeoRegionGroupsRequest1;
            GetGeoRegionGroupsResponse retVal = ((Dynect)(this)).GetGeoRegionGroups(inValue);
            return retVal.GetGeoRegionGroupsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneGeoRegionGroupResponse Dynect.GetOneGeoRegionGroup(GetOneGeoRegionGroupRequest request) {
            return base.Channel.GetOneGeoRegionGroup(request);
        }
        
        public GetOneGeoRegionGroupResponseType GetOneGeoRegionGroup(GetOneGeoRegionGroupRequestType GetOneGeoRegionGroupRequest1) {
            GetOneGeoRegionGroupRequest inValue = new GetOneGeoRegionGroupRequest();
            inValue.GetOneGeoRegionGroupRequest1 = GetOneGeoRegionGroupRequest1;
            GetOneGeoRegionGroupResponse retVal = ((Dynect)(this)).GetOneGeoRegionGroup(inValue);
            return retVal.GetOneGeoRegionGroupResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateGeoNodeResponse Dynect.CreateGeoNode(CreateGeoNodeRequest request) {
            return base.Channel.CreateGeoNode(request);
        }
        
        public CreateGeoNodeResponseType CreateGeoNode(CreateGeoNodeRequestType CreateGeoNodeRequest1) {
            CreateGeoNodeRequest inValue = new CreateGeoNodeRequest();
            inValue.CreateGeoNodeRequest1 = CreateGeoNodeRequest1;
            CreateGeoNodeResponse retVal = ((Dynect)(this)).CreateGeoNode(inValue);
            return retVal.CreateGeoNodeResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneGeoNodeResponse Dynect.DeleteOneGeoNode(DeleteOneGeoNodeRequest request) {
            return base.Channel.DeleteOneGeoNode(request);
        }
        
        public DeleteOneGeoNodeResponseType DeleteOneGeoNode(DeleteOneGeoNodeRequestType DeleteOneGeoNodeRequest1) {
            DeleteOneGeoNodeRequest inValue = new DeleteOneGeoNodeRequest();
            inValue.DeleteOneGeoNodeRequest1 = DeleteOneGeoNodeRequest1;
            DeleteOneGeoNodeResponse retVal = ((Dynect)(this)).DeleteOneGeoNode(inValue);
            return retVal.DeleteOneGeoNodeResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetGeoNodesResponse Dynect.GetGeoNodes(GetGeoNodesRequest request) {
            return base.Channel.GetGeoNodes(request);
        }
        
        public GetGeoNodesResponseType GetGeoNodes(GetGeoNodesRequestType GetGeoNodesRequest1) {
            GetGeoNodesRequest inValue = new GetGeoNodesRequest();
            inValue.GetGeoNodesRequest1 = GetGeoNodesRequest1;
            GetGeoNodesResponse retVal = ((Dynect)(this)).GetGeoNodes(inValue);
            return retVal.GetGeoNodesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateDSFResponse Dynect.CreateDSF(CreateDSFRequest request) {
            return base.Channel.CreateDSF(request);
        }
        
        public CreateDSFResponseType CreateDSF(CreateDSFRequestType CreateDSFRequest1) {
            CreateDSFRequest inValue = new CreateDSFRequest();
            inValue.CreateDSFRequest1 = CreateDSFRequest1;
            CreateDSFResponse retVal = ((Dynect)(this)).CreateDSF(inValue);
            return retVal.CreateDSFResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateDSFResponse Dynect.UpdateDSF(UpdateDSFRequest request) {
            return base.Channel.UpdateDSF(request);
        }
        
        public UpdateDSFResponseType UpdateDSF(UpdateDSFRequestType UpdateDSFRequest1) {
            UpdateDSFRequest inValue = new UpdateDSFRequest();
            inValue.UpdateDSFRequest1 = UpdateDSFRequest1;
            UpdateDSFResponse retVal = ((Dynect)(this)).UpdateDSF(inValue);
            return retVal.UpdateDSFResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDSFsResponse Dynect.GetDSFs(GetDSFsRequest request) {
            return base.Channel.GetDSFs(request);
        }
        
        public GetDSFsResponseType GetDSFs(GetDSFsRequestType GetDSFsRequest1) {
            GetDSFsRequest inValue = new GetDSFsRequest();
            inValue.GetDSFsRequest1 = GetDSFsRequest1;
            GetDSFsResponse retVal = ((Dynect)(this)).GetDSFs(inValue);
            return retVal.GetDSFsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDSFNotifiersResponse Dynect.GetDSFNotifiers(GetDSFNotifiersRequest request) {
            return base.Channel.GetDSFNotifiers(request);
        }
        
        public GetDSFNotifiersResponseType GetDSFNotifiers(GetDSFNotifiersRequestType GetDSFNotifiersRequest1) {
            GetDSFNotifiersRequest inValue = new GetDSFNotifiersRequest();
            inValue.GetDSFNotifiersRequest1 = GetDSFNotifiersRequest1;
            GetDSFNotifiersResponse retVal = ((Dynect)(this)).GetDSFNotifiers(inValue);
            return retVal.GetDSFNotifiersResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneDSFResponse Dynect.DeleteOneDSF(DeleteOneDSFRequest request) {
            return base.Channel.DeleteOneDSF(request);
        }
        
        public DeleteOneDSFResponseType DeleteOneDSF(DeleteOneDSFRequestType DeleteOneDSFRequest1) {
            DeleteOneDSFRequest inValue = new DeleteOneDSFRequest();
            inValue.DeleteOneDSFRequest1 = DeleteOneDSFRequest1;
            DeleteOneDSFResponse retVal = ((Dynect)(this)).DeleteOneDSF(inValue);
            return retVal.DeleteOneDSFResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneDSFResponse Dynect.GetOneDSF(GetOneDSFRequest request) {
            return base.Channel.GetOneDSF(request);
        }
        
        public GetOneDSFResponseType GetOneDSF(GetOneDSFRequestType GetOneDSFRequest1) {
            GetOneDSFRequest inValue = new GetOneDSFRequest();
            inValue.GetOneDSFRequest1 = GetOneDSFRequest1;
            GetOneDSFResponse retVal = ((Dynect)(this)).GetOneDSF(inValue);
            return retVal.GetOneDSFResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RevertDSFResponse Dynect.RevertDSF(RevertDSFRequest request) {
            return base.Channel.RevertDSF(request);
        }
        
        public RevertDSFResponseType RevertDSF(RevertDSFRequestType RevertDSFRequest1) {
            RevertDSFRequest inValue = new RevertDSFRequest();
            inValue.RevertDSFRequest1 = RevertDSFRequest1;
            RevertDSFResponse retVal = ((Dynect)(this)).RevertDSF(inValue);
            return retVal.RevertDSFResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PublishDSFResponse Dynect.PublishDSF(PublishDSFRequest request) {
            return base.Channel.PublishDSF(request);
        }
        
        public PublishDSFResponseType PublishDSF(PublishDSFRequestType PublishDSFRequest1) {
            PublishDSFRequest inValue = new PublishDSFRequest();
            inValue.PublishDSFRequest1 = PublishDSFRequest1;
            PublishDSFResponse retVal = ((Dynect)(this)).PublishDSF(inValue);
            return retVal.PublishDSFResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddDSFNotifierResponse Dynect.AddDSFNotifier(AddDSFNotifierRequest request) {
            return base.Channel.AddDSFNotifier(request);
        }
        
        public AddDSFNotifierResponseType AddDSFNotifier(AddDSFNotifierRequestType AddDSFNotifierRequest1) {
            AddDSFNotifierRequest inValue = new AddDSFNotifierRequest();
            inValue.AddDSFNotifierRequest1 = AddDSFNotifierRequest1;
            AddDSFNotifierResponse retVal = ((Dynect)(this)).AddDSFNotifier(inValue);
            return retVal.AddDSFNotifierResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveDSFNotifierResponse Dynect.RemoveDSFNotifier(RemoveDSFNotifierRequest request) {
            return base.Channel.RemoveDSFNotifier(request);
        }
        
        public RemoveDSFNotifierResponseType RemoveDSFNotifier(RemoveDSFNotifierRequestType RemoveDSFNotifierRequest1) {
            RemoveDSFNotifierRequest inValue = new RemoveDSFNotifierRequest();
            inValue.RemoveDSFNotifierRequest1 = RemoveDSFNotifierRequest1;
            RemoveDSFNotifierResponse retVal = ((Dynect)(this)).RemoveDSFNotifier(inValue);
            return retVal.RemoveDSFNotifierResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateDSFRulesetResponse Dynect.CreateDSFRuleset(CreateDSFRulesetRequest request) {
            return base.Channel.CreateDSFRuleset(request);
        }
        
        public CreateDSFRulesetResponseType CreateDSFRuleset(CreateDSFRulesetRequestType CreateDSFRulesetRequest1) {
            CreateDSFRulesetRequest inValue = new CreateDSFRulesetRequest();
            inValue.CreateDSFRulesetRequest1 = CreateDSFRulesetRequest1;
            CreateDSFRulesetResponse retVal = ((Dynect)(this)).CreateDSFRuleset(inValue);
            return retVal.CreateDSFRulesetResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateDSFRulesetResponse Dynect.UpdateDSFRuleset(UpdateDSFRulesetRequest request) {
            return base.Channel.UpdateDSFRuleset(request);
        }
        
        public UpdateDSFRulesetResponseType UpdateDSFRuleset(UpdateDSFRulesetRequestType UpdateDSFRulesetRequest1) {
            UpdateDSFRulesetRequest inValue = new UpdateDSFRulesetRequest();
            inValue.UpdateDSFRulesetRequest1 = UpdateDSFRulesetRequest1;
            UpdateDSFRulesetResponse retVal = ((Dynect)(this)).UpdateDSFRuleset(inValue);
            return retVal.UpdateDSFRulesetResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDSFRulesetsResponse Dynect.GetDSFRulesets(GetDSFRulesetsRequest request) {
            return base.Channel.GetDSFRulesets(request);
        }
        
        public GetDSFRulesetsResponseType GetDSFRulesets(GetDSFRulesetsRequestType GetDSFRulesetsRequest1) {
            GetDSFRulesetsRequest inValue = new GetDSFRulesetsRequest();
            inValue.GetDSFRulesetsRequest1 = GetDSFRulesetsRequest1;
            GetDSFRulesetsResponse retVal = ((Dynect)(this)).GetDSFRulesets(inValue);
            return retVal.GetDSFRulesetsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneDSFRulesetResponse Dynect.GetOneDSFRuleset(GetOneDSFRulesetRequest request) {
            return base.Channel.GetOneDSFRuleset(request);
        }
        
        public GetOneDSFRulesetResponseType GetOneDSFRuleset(GetOneDSFRulesetRequestType GetOneDSFRulesetRequest1) {
            GetOneDSFRulesetRequest inValue = new GetOneDSFRulesetRequest();
            inValue.GetOneDSFRulesetRequest1 = GetOneDSFRulesetRequest1;
            GetOneDSFRulesetResponse retVal = ((Dynect)(this)).GetOneDSFRuleset(inValue);
            return retVal.GetOneDSFRulesetResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneDSFRulesetResponse Dynect.DeleteOneDSFRuleset(DeleteOneDSFRulesetRequest request) {
            return base.Channel.DeleteOneDSFRuleset(request);
        }
        
        public DeleteOneDSFRulesetResponseType DeleteOneDSFRuleset(DeleteOneDSFRulesetRequestType DeleteOneDSFRulesetRequest1) {
            DeleteOneDSFRulesetRequest inValue = new DeleteOneDSFRulesetRequest();
            inValue.DeleteOneDSFRulesetRequest1 = DeleteOneDSFRulesetRequest1;
            DeleteOneDSFRulesetResponse retVal = ((Dynect)(this)).DeleteOneDSFRuleset(inValue);
            return retVal.DeleteOneDSFRulesetResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateDSFResponsePoolResponse Dynect.CreateDSFResponsePool(CreateDSFResponsePoolRequest request) {
            return base.Channel.CreateDSFResponsePool(request);
        }
        
        public CreateDSFResponsePoolResponseType CreateDSFResponsePool(CreateDSFResponsePoolRequestType CreateDSFResponsePoolRequest1) {
            CreateDSFResponsePoolRequest inValue = new CreateDSFResponsePoolRequest();
            inValue.CreateDSFResponsePoolRequest1 = CreateDSFResponsePoolRequest1;
            CreateDSFResponsePoolResponse retVal = ((Dynect)(this)).CreateDSFResponsePool(inValue);
            return retVal.CreateDSFResponsePoolResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateDSFResponsePoolResponse Dynect.UpdateDSFResponsePool(UpdateDSFResponsePoolRequest request) {
            return base.Channel.UpdateDSFResponsePool(request);
        }
        
        public UpdateDSFResponsePoolResponseType UpdateDSFResponsePool(UpdateDSFResponsePoolRequestType UpdateDSFResponsePoolRequest1) {
            UpdateDSFResponsePoolRequest inValue = new UpdateDSFResponsePoolRequest();
            inValue.UpdateDSFResponsePoolRequest1 = UpdateDSFResponsePoolRequest1;
            UpdateDSFResponsePoolResponse retVal = ((Dynect)(this)).UpdateDSFResponsePool(inValue);
            return retVal.UpdateDSFResponsePoolResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDSFResponsePoolsResponse Dynect.GetDSFResponsePools(GetDSFResponsePoolsRequest request) {
            return base.Channel.GetDSFResponsePools(request);
        }
        
        public GetDSFResponsePoolsResponseType GetDSFResponsePools(GetDSFResponsePoolsRequestType GetDSFResponsePoolsRequest1) {
            GetDSFResponsePoolsRequest inValue = new GetDSFResponsePoolsRequest();
            inValue.GetDSFResponsePoolsRequest1 = GetDSFResponsePoolsRequest1;
            GetDSFResponsePoolsResponse retVal = ((Dynect)(this)).GetDSFResponsePools(inValue);
            return retVal.GetDSFResponsePoolsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetOneDSFResponsePoolResponse Dynect.GetOneDSFResponsePool(GetOneDSFResponsePoolRequest request) {
            return base.Channel.GetOneDSFResponsePool(request);
        }
        
        public GetOneDSFResponsePoolResponseType GetOneDSFResponsePool(GetOneDSFResponsePoolRequestType GetOneDSFResponsePoolRequest1) {
            GetOneDSFResponsePoolRequest inValue = new GetOneDSFResponsePoolRequest();
            inValue.GetOneDSFResponsePoolRequest1 = GetOneDSFResponsePoolRequest1;
            GetOneDSFResponsePoolResponse retVal = ((Dynect)(this)).GetOneDSFResponsePool(inValue);
            return retVal.GetOneDSFResponsePoolResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteOneDSFResponsePoolResponse Dynect.DeleteOneDSFResponsePool(DeleteOneDSFResponsePoolRequest request) {
            return base.Channel.DeleteOneDSFResponsePool(request);
        }
        
        public DeleteOneDSFResponsePoolResponseType DeleteOneDSFResponsePool(DeleteOneDSFResponsePoolRequestType DeleteOneDSFResponsePoolRequest1) {
            DeleteOneDSFResponsePoolRequest inValue = new DeleteOneDSFResponsePoolRequest();
            inValue.DeleteOneDSFResponsePoolRequest1 = DeleteOneDSFResponsePoolRequest1;
            DeleteOneDSFResponsePoolResponse retVal = ((Dynect)(this)).DeleteOneDSFResponsePool(inValue);
            return retVal.DeleteOneDSFResponsePoolResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateDSFRecordSetFailoverChainResponse Dynect.CreateDSFRecordSetFailoverChain(CreateDSFRecordSetFailoverChainRequest request) {
            return base.Channel.CreateDSFRecordSetFailoverChain(request);
        }
        
        public CreateDSFRecordSetFailoverChainResponseType CreateDSFRecordSetFailoverChain(CreateDSFRecordSetFailoverChainRequestType CreateDSFRecordSetFailoverChainRequest1) {
            CreateDSFRecordSetFailoverChainRequest inValue = new CreateDSFRecordSetFailoverChainRequest();
            inValue.CreateDSFRecordSetFailoverChainRequest1 = CreateDSFRecordSetFailoverChainRequest1;
            CreateDSFRecordSetFailoverChainResponse retVal = ((Dynect)(this)).CreateDSFRecordSetFailoverChain(inValue);
            return retVal.CreateDSFRecordSetFailoverChainResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateDSFRecordSetFailoverChainResponse Dynect.UpdateDSFRecordSetFailoverChain(UpdateDSFRecordSetFailoverChainRequest request) {
            return base.Channel.UpdateDSFRecordSetFailoverChain(request);
        }
        
        public UpdateDSFRecordSetFailoverChainResponseType UpdateDSFRecordSetFailoverChain(UpdateDSFRecordSetFailoverChainRequestType UpdateDSFRecordSetFailoverChainRequest1) {
            UpdateDSFRecordSetFailoverChainRequest inValue = new UpdateDSFRecordSetFailoverChainRequest();
            inValue.UpdateDSFRecordSetFailoverChainRequest1 = UpdateDSFRecordSetFailoverChainRequest1;
            UpdateDSFRecordSetFailoverChainResponse retVal = ((Dynect)(this)).UpdateDSFRecordSetFailoverChain(inValue);
            return retVal.UpdateDSFRecordSetFailoverChainResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDSFRecordSetFailoverChainsResponse Dynect.GetDSFRecordSetFailoverChains(GetDSFRecordSetFailoverChainsRequest request) {
            return base.Channel.GetDSFRecordSetFailoverChains(request);
        }
    }
}
