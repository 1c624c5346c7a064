/*
 * Exposes the esOrganizations service-level and organization-location operations as pairs of
 * blocking and awaitable methods. Each method builds an endpoint URI with EnviromentHelper.GetUri,
 * packs its arguments into a request value and posts it through the inherited
 * SendPostRequestAsync. The blocking variants run that post inside AsyncHelpers.RunSync and get
 * the ApiResponse back directly, while the Async variants await it. Both variants check IsSuccess
 * and throw the exception from GetException before reading Data, so a caller only gets data from a
 * response marked successful. These methods read no instance fields, so calls do not depend on
 * each other or on their order.
 */
using System;
using System.Net.Http;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.DNS;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Proxy client for esOrganizations functionality.
    /// </summary>
    public partial class esOrganizations : ServiceProxy
    {

        /// <summary>
        /// Fetches the service levels with no filter arguments by posting an empty anonymous
        /// object. The returned array is response.Data as received.
        /// </summary>
        public OrganizationServiceLevel[] GetOrganizationServiceLevels()
        {
            // The lambda returns the Task from SendPostRequestAsync, and RunSync hands back its
            // ApiResponse. The URI is therefore built and the request sent only when RunSync
            // invokes the delegate.
            ApiResponse<OrganizationServiceLevel[]> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationServiceLevels");
                // An empty anonymous object still gives SendPostRequestAsync a non-null request
                // value. The second generic argument is object, which accepts this anonymous type
                // as well as the ints and entities posted by later methods.
                var request = new { };
                return base.SendPostRequestAsync<OrganizationServiceLevel[], object>(url, request);
            });
            
            // Checked before Data is read: on failure the exception from GetException is thrown
            // and nothing is returned.
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Awaitable twin of GetOrganizationServiceLevels that posts to the same path, so a change
        /// to the endpoint string must be made in both methods.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationServiceLevel[]> GetOrganizationServiceLevelsAsync()
        {
            var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationServiceLevels");
            var request = new { };
            var response = await base.SendPostRequestAsync<OrganizationServiceLevel[], object>(url, request);

            // Same success check as the blocking form. Because this is an async method, the
            // exception is stored in the returned task and reaches callers when they await it.
            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Sends the same empty request as GetOrganizationServiceLevels and returns the same
        /// OrganizationServiceLevel array type; only the endpoint path differs.
        /// </summary>
        public OrganizationServiceLevel[] GetOrganizationServiceLevelsWithAssignedCount()
        {
            ApiResponse<OrganizationServiceLevel[]> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationServiceLevelsWithAssignedCount");
                var request = new { };
                return base.SendPostRequestAsync<OrganizationServiceLevel[], object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Async counterpart posting to the same WithAssignedCount path as the blocking method
        /// above.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationServiceLevel[]> GetOrganizationServiceLevelsWithAssignedCountAsync()
        {
            var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationServiceLevelsWithAssignedCount");
            var request = new { };
            var response = await base.SendPostRequestAsync<OrganizationServiceLevel[], object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// The id is sent as the whole request rather than wrapped in an object, so calling with 7
        /// posts the bare int 7.
        /// </summary>
        public OrganizationServiceLevel GetOrganizationServiceLevel(int orgServiceLevelId)
        {
            ApiResponse<OrganizationServiceLevel> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationServiceLevel");
                var request = orgServiceLevelId;
                return base.SendPostRequestAsync<OrganizationServiceLevel, object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Async twin that posts the bare id to the same path and applies the same IsSuccess check.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationServiceLevel> GetOrganizationServiceLevelAsync(int orgServiceLevelId)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationServiceLevel");
            var request = orgServiceLevelId;
            var response = await base.SendPostRequestAsync<OrganizationServiceLevel, object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Looks up a service level by organization id, again posting the int itself. Only the
        /// endpoint path distinguishes it from GetOrganizationServiceLevel.
        /// </summary>
        public OrganizationServiceLevel GetOrganizationServiceLevelByOrgId(int orgId)
        {
            ApiResponse<OrganizationServiceLevel> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationServiceLevelByOrgId");
                var request = orgId;
                return base.SendPostRequestAsync<OrganizationServiceLevel, object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        public async System.Threading.Tasks.Task<OrganizationServiceLevel> GetOrganizationServiceLevelByOrgIdAsync(int orgId)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationServiceLevelByOrgId");
            var request = orgId;
            var response = await base.SendPostRequestAsync<OrganizationServiceLevel, object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Posts the entity unchanged and returns the int found in response.Data. The meaning of
        /// that int is decided by the service, not by this client.
        /// </summary>
        public int AddOrganizationServiceLevel(OrganizationServiceLevel orgServiceLevel)
        {
            ApiResponse<int> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/AddOrganizationServiceLevel");
                var request = orgServiceLevel;
                return base.SendPostRequestAsync<int, object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Async version of the add; the int is returned only after the awaited response passes the
        /// success check.
        /// </summary>
        public async System.Threading.Tasks.Task<int> AddOrganizationServiceLevelAsync(OrganizationServiceLevel orgServiceLevel)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/AddOrganizationServiceLevel");
            var request = orgServiceLevel;
            var response = await base.SendPostRequestAsync<int, object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Uses the single-type-argument overload of SendPostRequestAsync, so only IsSuccess is
        /// inspected and no data is returned. Returning normally is the only sign of success.
        /// </summary>
        public void UpdateOrganizationServiceLevel(OrganizationServiceLevel orgServiceLevel)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationServiceLevel");
                var request = orgServiceLevel;
                // Here the type argument is OrganizationServiceLevel, the request's own type. In
                // the two-argument calls elsewhere, the first type argument is the type of
                // response.Data instead.
                return base.SendPostRequestAsync<OrganizationServiceLevel>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            

        }

        /// <summary>
        /// Returns a plain Task, so awaiting it yields nothing beyond completion or the exception
        /// thrown on failure.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateOrganizationServiceLevelAsync(OrganizationServiceLevel orgServiceLevel)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationServiceLevel");
            var request = orgServiceLevel;
            var response = await base.SendPostRequestAsync<OrganizationServiceLevel>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            

        }

        /// <summary>
        /// Follows the update pattern: the id alone is posted through the single-type-argument
        /// overload with int as its argument. A failed response shows up only as the thrown
        /// exception.
        /// </summary>
        public void DeleteOrganizationServiceLevel(int orgServiceLevelId)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/DeleteOrganizationServiceLevel");
                var request = orgServiceLevelId;
                return base.SendPostRequestAsync<int>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            

        }

        /// <summary>
        /// Async delete with the same bare-id request; there is no result to read, only the success
        /// check.
        /// </summary>
        public async System.Threading.Tasks.Task DeleteOrganizationServiceLevelAsync(int orgServiceLevelId)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/DeleteOrganizationServiceLevel");
            var request = orgServiceLevelId;
            var response = await base.SendPostRequestAsync<int>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            

        }

        /// <summary>
        /// Wraps both arguments in an anonymous object with properties itemId and location, so the
        /// request carries named fields rather than positional ones. Renaming either property
        /// changes the object passed to SendPostRequestAsync.
        /// </summary>
        public int AddOrganizationLocation(int itemId, OrganizationLocation location)
        {
            ApiResponse<int> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/AddOrganizationLocation");
                var request = new { itemId = itemId, location = location };
                return base.SendPostRequestAsync<int, object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Builds the same two-property object as the blocking add. The property names must stay
        /// identical in both methods for the two forms to send the same request.
        /// </summary>
        public async System.Threading.Tasks.Task<int> AddOrganizationLocationAsync(int itemId, OrganizationLocation location)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/AddOrganizationLocation");
            var request = new { itemId = itemId, location = location };
            var response = await base.SendPostRequestAsync<int, object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Uses the same request shape as AddOrganizationLocation on a different path and also
        /// returns the int taken from response.Data.
        /// </summary>
        public int UpdateOrganizationLocation(int itemId, OrganizationLocation location)
        {
            ApiResponse<int> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationLocation");
                var request = new { itemId = itemId, location = location };
                return base.SendPostRequestAsync<int, object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Async update with the itemId and location pair, returning the int from a successful
        /// response.
        /// </summary>
        public async System.Threading.Tasks.Task<int> UpdateOrganizationLocationAsync(int itemId, OrganizationLocation location)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationLocation");
            var request = new { itemId = itemId, location = location };
            var response = await base.SendPostRequestAsync<int, object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Sends itemId together with the location id. For example, itemId 12 and id 3 produce an
        /// object whose itemId is 12 and whose id is 3. The int result comes from response.Data.
        /// </summary>
        public int DeleteOrganizationLocation(int itemId, int id)
        {
            ApiResponse<int> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/DeleteOrganizationLocation");
                var request = new { itemId = itemId, id = id };
                return base.SendPostRequestAsync<int, object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Async delete built from the same two-field object. A rename here without the same rename
        /// in the blocking form would make the two forms send different requests.
        /// </summary>
        public async System.Threading.Tasks.Task<int> DeleteOrganizationLocationAsync(int itemId, int id)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/DeleteOrganizationLocation");
            var request = new { itemId = itemId, id = id };
            var response = await base.SendPostRequestAsync<int, object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Reads one location using the same two-field request as DeleteOrganizationLocation; only
        /// the path and the result type differ.
        /// </summary>
        public OrganizationLocation GetOrganizationLocation(int itemId, int id)
        {
            ApiResponse<OrganizationLocation> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationLocation");
                var request = new { itemId = itemId, id = id };
                return base.SendPostRequestAsync<OrganizationLocation, object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Async read of a single location by itemId and id.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationLocation> GetOrganizationLocationAsync(int itemId, int id)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationLocation");
            var request = new { itemId = itemId, id = id };
            var response = await base.SendPostRequestAsync<OrganizationLocation, object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Unlike GetOrganizationLocation, this takes only the location id and posts it bare, with
        /// no itemId.
        /// </summary>
        public OrganizationLocation GetOrganizationLocationFast(int id)
        {
            ApiResponse<OrganizationLocation> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationLocationFast");
                var request = id;
                return base.SendPostRequestAsync<OrganizationLocation, object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Async form that also sends only the bare id.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationLocation> GetOrganizationLocationFastAsync(int id)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationLocationFast");
            var request = id;
            var response = await base.SendPostRequestAsync<OrganizationLocation, object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Posts the user id as the bare request and returns a single OrganizationLocation.
        /// </summary>
        public OrganizationLocation GetDefaultLocationByUserId(int userId)
        {
            ApiResponse<OrganizationLocation> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/GetDefaultLocationByUserId");
                var request = userId;
                return base.SendPostRequestAsync<OrganizationLocation, object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Async counterpart for the user-based lookup, posting to the same path.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationLocation> GetDefaultLocationByUserIdAsync(int userId)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/GetDefaultLocationByUserId");
            var request = userId;
            var response = await base.SendPostRequestAsync<OrganizationLocation, object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Returns the array from the service for one itemId, posted as a bare int.
        /// </summary>
        public OrganizationLocation[] GetOrganizationLocations(int itemId)
        {
            ApiResponse<OrganizationLocation[]> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationLocations");
                var request = itemId;
                return base.SendPostRequestAsync<OrganizationLocation[], object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Async list of locations for the itemId.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationLocation[]> GetOrganizationLocationsAsync(int itemId)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationLocations");
            var request = itemId;
            var response = await base.SendPostRequestAsync<OrganizationLocation[], object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// withDefault defaults to true, so a caller that omits it sends true. Both values travel
        /// in the anonymous object under the names itemId and withDefault.
        /// </summary>
        public OrganizationLocation[] GetOrganizationLocationsFromDb(int itemId, bool withDefault = true)
        {
            ApiResponse<OrganizationLocation[]> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationLocationsFromDb");
                var request = new { itemId = itemId, withDefault = withDefault };
                return base.SendPostRequestAsync<OrganizationLocation[], object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// The async overload repeats the default of true, so both forms behave the same when the
        /// flag is omitted.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationLocation[]> GetOrganizationLocationsFromDbAsync(int itemId, bool withDefault = true)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/GetOrganizationLocationsFromDb");
            var request = new { itemId = itemId, withDefault = withDefault };
            var response = await base.SendPostRequestAsync<OrganizationLocation[], object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// peerUserId is posted bare and the result is an array of locations.
        /// </summary>
        public OrganizationLocation[] GetPeerAvailableOrganizationLocations(int peerUserId)
        {
            ApiResponse<OrganizationLocation[]> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/GetPeerAvailableOrganizationLocations");
                var request = peerUserId;
                return base.SendPostRequestAsync<OrganizationLocation[], object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Async form of the peer lookup.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationLocation[]> GetPeerAvailableOrganizationLocationsAsync(int peerUserId)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/GetPeerAvailableOrganizationLocations");
            var request = peerUserId;
            var response = await base.SendPostRequestAsync<OrganizationLocation[], object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Three ids go in one anonymous object. Because all three are int, passing them in the
        /// wrong order still compiles but sends different values under each name. For example,
        /// SetExchangeAccountLocationId(1, 2, 3) sends itemId 1, accountId 2 and id 3.
        /// </summary>
        public int SetExchangeAccountLocationId(int itemId, int accountId, int id)
        {
            ApiResponse<int> response = AsyncHelpers.RunSync(() =>
            {
                var url = EnviromentHelper.GetUri("esOrganizations/SetExchangeAccountLocationId");
                var request = new { itemId = itemId, accountId = accountId, id = id };
                return base.SendPostRequestAsync<int, object>(url, request);
            });
            
            if (!response.IsSuccess)         throw response.GetException();
            
        return response.Data;

        }

        /// <summary>
        /// Async version that builds the same three-property object and returns the int from
        /// response.Data after the success check.
        /// </summary>
        public async System.Threading.Tasks.Task<int> SetExchangeAccountLocationIdAsync(int itemId, int accountId, int id)
        {
            var url = EnviromentHelper.GetUri("esOrganizations/SetExchangeAccountLocationId");
            var request = new { itemId = itemId, accountId = accountId, id = id };
            var response = await base.SendPostRequestAsync<int, object>(url, request);

            if (!response.IsSuccess) throw response.GetException();
            
        return response.Data;

        }

    }
}
