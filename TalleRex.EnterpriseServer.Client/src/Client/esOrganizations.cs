/*
 * Client-side proxy that forwards organization, account, remote AD mapping and access-request
 * calls to the enterprise server as HTTP POSTs to paths under esOrganizations. Each operation
 * comes as a pair: the async method awaits SendPostRequestAsync, and the synchronous one wraps the
 * identical call in AsyncHelpers.RunSync, so both share one endpoint path and one body shape.
 * EnviromentHelper.GetUri turns each relative path into a full URI. Arguments travel as a single
 * bare value, as an anonymous object whose property names carry the fields, or as an empty object
 * when there are none. Every method checks the response's IsSuccess flag and throws the exception
 * from GetException on failure, so no caller receives a failed response's Data.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esOrganizations : ServiceProxy
    {
        #region Public Methods

        /// <inheritdoc />
        public Organization[] GetAllOrganizations()
        {
            // The empty anonymous object is posted as the body because the endpoint takes no
            // arguments; RunSync lets this synchronous method return the result of the same
            // request that GetAllOrganizationsAsync awaits.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllOrganizations"), new { }));

            // A response that is not successful becomes an exception rather than a return value,
            // so whatever array reaches the caller came from a successful call.
            if (!response.IsSuccess)
            {
                // GetException builds the exception from the failed response; the method stops
                // here and Data is never read.
                throw response.GetException();
            }

            // Data is returned as the server sent it, with no copy or null check here, so an empty
            // or null array passes straight to the caller.
            return response.Data;
        }

        /// <inheritdoc />
        public async Task<Organization[]> GetAllOrganizationsAsync()
        {
            // Same path and empty body as GetAllOrganizations; changing the path in only one of
            // the pair would send the two versions to different endpoints.
            var response = await SendPostRequestAsync<Organization[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllOrganizations"), new { });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public Organization[] GetAllOrganizationsByUserId(int userId)
        {
            // userId is posted as the whole body, not wrapped in an object, so for userId 42 the
            // body is the bare value 42 rather than a field named userId.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllOrganizationsByUserId"), userId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<Organization[]> GetAllOrganizationsByUserIdAsync(int userId)
        {
            // Mirrors the synchronous version: bare userId body, same path, same failure check.
            var response = await SendPostRequestAsync<Organization[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllOrganizationsByUserId"), userId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public int SetCreateNewUserTask(CreateUserTaskExecuteDataModel data)
        {
            // The whole CreateUserTaskExecuteDataModel is the body; the int that comes back is
            // whatever the endpoint puts in Data, and nothing here checks its value.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetCreateNewUserTask"), data));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<int> SetCreateNewUserTaskAsync(CreateUserTaskExecuteDataModel data)
        {
            // Awaited twin of SetCreateNewUserTask with the same path and the same data body.
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetCreateNewUserTask"), data);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Posts all six arguments together in one object and returns nothing, so the only visible
        /// outcome is the exception thrown when the server reports failure.
        /// createInRemoteAdDeviceId is nullable and is placed in the body as it stands, null
        /// included.
        /// </summary>
        public void SetupRemoteAdMapping(int? createInRemoteAdDeviceId, int itemId, int accountId, string passwordString, RemoteAdUser[] newRemoteAdMappedUsers, bool isRemoteAdAllowed)
        {
            // Uses the non-generic SendPostRequestAsync because no Data is read; the property
            // names of the anonymous object become the field names in the posted body, so renaming
            // one changes what the endpoint receives.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetupRemoteAdMapping"), new
            {
                createInRemoteAdDeviceId = createInRemoteAdDeviceId,
                itemId = itemId,
                accountId = accountId,
                passwordString = passwordString,
                newRemoteAdMappedUsers = newRemoteAdMappedUsers,
                isRemoteAdAllowed = isRemoteAdAllowed
            }));

            // Failure is the only outcome checked; a successful response ends the method with
            // nothing returned.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <inheritdoc />
        public async Task SetupRemoteAdMappingAsync(int? createInRemoteAdDeviceId, int itemId, int accountId, string passwordString, RemoteAdUser[] newRemoteAdMappedUsers, bool isRemoteAdAllowed)
        {
            // Same body as the synchronous SetupRemoteAdMapping, including passwordString and the
            // mapped user array, awaited instead of run through RunSync.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetupRemoteAdMapping"), new
            {
                createInRemoteAdDeviceId = createInRemoteAdDeviceId,
                itemId = itemId,
                accountId = accountId,
                passwordString = passwordString,
                newRemoteAdMappedUsers = newRemoteAdMappedUsers,
                isRemoteAdAllowed = isRemoteAdAllowed
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }


        }

        /// <inheritdoc />
        public int SetUserExternalEmail(int itemId, int accountId, string externalEmail)
        {
            // Three separate arguments are bundled into one anonymous object because the request
            // carries a single body.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUserExternalEmail"), new
            {
                itemId = itemId,
                accountId = accountId,
                externalEmail = externalEmail
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<int> SetUserExternalEmailAsync(int itemId, int accountId, string externalEmail)
        {
            // Field names and path must stay identical to SetUserExternalEmail so both versions
            // hit the same endpoint with the same body.
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetUserExternalEmail"), new
            {
                itemId = itemId,
                accountId = accountId,
                externalEmail = externalEmail
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public ExchangeAccountType GetExchangeAccountTypeByEmail(int itemId, string emailAddress)
        {
            // The first generic argument types the Data read back as ExchangeAccountType; the
            // second, object, is the body type, which is what lets an anonymous object be passed.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccountType, object>(EnviromentHelper.GetUri("esOrganizations/GetExchangeAccountTypeByEmail"), new
            {
                itemId = itemId,
                emailAddress = emailAddress
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<ExchangeAccountType> GetExchangeAccountTypeByEmailAsync(int itemId, string emailAddress)
        {
            var response = await SendPostRequestAsync<ExchangeAccountType, object>(EnviromentHelper.GetUri("esOrganizations/GetExchangeAccountTypeByEmail"), new
            {
                itemId = itemId,
                emailAddress = emailAddress
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public OrganizationUser GetAccountByEmail(string email)
        {
            // The email string alone is the body, like userId in GetAllOrganizationsByUserId,
            // rather than a field inside an object.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUser, object>(EnviromentHelper.GetUri("esOrganizations/GetAccountByEmail"), email));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<OrganizationUser> GetAccountByEmailAsync(string email)
        {
            // Awaited form of GetAccountByEmail; the same bare email string is posted.
            var response = await SendPostRequestAsync<OrganizationUser, object>(EnviromentHelper.GetUri("esOrganizations/GetAccountByEmail"), email);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public OrganizationUser GetAccountById(int id)
        {
            // id is posted as a bare integer; a missing account shows up only as whatever the
            // endpoint returns, since the only check here is IsSuccess.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUser, object>(EnviromentHelper.GetUri("esOrganizations/GetAccountById"), id));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<OrganizationUser> GetAccountByIdAsync(int id)
        {
            var response = await SendPostRequestAsync<OrganizationUser, object>(EnviromentHelper.GetUri("esOrganizations/GetAccountById"), id);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public bool CheckIfUserIsPAMAuthorizer(int customerId, int userId)
        {
            // The trailing comma after userId is allowed in an anonymous object initializer and
            // adds no field.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/CheckIfUserIsPAMAuthorizer"), new
            {
                customerId = customerId,
                userId = userId,
            }));

            // A failed call throws instead of yielding false, so false from this method only comes
            // from a successful response carrying false.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <inheritdoc />
        public async Task<bool> CheckIfUserIsPAMAuthorizerAsync(int customerId, int userId)
        {
            // Awaited twin with the same customerId and userId fields, so the same rule holds:
            // failure throws, false means a successful answer.
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/CheckIfUserIsPAMAuthorizer"), new
            {
                customerId = customerId,
                userId = userId,
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <inheritdoc />
        public CreatePamRequestResult CreatePrivilegedAccessManagementRequest(CreatePAMRequestData requestData)
        {
            // requestData goes as the entire body, and the CreatePamRequestResult comes back
            // through Data unchanged.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<CreatePamRequestResult, object>(EnviromentHelper.GetUri("esOrganizations/CreatePrivilegedAccessManagementRequest"), requestData));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<CreatePamRequestResult> CreatePrivilegedAccessManagementRequestAsync(CreatePAMRequestData requestData)
        {
            var response = await SendPostRequestAsync<CreatePamRequestResult, object>(EnviromentHelper.GetUri("esOrganizations/CreatePrivilegedAccessManagementRequest"), requestData);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public PrivilegedAccessManagementRequestData GetPrivilegedAccessManagementRequestData(Guid accessToken)
        {
            // The Guid accessToken is the bare body, so the request is keyed by that token alone.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PrivilegedAccessManagementRequestData, object>(EnviromentHelper.GetUri("esOrganizations/GetPrivilegedAccessManagementRequestData"), accessToken));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<PrivilegedAccessManagementRequestData> GetPrivilegedAccessManagementRequestDataAsync(Guid accessToken)
        {
            var response = await SendPostRequestAsync<PrivilegedAccessManagementRequestData, object>(EnviromentHelper.GetUri("esOrganizations/GetPrivilegedAccessManagementRequestData"), accessToken);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public PrivilegedAccessManagementUserData GetPrivilegedAccessManagementUserData(int accessUserId)
        {
            // accessUserId is posted bare, in the same way as the Guid token in
            // GetPrivilegedAccessManagementRequestData.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PrivilegedAccessManagementUserData, object>(EnviromentHelper.GetUri("esOrganizations/GetPrivilegedAccessManagementUserData"), accessUserId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<PrivilegedAccessManagementUserData> GetPrivilegedAccessManagementUserDataAsync(int accessUserId)
        {
            var response = await SendPostRequestAsync<PrivilegedAccessManagementUserData, object>(EnviromentHelper.GetUri("esOrganizations/GetPrivilegedAccessManagementUserData"), accessUserId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public PamResponseData GetPamResponseData()
        {
            // Takes no arguments, so like GetAllOrganizations it posts an empty object rather than
            // nothing.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PamResponseData, object>(EnviromentHelper.GetUri("esOrganizations/GetPamResponseData"), new { }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<PamResponseData> GetPamResponseDataAsync()
        {
            var response = await SendPostRequestAsync<PamResponseData, object>(EnviromentHelper.GetUri("esOrganizations/GetPamResponseData"), new { });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public int EvaluateUserPermissionsToPAM(Guid accessToken, bool isApproved, string comment, int updatedBy, int timeToLeave, string ipAddress)
        {
            // All six arguments, including the Guid accessToken and the int timeToLeave, travel in
            // one object; the int result is returned as is, with no meaning given to it here.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/EvaluateUserPermissionsToPAM"), new
            {
                accessToken = accessToken,
                isApproved = isApproved,
                comment = comment,
                updatedBy = updatedBy,
                timeToLeave = timeToLeave,
                ipAddress = ipAddress
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<int> EvaluateUserPermissionsToPAMAsync(Guid accessToken, bool isApproved, string comment, int updatedBy, int timeToLeave, string ipAddress)
        {
            // Awaited twin of EvaluateUserPermissionsToPAM with the same path and field names;
            // both must change together.
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/EvaluateUserPermissionsToPAM"), new
            {
                accessToken = accessToken,
                isApproved = isApproved,
                comment = comment,
                updatedBy = updatedBy,
                timeToLeave = timeToLeave,
                ipAddress = ipAddress
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public int RemoveUserPermissionsToPAM(int accessUserId, int groupId, int updatedBy)
        {
            // accessUserId, groupId and updatedBy are sent together in one object whose property
            // names are the posted field names.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/RemoveUserPermissionsToPAM"), new
            {
                accessUserId = accessUserId,
                groupId = groupId,
                updatedBy = updatedBy,
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<int> RemoveUserPermissionsToPAMAsync(int accessUserId, int groupId, int updatedBy)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/RemoveUserPermissionsToPAM"), new
            {
                accessUserId = accessUserId,
                groupId = groupId,
                updatedBy = updatedBy,
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public int RevokePamAccess(Guid accessToken, int revokedBy)
        {
            // revokedBy is sent beside the accessToken Guid in one object, unlike the token-only
            // body of GetPrivilegedAccessManagementRequestData.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/RevokePamAccess"), new
            {
                accessToken = accessToken,
                revokedBy = revokedBy,
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public async Task<int> RevokePamAccessAsync(Guid accessToken, int revokedBy)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/RevokePamAccess"), new
            {
                accessToken = accessToken,
                revokedBy = revokedBy,
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <inheritdoc />
        public void SetPamCurrentAccessStatusRevoked(int requestId, int updatedBy)
        {
            // Returns nothing, so the non-generic overload is used and only IsSuccess matters;
            // requestId here is an int, unlike the Guid token that RevokePamAccess posts.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetPamCurrentAccessStatusRevoked"), new
            {
                requestId = requestId,
                updatedBy = updatedBy,
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <inheritdoc />
        public async Task SetPamCurrentAccessStatusRevokedAsync(int requestId, int updatedBy)
        {
            // Awaiting this call lets the exception thrown below reach the caller at its own
            // await.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetPamCurrentAccessStatusRevoked"), new
            {
                requestId = requestId,
                updatedBy = updatedBy,
            });

            // Without this check a failed status change would go unnoticed, since no result is
            // returned for the caller to inspect.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        #endregion

    }
}
