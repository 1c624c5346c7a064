/*
 * Exposes user and peer operations of a remote service as typed C# methods, each of which posts
 * its arguments to a fixed "esUsers/..." route and either returns the decoded data or throws. The
 * Sync region wraps each request in AsyncHelpers.RunSync so callers block until the reply arrives,
 * while the Async region awaits the same requests and routes directly. Every method relies on the
 * inherited SendPostRequestAsync and on EnviromentHelper.GetUri to build the address, and no state
 * is kept between calls. Sync and async twins share one route and one payload shape, so a change
 * to either must be made to both.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using System.Data;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esUsers : ServiceProxy
    {
        #region Sync

        /// <summary>
        /// Sends the filter, sort and paging values as one anonymous object; C# takes each member
        /// name from the parameter it was built from, so renaming a parameter here also renames the
        /// field in the request payload.
        /// </summary>
        public DataSet GetUsersPaged(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
        {
            // RunSync waits for the posted request to finish and hands back its response object,
            // so this thread is held for the whole round trip.
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esUsers/GetUsersPaged"), new
                {
                    userId,
                    filterColumn,
                    filterValue,
                    statusId,
                    roleId,
                    sortColumn,
                    startRow,
                    maximumRows
                }));

            // A successful response yields its Data unchanged. On failure, the exception built by
            // the response is thrown rather than returned, so callers never see a partial result.
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Same payload and error handling as GetUsersPaged but posted to the
        /// GetUsersPagedRecursive route; the two differ only in the route string.
        /// </summary>
        public DataSet GetUsersPagedRecursive(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esUsers/GetUsersPagedRecursive"), new
                {
                    userId,
                    filterColumn,
                    filterValue,
                    statusId,
                    roleId,
                    sortColumn,
                    startRow,
                    maximumRows
                }));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Unlike the paged methods, the single userId is posted as the bare body value rather than
        /// inside a named object, so the receiving side gets a plain number.
        /// </summary>
        public DataSet GetUsersSummary(int userId)
        {
            // The route name is the only thing distinguishing this call from GetRawUserPeers,
            // which sends the same bare userId and expects a DataSet too.
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esUsers/GetUsersSummary"), userId));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Returns the peer data as an untyped DataSet, whereas GetUserPeers posts the same bare
        /// userId to its own route and asks for it decoded as UserInfo[].
        /// </summary>
        public DataSet GetRawUserPeers(int userId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esUsers/GetRawUserPeers"), userId));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// The generic argument UserInfo[] decides how the reply is decoded; Data is returned as
        /// given, so whatever the decoder produces for an empty reply reaches the caller unchanged.
        /// </summary>
        public UserInfo[] GetUserPeers(int userId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<UserInfo[]>(EnviromentHelper.GetUri("esUsers/GetUserPeers"), userId));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Posts the bare userId and decodes the reply into a single UserPeerLocationsInfo object.
        /// </summary>
        public UserPeerLocationsInfo GetUserPeerLocations(int userId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<UserPeerLocationsInfo>(EnviromentHelper.GetUri("esUsers/GetUserPeerLocations"), userId));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Posts the bare userId and decodes the reply as a TinyUser array.
        /// </summary>
        public TinyUser[] GetUserParents(int userId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<TinyUser[]>(EnviromentHelper.GetUri("esUsers/GetUserParents"), userId));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Takes no arguments, yet still posts a body: an empty anonymous object stands in so the
        /// request has the same form as the others.
        /// </summary>
        public DataSet GetResellers()
        {
            // The new { } carries no members, so nothing about the caller is sent with this
            // request.
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esUsers/GetResellers"), new { }));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Posts owner, user details, the sendLetter flag and the password together, and returns
        /// the int the route replies with.
        /// </summary>
        public int AddUser(int ownerId, UserInfo user, bool sendLetter, string password)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int>(EnviromentHelper.GetUri("esUsers/AddUser"), new
                {
                    ownerId,
                    user,
                    sendLetter,
                    password
                }));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Identical payload to AddUser; only the route differs, so any field added to one must be
        /// checked against the other.
        /// </summary>
        public int AddPeer(int ownerId, UserInfo user, bool sendLetter, string password)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int>(EnviromentHelper.GetUri("esUsers/AddPeer"), new
                {
                    ownerId,
                    user,
                    sendLetter,
                    password
                }));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Extends the AddPeer payload with baseUrl, which is forwarded as given in a field of the
        /// same name.
        /// </summary>
        public int AddUserPeer(int ownerId, UserInfo user, bool sendLetter, string password, string baseUrl)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int>(EnviromentHelper.GetUri("esUsers/AddUserPeer"), new
                {
                    ownerId,
                    user,
                    sendLetter,
                    password,
                    baseUrl
                }));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Uses the non-generic SendPostRequestAsync because nothing is read back; only the success
        /// flag of the reply matters.
        /// </summary>
        public void RemoveNeedApprovingForUser(int userId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/RemoveNeedApprovingForUser"), userId));

            // Only failure is acted on: a successful reply ends the method with nothing returned.
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// peerId is nullable and is placed in the payload as is, so a null value is sent rather
        /// than being replaced or skipped.
        /// </summary>
        public void BindPeerToUser(int userId, int? peerId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/BindPeerToUser"), new
                {
                    userId,
                    peerId
                }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Posts the bare userId and decodes the reply into an int array that is returned without
        /// checks.
        /// </summary>
        public int[] GetPeerOrgUserIds(int userId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int[]>(EnviromentHelper.GetUri("esUsers/GetPeerOrgUserIds"), userId));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// The reply type is int?, so a null Data value is returned as null instead of causing an
        /// error; only IsSuccess decides whether to throw.
        /// </summary>
        public int? GetLinkedPeerIdByOrgUserAccountId(int accountId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int?>(EnviromentHelper.GetUri("esUsers/GetLinkedPeerIdByOrgUserAccountId"), accountId));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Looks up in the opposite direction from GetLinkedPeerIdByOrgUserAccountId, posting a
        /// peerId and decoding an ExchangeAccount.
        /// </summary>
        public ExchangeAccount GetLinkedOrgUserByPeerId(int peerId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ExchangeAccount>(EnviromentHelper.GetUri("esUsers/GetLinkedOrgUserByPeerId"), peerId));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Sends a caller-supplied taskId with the user object and the withPamGroups flag; the int
        /// reply is returned as the result.
        /// </summary>
        public int UpdateUserTask(string taskId, UserInfo user, bool withPamGroups)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int>(EnviromentHelper.GetUri("esUsers/UpdateUserTask"), new
                {
                    taskId,
                    user,
                    withPamGroups
                }));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Payload matches UpdateUserTask exactly; the route string is the only difference between
        /// the two.
        /// </summary>
        public int UpdateUserPeerTask(string taskId, UserInfo user, bool withPamGroups)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int>(EnviromentHelper.GetUri("esUsers/UpdateUserPeerTask"), new
                {
                    taskId,
                    user,
                    withPamGroups
                }));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Posts the user and its new owner together and returns the int reply; like the other sync
        /// methods it blocks through RunSync.
        /// </summary>
        public int MoveUser(int userId, int newOwnerId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int>(EnviromentHelper.GetUri("esUsers/MoveUser"), new
                {
                    userId,
                    newOwnerId
                }));

            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        #endregion

        #region Async

        /// <summary>
        /// Async twin of GetUsersPaged: it awaits the request instead of blocking, but the route,
        /// payload members and error handling are identical.
        /// </summary>
        public async Task<DataSet> GetUsersPagedAsync(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
        {
            var response = await SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esUsers/GetUsersPaged"), new
            {
                userId,
                filterColumn,
                filterValue,
                statusId,
                roleId,
                sortColumn,
                startRow,
                maximumRows
            });
            // Failure surfaces as an exception thrown from the awaited task, so callers catch it
            // at the await just as they would with the sync version.
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Async twin of GetUsersPagedRecursive with the same route and payload.
        /// </summary>
        public async Task<DataSet> GetUsersPagedRecursiveAsync(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
        {
            var response = await SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esUsers/GetUsersPagedRecursive"), new
            {
                userId,
                filterColumn,
                filterValue,
                statusId,
                roleId,
                sortColumn,
                startRow,
                maximumRows
            });
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Async twin of GetUsersSummary; the bare userId is awaited straight through
        /// SendPostRequestAsync without RunSync.
        /// </summary>
        public async Task<DataSet> GetUsersSummaryAsync(int userId)
        {
            var response = await SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esUsers/GetUsersSummary"), userId);
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        public async Task<DataSet> GetRawUserPeersAsync(int userId)
        {
            var response = await SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esUsers/GetRawUserPeers"), userId);
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Async twin of GetUserPeers, decoding the reply into UserInfo[].
        /// </summary>
        public async Task<UserInfo[]> GetUserPeersAsync(int userId)
        {
            var response = await SendPostRequestAsync<UserInfo[]>(EnviromentHelper.GetUri("esUsers/GetUserPeers"), userId);
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        public async Task<UserPeerLocationsInfo> GetUserPeerLocationsAsync(int userId)
        {
            var response = await SendPostRequestAsync<UserPeerLocationsInfo>(EnviromentHelper.GetUri("esUsers/GetUserPeerLocations"), userId);
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        public async Task<TinyUser[]> GetUserParentsAsync(int userId)
        {
            var response = await SendPostRequestAsync<TinyUser[]>(EnviromentHelper.GetUri("esUsers/GetUserParents"), userId);
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Keeps the empty anonymous body used by GetResellers so both versions send the same
        /// request.
        /// </summary>
        public async Task<DataSet> GetResellersAsync()
        {
            var response = await SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esUsers/GetResellers"), new { });
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Async twin of AddUser; the member names ownerId, user, sendLetter and password must stay
        /// aligned with the sync version.
        /// </summary>
        public async Task<int> AddUserAsync(int ownerId, UserInfo user, bool sendLetter, string password)
        {
            var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esUsers/AddUser"), new
            {
                ownerId,
                user,
                sendLetter,
                password
            });
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        public async Task<int> AddPeerAsync(int ownerId, UserInfo user, bool sendLetter, string password)
        {
            var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esUsers/AddPeer"), new
            {
                ownerId,
                user,
                sendLetter,
                password
            });
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Async twin of AddUserPeer, including the extra baseUrl field.
        /// </summary>
        public async Task<int> AddUserPeerAsync(int ownerId, UserInfo user, bool sendLetter, string password, string baseUrl)
        {
            var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esUsers/AddUserPeer"), new
            {
                ownerId,
                user,
                sendLetter,
                password,
                baseUrl
            });
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Returns a plain Task because no data is read back; a failed reply faults the task with
        /// the thrown exception.
        /// </summary>
        public async Task RemoveNeedApprovingForUserAsync(int userId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/RemoveNeedApprovingForUser"), userId);
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Async twin of BindPeerToUser; a null peerId is placed in the payload as is here as well.
        /// </summary>
        public async Task BindPeerToUserAsync(int userId, int? peerId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/BindPeerToUser"), new
            {
                userId,
                peerId
            });
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public async Task<int[]> GetPeerOrgUserIdsAsync(int userId)
        {
            var response = await SendPostRequestAsync<int[]>(EnviromentHelper.GetUri("esUsers/GetPeerOrgUserIds"), userId);
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Async twin returning int?, so a successful reply with no value completes the task with
        /// null.
        /// </summary>
        public async Task<int?> GetLinkedPeerIdByOrgUserAccountIdAsync(int accountId)
        {
            var response = await SendPostRequestAsync<int?>(EnviromentHelper.GetUri("esUsers/GetLinkedPeerIdByOrgUserAccountId"), accountId);
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Async twin of GetLinkedOrgUserByPeerId, posting the bare peerId.
        /// </summary>
        public async Task<ExchangeAccount> GetLinkedOrgUserByPeerIdAsync(int peerId)
        {
            var response = await SendPostRequestAsync<ExchangeAccount>(EnviromentHelper.GetUri("esUsers/GetLinkedOrgUserByPeerId"), peerId);
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Async twin of UpdateUserTask with the same three payload members.
        /// </summary>
        public async Task<int> UpdateUserTaskAsync(string taskId, UserInfo user, bool withPamGroups)
        {
            var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esUsers/UpdateUserTask"), new
            {
                taskId,
                user,
                withPamGroups
            });
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        /// <summary>
        /// Async twin of UpdateUserPeerTask; as with every method here, a successful reply returns
        /// Data and a failed one throws.
        /// </summary>
        public async Task<int> UpdateUserPeerTaskAsync(string taskId, UserInfo user, bool withPamGroups)
        {
            var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esUsers/UpdateUserPeerTask"), new
            {
                taskId,
                user,
                withPamGroups
            });
            if (response.IsSuccess)
                return response.Data;
            else
                throw response.GetException();
        }

        #endregion
    }
}
