/*
 * Forwards organization account operations to matching "esOrganizations/..." endpoints as POST
 * requests: account search, domain lookup, deleted-user tasks and mailbox archives, user deletion,
 * password policy, reset and verification emails, and password-reset state. Each method builds its
 * URI through EnviromentHelper.GetUri and sends its arguments through the inherited
 * SendPostRequestAsync. It then checks IsSuccess, throwing the response's exception on failure and
 * otherwise returning its Data. Most operations come as a blocking method that wraps the call in
 * AsyncHelpers.RunSync, plus an Async twin that awaits it. The methods share no state of their own
 * beyond what the ServiceProxy base supplies.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esOrganizations : ServiceProxy
    {
        /// <summary>
        /// Only an async form exists here. The anonymous object's property names come from the
        /// parameter names, so renaming a parameter renames the field sent in the body. All five
        /// values, including includeMailboxes, travel together in one request.
        /// </summary>
        public async Task<OrganizationUser[]> SearchAccountsAsync(int itemId, string filterColumn, string filterValue, string sortColumn, bool includeMailboxes)
        {
            // The first type argument is the expected Data type, an OrganizationUser array. The
            // second, object, is the body type, which lets an anonymous object be passed.
            var response = await SendPostRequestAsync<OrganizationUser[], object>(
                EnviromentHelper.GetUri("esOrganizations/SearchAccounts"),
                new
                {
                    itemId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    includeMailboxes
                });

            // On failure the exception from GetException is thrown, so callers never receive Data
            // from an unsuccessful response. In this async method the exception surfaces when the
            // returned task is awaited.
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// The domain or address string is sent as the whole request body rather than as a named
        /// property, unlike the methods that wrap several arguments in an anonymous object.
        /// Changing it to an object would change the payload shape.
        /// </summary>
        public OrganizationByDomainResult GetOrganizationByDomain(string domainOrAddress)
        {
            // AsyncHelpers.RunSync hands back the response itself, so the blocking method reads
            // IsSuccess and Data without awaiting. The sync and async twins post to the same
            // endpoint with identical bodies and differ only in how the caller waits.
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<OrganizationByDomainResult, object>(
                    EnviromentHelper.GetUri("esOrganizations/GetOrganizationByDomain"),
                    domainOrAddress
                ));

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Same request as GetOrganizationByDomain, awaited instead of wrapped in RunSync.
        /// </summary>
        public async Task<OrganizationByDomainResult> GetOrganizationByDomainAsync(string domainOrAddress)
        {
            var response = await SendPostRequestAsync<OrganizationByDomainResult, object>(
                    EnviromentHelper.GetUri("esOrganizations/GetOrganizationByDomain"),
                    domainOrAddress
                );

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// The DeleteUserTaskExecuteDataModel instance is posted as the body unchanged, and the int
        /// the server returns is handed back as is. This client gives that number no meaning of its
        /// own.
        /// </summary>
        public int SetDeletedUser(DeleteUserTaskExecuteDataModel data)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri("esOrganizations/SetDeletedUser"),
                    data
                ));

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Awaitable form of SetDeletedUser. The same model object is posted and the same int is
        /// returned.
        /// </summary>
        public async Task<int> SetDeletedUserAsync(DeleteUserTaskExecuteDataModel data)
        {
            var response = await SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri("esOrganizations/SetDeletedUser"),
                    data
                );

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Looks up by accountId alone, sent as a bare integer body. No item or package id is
        /// included, unlike the archive methods below.
        /// </summary>
        public BackgroundTask GetDeletedOrArchivedUserTask(int accountId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<BackgroundTask, object>(
                    EnviromentHelper.GetUri("esOrganizations/GetDeletedOrArchivedUserTask"),
                    accountId
                ));

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<BackgroundTask> GetDeletedOrArchivedUserTaskAsync(int accountId)
        {
            var response = await SendPostRequestAsync<BackgroundTask, object>(
                    EnviromentHelper.GetUri("esOrganizations/GetDeletedOrArchivedUserTask"),
                    accountId
                );

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// A void operation uses the non-generic SendPostRequestAsync, so no Data is read. Success
        /// is signalled only by returning without an exception.
        /// </summary>
        public void DeleteTenantAdmin(int itemId, string adminPrincipalName)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/DeleteTenantAdmin"),
                        new
                        {
                            itemId,
                            adminPrincipalName
                        }));

            // Without this check a failed call would return silently, since there is no result to
            // inspect.
            if (!response.IsSuccess) throw response.GetException();
        }

        public async Task DeleteTenantAdminAsync(int itemId, string adminPrincipalName)
        {
            var response = await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/DeleteTenantAdmin"),
                        new
                        {
                            itemId,
                            adminPrincipalName
                        });

            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Fetches one slice of an archive file. offset is a long while length is an int, so
        /// positions beyond int.MaxValue (2,147,483,647) can be addressed even though each slice is
        /// limited to an int-sized count. Both values are forwarded unchanged, and this client does
        /// no bounds checking of its own. The returned array is whatever Data holds.
        /// </summary>
        public byte[] GetArchiveFileBinaryChunkById(
            int packageId, int itemId,
            int deleteAccountId, int archiveId, long offset, int length)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<byte[], object>(
                    EnviromentHelper.GetUri("esOrganizations/GetArchiveFileBinaryChunkById"),
                        new
                        {
                            packageId,
                            itemId,
                            deleteAccountId,
                            archiveId,
                            offset,
                            length
                        }));

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        
        /// <summary>
        /// Async twin of GetArchiveFileBinaryChunkById; it sends the same six fields under the same
        /// names.
        /// </summary>
        public async Task<byte[]> GetArchiveFileBinaryChunkByIdAsync(
            int packageId, int itemId,
            int deleteAccountId, int archiveId, long offset, int length)
        {
            var response = await SendPostRequestAsync<byte[], object>(
                    EnviromentHelper.GetUri("esOrganizations/GetArchiveFileBinaryChunkById"),
                        new
                        {
                            packageId,
                            itemId,
                            deleteAccountId,
                            archiveId,
                            offset,
                            length
                        });

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Unlike the chunk, delete and file-info calls, this request carries no packageId, only
        /// itemId, deleteAccountId and archiveId. The result is deserialized directly as a
        /// System.Uri.
        /// </summary>
        public System.Uri GetArchiveFileSasUri(
            int itemId, int deleteAccountId, int archiveId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<System.Uri, object>(
                    EnviromentHelper.GetUri("esOrganizations/GetArchiveFileSasUri"),
                        new
                        {
                            itemId,
                            deleteAccountId,
                            archiveId
                        }));

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Awaitable form of GetArchiveFileSasUri with the same three-field body and the same
        /// System.Uri result.
        /// </summary>
        public async Task<System.Uri> GetArchiveFileSasUriAsync(
            int itemId, int deleteAccountId, int archiveId)
        {
            var response = await SendPostRequestAsync<System.Uri, object>(
                    EnviromentHelper.GetUri("esOrganizations/GetArchiveFileSasUri"),
                        new
                        {
                            itemId,
                            deleteAccountId,
                            archiveId
                        });

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Identifies the archive with the same four ids as GetMailboxArchiveFileInfo, so a caller
        /// can read file info and delete the same archive with matching arguments.
        /// </summary>
        public void DeleteMailboxArchive(
            int packageId, int itemId, int deleteAccountId, int archiveId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/DeleteMailboxArchive"),
                        new
                        {
                            packageId,
                            itemId,
                            deleteAccountId,
                            archiveId
                        }));

            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async twin of DeleteMailboxArchive with the same four-field body. There is no result, so
        /// completing the task without an exception is the only success signal.
        /// </summary>
        public async Task DeleteMailboxArchiveAsync(
            int packageId, int itemId, int deleteAccountId, int archiveId)
        {
            var response = await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/DeleteMailboxArchive"),
                        new
                        {
                            packageId,
                            itemId,
                            deleteAccountId,
                            archiveId
                        });

            if (!response.IsSuccess) throw response.GetException();
        }
        
        /// <summary>
        /// Returns a SystemFile describing the archive. The field names packageId, itemId,
        /// deleteAccountId and archiveId must stay identical across these archive methods, because
        /// they become the body's property names.
        /// </summary>
        public SystemFile GetMailboxArchiveFileInfo(
            int packageId, int itemId, int deleteAccountId, int archiveId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<SystemFile, object>(
                    EnviromentHelper.GetUri("esOrganizations/GetMailboxArchiveFileInfo"),
                        new
                        {
                            packageId,
                            itemId,
                            deleteAccountId,
                            archiveId
                        }));

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<SystemFile> GetMailboxArchiveFileInfoAsync(
            int packageId, int itemId, int deleteAccountId, int archiveId)
        {
            var response = await SendPostRequestAsync<SystemFile, object>(
                    EnviromentHelper.GetUri("esOrganizations/GetMailboxArchiveFileInfo"),
                        new
                        {
                            packageId,
                            itemId,
                            deleteAccountId,
                            archiveId
                        });

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// leaveUserInO365 and deleteFromRemoteAd are forwarded as two independent flags, and this
        /// client does not check combinations of them. The int result comes straight from Data.
        /// </summary>
        public int DeleteUser(
            int itemId, int accountId, bool leaveUserInO365, bool deleteFromRemoteAd)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri("esOrganizations/DeleteUser"),
                        new
                        {
                            itemId,
                            accountId,
                            leaveUserInO365,
                            deleteFromRemoteAd
                        })
            );

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<int> DeleteUserAsync(
            int itemId, int accountId, bool leaveUserInO365, bool deleteFromRemoteAd)
        {
            var response = await SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri("esOrganizations/DeleteUser"),
                        new
                        {
                            itemId,
                            accountId,
                            leaveUserInO365,
                            deleteFromRemoteAd
                        }
            );

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// itemId is posted as a bare integer body, the same pattern as
        /// GetDeletedOrArchivedUserTask.
        /// </summary>
        public PasswordPolicyResult GetPasswordPolicy(int itemId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<PasswordPolicyResult, object>(
                    EnviromentHelper.GetUri("esOrganizations/GetPasswordPolicy"),
                    itemId
                ));

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<PasswordPolicyResult> GetPasswordPolicyAsync(int itemId)
        {
            var response = await SendPostRequestAsync<PasswordPolicyResult, object>(
                    EnviromentHelper.GetUri("esOrganizations/GetPasswordPolicy"),
                    itemId
                );

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// reason and mailTo are passed through unchecked, so null or empty strings reach the
        /// server as sent.
        /// </summary>
        public void SendResetUserPasswordEmail(int itemId, int accountId, string reason, string mailTo)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/SendResetUserPasswordEmail"),
                        new
                        {
                            itemId,
                            accountId,
                            reason,
                            mailTo
                        }));

            if (!response.IsSuccess) throw response.GetException();
        }

        public async Task SendResetUserPasswordEmailAsync(int itemId, int accountId, string reason, string mailTo)
        {
            var response = await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/SendResetUserPasswordEmail"),
                        new
                        {
                            itemId,
                            accountId,
                            reason,
                            mailTo
                        });

            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// allowVerifiedId defaults to false. In C# a default value is compiled into each caller,
        /// so changing it here only affects callers once they are rebuilt.
        /// </summary>
        public void SendUserVerificationEmail(int itemId, int accountId, string reason, string mailTo, bool enableSmsVerification, bool allowVerifiedId = false)
        {
            // Both flags travel in the same body as the strings. enableSmsVerification has no
            // default, so every caller must choose it.
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/SendUserVerificationEmail"),
                        new
                        {
                            itemId,
                            accountId,
                            reason,
                            mailTo,
                            enableSmsVerification,
                            allowVerifiedId
                        }));

            if (!response.IsSuccess) throw response.GetException();
        }

        public async Task SendUserVerificationEmailAsync(int itemId, int accountId, string reason, string mailTo, bool enableSmsVerification, bool allowVerifiedId = false)
        {
            var response = await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/SendUserVerificationEmail"),
                        new
                        {
                            itemId,
                            accountId,
                            reason,
                            mailTo,
                            enableSmsVerification,
                            allowVerifiedId
                        });

            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// showPasswordResetLink is the only option besides the two ids. Nothing is returned, and
        /// failure is reported only by the thrown exception.
        /// </summary>
        public void SendNewO365UserEmail(int itemId, int accountId, bool showPasswordResetLink)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/SendNewO365UserEmail"),
                        new
                        {
                            itemId,
                            accountId,
                            showPasswordResetLink
                        }));

            if (!response.IsSuccess) throw response.GetException();
        }

        public async Task SendNewO365UserEmailAsync(int itemId, int accountId, bool showPasswordResetLink)
        {
            var response = await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/SendNewO365UserEmail"),
                        new
                        {
                            itemId,
                            accountId,
                            showPasswordResetLink
                        });

            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Requests an AccessToken for the given itemId and accountId. The token object is returned
        /// as deserialized, and this class keeps no copy of it.
        /// </summary>
        public AccessToken CreatePasswordResetAccessToken(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AccessToken, object>(
                    EnviromentHelper.GetUri("esOrganizations/CreatePasswordResetAccessToken"),
                        new
                        {
                            itemId,
                            accountId
                        }));

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<AccessToken> CreatePasswordResetAccessTokenAsync(int itemId, int accountId)
        {
            var response = await SendPostRequestAsync<AccessToken, object>(
                    EnviromentHelper.GetUri("esOrganizations/CreatePasswordResetAccessToken"),
                        new
                        {
                            itemId,
                            accountId
                        });

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// The country string is forwarded as given, and the int reply is returned without
        /// interpretation.
        /// </summary>
        public int SetUserCountry(int itemId, int accountId, string country)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri("esOrganizations/SetUserCountry"),
                        new
                        {
                            itemId,
                            accountId,
                            country
                        }));

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<int> SetUserCountryAsync(int itemId, int accountId, string country)
        {
            var response = await SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri("esOrganizations/SetUserCountry"),
                        new
                        {
                            itemId,
                            accountId,
                            country
                        });

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// The PasswordResetState instance is the whole body, not wrapped in a named property,
        /// matching the bare-value pattern used for single arguments elsewhere in this class.
        /// </summary>
        public void AddAccountPasswordResetState(PasswordResetState passwordResetState)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/AddAccountPasswordResetState"),
                    passwordResetState));

            if (!response.IsSuccess) throw response.GetException();
        }

        public async Task AddAccountPasswordResetStateAsync(PasswordResetState passwordResetState)
        {
            var response = await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/AddAccountPasswordResetState"),
                    passwordResetState
                );

            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// The body field is named isPasswordReseted because it is projected from the parameter
        /// name. Renaming the parameter would also rename the field sent.
        /// </summary>
        public void RemoveAccountPasswordResetState(int accountId, bool isPasswordReseted)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/RemoveAccountPasswordResetState"),
                        new
                        {
                            accountId,
                            isPasswordReseted
                        }));

            if (!response.IsSuccess) throw response.GetException();
        }

        public async Task RemoveAccountPasswordResetStateAsync(int accountId, bool isPasswordReseted)
        {
            var response = await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esOrganizations/RemoveAccountPasswordResetState"),
                        new
                        {
                            accountId,
                            isPasswordReseted
                        });

            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Returns the bool from Data. A failed call throws instead of returning false, so false
        /// comes only from a successful response.
        /// </summary>
        public bool IsExistsAccountPasswordResetState(int accountId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri("esOrganizations/IsExistsAccountPasswordResetState"),
                    accountId
                ));

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<bool> IsExistsAccountPasswordResetStateAsync(int accountId)
        {
            var response = await SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri("esOrganizations/IsExistsAccountPasswordResetState"),
                    accountId
                );

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Only a blocking form is provided. The userPrincipalName string is the whole request
        /// body, and a failed call throws rather than returning null.
        /// </summary>
        public OrganizationUser GetAccountByUserPrincipalName(string userPrincipalName)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<OrganizationUser, object>(
                    EnviromentHelper.GetUri("esOrganizations/GetAccountByUserPrincipalName"),
                    userPrincipalName
                ));

            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
    }
}
