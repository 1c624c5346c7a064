/*
 * Client-side calls that create, update, delete and list IP address and phone number records, each
 * sent as an HTTP POST to a route under esServers built by EnviromentHelper.GetUri. Nearly every
 * operation is a pair: a synchronous method that passes its arguments unchanged to the async
 * method through AsyncHelpers.RunSync, and an async method that builds the request body, awaits
 * SendPostRequestAsync from the ServiceProxy base and unwraps the response. Every response is
 * handled the same way: a failed one becomes a thrown exception from GetException, and a
 * successful one yields its Data. GetPackageIPAddresses breaks the pairing and makes its request
 * inside RunSync itself. None of these methods reads or writes fields declared in this file, so
 * each call stands alone.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esServers : ServiceProxy
    {
        #region DeleteLocationIPAddresses

        #region Sync

        /// <summary>
        /// Blocking form of DeleteLocationIPAddressesAsync; it adds no checks of its own, so
        /// whatever addressIds holds, including an empty array, is passed on as given.
        /// </summary>
        public ResultObject DeleteLocationIPAddresses(int packageId, int orgId, int[] addressIds)
        {
            // The lambda hands RunSync a way to start the async method, and RunSync supplies the
            // value returned here.
            return AsyncHelpers.RunSync(() => DeleteLocationIPAddressesAsync(packageId, orgId, addressIds));
        }

        #endregion

        #region Async
        /// <summary>
        /// Sends the package id, organization id and id array together in one POST and returns the
        /// ResultObject from the response.
        /// </summary>
        public async System.Threading.Tasks.Task<ResultObject> DeleteLocationIPAddressesAsync(int packageId, int orgId, int[] addressIds)
        {
            // The anonymous object takes its property names from the parameter names, so renaming
            // packageId, orgId or addressIds also renames what is sent. For example, arguments (5,
            // 12, [3, 4]) go out as packageId 5, orgId 12 and addressIds [3, 4].
            var apiResponse = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esServers/DeleteLocationIPAddresses"),
                new
                {
                    packageId,
                    orgId,
                    addressIds,
                }
            );

            // A failed response is never handed back as a value; the exception from GetException
            // is thrown instead, so callers only receive Data from a successful call.
            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            // Data is returned without further checks, so a null Data on a successful response
            // reaches the caller as null.
            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region UpdateCustomerIPAddress

        #region Sync

        /// <summary>
        /// Unlike UpdateIPAddress, this call carries packageId and orgId as well and posts to the
        /// UpdateCustomerIPAddress route; the wrapper forwards all ten arguments unchanged.
        /// </summary>
        public ResultObject UpdateCustomerIPAddress(int packageId, int orgId, int addressId, IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            return AsyncHelpers.RunSync(() => UpdateCustomerIPAddressAsync(packageId, orgId, addressId, pool, serverId, externalIP, internalIP, subnetMask, defaultGateway, comments));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<ResultObject> UpdateCustomerIPAddressAsync(int packageId, int orgId, int addressId, IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // All ten values go into the body, and a null string such as comments is still
            // included, as null; nothing here validates the address, mask or gateway format.
            var apiResponse = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esServers/UpdateCustomerIPAddress"),
                new
                {
                    packageId,
                    orgId,
                    addressId,
                    pool,
                    serverId,
                    externalIP,
                    internalIP,
                    subnetMask,
                    defaultGateway,
                    comments,
                }
            );

            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region UpdateIPAddress

        #region Sync

        /// <summary>
        /// Identifies the record by addressId alone, with no package or organization id in the
        /// request.
        /// </summary>
        public ResultObject UpdateIPAddress(int addressId, IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            return AsyncHelpers.RunSync(() => UpdateIPAddressAsync(addressId, pool, serverId, externalIP, internalIP, subnetMask, defaultGateway, comments));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<ResultObject> UpdateIPAddressAsync(int addressId, IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // The body holds the record id together with every editable field, so a caller
            // changing one field must still supply the others.
            var apiResponse = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esServers/UpdateIPAddress"),
                new
                {
                    addressId,
                    pool,
                    serverId,
                    externalIP,
                    internalIP,
                    subnetMask,
                    defaultGateway,
                    comments,
                }
            );

            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region UpdateIPAddresses

        #region Sync

        /// <summary>
        /// Bulk form of UpdateIPAddress: an id array with one shared set of pool, server, mask,
        /// gateway and comments values, and no external or internal address.
        /// </summary>
        public ResultObject UpdateIPAddresses(int[] addresses, IPAddressPool pool, int serverId, string subnetMask, string defaultGateway, string comments)
        {
            return AsyncHelpers.RunSync(() => UpdateIPAddressesAsync(addresses, pool, serverId, subnetMask, defaultGateway, comments));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<ResultObject> UpdateIPAddressesAsync(int[] addresses, IPAddressPool pool, int serverId, string subnetMask, string defaultGateway, string comments)
        {
            // The id array is sent under the property name addresses, next to the shared values;
            // an empty array is still sent rather than skipped.
            var apiResponse = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esServers/UpdateIPAddresses"),
                new
                {
                    addresses,
                    pool,
                    serverId,
                    subnetMask,
                    defaultGateway,
                    comments,
                }
            );

            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region DeleteIPAddress

        #region Sync

        /// <summary>
        /// Deletes one record by id; the async form shows how the id is placed in the request.
        /// </summary>
        public ResultObject DeleteIPAddress(int addressId)
        {
            return AsyncHelpers.RunSync(() => DeleteIPAddressAsync(addressId));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<ResultObject> DeleteIPAddressAsync(int addressId)
        {
            // Unlike the calls above, the body is the bare addressId value rather than an object,
            // so no property name is attached to it.
            var apiResponse = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esServers/DeleteIPAddress"),
                addressId
            );

            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region AddPhoneNumber

        #region Sync

        /// <summary>
        /// Returns IntResult rather than ResultObject, the only add or update call in this file
        /// with that return type; its address parameters match those of UpdateIPAddress apart from
        /// the id.
        /// </summary>
        public IntResult AddPhoneNumber(IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            return AsyncHelpers.RunSync(() => AddPhoneNumberAsync(pool, serverId, externalIP, internalIP, subnetMask, defaultGateway, comments));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<IntResult> AddPhoneNumberAsync(IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // The first type argument is the type expected back, here IntResult, matching the
            // method's return type; the body has the same seven fields as the sync signature.
            var apiResponse = await SendPostRequestAsync<IntResult, object>(
                EnviromentHelper.GetUri("esServers/AddPhoneNumber"),
                new
                {
                    pool,
                    serverId,
                    externalIP,
                    internalIP,
                    subnetMask,
                    defaultGateway,
                    comments,
                }
            );

            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region DeleteIPAddresses

        #region Sync

        /// <summary>
        /// Removes several records by id in a single request.
        /// </summary>
        public ResultObject DeleteIPAddresses(int[] addresses)
        {
            return AsyncHelpers.RunSync(() => DeleteIPAddressesAsync(addresses));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<ResultObject> DeleteIPAddressesAsync(int[] addresses)
        {
            // As in DeleteIPAddressAsync, the value itself is the whole body, here the array,
            // unlike UpdateIPAddressesAsync where the array is sent under the name addresses.
            var apiResponse = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esServers/DeleteIPAddresses"),
                addresses
            );

            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region AddPhoneNumbersRange

        #region Sync

        /// <summary>
        /// externalIP and endIP bound the range and are plain strings; no check here confirms that
        /// endIP is well formed or follows externalIP.
        /// </summary>
        public ResultObject AddPhoneNumbersRange(IPAddressPool pool, int serverId, string externalIP, string endIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            return AsyncHelpers.RunSync(() => AddPhoneNumbersRangeAsync(pool, serverId, externalIP, endIP, internalIP, subnetMask, defaultGateway, comments));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<ResultObject> AddPhoneNumbersRangeAsync(IPAddressPool pool, int serverId, string externalIP, string endIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // All eight values go in one body, so the whole range is one request rather than one
            // AddPhoneNumber call per entry.
            var apiResponse = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esServers/AddPhoneNumbersRange"),
                new
                {
                    pool,
                    serverId,
                    externalIP,
                    endIP,
                    internalIP,
                    subnetMask,
                    defaultGateway,
                    comments,
                }
            );

            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region UpdatePhoneNumber

        #region Sync

        /// <summary>
        /// Same parameter list and body shape as UpdateIPAddress, posted to the UpdatePhoneNumber
        /// route instead.
        /// </summary>
        public ResultObject UpdatePhoneNumber(int addressId, IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            return AsyncHelpers.RunSync(() => UpdatePhoneNumberAsync(addressId, pool, serverId, externalIP, internalIP, subnetMask, defaultGateway, comments));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<ResultObject> UpdatePhoneNumberAsync(int addressId, IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // Each field is sent even when null, so the request always replaces the full set of
            // editable values for addressId.
            var apiResponse = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esServers/UpdatePhoneNumber"),
                new
                {
                    addressId,
                    pool,
                    serverId,
                    externalIP,
                    internalIP,
                    subnetMask,
                    defaultGateway,
                    comments,
                }
            );

            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region UpdatePhoneNumbers

        #region Sync

        /// <summary>
        /// Mirrors UpdateIPAddresses for phone numbers: the id array plus one shared set of pool,
        /// server, mask, gateway and comments values.
        /// </summary>
        public ResultObject UpdatePhoneNumbers(int[] addresses, IPAddressPool pool, int serverId, string subnetMask, string defaultGateway, string comments)
        {
            return AsyncHelpers.RunSync(() => UpdatePhoneNumbersAsync(addresses, pool, serverId, subnetMask, defaultGateway, comments));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<ResultObject> UpdatePhoneNumbersAsync(int[] addresses, IPAddressPool pool, int serverId, string subnetMask, string defaultGateway, string comments)
        {
            var apiResponse = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esServers/UpdatePhoneNumbers"),
                new
                {
                    addresses,
                    pool,
                    serverId,
                    subnetMask,
                    defaultGateway,
                    comments,
                }
            );

            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region DeletePhoneNumber

        #region Sync

        /// <summary>
        /// Single-id delete posted to the DeletePhoneNumber route.
        /// </summary>
        public ResultObject DeletePhoneNumber(int addressId)
        {
            return AsyncHelpers.RunSync(() => DeletePhoneNumberAsync(addressId));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<ResultObject> DeletePhoneNumberAsync(int addressId)
        {
            // The bare addressId is the body, as in DeleteIPAddressAsync.
            var apiResponse = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esServers/DeletePhoneNumber"),
                addressId
            );

            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region DeletePhoneNumbers

        #region Sync

        /// <summary>
        /// Removes several phone number records by id in one request.
        /// </summary>
        public ResultObject DeletePhoneNumbers(int[] addresses)
        {
            return AsyncHelpers.RunSync(() => DeletePhoneNumbersAsync(addresses));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<ResultObject> DeletePhoneNumbersAsync(int[] addresses)
        {
            // The id array is the entire body, matching DeleteIPAddressesAsync.
            var apiResponse = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esServers/DeletePhoneNumbers"),
                addresses
            );

            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region GetUnallottedIPAddresses

        #region Sync

        /// <summary>
        /// orgId defaults to 0 when omitted; the wrapper always forwards its own orgId, so the
        /// async method's default is never the one applied here.
        /// </summary>
        public IPAddressInfo[] GetUnallottedIPAddresses(int packageId, string groupName, IPAddressPool pool, int orgId = 0)
        {
            return AsyncHelpers.RunSync(() => GetUnallottedIPAddressesAsync(packageId, groupName, pool, orgId));
        }

        #endregion

        #region Async
        public async System.Threading.Tasks.Task<IPAddressInfo[]> GetUnallottedIPAddressesAsync(int packageId, string groupName, IPAddressPool pool, int orgId = 0)
        {
            // Returns the raw IPAddressInfo array rather than a result wrapper; orgId is sent even
            // when it is 0, alongside packageId, groupName and pool.
            var apiResponse = await SendPostRequestAsync<IPAddressInfo[], object>(
                EnviromentHelper.GetUri("esServers/GetUnallottedIPAddresses"),
                new
                {
                    packageId,
                    groupName,
                    pool,
                    orgId,
                }
            );

            // A failed request throws here as well, so callers never get an empty or null array
            // standing in for an error.
            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
        #endregion
        #endregion
        #region GetPackageIPAddresses

        #region Sync

        /// <summary>
        /// The only method in this file without an async counterpart, so the request is built and
        /// sent directly inside RunSync.
        /// </summary>
        public PackageIPAddressesPaged GetPackageIPAddresses(int packageId, int orgId, IPAddressPool pool, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
        {
            // startRow and maximumRows are sent exactly as given, for example 20 and 10; nothing
            // here keeps them non-negative, and filterColumn, filterValue, sortColumn and
            // recursive are passed through unchanged.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageIPAddressesPaged, object>(
                EnviromentHelper.GetUri("esServers/GetPackageIPAddresses"),
                new
                {
                    packageId,
                    orgId,
                    pool,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows,
                    recursive,
                }
            ));

            // Same rule as the async calls: the exception from GetException is thrown, so a
            // PackageIPAddressesPaged is only returned for a successful response.
            if (!apiResponse.IsSuccess)
            {
               throw apiResponse.GetException();
            }

            // Data is returned without inspection, so an empty page reaches the caller as the
            // server sent it.
            return apiResponse.Data;
        }

        #endregion
        #endregion
    }
}
