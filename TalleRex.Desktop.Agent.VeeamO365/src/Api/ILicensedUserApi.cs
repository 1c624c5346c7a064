using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ILicensedUserApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="organizationId"> (optional)</param>
        /// <param name="name"> (optional)</param>
        /// <returns>PageOfRESTLicensedUser</returns>
        PageOfRESTLicensedUser LicensedUserGet (int? limit = null, int? offset = null, string organizationId = null, string name = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="organizationId"> (optional)</param>
        /// <param name="name"> (optional)</param>
        /// <returns>ApiResponse of PageOfRESTLicensedUser</returns>
        ApiResponse<PageOfRESTLicensedUser> LicensedUserGetWithHttpInfo (int? limit = null, int? offset = null, string organizationId = null, string name = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void LicensedUserRemove (string licensedUserId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> LicensedUserRemoveWithHttpInfo (string licensedUserId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="organizationId"> (optional)</param>
        /// <param name="name"> (optional)</param>
        /// <returns>Task of PageOfRESTLicensedUser</returns>
        System.Threading.Tasks.Task<PageOfRESTLicensedUser> LicensedUserGetAsync (int? limit = null, int? offset = null, string organizationId = null, string name = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="limit">maximum number of objects that can be returned in response (optional)</param>
        /// <param name="offset">zero-based index of the first object in the collection to return. 0 by default (optional)</param>
        /// <param name="organizationId"> (optional)</param>
        /// <param name="name"> (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTLicensedUser)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTLicensedUser>> LicensedUserGetAsyncWithHttpInfo (int? limit = null, int? offset = null, string organizationId = null, string name = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task LicensedUserRemoveAsync (string licensedUserId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> LicensedUserRemoveAsyncWithHttpInfo (string licensedUserId);
        #endregion Asynchronous Operations
    }
}
