using System.Threading;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.Client.ECom.Model;

namespace Belnetia.UnityAPI.SDK.Client.ECom
{
    /// <summary>
    /// Licenses and modules can each be addressed either by license id or by keycode, and both
    /// forms of each operation are exposed side by side. The paired forms share a response type in
    /// two cases: both trial-module adds return AddTrialModuleResponse, and both module deletes
    /// return DeleteModuleResponse. Code that handles the result cannot tell which addressing form
    /// was used from the response type alone. Deleting a license by either form also removes its
    /// child licenses, as the summaries state, so a delete is not limited to the one license named.
    /// Child licenses can only be listed by keycode here; there is no license-id form of that
    /// lookup.
    /// </summary>
    public interface IEComClient
    {
        /// <summary>
        /// Create Licenses
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CreateLicensesResponse> CreateLicensesAsync(CreateLicensesRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Create Trial Licenses
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CreateTrialLicensesResponse> CreateTrialLicensesAsync(CreateTrialLicensesRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Add trial module to a keycode
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<AddTrialModuleResponse> AddTrialModuleForKeycodeAsync(AddTrialModuleForKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Add trial module to a license
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<AddTrialModuleResponse> AddTrialModuleForLicenseIdAsync(AddTrialModuleForLicenseIdRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Delete a license and its children by LicenseId
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<DeleteLicenseByLicenseIdResponse> DeleteLicenseByLicenseIdAsync(DeleteLicenseByLicenseIdRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Delete a license and its children by Keycode
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<DeleteLicenseByKeycodeResponse> DeleteLicenseByKeycodeAsync(DeleteLicenseByKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Delete a module from a license by Keycode
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<DeleteModuleResponse> DeleteModuleByKeycodeAsync(DeleteModuleByKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Delete a module from a license by licenseid
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<DeleteModuleResponse> DeleteModuleByLicenseIdAsync(DeleteModuleByLicenseIdRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get child licenses in bundle by Keycode
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetChildLicensesByKeycodeResponse> GetChildLicensesByKeycodeAsync(GetChildLicensesByKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get a license by LicenseId
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetLicenseByLicenseIdResponse> GetLicenseByLicenseIdAsync(GetLicenseByLicenseIdRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get a license by Keycode
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetLicenseByKeycodeResponse> GetLicenseByKeycodeAsync(GetLicenseByKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Get orders associated with a vendorcode
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetOrdersByVendorCodeResponse> GetOrdersByVendorCodeAsync(GetOrdersByVendorCodeRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Update a license by LicenseId
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<UpdateLicenseByLicenseIdResponse> UpdateLicenseByLicenseIdAsync(UpdateLicenseByLicenseIdRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Update a license by Keycode
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<UpdateLicenseByKeycodeResponse> UpdateLicenseByKeycodeAsync(UpdateLicenseByKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken));
    }
}
