namespace TalleRex.EnterpriseServer.Client
{
    using System.Threading.Tasks;
    using TalleRex.EnterpriseServer.Base.HostedSolution;
    using TalleRex.EnterpriseServer.Base.Users;
    using TalleRex.Providers.Base.HostedSolution;
    using TalleRex.Base.BaseProxy.Base;
    using System;
    using TalleRex.Base.BaseProxy.Helpers;
    using TalleRex.Providers.Base.Web;


    /// <summary>Provides web service methods related to Organizations management.</summary>
    public partial class esOrganizations:ServiceProxy
    {
    
        #region Methods
        /// <summary>Disables organization user account.</summary>
        /// <param name="orgItemId">Organization identifier.</param>
        /// <param name="userPrincipalName">User principal name.</param>
        public void DisableOrganizationUserAccount(int orgItemId, string userPrincipalName)
        {
            // The sync wrapper blocks the calling thread through AsyncHelpers.RunSync until the
            // POST finishes. It must send the same route and payload shape as
            // DisableOrganizationUserAccountAsync so that both entry points behave the same on the
            // server.
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DisableOrganizationUserAccount") , 
		new
		{
			orgItemId
			,
			userPrincipalName
		}
		, true));
            // On failure, the exception that the response builds is thrown, so callers never see a
            // silent no-op. A successful call returns nothing further.
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Disables organization user account.</summary>
        /// <param name="orgItemId">Organization identifier.</param>
        /// <param name="userPrincipalName">User principal name.</param>
        public async Task DisableOrganizationUserAccountAsync(int orgItemId, string userPrincipalName)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DisableOrganizationUserAccount") , 
		new
		{
			orgItemId
			,
			userPrincipalName
		}
		, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Gets disable organization user account options template.</summary>
        /// <param name="orgItemId">Organization id.</param>
        /// <returns>Organization user options.</returns>
        public DisableUserOptionsTemplate GetDisableUserOptionsTemplate(int orgItemId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<DisableUserOptionsTemplate, object>(EnviromentHelper.GetUri("esOrganizations/GetDisableUserOptionsTemplate") , orgItemId, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            // Data is returned as received, with no null check. Callers get whatever template the
            // server sent for this organization.
            return response.Data;
        }

        /// <summary>Gets disable organization user account options template.</summary>
        /// <param name="orgItemId">Organization id.</param>
        /// <returns>Organization user options.</returns>
        public async Task<DisableUserOptionsTemplate> GetDisableUserOptionsTemplateAsync(int orgItemId)
        {
            // This must stay on the same route and scalar payload as the sync
            // GetDisableUserOptionsTemplate.
            var response = await SendPostRequestAsync<DisableUserOptionsTemplate, object>(EnviromentHelper.GetUri("esOrganizations/GetDisableUserOptionsTemplate") , orgItemId, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Disables organization user account.</summary>
        /// <param name="orgItemId">Organization identifier.</param>
        /// <param name="accountId">User identifier.</param>
        /// <param name="options">Disable user options</param>
        public void DisableOrganizationUserAccountExt(int orgItemId, int accountId, DisableUserOptions options)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DisableOrganizationUserAccountExt") , 
		new
		{
			orgItemId
			,
			accountId
			,
			options
		}
		, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Disables organization user account.</summary>
        /// <param name="orgItemId">Organization identifier.</param>
        /// <param name="accountId">User identifier.</param>
        /// <param name="options">Disable user options</param>
        public async Task DisableOrganizationUserAccountExtAsync(int orgItemId, int accountId, DisableUserOptions options)
        {
            // This must keep the same three field names as DisableOrganizationUserAccountExt.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DisableOrganizationUserAccountExt") , 
		new
		{
			orgItemId
			,
			accountId
			,
			options
		}
		, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Checks, whether to disable user or not by user's UKG employee status to active= "A" or inactive "I"</summary>
        /// <param name="accountId">User ID</param>
        /// <returns>True= do not disable user; False= disable a user</returns>
        public bool DoNotDisableUserOnUkgStatus(int accountId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/DoNotDisableUserOnUkgStatus") , accountId, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            // There is no null guard here. A failed call has already thrown, so this line only
            // runs on success.
            return response.Data;
        }

        /// <summary>Checks, whether to disable user or not by user's UKG employee status to active= "A" or inactive "I"</summary>
        /// <param name="accountId">User ID</param>
        /// <returns>True= do not disable user; False= disable a user</returns>
        public async Task<bool> DoNotDisableUserOnUkgStatusAsync(int accountId)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/DoNotDisableUserOnUkgStatus") , accountId, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Saves the value, whether to disable a user or not by user's UKG employee status to active "A" or inactive "I"</summary>
        /// <param name="accountId">User ID</param>
        /// <param name="doNotDisableUserOnUkgStatus">True= do not disable user; False= disable a user</param>
        public void SetDoNotDisableUserOnUkgStatus(int accountId, bool doNotDisableUserOnUkgStatus)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetDoNotDisableUserOnUkgStatus") , 
		new
		{
			accountId
			,
			doNotDisableUserOnUkgStatus
		}
		, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Saves the value, whether to disable a user or not by user's UKG employee status to active "A" or inactive "I"</summary>
        /// <param name="accountId">User ID</param>
        /// <param name="doNotDisableUserOnUkgStatus">True= do not disable user; False= disable a user</param>
        public async Task SetDoNotDisableUserOnUkgStatusAsync(int accountId, bool doNotDisableUserOnUkgStatus)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetDoNotDisableUserOnUkgStatus") , 
		new
		{
			accountId
			,
			doNotDisableUserOnUkgStatus
		}
		, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Revokes the session. (Msft provider only)</summary>
        public void RevokeSignInSessions(int orgItemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RevokeSignInSessions") , 
		new
		{
			orgItemId
			,
			accountId
		}
		, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Revokes the session. (Msft provider only)</summary>
        public async Task RevokeSignInSessionsAsync(int orgItemId, int accountId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RevokeSignInSessions") , 
		new
		{
			orgItemId
			,
			accountId
		}
		, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Gets the organization's email disclaimer.</summary>
        /// <param name="itemId">The item id.</param>
        /// <returns>The organization's email disclaimer.</returns>
        public ExchangeDisclaimerSettings GetOrganizationEmailDisclaimerSettings(int itemId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ExchangeDisclaimerSettings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationEmailDisclaimerSettings") , itemId, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the organization's email disclaimer.</summary>
        /// <param name="itemId">The item id.</param>
        /// <returns>The organization's email disclaimer.</returns>
        public async Task<ExchangeDisclaimerSettings> GetOrganizationEmailDisclaimerSettingsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<ExchangeDisclaimerSettings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationEmailDisclaimerSettings") , itemId, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the content as a byte array for locations report which shows all resources of selected organization.</summary>
        /// <param name="itemId">Org Item ID</param>
        /// <returns>Byte array representing a content of excel file</returns>
        public byte[] GetLocationsReportExcelData(int itemId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esOrganizations/GetLocationsReportExcelData") , itemId, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the content as a byte array for locations report which shows all resources of selected organization.</summary>
        /// <param name="itemId">Org Item ID</param>
        /// <returns>Byte array representing a content of excel file</returns>
        public async Task<byte[]> GetLocationsReportExcelDataAsync(int itemId)
        {
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esOrganizations/GetLocationsReportExcelData") , itemId, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the number of deleted users in organization.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <returns>Deleted users number.</returns>
        public int GetOrganizationDeletedUsersCount(int orgItemId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDeletedUsersCount") , orgItemId, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the number of deleted users in organization.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <returns>Deleted users number.</returns>
        public async Task<int> GetOrganizationDeletedUsersCountAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDeletedUsersCount") , orgItemId, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the number of users in organization.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <returns>Existing users number.</returns>
        public int GetOrganizationUsersCount(int orgItemId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersCount") , orgItemId, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the number of users in organization.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <returns>Existing users number.</returns>
        public async Task<int> GetOrganizationUsersCountAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersCount") , orgItemId, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the number of active organization users.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <returns>The number of active organization users.</returns>
        public int GetOrganizationActiveUsersCount(int orgItemId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationActiveUsersCount") , orgItemId, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the number of active organization users.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <returns>The number of active organization users.</returns>
        public async Task<int> GetOrganizationActiveUsersCountAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationActiveUsersCount") , orgItemId, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the property values for all users the the organization.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="propertyName">The Name of the property.</param>
        public string[] GetPropertyValuesForAllUsersInOrganization(int orgItemId, string propertyName)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esOrganizations/GetPropertyValuesForAllUsersInOrganization") , new
		{
			orgItemId
			,
			propertyName
		}, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the property values for all users the the organization.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="propertyName">The Name of the property.</param>
        public async Task<string[]> GetPropertyValuesForAllUsersInOrganizationAsync(int orgItemId, string propertyName)
        {
            var response = await SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esOrganizations/GetPropertyValuesForAllUsersInOrganization") , new
		{
			orgItemId
			,
			propertyName
		}, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the number of disabled organization users.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <returns>The number of disabled organization users.</returns>
        public int GetOrganizationDisabledUsersCount(int orgItemId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDisabledUsersCount") , orgItemId, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Gets the number of disabled organization users.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <returns>The number of disabled organization users.</returns>
        public async Task<int> GetOrganizationDisabledUsersCountAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDisabledUsersCount") , orgItemId, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Updates MFA status for user</summary>
        /// <param name="itemId">The organization's id</param>
        /// <param name="accountId">The user's id</param>
        public void UpdateSecurityComplianceMfaStateForUser(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateSecurityComplianceMfaStateForUser") , 
		new
		{
			itemId
			,
			accountId
		}
		, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Updates MFA status for user</summary>
        /// <param name="itemId">The organization's id</param>
        /// <param name="accountId">The user's id</param>
        public async Task UpdateSecurityComplianceMfaStateForUserAsync(int itemId, int accountId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateSecurityComplianceMfaStateForUser") , 
		new
		{
			itemId
			,
			accountId
		}
		, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Create TOTP auth information.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public AuthOtpSetup GetAuthOtpSetup(int orgItemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<AuthOtpSetup, object>(EnviromentHelper.GetUri("esOrganizations/GetAuthOtpSetup") , new
		{
			orgItemId
			,
			accountId
		}, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Create TOTP auth information.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public async Task<AuthOtpSetup> GetAuthOtpSetupAsync(int orgItemId, int accountId)
        {
            var response = await SendPostRequestAsync<AuthOtpSetup, object>(EnviromentHelper.GetUri("esOrganizations/GetAuthOtpSetup") , new
		{
			orgItemId
			,
			accountId
		}, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Set TOTP secret.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        /// <param name="secret">TOTP secret.</param>
        /// <param name="code">OTP code for verification</param>
        public bool SetAuthOtpSetup(int orgItemId, int accountId, string secret, string code)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/SetAuthOtpSetup") , 
		new
		{
			orgItemId
			,
			accountId
			,
			secret
			,
			code
		}
		, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            // False here is a normal answer, for example a code that did not verify, not a
            // transport failure. Transport failures throw above.
            return response.Data;
        }

        /// <summary>Set TOTP secret.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        /// <param name="secret">TOTP secret.</param>
        /// <param name="code">OTP code for verification</param>
        public async Task<bool> SetAuthOtpSetupAsync(int orgItemId, int accountId, string secret, string code)
        {
            // This must send the same four field names as SetAuthOtpSetup so that both paths are
            // confirmed alike.
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/SetAuthOtpSetup") , 
		new
		{
			orgItemId
			,
			accountId
			,
			secret
			,
			code
		}
		, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Reset TOTP secret.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public void ResetAuthOtpSetup(int orgItemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/ResetAuthOtpSetup") , 
		new
		{
			orgItemId
			,
			accountId
		}
		, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Reset TOTP secret.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public async Task ResetAuthOtpSetupAsync(int orgItemId, int accountId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/ResetAuthOtpSetup") , 
		new
		{
			orgItemId
			,
			accountId
		}
		, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Checks whether TOTP is set up.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public bool HasAuthOtp(int orgItemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/HasAuthOtp") , new
		{
			orgItemId
			,
			accountId
		}, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Checks whether TOTP is set up.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public async Task<bool> HasAuthOtpAsync(int orgItemId, int accountId)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/HasAuthOtp") , new
		{
			orgItemId
			,
			accountId
		}, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>Revokes all user sessions.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public void RevokeAllUserSessions(int orgItemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RevokeAllUserSessions") , 
		new
		{
			orgItemId
			,
			accountId
		}
		, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Revokes all user sessions.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public async Task RevokeAllUserSessionsAsync(int orgItemId, int accountId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RevokeAllUserSessions") , 
		new
		{
			orgItemId
			,
			accountId
		}
		, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Disable User Device.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public void DisableUserDevices(int orgItemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DisableUserDevices") , 
		new
		{
			orgItemId
			,
			accountId
		}
		, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Disable User Device.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public async Task DisableUserDevicesAsync(int orgItemId, int accountId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DisableUserDevices") , 
		new
		{
			orgItemId
			,
			accountId
		}
		, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Remove user From All Group.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public void RemoveFromAllGroups(int orgItemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RemoveFromAllGroups") , 
		new
		{
			orgItemId
			,
			accountId
		}
		, true));
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>Remove user From All Group.</summary>
        /// <param name="orgItemId">Organization's id.</param>
        /// <param name="accountId">Account Id.</param>
        public async Task RemoveFromAllGroupsAsync(int orgItemId, int accountId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RemoveFromAllGroups") , 
		new
		{
			orgItemId
			,
			accountId
		}
		, true);
            if(!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        #endregion
    
    }
}
