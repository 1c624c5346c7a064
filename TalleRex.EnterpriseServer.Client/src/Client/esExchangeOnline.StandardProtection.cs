/*
 * Wraps the server's standard protection operations for Microsoft 365 security as client calls,
 * each posting to an "esExchangeOnline/..." endpoint resolved through EnviromentHelper.GetUri.
 * Every method follows the same path: build the body, send it with SendPostRequestAsync, throw the
 * response's own exception when IsSuccess is false, and otherwise return the response Data if the
 * operation has a result. The synchronous variants wrap the same asynchronous send in
 * AsyncHelpers.RunSync and hit the same endpoint as their Async partners, so the two forms of a
 * call differ only in how the caller waits.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Defines the <see cref="esExchangeOnline" />.
    /// </summary>
    public partial class esExchangeOnline : ServiceProxy
    {
        /// <summary>
        /// Executes the Microsoft365SecurityStandardProtectionSettingsIsConfiguredAsync operation asynchronously.
        /// </summary>
        /// <param name="itemId">The itemId<see cref="int"/>.</param>
        /// <param name="configs">The configs<see cref="EsEoStandardProtectionPolicyConfigs"/>.</param>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        public async Task<bool> Microsoft365SecurityStandardProtectionSettingsIsConfiguredAsync(int itemId, EsEoStandardProtectionPolicyConfigs configs)
        {
            // The anonymous object carries itemId and configs together as one posted body, so its
            // property names form the field names the server receives. The first type argument,
            // bool, is the type read back into response.Data.
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecurityStandardProtectionSettingsIsConfigured"), new { itemId = itemId, configs = configs });
            // A failed call never returns false here: it throws, so a false result always comes
            // from a successful response.
            if (!response.IsSuccess)
            {
                // The exception is built by the response itself, so callers see whatever error
                // detail the server call produced rather than a generic failure.
                throw response.GetException();
            }

            // Data is read only after the success check, so it holds the server's answer and not a
            // default value left by a failed call.
            return response.Data;
        }

        /// <summary>
        /// Executes the Microsoft365SecurityStandardProtectionSettingsConfigure operation.
        /// </summary>
        /// <param name="itemId">The itemId<see cref="int"/>.</param>
        /// <param name="configs">The configs<see cref="EsEoStandardProtectionPolicyConfigs"/>.</param>
        public void Microsoft365SecurityStandardProtectionSettingsConfigure(int itemId, EsEoStandardProtectionPolicyConfigs configs)
        {
            // RunSync blocks the calling thread until the post finishes. The non-generic send
            // returns a plain ApiResponse with no data, so this method can only succeed silently
            // or throw.
            var response = AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecurityStandardProtectionSettingsConfigure"), new { itemId = itemId, configs = configs }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Executes the Microsoft365SecurityStandardProtectionSettingsConfigureAsync operation asynchronously.
        /// </summary>
        /// <param name="itemId">The itemId<see cref="int"/>.</param>
        /// <param name="configs">The configs<see cref="EsEoStandardProtectionPolicyConfigs"/>.</param>
        public async Task Microsoft365SecurityStandardProtectionSettingsConfigureAsync(int itemId, EsEoStandardProtectionPolicyConfigs configs)
        {
            // Posts to the same Configure endpoint as the synchronous method with an identical
            // body, so changes to the request shape must be made in both places.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecurityStandardProtectionSettingsConfigure"), new { itemId = itemId, configs = configs });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Executes the Microsoft365SecurityStandardProtectionPolicyLicenseExists operation.
        /// </summary>
        /// <param name="packageId">The packageId<see cref="int"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool Microsoft365SecurityStandardProtectionPolicyLicenseExists(int packageId)
        {
            // Unlike the itemId and configs calls, packageId is posted as a bare integer body, not
            // wrapped in an object with a named property.
            var response = AsyncHelpers.RunSync<ApiResponse<bool>>(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecurityStandardProtectionPolicyLicenseExists"), packageId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Executes the Microsoft365SecurityStandardProtectionPolicyLicenseExistsAsync operation asynchronously.
        /// </summary>
        /// <param name="packageId">The packageId<see cref="int"/>.</param>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        public async Task<bool> Microsoft365SecurityStandardProtectionPolicyLicenseExistsAsync(int packageId)
        {
            // Same endpoint and bare-integer body as the synchronous license check. Awaiting it
            // here avoids blocking the calling thread.
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecurityStandardProtectionPolicyLicenseExists"), packageId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Executes the Microsoft365SecurityStandardProtectionPolicyInitialized operation.
        /// </summary>
        /// <param name="itemId">The itemId<see cref="int"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool Microsoft365SecurityStandardProtectionPolicyInitialized(int itemId)
        {
            // The item id is sent as the raw request body. The bool in response.Data is the
            // server's answer to whether the policy has been initialized for that item.
            var response = AsyncHelpers.RunSync<ApiResponse<bool>>(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecurityStandardProtectionPolicyInitialized"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Executes the Microsoft365SecurityStandardProtectionPolicyInitializedAsync operation asynchronously.
        /// </summary>
        /// <param name="itemId">The itemId<see cref="int"/>.</param>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        public async Task<bool> Microsoft365SecurityStandardProtectionPolicyInitializedAsync(int itemId)
        {
            // Asynchronous partner of the initialization check, posting the same bare itemId to
            // the same endpoint and applying the same throw-on-failure rule before Data is
            // returned.
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecurityStandardProtectionPolicyInitialized"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
    }
}
