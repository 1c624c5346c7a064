// The Dynect DNS API service contract that DynectClient (a generated WCF client) implements: one
// operation for each base.Channel call of the client, taking and returning the message contracts
// of DynectMessages.cs, serialized with XmlSerializer as the body types' XmlType attributes ask. WCF's default
// SOAP action is sent and any reply action is accepted.
namespace TalleRex.Providers.DNS.DynectProxy {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:dynect", ConfigurationName="TalleRex.Providers.DNS.DynectProxy.Dynect")]
    [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
    public interface Dynect {
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneRTTMRegionResponse DeleteOneRTTMRegion(DeleteOneRTTMRegionRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateRTTMRegionPoolEntryResponse CreateRTTMRegionPoolEntry(CreateRTTMRegionPoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateRTTMRegionPoolEntryResponse UpdateRTTMRegionPoolEntry(UpdateRTTMRegionPoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneRTTMRegionPoolEntryResponse GetOneRTTMRegionPoolEntry(GetOneRTTMRegionPoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetRTTMRegionPoolEntriesResponse GetRTTMRegionPoolEntries(GetRTTMRegionPoolEntriesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneRTTMRegionPoolEntryResponse DeleteOneRTTMRegionPoolEntry(DeleteOneRTTMRegionPoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateHTTPRedirectResponse CreateHTTPRedirect(CreateHTTPRedirectRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneHTTPRedirectResponse GetOneHTTPRedirect(GetOneHTTPRedirectRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetHTTPRedirectsResponse GetHTTPRedirects(GetHTTPRedirectsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateHTTPRedirectResponse UpdateHTTPRedirect(UpdateHTTPRedirectRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneHTTPRedirectResponse DeleteOneHTTPRedirect(DeleteOneHTTPRedirectRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateAdvRedirectRuleResponse CreateAdvRedirectRule(CreateAdvRedirectRuleRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateAdvRedirectRuleResponse UpdateAdvRedirectRule(UpdateAdvRedirectRuleRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneAdvRedirectRuleResponse GetOneAdvRedirectRule(GetOneAdvRedirectRuleRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetAdvRedirectRulesResponse GetAdvRedirectRules(GetAdvRedirectRulesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneAdvRedirectRuleResponse DeleteOneAdvRedirectRule(DeleteOneAdvRedirectRuleRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateAdvRedirectResponse CreateAdvRedirect(CreateAdvRedirectRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneAdvRedirectResponse GetOneAdvRedirect(GetOneAdvRedirectRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetAdvRedirectsResponse GetAdvRedirects(GetAdvRedirectsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateAdvRedirectResponse UpdateAdvRedirect(UpdateAdvRedirectRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneAdvRedirectResponse DeleteOneAdvRedirect(DeleteOneAdvRedirectRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateCDNManagerResponse CreateCDNManager(CreateCDNManagerRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneCDNManagerResponse GetOneCDNManager(GetOneCDNManagerRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCDNManagersResponse GetCDNManagers(GetCDNManagersRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateCDNManagerResponse UpdateCDNManager(UpdateCDNManagerRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneCDNManagerResponse DeleteOneCDNManager(DeleteOneCDNManagerRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        FailoverCDNManagerResponse FailoverCDNManager(FailoverCDNManagerRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RecoverCDNManagerResponse RecoverCDNManager(RecoverCDNManagerRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetNodeListResponse GetNodeList(GetNodeListRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        PublishZoneResponse PublishZone(PublishZoneRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        PruneZoneResponse PruneZone(PruneZoneRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        FreezeZoneResponse FreezeZone(FreezeZoneRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ThawZoneResponse ThawZone(ThawZoneRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RestoreZoneResponse RestoreZone(RestoreZoneRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        BlockZoneResponse BlockZone(BlockZoneRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteZoneChangesetResponse DeleteZoneChangeset(DeleteZoneChangesetRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetZoneChangesetResponse GetZoneChangeset(GetZoneChangesetRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetZoneNotesResponse GetZoneNotes(GetZoneNotesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UploadZoneFileResponse UploadZoneFile(UploadZoneFileRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        TransferZoneInResponse TransferZoneIn(TransferZoneInRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetTransferStatusResponse GetTransferStatus(GetTransferStatusRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetZoneConfigOptionsResponse GetZoneConfigOptions(GetZoneConfigOptionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetZoneConfigOptionsResponse SetZoneConfigOptions(SetZoneConfigOptionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateIPTrackResponse CreateIPTrack(CreateIPTrackRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDSFRecordSetFailoverChainResponse GetOneDSFRecordSetFailoverChain(GetOneDSFRecordSetFailoverChainRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDSFRecordSetFailoverChainResponse DeleteOneDSFRecordSetFailoverChain(DeleteOneDSFRecordSetFailoverChainRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDSFRecordSetResponse CreateDSFRecordSet(CreateDSFRecordSetRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDSFRecordSetResponse UpdateDSFRecordSet(UpdateDSFRecordSetRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDSFRecordSetResponse GetOneDSFRecordSet(GetOneDSFRecordSetRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDSFRecordSetsResponse GetDSFRecordSets(GetDSFRecordSetsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDSFRecordSetResponse DeleteOneDSFRecordSet(DeleteOneDSFRecordSetRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDSFRecordResponse CreateDSFRecord(CreateDSFRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDSFRecordResponse UpdateDSFRecord(UpdateDSFRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDSFRecordResponse GetOneDSFRecord(GetOneDSFRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDSFRecordsResponse GetDSFRecords(GetDSFRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDSFRecordResponse DeleteOneDSFRecord(DeleteOneDSFRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddDSFNodeResponse AddDSFNode(AddDSFNodeRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDSFNodesResponse UpdateDSFNodes(UpdateDSFNodesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDSFNodesResponse GetDSFNodes(GetDSFNodesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDSFNodeResponse DeleteOneDSFNode(DeleteOneDSFNodeRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDSFMonitorResponse CreateDSFMonitor(CreateDSFMonitorRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDSFMonitorResponse UpdateDSFMonitor(UpdateDSFMonitorRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDSFMonitorResponse GetOneDSFMonitor(GetOneDSFMonitorRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDSFMonitorsResponse GetDSFMonitors(GetDSFMonitorsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDSFMonitorResponse DeleteOneDSFMonitor(DeleteOneDSFMonitorRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddDSFMonitorNotifierResponse AddDSFMonitorNotifier(AddDSFMonitorNotifierRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDSFMonitorSitesResponse GetDSFMonitorSites(GetDSFMonitorSitesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateNotifierResponse CreateNotifier(CreateNotifierRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateNotifierResponse UpdateNotifier(UpdateNotifierRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneNotifierResponse GetOneNotifier(GetOneNotifierRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetNotifiersResponse GetNotifiers(GetNotifiersRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneNotifierResponse DeleteOneNotifier(DeleteOneNotifierRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateConfigLimitResponse CreateConfigLimit(CreateConfigLimitRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneConfigLimitResponse GetOneConfigLimit(GetOneConfigLimitRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetConfigLimitsResponse GetConfigLimits(GetConfigLimitsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateConfigLimitResponse UpdateConfigLimit(UpdateConfigLimitRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneConfigLimitResponse DeleteOneConfigLimit(DeleteOneConfigLimitRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreatePermissionGroupResponse CreatePermissionGroup(CreatePermissionGroupRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOnePermissionGroupResponse GetOnePermissionGroup(GetOnePermissionGroupRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetPermissionGroupsResponse GetPermissionGroups(GetPermissionGroupsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOnePermissionGroupResponse DeleteOnePermissionGroup(DeleteOnePermissionGroupRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdatePermissionGroupResponse UpdatePermissionGroup(UpdatePermissionGroupRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCustomerPermissionsResponse GetCustomerPermissions(GetCustomerPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetUserPermissionsResponse GetUserPermissions(GetUserPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CheckPermissionsResponse CheckPermissions(CheckPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddPermissionGroupUsersResponse AddPermissionGroupUsers(AddPermissionGroupUsersRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetPermissionGroupUsersResponse SetPermissionGroupUsers(SetPermissionGroupUsersRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RemovePermissionGroupUsersResponse RemovePermissionGroupUsers(RemovePermissionGroupUsersRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddPermissionGroupSubgroupsResponse AddPermissionGroupSubgroups(AddPermissionGroupSubgroupsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetPermissionGroupSubgroupsResponse SetPermissionGroupSubgroups(SetPermissionGroupSubgroupsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RemovePermissionGroupSubgroupsResponse RemovePermissionGroupSubgroups(RemovePermissionGroupSubgroupsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddPermissionGroupPermissionsResponse AddPermissionGroupPermissions(AddPermissionGroupPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetPermissionGroupPermissionsResponse SetPermissionGroupPermissions(SetPermissionGroupPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RemovePermissionGroupPermissionsResponse RemovePermissionGroupPermissions(RemovePermissionGroupPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddPermissionGroupZonesResponse AddPermissionGroupZones(AddPermissionGroupZonesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetPermissionGroupZonesResponse SetPermissionGroupZones(SetPermissionGroupZonesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RemovePermissionGroupZonesResponse RemovePermissionGroupZones(RemovePermissionGroupZonesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddUserGroupsResponse AddUserGroups(AddUserGroupsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetUserGroupsResponse SetUserGroups(SetUserGroupsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RemoveUserGroupsResponse RemoveUserGroups(RemoveUserGroupsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddUserZonesResponse AddUserZones(AddUserZonesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetUserZonesResponse SetUserZones(SetUserZonesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RemoveUserZonesResponse RemoveUserZones(RemoveUserZonesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddUserPermissionsResponse AddUserPermissions(AddUserPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetUserPermissionsResponse SetUserPermissions(SetUserPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RemoveUserPermissionsResponse RemoveUserPermissions(RemoveUserPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddUserForbidsResponse AddUserForbids(AddUserForbidsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetUserForbidsResponse SetUserForbids(SetUserForbidsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RemoveUserForbidsResponse RemoveUserForbids(RemoveUserForbidsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddCustomerPermissionsResponse AddCustomerPermissions(AddCustomerPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetCustomerPermissionsResponse SetCustomerPermissions(SetCustomerPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RemoveCustomerPermissionsResponse RemoveCustomerPermissions(RemoveCustomerPermissionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddCustomerForbidsResponse AddCustomerForbids(AddCustomerForbidsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetCustomerForbidsResponse SetCustomerForbids(SetCustomerForbidsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RemoveCustomerForbidsResponse RemoveCustomerForbids(RemoveCustomerForbidsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetHostStatsFlagsResponse GetHostStatsFlags(GetHostStatsFlagsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetHostStatsFlagsResponse SetHostStatsFlags(SetHostStatsFlagsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateTSIGKeyResponse CreateTSIGKey(CreateTSIGKeyRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneTSIGKeyResponse GetOneTSIGKey(GetOneTSIGKeyRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetTSIGKeysResponse GetTSIGKeys(GetTSIGKeysRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateTSIGKeyResponse UpdateTSIGKey(UpdateTSIGKeyRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneTSIGKeyResponse DeleteOneTSIGKey(DeleteOneTSIGKeyRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateZoneResponse CreateZone(CreateZoneRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneZoneResponse GetOneZone(GetOneZoneRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetZonesResponse GetZones(GetZonesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneZoneResponse DeleteOneZone(DeleteOneZoneRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateSecondaryZoneResponse CreateSecondaryZone(CreateSecondaryZoneRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateSecondaryResponse UpdateSecondary(UpdateSecondaryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ActivateSecondaryResponse ActivateSecondary(ActivateSecondaryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeactivateSecondaryResponse DeactivateSecondary(DeactivateSecondaryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RetransferSecondaryResponse RetransferSecondary(RetransferSecondaryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneSecondaryResponse GetOneSecondary(GetOneSecondaryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetSecondariesResponse GetSecondaries(GetSecondariesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetZoneApexResponse GetZoneApex(GetZoneApexRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateARecordResponse CreateARecord(CreateARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneARecordResponse GetOneARecord(GetOneARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetARecordsResponse GetARecords(GetARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateARecordResponse UpdateARecord(UpdateARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteARecordsResponse DeleteARecords(DeleteARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneARecordResponse DeleteOneARecord(DeleteOneARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateAAAARecordResponse CreateAAAARecord(CreateAAAARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneAAAARecordResponse GetOneAAAARecord(GetOneAAAARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetAAAARecordsResponse GetAAAARecords(GetAAAARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateAAAARecordResponse UpdateAAAARecord(UpdateAAAARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteAAAARecordsResponse DeleteAAAARecords(DeleteAAAARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneAAAARecordResponse DeleteOneAAAARecord(DeleteOneAAAARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateALIASRecordResponse CreateALIASRecord(CreateALIASRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneALIASRecordResponse GetOneALIASRecord(GetOneALIASRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetALIASRecordsResponse GetALIASRecords(GetALIASRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateALIASRecordResponse UpdateALIASRecord(UpdateALIASRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteALIASRecordsResponse DeleteALIASRecords(DeleteALIASRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneALIASRecordResponse DeleteOneALIASRecord(DeleteOneALIASRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateCAARecordResponse CreateCAARecord(CreateCAARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneCAARecordResponse GetOneCAARecord(GetOneCAARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCAARecordsResponse GetCAARecords(GetCAARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateCAARecordResponse UpdateCAARecord(UpdateCAARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteCAARecordsResponse DeleteCAARecords(DeleteCAARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneCAARecordResponse DeleteOneCAARecord(DeleteOneCAARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateCDNSKEYRecordResponse CreateCDNSKEYRecord(CreateCDNSKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneCDNSKEYRecordResponse GetOneCDNSKEYRecord(GetOneCDNSKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCDNSKEYRecordsResponse GetCDNSKEYRecords(GetCDNSKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateCDNSKEYRecordResponse UpdateCDNSKEYRecord(UpdateCDNSKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteCDNSKEYRecordsResponse DeleteCDNSKEYRecords(DeleteCDNSKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneCDNSKEYRecordResponse DeleteOneCDNSKEYRecord(DeleteOneCDNSKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateCDSRecordResponse CreateCDSRecord(CreateCDSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneCDSRecordResponse GetOneCDSRecord(GetOneCDSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCDSRecordsResponse GetCDSRecords(GetCDSRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateCDSRecordResponse UpdateCDSRecord(UpdateCDSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteCDSRecordsResponse DeleteCDSRecords(DeleteCDSRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneCDSRecordResponse DeleteOneCDSRecord(DeleteOneCDSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateCERTRecordResponse CreateCERTRecord(CreateCERTRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneCERTRecordResponse GetOneCERTRecord(GetOneCERTRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCERTRecordsResponse GetCERTRecords(GetCERTRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateCERTRecordResponse UpdateCERTRecord(UpdateCERTRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteCERTRecordsResponse DeleteCERTRecords(DeleteCERTRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneCERTRecordResponse DeleteOneCERTRecord(DeleteOneCERTRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateCNAMERecordResponse CreateCNAMERecord(CreateCNAMERecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneCNAMERecordResponse GetOneCNAMERecord(GetOneCNAMERecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCNAMERecordsResponse GetCNAMERecords(GetCNAMERecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateCNAMERecordResponse UpdateCNAMERecord(UpdateCNAMERecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteKEYRecordsResponse DeleteKEYRecords(DeleteKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneKEYRecordResponse DeleteOneKEYRecord(DeleteOneKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateKXRecordResponse CreateKXRecord(CreateKXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneKXRecordResponse GetOneKXRecord(GetOneKXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetKXRecordsResponse GetKXRecords(GetKXRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateKXRecordResponse UpdateKXRecord(UpdateKXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteKXRecordsResponse DeleteKXRecords(DeleteKXRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneKXRecordResponse DeleteOneKXRecord(DeleteOneKXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateLOCRecordResponse CreateLOCRecord(CreateLOCRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneLOCRecordResponse GetOneLOCRecord(GetOneLOCRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetLOCRecordsResponse GetLOCRecords(GetLOCRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateLOCRecordResponse UpdateLOCRecord(UpdateLOCRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteLOCRecordsResponse DeleteLOCRecords(DeleteLOCRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneLOCRecordResponse DeleteOneLOCRecord(DeleteOneLOCRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateMXRecordResponse CreateMXRecord(CreateMXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneMXRecordResponse GetOneMXRecord(GetOneMXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetMXRecordsResponse GetMXRecords(GetMXRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateMXRecordResponse UpdateMXRecord(UpdateMXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteMXRecordsResponse DeleteMXRecords(DeleteMXRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneMXRecordResponse DeleteOneMXRecord(DeleteOneMXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateNAPTRRecordResponse CreateNAPTRRecord(CreateNAPTRRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneNAPTRRecordResponse GetOneNAPTRRecord(GetOneNAPTRRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetNAPTRRecordsResponse GetNAPTRRecords(GetNAPTRRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateNAPTRRecordResponse UpdateNAPTRRecord(UpdateNAPTRRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteNAPTRRecordsResponse DeleteNAPTRRecords(DeleteNAPTRRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneNAPTRRecordResponse DeleteOneNAPTRRecord(DeleteOneNAPTRRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateNSAPRecordResponse CreateNSAPRecord(CreateNSAPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneNSAPRecordResponse GetOneNSAPRecord(GetOneNSAPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetNSAPRecordsResponse GetNSAPRecords(GetNSAPRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateNSAPRecordResponse UpdateNSAPRecord(UpdateNSAPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteNSAPRecordsResponse DeleteNSAPRecords(DeleteNSAPRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneNSAPRecordResponse DeleteOneNSAPRecord(DeleteOneNSAPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreatePOLICYRecordResponse CreatePOLICYRecord(CreatePOLICYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOnePOLICYRecordResponse GetOnePOLICYRecord(GetOnePOLICYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetPOLICYRecordsResponse GetPOLICYRecords(GetPOLICYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdatePOLICYRecordResponse UpdatePOLICYRecord(UpdatePOLICYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeletePOLICYRecordsResponse DeletePOLICYRecords(DeletePOLICYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOnePOLICYRecordResponse DeleteOnePOLICYRecord(DeleteOnePOLICYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreatePTRRecordResponse CreatePTRRecord(CreatePTRRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOnePTRRecordResponse GetOnePTRRecord(GetOnePTRRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetPTRRecordsResponse GetPTRRecords(GetPTRRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdatePTRRecordResponse UpdatePTRRecord(UpdatePTRRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeletePTRRecordsResponse DeletePTRRecords(DeletePTRRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOnePTRRecordResponse DeleteOnePTRRecord(DeleteOnePTRRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreatePXRecordResponse CreatePXRecord(CreatePXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOnePXRecordResponse GetOnePXRecord(GetOnePXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetPXRecordsResponse GetPXRecords(GetPXRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdatePXRecordResponse UpdatePXRecord(UpdatePXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeletePXRecordsResponse DeletePXRecords(DeletePXRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOnePXRecordResponse DeleteOnePXRecord(DeleteOnePXRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateRPRecordResponse CreateRPRecord(CreateRPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneRPRecordResponse GetOneRPRecord(GetOneRPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetRPRecordsResponse GetRPRecords(GetRPRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateRPRecordResponse UpdateRPRecord(UpdateRPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteRPRecordsResponse DeleteRPRecords(DeleteRPRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneRPRecordResponse DeleteOneRPRecord(DeleteOneRPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateSPFRecordResponse CreateSPFRecord(CreateSPFRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneSPFRecordResponse GetOneSPFRecord(GetOneSPFRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetSPFRecordsResponse GetSPFRecords(GetSPFRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateSPFRecordResponse UpdateSPFRecord(UpdateSPFRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteSPFRecordsResponse DeleteSPFRecords(DeleteSPFRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneSPFRecordResponse DeleteOneSPFRecord(DeleteOneSPFRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateSRVRecordResponse CreateSRVRecord(CreateSRVRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneSRVRecordResponse GetOneSRVRecord(GetOneSRVRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetSRVRecordsResponse GetSRVRecords(GetSRVRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateSRVRecordResponse UpdateSRVRecord(UpdateSRVRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteSRVRecordsResponse DeleteSRVRecords(DeleteSRVRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneSRVRecordResponse DeleteOneSRVRecord(DeleteOneSRVRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateSSHFPRecordResponse CreateSSHFPRecord(CreateSSHFPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneSSHFPRecordResponse GetOneSSHFPRecord(GetOneSSHFPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetSSHFPRecordsResponse GetSSHFPRecords(GetSSHFPRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateSSHFPRecordResponse UpdateSSHFPRecord(UpdateSSHFPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteSSHFPRecordsResponse DeleteSSHFPRecords(DeleteSSHFPRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneSSHFPRecordResponse DeleteOneSSHFPRecord(DeleteOneSSHFPRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateTLSARecordResponse CreateTLSARecord(CreateTLSARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneTLSARecordResponse GetOneTLSARecord(GetOneTLSARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetTLSARecordsResponse GetTLSARecords(GetTLSARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateTLSARecordResponse UpdateTLSARecord(UpdateTLSARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteTLSARecordsResponse DeleteTLSARecords(DeleteTLSARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneTLSARecordResponse DeleteOneTLSARecord(DeleteOneTLSARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateTXTRecordResponse CreateTXTRecord(CreateTXTRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneTXTRecordResponse GetOneTXTRecord(GetOneTXTRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetTXTRecordsResponse GetTXTRecords(GetTXTRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateTXTRecordResponse UpdateTXTRecord(UpdateTXTRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteTXTRecordsResponse DeleteTXTRecords(DeleteTXTRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneTXTRecordResponse DeleteOneTXTRecord(DeleteOneTXTRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneSOARecordResponse GetOneSOARecord(GetOneSOARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetSOARecordsResponse GetSOARecords(GetSOARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateSOARecordResponse UpdateSOARecord(UpdateSOARecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateNSRecordResponse CreateNSRecord(CreateNSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneNSRecordResponse GetOneNSRecord(GetOneNSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetNSRecordsResponse GetNSRecords(GetNSRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateNSRecordResponse UpdateNSRecord(UpdateNSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteNSRecordsResponse DeleteNSRecords(DeleteNSRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneNSRecordResponse DeleteOneNSRecord(DeleteOneNSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceARecordsResponse ReplaceARecords(ReplaceARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceAAAARecordsResponse ReplaceAAAARecords(ReplaceAAAARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceALIASRecordsResponse ReplaceALIASRecords(ReplaceALIASRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceCAARecordsResponse ReplaceCAARecords(ReplaceCAARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceCDNSKEYRecordsResponse ReplaceCDNSKEYRecords(ReplaceCDNSKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceCDSRecordsResponse ReplaceCDSRecords(ReplaceCDSRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceCERTRecordsResponse ReplaceCERTRecords(ReplaceCERTRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceCNAMERecordsResponse ReplaceCNAMERecords(ReplaceCNAMERecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceCSYNCRecordsResponse ReplaceCSYNCRecords(ReplaceCSYNCRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceDHCIDRecordsResponse ReplaceDHCIDRecords(ReplaceDHCIDRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceDNAMERecordsResponse ReplaceDNAMERecords(ReplaceDNAMERecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceDNSKEYRecordsResponse ReplaceDNSKEYRecords(ReplaceDNSKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceDSRecordsResponse ReplaceDSRecords(ReplaceDSRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceIPSECKEYRecordsResponse ReplaceIPSECKEYRecords(ReplaceIPSECKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceKEYRecordsResponse ReplaceKEYRecords(ReplaceKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceKXRecordsResponse ReplaceKXRecords(ReplaceKXRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceLOCRecordsResponse ReplaceLOCRecords(ReplaceLOCRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceMXRecordsResponse ReplaceMXRecords(ReplaceMXRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceNAPTRRecordsResponse ReplaceNAPTRRecords(ReplaceNAPTRRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceNSAPRecordsResponse ReplaceNSAPRecords(ReplaceNSAPRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplacePOLICYRecordsResponse ReplacePOLICYRecords(ReplacePOLICYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplacePTRRecordsResponse ReplacePTRRecords(ReplacePTRRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplacePXRecordsResponse ReplacePXRecords(ReplacePXRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceRPRecordsResponse ReplaceRPRecords(ReplaceRPRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceSPFRecordsResponse ReplaceSPFRecords(ReplaceSPFRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceSRVRecordsResponse ReplaceSRVRecords(ReplaceSRVRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceSSHFPRecordsResponse ReplaceSSHFPRecords(ReplaceSSHFPRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceTLSARecordsResponse ReplaceTLSARecords(ReplaceTLSARecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceTXTRecordsResponse ReplaceTXTRecords(ReplaceTXTRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ReplaceNSRecordsResponse ReplaceNSRecords(ReplaceNSRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetANYRecordsResponse GetANYRecords(GetANYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetAllRecordsResponse GetAllRecords(GetAllRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetAllAliasQNamesResponse GetAllAliasQNames(GetAllAliasQNamesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneUserResponse GetOneUser(GetOneUserRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneUserResponse DeleteOneUser(DeleteOneUserRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateUserResponse CreateUser(CreateUserRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateUserResponse UpdateUser(UpdateUserRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetUsersResponse GetUsers(GetUsersRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetUpdateUsersResponse GetUpdateUsers(GetUpdateUsersRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateUpdateUserResponse UpdateUpdateUser(UpdateUpdateUserRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneUpdateUserResponse DeleteOneUpdateUser(DeleteOneUpdateUserRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateUserPasswordResponse UpdateUserPassword(UpdateUserPasswordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        BlockUserResponse BlockUser(BlockUserRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UnblockUserResponse UnblockUser(UnblockUserRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateContactResponse CreateContact(CreateContactRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneContactResponse GetOneContact(GetOneContactRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetContactsResponse GetContacts(GetContactsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneContactResponse DeleteOneContact(DeleteOneContactRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateContactResponse UpdateContact(UpdateContactRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateCustomerResponse CreateCustomer(CreateCustomerRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateCustomerResponse UpdateCustomer(UpdateCustomerRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneCustomerResponse GetOneCustomer(GetOneCustomerRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCustomersResponse GetCustomers(GetCustomersRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneCustomerResponse DeleteOneCustomer(DeleteOneCustomerRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCustomerPrefsResponse GetCustomerPrefs(GetCustomerPrefsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetCustomerPrefsResponse SetCustomerPrefs(SetCustomerPrefsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCustomerIPACLResponse GetCustomerIPACL(GetCustomerIPACLRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SetCustomerIPACLResponse SetCustomerIPACL(SetCustomerIPACLRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateCustomerOracleMetadataResponse CreateCustomerOracleMetadata(CreateCustomerOracleMetadataRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateCustomerOracleMetadataResponse UpdateCustomerOracleMetadata(UpdateCustomerOracleMetadataRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCustomerOracleMetadataResponse GetCustomerOracleMetadata(GetCustomerOracleMetadataRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteCustomerOracleMetadataResponse DeleteCustomerOracleMetadata(DeleteCustomerOracleMetadataRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateZoneOracleMetadataResponse CreateZoneOracleMetadata(CreateZoneOracleMetadataRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateZoneOracleMetadataResponse UpdateZoneOracleMetadata(UpdateZoneOracleMetadataRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetZoneOracleMetadataResponse GetZoneOracleMetadata(GetZoneOracleMetadataRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteZoneOracleMetadataResponse DeleteZoneOracleMetadata(DeleteZoneOracleMetadataRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDDNSResponse CreateDDNS(CreateDDNSRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDDNSResponse GetOneDDNS(GetOneDDNSRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDDNSsResponse GetDDNSs(GetDDNSsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDDNSResponse UpdateDDNS(UpdateDDNSRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDDNSResponse DeleteOneDDNS(DeleteOneDDNSRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ActivateDDNSResponse ActivateDDNS(ActivateDDNSRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeactivateDDNSResponse DeactivateDDNS(DeactivateDDNSRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ResetDDNSResponse ResetDDNS(ResetDDNSRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetUpdateUserPasswordResponse GetUpdateUserPassword(GetUpdateUserPasswordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDDNSHostResponse CreateDDNSHost(CreateDDNSHostRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateUpdateUserResponse CreateUpdateUser(CreateUpdateUserRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddDDNSResponse AddDDNS(AddDDNSRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateFailoverResponse CreateFailover(CreateFailoverRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneFailoverResponse GetOneFailover(GetOneFailoverRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetFailoversResponse GetFailovers(GetFailoversRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateFailoverResponse UpdateFailover(UpdateFailoverRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneFailoverResponse DeleteOneFailover(DeleteOneFailoverRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ActivateFailoverResponse ActivateFailover(ActivateFailoverRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeactivateFailoverResponse DeactivateFailover(DeactivateFailoverRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RecoverFailoverResponse RecoverFailover(RecoverFailoverRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateLoadBalanceResponse CreateLoadBalance(CreateLoadBalanceRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneLoadBalanceResponse GetOneLoadBalance(GetOneLoadBalanceRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetLoadBalancesResponse GetLoadBalances(GetLoadBalancesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateLoadBalanceResponse UpdateLoadBalance(UpdateLoadBalanceRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneLoadBalanceResponse DeleteOneLoadBalance(DeleteOneLoadBalanceRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ActivateLoadBalanceResponse ActivateLoadBalance(ActivateLoadBalanceRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeactivateLoadBalanceResponse DeactivateLoadBalance(DeactivateLoadBalanceRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RecoverLoadBalanceResponse RecoverLoadBalance(RecoverLoadBalanceRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RecoverLoadBalanceIPResponse RecoverLoadBalanceIP(RecoverLoadBalanceIPRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateLoadBalancePoolEntryResponse CreateLoadBalancePoolEntry(CreateLoadBalancePoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateLoadBalancePoolEntryResponse UpdateLoadBalancePoolEntry(UpdateLoadBalancePoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneLoadBalancePoolEntryResponse GetOneLoadBalancePoolEntry(GetOneLoadBalancePoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetLoadBalancePoolEntriesResponse GetLoadBalancePoolEntries(GetLoadBalancePoolEntriesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneLoadBalancePoolEntryResponse DeleteOneLoadBalancePoolEntry(DeleteOneLoadBalancePoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateGSLBResponse CreateGSLB(CreateGSLBRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneGSLBResponse GetOneGSLB(GetOneGSLBRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetGSLBsResponse GetGSLBs(GetGSLBsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateGSLBResponse UpdateGSLB(UpdateGSLBRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneGSLBResponse DeleteOneGSLB(DeleteOneGSLBRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ActivateGSLBResponse ActivateGSLB(ActivateGSLBRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeactivateGSLBResponse DeactivateGSLB(DeactivateGSLBRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RecoverGSLBResponse RecoverGSLB(RecoverGSLBRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RecoverGSLBIPResponse RecoverGSLBIP(RecoverGSLBIPRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateGSLBRegionResponse CreateGSLBRegion(CreateGSLBRegionRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneGSLBRegionResponse GetOneGSLBRegion(GetOneGSLBRegionRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetGSLBRegionsResponse GetGSLBRegions(GetGSLBRegionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateGSLBRegionResponse UpdateGSLBRegion(UpdateGSLBRegionRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneGSLBRegionResponse DeleteOneGSLBRegion(DeleteOneGSLBRegionRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateGSLBRegionPoolEntryResponse CreateGSLBRegionPoolEntry(CreateGSLBRegionPoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateGSLBRegionPoolEntryResponse UpdateGSLBRegionPoolEntry(UpdateGSLBRegionPoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneGSLBRegionPoolEntryResponse GetOneGSLBRegionPoolEntry(GetOneGSLBRegionPoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetGSLBRegionPoolEntriesResponse GetGSLBRegionPoolEntries(GetGSLBRegionPoolEntriesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneGSLBRegionPoolEntryResponse DeleteOneGSLBRegionPoolEntry(DeleteOneGSLBRegionPoolEntryRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateRTTMResponse CreateRTTM(CreateRTTMRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneRTTMResponse GetOneRTTM(GetOneRTTMRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetRTTMsResponse GetRTTMs(GetRTTMsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateRTTMResponse UpdateRTTM(UpdateRTTMRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneRTTMResponse DeleteOneRTTM(DeleteOneRTTMRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ActivateRTTMResponse ActivateRTTM(ActivateRTTMRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeactivateRTTMResponse DeactivateRTTM(DeactivateRTTMRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RecoverRTTMResponse RecoverRTTM(RecoverRTTMRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RecoverRTTMIPResponse RecoverRTTMIP(RecoverRTTMIPRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetRTTMLogsResponse GetRTTMLogs(GetRTTMLogsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetRTTMRRSetsResponse GetRTTMRRSets(GetRTTMRRSetsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateRTTMRegionResponse CreateRTTMRegion(CreateRTTMRegionRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneRTTMRegionResponse GetOneRTTMRegion(GetOneRTTMRegionRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetRTTMRegionsResponse GetRTTMRegions(GetRTTMRegionsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateRTTMRegionResponse UpdateRTTMRegion(UpdateRTTMRegionRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetJobResponse GetJob(GetJobRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SessionLoginResponse SessionLogin(SessionLoginRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SessionLogoutResponse SessionLogout(SessionLogoutRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SessionIsAliveResponse SessionIsAlive(SessionIsAliveRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        SessionKeepAliveResponse SessionKeepAlive(SessionKeepAliveRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ScopeInResponse ScopeIn(ScopeInRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ScopeAsResponse ScopeAs(ScopeAsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UnscopeResponse Unscope(UnscopeRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetQueryStatsResponse GetQueryStats(GetQueryStatsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateGeoResponse CreateGeo(CreateGeoRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateGeoResponse UpdateGeo(UpdateGeoRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetGeosResponse GetGeos(GetGeosRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneGeoResponse GetOneGeo(GetOneGeoRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneGeoResponse DeleteOneGeo(DeleteOneGeoRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        ActivateGeoResponse ActivateGeo(ActivateGeoRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeactivateGeoResponse DeactivateGeo(DeactivateGeoRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateGeoRegionGroupResponse CreateGeoRegionGroup(CreateGeoRegionGroupRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateGeoRegionGroupResponse UpdateGeoRegionGroup(UpdateGeoRegionGroupRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneGeoRegionGroupResponse DeleteOneGeoRegionGroup(DeleteOneGeoRegionGroupRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetGeoRegionGroupsResponse GetGeoRegionGroups(GetGeoRegionGroupsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneGeoRegionGroupResponse GetOneGeoRegionGroup(GetOneGeoRegionGroupRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateGeoNodeResponse CreateGeoNode(CreateGeoNodeRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneGeoNodeResponse DeleteOneGeoNode(DeleteOneGeoNodeRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetGeoNodesResponse GetGeoNodes(GetGeoNodesRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDSFResponse CreateDSF(CreateDSFRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDSFResponse UpdateDSF(UpdateDSFRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDSFsResponse GetDSFs(GetDSFsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDSFNotifiersResponse GetDSFNotifiers(GetDSFNotifiersRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDSFResponse DeleteOneDSF(DeleteOneDSFRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDSFResponse GetOneDSF(GetOneDSFRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RevertDSFResponse RevertDSF(RevertDSFRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        PublishDSFResponse PublishDSF(PublishDSFRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        AddDSFNotifierResponse AddDSFNotifier(AddDSFNotifierRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        RemoveDSFNotifierResponse RemoveDSFNotifier(RemoveDSFNotifierRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDSFRulesetResponse CreateDSFRuleset(CreateDSFRulesetRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDSFRulesetResponse UpdateDSFRuleset(UpdateDSFRulesetRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDSFRulesetsResponse GetDSFRulesets(GetDSFRulesetsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDSFRulesetResponse GetOneDSFRuleset(GetOneDSFRulesetRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDSFRulesetResponse DeleteOneDSFRuleset(DeleteOneDSFRulesetRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDSFResponsePoolResponse CreateDSFResponsePool(CreateDSFResponsePoolRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDSFResponsePoolResponse UpdateDSFResponsePool(UpdateDSFResponsePoolRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDSFResponsePoolsResponse GetDSFResponsePools(GetDSFResponsePoolsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDSFResponsePoolResponse GetOneDSFResponsePool(GetOneDSFResponsePoolRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDSFResponsePoolResponse DeleteOneDSFResponsePool(DeleteOneDSFResponsePoolRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDSFRecordSetFailoverChainResponse CreateDSFRecordSetFailoverChain(CreateDSFRecordSetFailoverChainRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDSFRecordSetFailoverChainResponse UpdateDSFRecordSetFailoverChain(UpdateDSFRecordSetFailoverChainRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDSFRecordSetFailoverChainsResponse GetDSFRecordSetFailoverChains(GetDSFRecordSetFailoverChainsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteCNAMERecordsResponse DeleteCNAMERecords(DeleteCNAMERecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneCNAMERecordResponse DeleteOneCNAMERecord(DeleteOneCNAMERecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateCSYNCRecordResponse CreateCSYNCRecord(CreateCSYNCRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneCSYNCRecordResponse GetOneCSYNCRecord(GetOneCSYNCRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetCSYNCRecordsResponse GetCSYNCRecords(GetCSYNCRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateCSYNCRecordResponse UpdateCSYNCRecord(UpdateCSYNCRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteCSYNCRecordsResponse DeleteCSYNCRecords(DeleteCSYNCRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneCSYNCRecordResponse DeleteOneCSYNCRecord(DeleteOneCSYNCRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDHCIDRecordResponse CreateDHCIDRecord(CreateDHCIDRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDHCIDRecordResponse GetOneDHCIDRecord(GetOneDHCIDRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDHCIDRecordsResponse GetDHCIDRecords(GetDHCIDRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDHCIDRecordResponse UpdateDHCIDRecord(UpdateDHCIDRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteDHCIDRecordsResponse DeleteDHCIDRecords(DeleteDHCIDRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDHCIDRecordResponse DeleteOneDHCIDRecord(DeleteOneDHCIDRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDNAMERecordResponse CreateDNAMERecord(CreateDNAMERecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDNAMERecordResponse GetOneDNAMERecord(GetOneDNAMERecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDNAMERecordsResponse GetDNAMERecords(GetDNAMERecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDNAMERecordResponse UpdateDNAMERecord(UpdateDNAMERecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteDNAMERecordsResponse DeleteDNAMERecords(DeleteDNAMERecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDNAMERecordResponse DeleteOneDNAMERecord(DeleteOneDNAMERecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDNSKEYRecordResponse CreateDNSKEYRecord(CreateDNSKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDNSKEYRecordResponse GetOneDNSKEYRecord(GetOneDNSKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDNSKEYRecordsResponse GetDNSKEYRecords(GetDNSKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDNSKEYRecordResponse UpdateDNSKEYRecord(UpdateDNSKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteDNSKEYRecordsResponse DeleteDNSKEYRecords(DeleteDNSKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDNSKEYRecordResponse DeleteOneDNSKEYRecord(DeleteOneDNSKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateDSRecordResponse CreateDSRecord(CreateDSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneDSRecordResponse GetOneDSRecord(GetOneDSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetDSRecordsResponse GetDSRecords(GetDSRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateDSRecordResponse UpdateDSRecord(UpdateDSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteDSRecordsResponse DeleteDSRecords(DeleteDSRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneDSRecordResponse DeleteOneDSRecord(DeleteOneDSRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateIPSECKEYRecordResponse CreateIPSECKEYRecord(CreateIPSECKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneIPSECKEYRecordResponse GetOneIPSECKEYRecord(GetOneIPSECKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetIPSECKEYRecordsResponse GetIPSECKEYRecords(GetIPSECKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateIPSECKEYRecordResponse UpdateIPSECKEYRecord(UpdateIPSECKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteIPSECKEYRecordsResponse DeleteIPSECKEYRecords(DeleteIPSECKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        DeleteOneIPSECKEYRecordResponse DeleteOneIPSECKEYRecord(DeleteOneIPSECKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        CreateKEYRecordResponse CreateKEYRecord(CreateKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetOneKEYRecordResponse GetOneKEYRecord(GetOneKEYRecordRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        GetKEYRecordsResponse GetKEYRecords(GetKEYRecordsRequest request);
        [System.ServiceModel.OperationContractAttribute(ReplyAction="*")]
        UpdateKEYRecordResponse UpdateKEYRecord(UpdateKEYRecordRequest request);
    }
}
