/*
 * Forwards user photo, mobile phone, license, role and import operations for Microsoft online
 * services to the enterprise server as POST requests. Each method builds its endpoint URI with
 * EnviromentHelper.GetUri from a fixed path under esMicrosoftOnlineServices/. It packs its
 * arguments into an anonymous object, or in two cases sends the bare itemId. It then checks the
 * returned ApiResponse and either throws the exception from GetException or returns Data.
 * Synchronous methods pass the same request as a lambda to AsyncHelpers.RunSync, while the Async
 * ones await it. Methods share no state beyond the inherited ServiceProxy and need no particular
 * call order.
 */
using System;
using System.Collections.Generic;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using System.Threading.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esMicrosoftOnlineServices : ServiceProxy
	{
        /// <summary>
        /// Sends the photo bytes in the same body as the item and account ids, so one request
        /// carries both the target and the new picture. The awaited response is unwrapped before
        /// returning, so callers get either the ResultObject or an exception, never the ApiResponse
        /// itself.
        /// </summary>
        public async Task<ResultObject> UpdateUserThumbnailPhotoAsync(int itemId, int accountId, byte[] photo)
        {
            ApiResponse<ResultObject> ret = await this.SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateUserThumbnailPhoto"), new
            {
                itemId = itemId,
                accountId = accountId,
                photo = photo
            });
            // A failed response is never returned as data: GetException turns it into a thrown
            // exception, so ret.Data is only read when IsSuccess is true. Every other method here
            // repeats this check.
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// The blocking form of GetUserThumbnailPhotoAsync. The same POST is wrapped in a lambda
        /// and handed to AsyncHelpers.RunSync, which yields the ApiResponse directly instead of a
        /// task. The photo comes back as the raw byte array held in Data.
        /// </summary>
        public byte[] GetUserThumbnailPhoto(int itemId, int accountId)
        {
            ApiResponse<byte[]> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<byte[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUserThumbnailPhoto"), new
            {
                itemId = itemId,
                accountId = accountId
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Uses the same endpoint path and body fields as the synchronous form and differs only in
        /// how the result is awaited. A change to the path or the field names has to be made in
        /// both methods.
        /// </summary>
        public async Task<byte[]> GetUserThumbnailPhotoAsync(int itemId, int accountId)
        {
            ApiResponse<byte[]> ret = await this.SendPostRequestAsync<byte[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUserThumbnailPhoto"), new
            {
                itemId = itemId,
                accountId = accountId
            });
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// The mobilePhone string is sent exactly as passed, next to the item and account ids. No
        /// formatting, trimming or null check happens here.
        /// </summary>
        public ResultObject UpdateAzureADUserMobilePhone(int itemId, int accountId, string mobilePhone)
        {
            ApiResponse<ResultObject> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateAzureADUserMobilePhone"), new
            {
                itemId = itemId,
                accountId = accountId,
                mobilePhone = mobilePhone
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Asynchronous counterpart of UpdateAzureADUserMobilePhone, with an identical path and
        /// body.
        /// </summary>
        public async Task<ResultObject> UpdateAzureADUserMobilePhoneAsync(int itemId, int accountId, string mobilePhone)
        {
            ApiResponse<ResultObject> ret = await this.SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateAzureADUserMobilePhone"), new
            {
                itemId = itemId,
                accountId = accountId,
                mobilePhone = mobilePhone
            });
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Unlike the other methods in this file, the body carries no item or account id. It holds
        /// only the whole O365UserLicense object to add and the numeric id of the license to
        /// remove, both sent in one request.
        /// </summary>
        public ResultObject ChangeUserO365License(O365UserLicense licenseToAdd, int licenseToRemoveId)
        {
            ApiResponse<ResultObject> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ChangeUserO365License"), new
            {
                licenseToAdd = licenseToAdd,
                licenseToRemoveId = licenseToRemoveId
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Awaiting counterpart of ChangeUserO365License. It has the same two body fields and the
        /// same endpoint.
        /// </summary>
        public async Task<ResultObject> ChangeUserO365LicenseAsync(O365UserLicense licenseToAdd, int licenseToRemoveId)
        {
            ApiResponse<ResultObject> ret = await this.SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ChangeUserO365License"), new
            {
                licenseToAdd = licenseToAdd,
                licenseToRemoveId = licenseToRemoveId
            });
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Sends the entire licenses array in one request for the given item and account. The array
        /// is passed as is, so this method makes no check for null or for an empty array.
        /// </summary>
        public ResultObject UpdateUserO365Licenses(int itemId, int accountId, O365UserLicense[] licenses)
        {
            ApiResponse<ResultObject> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateUserO365Licenses"), new
            {
                itemId = itemId,
                accountId = accountId,
                licenses = licenses
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Awaiting counterpart of UpdateUserO365Licenses, with the same three body fields.
        /// </summary>
        public async Task<ResultObject> UpdateUserO365LicensesAsync(int itemId, int accountId, O365UserLicense[] licenses)
        {
            ApiResponse<ResultObject> ret = await this.SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateUserO365Licenses"), new
            {
                itemId = itemId,
                accountId = accountId,
                licenses = licenses
            });
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Only the two ids travel in the body. The caller receives the endpoint's ResultObject and
        /// no license list, so the licenses have to be read afterwards with one of the Get methods
        /// below if they are needed.
        /// </summary>
        public ResultObject SyncUserO365Licenses(int itemId, int accountId)
        {
            ApiResponse<ResultObject> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncUserO365Licenses"), new
            {
                itemId = itemId,
                accountId = accountId
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Awaiting counterpart of SyncUserO365Licenses.
        /// </summary>
        public async Task<ResultObject> SyncUserO365LicensesAsync(int itemId, int accountId)
        {
            ApiResponse<ResultObject> ret = await this.SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncUserO365Licenses"), new
            {
                itemId = itemId,
                accountId = accountId
            });
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// GetLocalO365UserLicenses and GetRemoteO365UserLicenses send identical bodies and return
        /// the same array type. They differ only in the endpoint path, so calling the wrong one
        /// compiles cleanly and returns the other endpoint's data.
        /// </summary>
        public O365UserLicense[] GetLocalO365UserLicenses(int itemId, int accountId)
        {
            ApiResponse<O365UserLicense[]> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<O365UserLicense[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetLocalO365UserLicenses"), new
            {
                itemId = itemId,
                accountId = accountId
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Awaiting counterpart of GetLocalO365UserLicenses.
        /// </summary>
        public async Task<O365UserLicense[]> GetLocalO365UserLicensesAsync(int itemId, int accountId)
        {
            ApiResponse<O365UserLicense[]> ret = await this.SendPostRequestAsync<O365UserLicense[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetLocalO365UserLicenses"), new
            {
                itemId = itemId,
                accountId = accountId
            });
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Keyed by item and account id like the local variant. Only the GetRemoteO365UserLicenses
        /// path sets it apart.
        /// </summary>
        public O365UserLicense[] GetRemoteO365UserLicenses(int itemId, int accountId)
        {
            ApiResponse<O365UserLicense[]> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<O365UserLicense[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetRemoteO365UserLicenses"), new
            {
                itemId = itemId,
                accountId = accountId
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        public async Task<O365UserLicense[]> GetRemoteO365UserLicensesAsync(int itemId, int accountId)
        {
            ApiResponse<O365UserLicense[]> ret = await this.SendPostRequestAsync<O365UserLicense[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetRemoteO365UserLicenses"), new
            {
                itemId = itemId,
                accountId = accountId
            });
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Identifies the user by the userPrincipalName string instead of an accountId, while
        /// itemId is still sent. The string is forwarded unchanged.
        /// </summary>
        public O365UserLicense[] GetRemoteO365UserLicensesByUpn(int itemId, string userPrincipalName)
        {
            ApiResponse<O365UserLicense[]> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<O365UserLicense[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetRemoteO365UserLicensesByUpn"), new
            {
                itemId = itemId,
                userPrincipalName = userPrincipalName
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Awaiting counterpart of GetRemoteO365UserLicensesByUpn.
        /// </summary>
        public async Task<O365UserLicense[]> GetRemoteO365UserLicensesByUpnAsync(int itemId, string userPrincipalName)
        {
            ApiResponse<O365UserLicense[]> ret = await this.SendPostRequestAsync<O365UserLicense[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetRemoteO365UserLicensesByUpn"), new
            {
                itemId = itemId,
                userPrincipalName = userPrincipalName
            });
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Uses the non-generic SendPostRequestAsync, whose ApiResponse carries no payload. Success
        /// is therefore shown only by the absence of an exception, and nothing is returned. The
        /// whole O365UserRoles object goes in the body alongside the two ids.
        /// </summary>
        public void SetUserO365Roles(int itemId, int accountId, O365UserRoles roles)
        {
            ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetUserO365Roles"), new
            {
                itemId = itemId,
                accountId = accountId,
                roles = roles
            }));
            if (!response.IsSuccess) throw response.GetException();
		}

        /// <summary>
        /// Awaiting counterpart of SetUserO365Roles. The returned task completes without a value on
        /// success and faults with the GetException exception otherwise.
        /// </summary>
        public async Task SetUserO365RolesAsync(int itemId, int accountId, O365UserRoles roles)
        {
            ApiResponse response = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetUserO365Roles"), new
            {
                itemId = itemId,
                accountId = accountId,
                roles = roles
            });
            if (!response.IsSuccess) throw response.GetException();
		}

        /// <summary>
        /// Returns an O365UserRoles taken from Data, the same type that SetUserO365Roles sends. A
        /// value read here can be changed and passed straight back to the setter.
        /// </summary>
        public O365UserRoles GetUserO365Roles(int itemId, int accountId)
        {
            ApiResponse<O365UserRoles> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<O365UserRoles>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUserO365Roles"), new
            {
                itemId = itemId,
                accountId = accountId
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        public async Task<O365UserRoles> GetUserO365RolesAsync(int itemId, int accountId)
        {
            ApiResponse<O365UserRoles> ret = await this.SendPostRequestAsync<O365UserRoles>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUserO365Roles"), new
            {
                itemId = itemId,
                accountId = accountId
            });
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Returns O365UserRolesResult, a different type from the one GetUserO365Roles returns.
        /// Code that switches between reading roles and syncing them must handle that type.
        /// </summary>
        public O365UserRolesResult SyncUserO365Roles(int itemId, int accountId)
        {
            ApiResponse<O365UserRolesResult> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<O365UserRolesResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncUserO365Roles"), new
            {
                itemId = itemId,
                accountId = accountId
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Awaiting counterpart of SyncUserO365Roles, with the same result type.
        /// </summary>
        public async Task<O365UserRolesResult> SyncUserO365RolesAsync(int itemId, int accountId)
        {
            ApiResponse<O365UserRolesResult> ret = await this.SendPostRequestAsync<O365UserRolesResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncUserO365Roles"), new
            {
                itemId = itemId,
                accountId = accountId
            });
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// The body here is the bare itemId integer rather than an anonymous object, so it is a
        /// single value and not a named field. Adding a second parameter would mean turning the
        /// body into an object the way the other methods build theirs.
        /// </summary>
        public ExchangeAccount[] GetO365UsersForImport(int itemId)
        {
            ApiResponse<ExchangeAccount[]> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ExchangeAccount[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365UsersForImport"), itemId));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Awaiting counterpart of GetO365UsersForImport. It also posts the bare itemId.
        /// </summary>
        public async Task<ExchangeAccount[]> GetO365UsersForImportAsync(int itemId)
        {
            ApiResponse<ExchangeAccount[]> ret = await this.SendPostRequestAsync<ExchangeAccount[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365UsersForImport"), itemId);
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Also posts the bare itemId. The string-to-string dictionary in Data is returned as
        /// received, with no filtering or copying here.
        /// </summary>
        public Dictionary<string, string> GetAlternateEmailsForAllUsers(int itemId)
        {
            ApiResponse<Dictionary<string, string>> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<Dictionary<string, string>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAlternateEmailsForAllUsers"), itemId));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Awaiting counterpart of GetAlternateEmailsForAllUsers.
        /// </summary>
        public async Task<Dictionary<string, string>> GetAlternateEmailsForAllUsersAsync(int itemId)
        {
            ApiResponse<Dictionary<string, string>> ret = await this.SendPostRequestAsync<Dictionary<string, string>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAlternateEmailsForAllUsers"), itemId);
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Sends tenantId as a string next to itemId and returns the users as a plain string array.
        /// </summary>
        public string[] GetO365Users(int itemId, string tenantId)
        {
            ApiResponse<string[]> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365Users"), new
            {
                itemId = itemId,
                tenantId = tenantId
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Awaiting counterpart of GetO365Users, with the same two body fields.
        /// </summary>
        public async Task<string[]> GetO365UsersAsync(int itemId, string tenantId)
        {
            ApiResponse<string[]> ret = await this.SendPostRequestAsync<string[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365Users"), new
            {
                itemId = itemId,
                tenantId = tenantId
            });
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}

        /// <summary>
        /// Packs all six arguments into one body: the accounts array, location and service level
        /// ids, the selected UserInfo and the forceResetPassword flag. The whole import is
        /// therefore a single request, and the returned IntResult is passed back to the caller
        /// unchanged.
        /// </summary>
        public IntResult ImportO365Users(int itemId, ExchangeAccount[] accounts, int locationId, int serviceLevelId, UserInfo selectedUser, bool forceResetPassword)
        {
            ApiResponse<IntResult> ret = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<IntResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ImportO365Users"), new
            {
                itemId = itemId,
                accounts = accounts,
                locationId = locationId,
                serviceLevelId = serviceLevelId,
                selectedUser = selectedUser,
                forceResetPassword = forceResetPassword
            }));
            if (!ret.IsSuccess) throw ret.GetException();
            return ret.Data;
		}
	}
}
