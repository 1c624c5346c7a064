/*
 * Declares one read of an organization's licensing information, keyed by a nullable Guid, in sync,
 * async and WithHttpInfo forms.
 */
using System;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationLicensingInformationApi : IApiAccessor
    {
        /// <summary>
        /// Although the name says GetLicenseCount, the result is the whole
        /// RESTOrganizationLicensingInformation model, not a number.
        /// </summary>
        RESTOrganizationLicensingInformation OrganizationLicensingInformationGetLicenseCount(Guid? organizationId);
        ApiResponse<RESTOrganizationLicensingInformation> OrganizationLicensingInformationGetLicenseCountWithHttpInfo(Guid? organizationId);
        System.Threading.Tasks.Task<RESTOrganizationLicensingInformation> OrganizationLicensingInformationGetLicenseCountAsync(Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<RESTOrganizationLicensingInformation>> OrganizationLicensingInformationGetLicenseCountAsyncWithHttpInfo(Guid? organizationId);
    }
}
