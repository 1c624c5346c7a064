using System.Threading;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.Client.Console.Model;

namespace Belnetia.UnityAPI.SDK.Client.Console
{
    public interface IConsoleClient
    {
        /// <summary>
        /// Update Site Admins
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<SetGSMSiteAdminsResponse> SetGSMSiteAdminsAsync(SetGSMSiteAdminsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Convert a trial site to a paid site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ConvertTrialGSMSiteResponse> ConvertTrialGSMSiteAsync(ConvertTrialGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Create GSM Site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CreateGSMSiteResponse> CreateGSMSiteAsync(CreateGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Create a site group
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CreateGSMSiteGroupResponse> CreateGSMSiteGroupAsync(CreateGSMSiteGroupRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Deactivate a GSM Site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<DeactivateGSMSiteResponse> DeactivateGSMSiteAsync(DeactivateGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Delete a site group
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<DeleteGSMSiteGroupResponse> DeleteGSMSiteGroupAsync(DeleteGSMSiteGroupRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Edit GSM site details
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<EditGSMSiteResponse> EditGSMSiteAsync(EditGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Edit a site group
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<EditGSMSiteGroupResponse> EditGSMSiteGroupAsync(EditGSMSiteGroupRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get Admin Info
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMAdminResponse> GetGSMAdminAsync(GetGSMAdminRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get Admin List
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMAdminsResponse> GetGSMAdminsAsync(GetGSMAdminsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get a list of endpoints in a group
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMGroupEndpointsResponse> GetGSMGroupEndpointsAsync(GetGSMGroupEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get list of policies
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMPoliciesResponse> GetGSMPoliciesAsync(GetGSMPoliciesRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get Policy
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMPolicyResponse> GetGSMPolicyAsync(GetGSMPolicyRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get Site Admin
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSiteAdminResponse> GetGSMSiteAdminAsync(GetGSMSiteAdminRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get Site Admins
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSiteAdminsResponse> GetGSMSiteAdminsAsync(GetGSMSiteAdminsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Lookup Key Code and return site details
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<LookupGSMSiteResponse> LookupGSMSiteAsync(LookupGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get GSM Site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSiteResponse> GetGSMSiteAsync(GetGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get the details of an endpoint
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSiteEndpointResponse> GetGSMSiteEndpointAsync(GetGSMSiteEndpointRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get a list of endpoints below a site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSiteEndpointsResponse> GetGSMSiteEndpointsAsync(GetGSMSiteEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get a site group
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSiteGroupResponse> GetGSMSiteGroupAsync(GetGSMSiteGroupRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get a list of site groups
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSiteGroupsResponse> GetGSMSiteGroupsAsync(GetGSMSiteGroupsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get a list of policies in a site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSitePoliciesResponse> GetGSMSitePoliciesAsync(GetGSMSitePoliciesRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get a specific policy
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSitePolicyResponse> GetGSMSitePolicyAsync(GetGSMSitePolicyRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get Sites
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSitesResponse> GetGSMSitesAsync(GetGSMSitesRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Update endpoints in a group
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<SetGroupEndpointsResponse> SetGroupEndpointsAsync(SetGroupEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Update policy endpoints
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<SetPolicyEndpointsResponse> SetPolicyEndpointsAsync(SetPolicyEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Update policy group endpoints
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<SetPolicyGroupEndpointsResponse> SetPolicyGroupEndpointsAsync(SetPolicyGroupEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Suspend a GSM Site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<SuspendGSMSiteResponse> SuspendGSMSiteAsync(SuspendGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Un-Suspend a GSM Site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ResumeGSMSiteResponse> ResumeGSMSiteAsync(ResumeGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get commands to an account
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetCommandsResponse> GetCommandsAsync(GetCommandsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Endpoint related command list
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetEndpointCommandsResponse> GetEndpointCommandsAsync(GetEndpointCommandsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Group related command list
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGroupCommandsResponse> GetGroupCommandsAsync(GetGroupCommandsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Send a command to an endpoint
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<SendEndpointCommandResponse> SendEndpointCommandAsync(SendEndpointCommandRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Send a command to a group/multiple endpoints
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<SendGroupEndpointsCommandResponse> SendGroupEndpointsCommandAsync(SendGroupEndpointsCommandRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Deactivate By Endpoint Id
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<DeactivateEndpointsResponse> DeactivateEndpointsAsync(DeactivateEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// ReActivate Endpoint(s)
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ReactivateEndpointsResponse> ReactivateEndpointsAsync(ReactivateEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Deactivate All Endpoints In a Group
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<DeactivateGroupEndpointsResponse> DeactivateGroupEndpointsAsync(DeactivateGroupEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Add GSM Administrator
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<AddAdminResponse> AddAdminAsync(AddAdminRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Add GSM Administrator Status
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<AddAdminStatusResponse> AddAdminStatusAsync(AddAdminStatusRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get Site Threat History
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetThreatHistorySiteResponse> GetThreatHistorySiteAsync(GetThreatHistorySiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get Group Threat History
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetThreatHistoryGroupResponse> GetThreatHistoryGroupAsync(GetThreatHistoryGroupRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get Endpoint Threat History
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetThreatHistoryEndpointResponse> GetThreatHistoryEndpointAsync(GetThreatHistoryEndpointRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get GSM Details
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMDetailsResponse> GetGSMDetailsAsync(GetGSMDetailsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Single Sign On Login URL
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSSOTokenResponse> GetGSMSSOTokenAsync(GetGSMSSOTokenRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Single Sign On URL
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetGSMSiteSSOTokenResponse> GetGSMSiteSSOTokenAsync(GetGSMSiteSSOTokenRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get categories for a site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPCategoriesResponse> GetDNSPCategoriesAsync(GetDNSPCategoriesRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get DNS Protection Policies default settings specified in CISP
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPGlobalPoliciesResponse> GetDNSPGlobalPoliciesAsync(GetDNSPGlobalPoliciesRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get Single DNS Protection Global Policy using Id
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPGlobalPoliciesResponse> GetDNSPGlobalPolicyAsync(GetDNSPGlobalPolicyRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get DNS Protection Policy IP-whitelist, IP-blacklist, URL-whitelist, URL-blacklist mappings
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPPolicyMappingsResponse> GetDNSPPolicyMappingsAsync(GetDNSPPolicyMappingsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get single DNS Protection Policy IP-whitelist, IP-blacklist, URL-whitelist, URL-blacklist mapping
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPPolicyMappingsResponse> GetDNSPPolicyMappingAsync(GetDNSPPolicyMappingRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Create DNS Protection Policy IP-whitelist, IP-blacklist, URL-whitelist, URL-blacklist mappings
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CreateDNSPPolicyMappingResponse> CreateDNSPPolicyMappingAsync(CreateDNSPPolicyMappingRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Edit DNS Protection Policy IP-whitelist, IP-blacklist, URL-whitelist, URL-blacklist mappings
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<EditDNSPPolicyMappingResponse> EditDNSPPolicyMappingAsync(EditDNSPPolicyMappingRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Delete DNS Protection Policy IP-whitelist, IP-blacklist, URL-whitelist, URL-blacklist mappings
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<DeleteDNSPPolicyMappingResponse> DeleteDNSPPolicyMappingAsync(DeleteDNSPPolicyMappingRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Gets the list of available block reasons
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPBlockReasonsResponse> GetDNSPBlockReasonsAsync(GetDNSPBlockReasonsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get the aggregated DNS Protection usage reports for allowed and blocked queries
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPGSMTrafficSummaryResponse> GetDNSPGSMTrafficSummaryAsync(GetDNSPGSMTrafficSummaryRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get all DNS Protection usage reports for allowed and blocked queries
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPGSMSiteTrafficSummaryResponse> GetDNSPGSMSiteTrafficSummaryAsync(GetDNSPGSMSiteTrafficSummaryRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get DNS Protection detailed usage reports for blocked queries, excluding CRITICAL Malware
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPGSMSiteBlockedTrafficResponse> GetDNSPGSMSiteBlockedTrafficAsync(GetDNSPGSMSiteBlockedTrafficRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get HTTP/HTTPS traffic by Belnetia Category Id (ie. Computing=1, Financial Services=2, Oversharing=3,..,Unrated=32)
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPGSMSiteTrafficByCategoryResponse> GetDNSPGSMSiteTrafficByCategoryAsync(GetDNSPGSMSiteTrafficByCategoryRequest request, CancellationToken cancellationToken = default(CancellationToken));
    }
}
