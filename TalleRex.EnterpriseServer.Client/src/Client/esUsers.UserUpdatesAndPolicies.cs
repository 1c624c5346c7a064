/*
 * Wraps user-management server operations as HTTP POST calls, mostly in pairs: a blocking method
 * and a Task-returning method for each route under "esUsers/". Each method builds its target
 * address with EnviromentHelper.GetUri and sends a body through the inherited
 * SendPostRequestAsync. It then checks IsSuccess on the reply. A failed reply is turned into an
 * exception by GetException and thrown, so in this file Data reaches a caller only from a
 * successful reply. The blocking variants hand the same request to AsyncHelpers.RunSync instead of
 * awaiting it, then run the same check.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esUsers : ServiceProxy
	{
		/// <summary>
		/// Awaits the POST, so the calling context resumes only after the reply arrives. A
		/// non-success reply surfaces as the exception from GetException, not as a return value.
		/// </summary>
		public async Task<int> MoveUserAsync(int userId, int newOwnerId)
		{
			// The first type argument fixes the type of Data that is read back, here int. The body
			// is an anonymous object whose property names are written out explicitly, so renaming
			// a method parameter does not change the names the body carries.
			var response = await this.SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/MoveUser"),
                new
                {
                    userId = userId,
                    newOwnerId = newOwnerId
                });
            // Checked before Data is touched, so a failed call cannot hand back whatever Data
            // holds on failure as if it were a real result.
            if (!response.IsSuccess)
            {
                // Throws the exception object the response itself supplies, so its type and
                // message are decided by the response, not by this class.
                throw response.GetException();
            }
            // Reached only after the success check has passed.
            return response.Data;
		}

		/// <summary>
		/// Blocking counterpart of SetUserPeerLocationsAsync. Both post to the same route with the
		/// same two fields, so a change to the route string or a field name has to be made in both
		/// methods.
		/// </summary>
		public int SetUserPeerLocations(int userId, UserPeerLocationsInfo info)
		{
			// RunSync receives a lambda, so the request is created inside the helper. The value it
			// returns is used directly as the response, exactly as the awaited result is in the
			// async twin.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/SetUserPeerLocations"),
                new
                {
                    userId = userId,
                    info = info
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// The info object is placed in the body as given; a null info is not checked here before
		/// sending.
		/// </summary>
		public async Task<int> SetUserPeerLocationsAsync(int userId, UserPeerLocationsInfo info)
		{
			var response = await this.SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/SetUserPeerLocations"),
                new
                {
                    userId = userId,
                    info = info
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Despite its name, this method blocks and returns a plain int. It is the synchronous
		/// member of the pair for the route named UpdateUserAsync, and UpdateUserAsyncAsync is its
		/// awaitable partner.
		/// </summary>
		public int UpdateUserAsync(UserInfo user, bool withPamGroups)
		{
			// Sends the whole UserInfo object together with the withPamGroups flag in a single
			// body.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/UpdateUserAsync"),
                new
                {
                    user = user,
                    withPamGroups = withPamGroups
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// The route keeps the name "UpdateUserAsync"; the extra suffix on this method only marks
		/// it as the Task-returning member of the pair.
		/// </summary>
		public async Task<int> UpdateUserAsyncAsync(UserInfo user, bool withPamGroups)
		{
			var response = await this.SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/UpdateUserAsync"),
                new
                {
                    user = user,
                    withPamGroups = withPamGroups
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Returns nothing. The body is the bare userId rather than an object, the overload with
		/// one type argument is used, and only IsSuccess is inspected, never Data.
		/// </summary>
		public void CleanUserTwoFactorToken(int userId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(
                this.EnviromentHelper.GetUri("esUsers/CleanUserTwoFactorToken"),
                userId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
		}

		/// <summary>
		/// Completes without a value once the reply is known to be successful. On failure, the
		/// exception thrown inside this async method faults the returned Task and is rethrown where
		/// the caller awaits it.
		/// </summary>
		public async Task CleanUserTwoFactorTokenAsync(int userId)
		{
			var response = await this.SendPostRequestAsync<int>(
                this.EnviromentHelper.GetUri("esUsers/CleanUserTwoFactorToken"),
                userId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
		}

		/// <summary>
		/// Both id arrays go into the body as given. Null or empty arrays are not rejected here;
		/// what they mean is left to the receiving side.
		/// </summary>
		public int DeleteUser(int userId, int[] organizationIdsForLeaveO365Users, int[] organizationsIdsForRemovePartnerRelationship)
		{
			// The field name organizationsIdsForRemovePartnerRelationship is spelled exactly as
			// written here and differs from organizationIdsForLeaveO365Users in its plural prefix.
			// Changing either spelling changes what the body carries.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/DeleteUser"),
                new
                {
                    userId = userId,
                    organizationIdsForLeaveO365Users = organizationIdsForLeaveO365Users,
                    organizationsIdsForRemovePartnerRelationship = organizationsIdsForRemovePartnerRelationship
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Awaitable twin of DeleteUser, with the same route and the same three fields. The int
		/// that comes back is passed through unchanged.
		/// </summary>
		public async Task<int> DeleteUserAsync(int userId, int[] organizationIdsForLeaveO365Users, int[] organizationsIdsForRemovePartnerRelationship)
		{
			var response = await this.SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/DeleteUser"),
                new
                {
                    userId = userId,
                    organizationIdsForLeaveO365Users = organizationIdsForLeaveO365Users,
                    organizationsIdsForRemovePartnerRelationship = organizationsIdsForRemovePartnerRelationship
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// The password is sent as a string field next to userId. No length or emptiness check is
		/// made in this client before the request goes out.
		/// </summary>
		public int ChangeUserPassword(int userId, string password)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/ChangeUserPassword"),
                new
                {
                    userId = userId,
                    password = password
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		public async Task<int> ChangeUserPasswordAsync(int userId, string password)
		{
			var response = await this.SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/ChangeUserPassword"),
                new
                {
                    userId = userId,
                    password = password
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Sends userId on its own as the body, boxed to object, instead of wrapping it in a named
		/// property the way the multi-argument calls do. The reply's Data is returned as
		/// AiApiKeyMetadata.
		/// </summary>
		public AiApiKeyMetadata GetAiApiKeyMetadata(int userId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AiApiKeyMetadata, object>(
                this.EnviromentHelper.GetUri("esUsers/GetAiApiKeyMetadata"),
                userId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		public async Task<AiApiKeyMetadata> GetAiApiKeyMetadataAsync(int userId)
		{
			var response = await this.SendPostRequestAsync<AiApiKeyMetadata, object>(
                this.EnviromentHelper.GetUri("esUsers/GetAiApiKeyMetadata"),
                userId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// validTo is nullable, and a null value is placed in the body unchanged. The method
		/// returns the string found in Data on success.
		/// </summary>
		public string GenerateAiApiKey(int userId, DateTime? validTo)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                this.EnviromentHelper.GetUri("esUsers/GenerateAiApiKey"),
                new
                {
                    userId = userId,
                    validTo = validTo
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Awaitable version of GenerateAiApiKey. It posts the same two fields to the same route
		/// and returns Data as a string.
		/// </summary>
		public async Task<string> GenerateAiApiKeyAsync(int userId, DateTime? validTo)
		{
			var response = await this.SendPostRequestAsync<string, object>(
                this.EnviromentHelper.GetUri("esUsers/GenerateAiApiKey"),
                new
                {
                    userId = userId,
                    validTo = validTo
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Same shape as CleanUserTwoFactorToken: a bare userId body, the one-type-argument
		/// overload, and no Data read. Only a failed reply has any visible effect here, by
		/// throwing.
		/// </summary>
		public void RevokeAiApiKey(int userId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(
                this.EnviromentHelper.GetUri("esUsers/RevokeAiApiKey"),
                userId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
		}

		public async Task RevokeAiApiKeyAsync(int userId)
		{
			var response = await this.SendPostRequestAsync<int>(
                this.EnviromentHelper.GetUri("esUsers/RevokeAiApiKey"),
                userId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
		}

		/// <summary>
		/// Posts the same userId and status fields as RunChangeUserStatus, but to a different
		/// route. Keep the two routes distinct when editing.
		/// </summary>
		public int ChangeUserStatus(int userId, UserStatus status)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/ChangeUserStatus"),
                new
                {
                    userId = userId,
                    status = status
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		public async Task<int> ChangeUserStatusAsync(int userId, UserStatus status)
		{
			var response = await this.SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/ChangeUserStatus"),
                new
                {
                    userId = userId,
                    status = status
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// The body matches ChangeUserStatus field for field, and only the route string differs.
		/// Which of the two a caller needs depends on the server behind each route, not on anything
		/// in this client.
		/// </summary>
		public int RunChangeUserStatusTask(int userId, UserStatus status)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/RunChangeUserStatusTask"),
                new
                {
                    userId = userId,
                    status = status
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		public async Task<int> RunChangeUserStatusTaskAsync(int userId, UserStatus status)
		{
			var response = await this.SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/RunChangeUserStatusTask"),
                new
                {
                    userId = userId,
                    status = status
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Data is read as bool here. A failed reply therefore throws rather than reporting false.
		/// </summary>
		public bool IsUserStatusChangeTaskScheduled(int userId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
                this.EnviromentHelper.GetUri("esUsers/IsUserStatusChangeTaskScheduled"),
                userId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		public async Task<bool> IsUserStatusChangeTaskScheduledAsync(int userId)
		{
			var response = await this.SendPostRequestAsync<bool, object>(
                this.EnviromentHelper.GetUri("esUsers/IsUserStatusChangeTaskScheduled"),
                userId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Returns the int from Data with no range check. A zero or negative value reaches the
		/// caller exactly as the server sent it.
		/// </summary>
		public int GetDaysAfterWhichNotify(int userId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/GetDaysAfterWhichNotify"),
                userId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		public async Task<int> GetDaysAfterWhichNotifyAsync(int userId)
		{
			var response = await this.SendPostRequestAsync<int, object>(
                this.EnviromentHelper.GetUri("esUsers/GetDaysAfterWhichNotify"),
                userId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Takes an isPeer flag on top of the arguments of GetUserSettings and posts to its own
		/// route. All three values travel in one body object.
		/// </summary>
		public UserSettings GetUserSettingsNotInherited(bool isPeer, int userId, string settingsName)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(
                this.EnviromentHelper.GetUri("esUsers/GetUserSettingsNotInherited"),
                new
                {
                    isPeer = isPeer,
                    userId = userId,
                    settingsName = settingsName
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Awaitable version of GetUserSettingsNotInherited, with the same three fields and the
		/// same route.
		/// </summary>
		public async Task<UserSettings> GetUserSettingsNotInheritedAsync(bool isPeer, int userId, string settingsName)
		{
			var response = await this.SendPostRequestAsync<UserSettings, object>(
                this.EnviromentHelper.GetUri("esUsers/GetUserSettingsNotInherited"),
                new
                {
                    isPeer = isPeer,
                    userId = userId,
                    settingsName = settingsName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// settingsName is sent as given. A null or empty name is not screened here before the
		/// request is made.
		/// </summary>
		public UserSettings GetUserSettings(int userId, string settingsName)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(
                this.EnviromentHelper.GetUri("esUsers/GetUserSettings"),
                new
                {
                    userId = userId,
                    settingsName = settingsName
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Awaitable counterpart of GetUserSettings. It returns the UserSettings found in Data once
		/// the reply has passed the success check.
		/// </summary>
		public async Task<UserSettings> GetUserSettingsAsync(int userId, string settingsName)
		{
			var response = await this.SendPostRequestAsync<UserSettings, object>(
                this.EnviromentHelper.GetUri("esUsers/GetUserSettings"),
                new
                {
                    userId = userId,
                    settingsName = settingsName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// The reply is a string rather than a status code. Whatever the server puts in Data
		/// reaches the caller unchanged, and only a non-success reply throws.
		/// </summary>
		public string TestStoredAiReportingBlobConnection(int userId, string containerName)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                this.EnviromentHelper.GetUri("esUsers/TestStoredAiReportingBlobConnection"),
                new
                {
                    userId = userId,
                    containerName = containerName
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Awaitable twin of TestStoredAiReportingBlobConnection, sending the same userId and
		/// containerName fields.
		/// </summary>
		public async Task<string> TestStoredAiReportingBlobConnectionAsync(int userId, string containerName)
		{
			var response = await this.SendPostRequestAsync<string, object>(
                this.EnviromentHelper.GetUri("esUsers/TestStoredAiReportingBlobConnection"),
                new
                {
                    userId = userId,
                    containerName = containerName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Takes no arguments. The body is an empty anonymous object rather than null, so the
		/// request still carries a body.
		/// </summary>
		public UserSettings GetAdminUserAutomationIntegrationPolicy()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(
                this.EnviromentHelper.GetUri("esUsers/GetAdminUserAutomationIntegrationPolicy"),
                new {}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Awaitable form of the call above, sending the same empty body to the same route.
		/// </summary>
		public async Task<UserSettings> GetAdminUserAutomationIntegrationPolicyAsync()
		{
			var response = await this.SendPostRequestAsync<UserSettings, object>(
                this.EnviromentHelper.GetUri("esUsers/GetAdminUserAutomationIntegrationPolicy"),
                new {});
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Like the automation-integration getter, this posts an empty body and reads the reply as
		/// UserSettings.
		/// </summary>
		public UserSettings GetAdminExchangePolicy()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(
                this.EnviromentHelper.GetUri("esUsers/GetAdminExchangePolicy"),
                new {}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Awaitable counterpart of GetAdminExchangePolicy, with the same route and the same empty
		/// body.
		/// </summary>
		public async Task<UserSettings> GetAdminExchangePolicyAsync()
		{
			var response = await this.SendPostRequestAsync<UserSettings, object>(
                this.EnviromentHelper.GetUri("esUsers/GetAdminExchangePolicy"),
                new {});
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Posts an empty body like the other admin getters. The reply is read as
		/// PublicGlobalConnectWisePolicy rather than UserSettings, so its Data type differs from
		/// theirs.
		/// </summary>
		public PublicGlobalConnectWisePolicy GetAdminConnectWisePolicy()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PublicGlobalConnectWisePolicy, object>(
                this.EnviromentHelper.GetUri("esUsers/GetAdminConnectWisePolicy"),
                new {}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

		/// <summary>
		/// Awaitable version of GetAdminConnectWisePolicy. Any change to the route or the reply
		/// type must match the blocking method.
		/// </summary>
		public async Task<PublicGlobalConnectWisePolicy> GetAdminConnectWisePolicyAsync()
		{
			var response = await this.SendPostRequestAsync<PublicGlobalConnectWisePolicy, object>(
                this.EnviromentHelper.GetUri("esUsers/GetAdminConnectWisePolicy"),
                new {});
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}

	}
}
