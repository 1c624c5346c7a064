using System.Threading;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.Client.SkyStatus.Model;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus
{
    public interface ISkyStatusClient
    {
        /// <summary>
        /// Get status and version information about an endpoint
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetEndpointStatusResponse> GetEndpointStatusAsync(GetEndpointStatusRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get endpoint status in a GSM infrastructure
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetEndpointStatusGSMResponse> GetEndpointStatusGSMAsync(GetEndpointStatusGSMRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get License Information
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetLicenseStatusResponse> GetLicenseStatusAsync(GetLicenseStatusRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get License Information
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetLicenseStatusGSMResponse> GetLicenseStatusGSMAsync(GetLicenseStatusGSMRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get usage report for all sites under a GSM parent/reseller
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetUsageReportGSMResponse> GetUsageReportGSMAsync(GetUsageReportGSMRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get usage details for sites belonging to a GSM account hierarchy
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetUsageReportGSMSitesResponse> GetUsageReportGSMSitesAsync(GetUsageReportGSMSitesRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get usage details for sites belonging to a GSM account hierarchy, and their endpoint then grouped by site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetUsageReportGSMSitesResponse> GetUsageReportGSMSitesBySiteAsync(GetUsageReportGSMSitesBySiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get usage details for Endpoints that belong to sites in a GSM account hierarchy
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetUsageReportGSMEndpointsResponse> GetUsageReportGSMEndpointsAsync(GetUsageReportGSMEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get usage details for Endpoints that belong to sites in a GSM account hierarchy, and their sites then grouped by endpoints
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetUsageReportGSMEndpointsResponse> GetUsageReportGSMEndpointsBySiteAsync(GetUsageReportGSMEndpointsBySiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get DNSP usage report for all sites under a GSM parent/reseller
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPUsageReportGSMResponse> GetDNSPUsageReportGSMAsync(GetDNSPUsageReportGSMRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get DNSP usage details for sites belonging to a GSM account hierarchy
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPUsageReportGSMSitesResponse> GetDNSPUsageReportGSMSitesAsync(GetDNSPUsageReportGSMSitesRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get DNSP usage details for sites belonging to a GSM account hierarchy, and their endpoints then grouped by site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetDNSPUsageReportGSMSitesResponse> GetDNSPUsageReportGSMSitesBySiteAsync(GetDNSPUsageReportGSMSitesBySiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get WSAT usage report for all sites under a GSM parent/reseller
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetWSATUsageReportGSMResponse> GetWSATUsageReportGSMAsync(GetWSATUsageReportGSMRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get WSAT usage details for sites belonging to a GSM account hierarchy
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetWSATUsageReportGSMSitesResponse> GetWSATUsageReportGSMSitesAsync(GetWSATUsageReportGSMSitesRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get WSAT usage details for sites belonging to a GSM account hierarchy, and their endpoints then grouped by site
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetWSATUsageReportGSMSitesResponse> GetWSATUsageReportGSMSitesBySiteAsync(GetWSATUsageReportGSMSitesBySiteRequest request, CancellationToken cancellationToken = default(CancellationToken));
    }
}
