/*
 * Connects the server's local account and ticket records with calls to the Microsoft Online
 * provider for one organization item. It covers these areas: ConnectWise missing-user ticket
 * sync-back, Microsoft 365 group create/update/delete mirrored into Exchange account rows,
 * OneDrive info and ownership, Partner Center and tenant OAuth code exchange, and Azure AD
 * reports. Most methods resolve a provider either through GetMicrosoftOnlineService, which also
 * yields the O365 settings, or through the organization's package via GetMosServiceId plus
 * GetO365Settings. Group writes call the provider first and then patch the local account found by
 * Azure object id, so a provider failure leaves the local row untouched.
 */
using System.Linq;
using System.Management.Automation;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.SharePoint;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
	/// <summary>
	/// Checks each open missing-user ticket against ConnectWise and marks the record closed when
	/// the live ticket's status is one of the policy's closed statuses. It returns every fetched
	/// ticket keyed by Azure object id, open or closed, so callers can tell which users still have
	/// a live ticket. Failures are written to the task log instead of being thrown, so the result
	/// may be partial.
	/// </summary>
	public Dictionary<string, ConnectWiseApiTicket> SyncBackClosedMissingO365UserTickets(
		int orgItemId,
		ConnectWisePolicySettingsModel policy)
	{
		// Keys ignore case, so lookups by Azure object id need not match casing. If two records
		// share an id, the ticket fetched last overwrites the earlier one.
		var result = new Dictionary<string, ConnectWiseApiTicket>(StringComparer.OrdinalIgnoreCase);
		// The task scope stays open until the method returns, so every error written below lands
		// in this task.
		using var _ = _taskManager.StartTask(MicrosoftOnlineServices,
			"SYNC_BACK_MISSING_O365_USER_TICKETS");

		_taskManager.WriteParameter("OrgItemId", orgItemId);

		try
		{
			// This is the same query GetOpenMissingO365UserTickets uses, with no id filter.
			var open = _connectWiseController.GetConnectWiseMissingO365UserTickets(orgItemId, null, false);
			// With nothing open, an empty dictionary comes back and neither the policy nor the API
			// client is touched.
			if (!open.Any()) return result;

			// For example, auto-close status "Resolved" and closed list "Closed; Cancelled" give
			// ["Resolved", "Closed", "Cancelled"].
			var closedStatuses = ParseClosedStatuses(policy);
			var apiClient = _connectWiseController.GetConnectWiseApiClient();

			foreach (var record in open)
			{
				try
				{
					// Makes one API call per record, so a large backlog costs that many round
					// trips.
					var ticket = apiClient.GetTicket(record.TicketId);
					// A null ticket leaves the record unchanged and keeps its id out of the
					// result.
					if (ticket == null) continue;

					// Always populate the lookup so the caller can detect still-open tickets too.
					result[record.AzureObjectId] = ticket;

					// A missing status or empty name never counts as closed. The name match
					// ignores case, so "closed" matches a configured "Closed".
					var statusName = ticket.Status?.Name;
					if (!string.IsNullOrEmpty(statusName) &&
						closedStatuses.Contains(statusName, StringComparer.OrdinalIgnoreCase))
					{
						record.IsTicketClosed = true;
						// The resolved time comes from the injected clock and is stored as a UTC
						// DateTime.
						record.ResolvedDate = _clock.GetCurrentInstant().ToDateTimeOffset().UtcDateTime;
						// Each record is saved on its own, so closures saved earlier remain even
						// if a later record fails.
						_connectWiseController.UpdateConnectWiseMissingO365UserTicket(record);
					}
				}
				catch (Exception ex3)
				{
					// This inner catch keeps the loop going, so one bad ticket doesn't stop the
					// rest of the sync.
					_taskManager.WriteError(ex3,
						$"Failed to sync-back CW ticket #{record.TicketId} for org {orgItemId}.");
				}
			}
		}
		catch (Exception ex)
		{
			// Catches failures in the query, the policy parsing (a null policy included) or the
			// client setup. Whatever was gathered before the failure is still returned.
			_taskManager.WriteError(ex,
				$"SyncBackClosedMissingO365UserTickets failed for org {orgItemId}.");
		}

		return result;
	}

	/// <summary>
	/// Returns null for an empty id without querying. Otherwise it returns the first open record
	/// for that Azure object id, or null when none exists.
	/// </summary>
	public ConnectWiseMissingO365UserTicket GetOpenMissingO365UserTicket(
		int orgItemId,
		string azureObjectId)
	{
		if (string.IsNullOrEmpty(azureObjectId)) return null;
		var records = _connectWiseController.GetConnectWiseMissingO365UserTickets(orgItemId, [azureObjectId], false);
		return records.FirstOrDefault();
	}

	public List<ConnectWiseMissingO365UserTicket> GetOpenMissingO365UserTickets(int orgItemId)
	{
		return _connectWiseController.GetConnectWiseMissingO365UserTickets(orgItemId, null, false);
	}

	/// <summary>
	/// Builds the closed-status list from the auto-close status name followed by the comma- or
	/// semicolon-separated closed list. Entries are trimmed, and duplicates are kept. For example,
	/// "Closed,, Done ;" yields ["Closed", "Done"]; a whitespace-only piece is dropped by the final
	/// filter after trimming.
	/// </summary>
	private static List<string> ParseClosedStatuses(ConnectWisePolicySettingsModel policy)
	{
		var statuses = new List<string>();
		if (!string.IsNullOrWhiteSpace(policy.TicketMissingO365UsersAutoCloseStatusName))
		{
			statuses.Add(policy.TicketMissingO365UsersAutoCloseStatusName.Trim());
		}

		if (!string.IsNullOrWhiteSpace(policy.ConnectWiseClosedTicketStatuses))
		{
			statuses.AddRange(policy.ConnectWiseClosedTicketStatuses
				.Split([',', ';'], StringSplitOptions.RemoveEmptyEntries)
				.Select(s => s.Trim())
				.Where(s => !string.IsNullOrEmpty(s)));
		}

		return statuses;
	}

	/// <summary>
	/// Builds a ticket body in which display name and UPN lines are always present (empty text when
	/// null). Object id, country, licenses (taken from Notes) and roles lines appear only when they
	/// have a value.
	/// </summary>
	private static string BuildMissingO365UserDescription(OrganizationUserExtra user)
	{
		var sb = new global::System.Text.StringBuilder();
		sb.AppendLine("A user exists in Azure AD but is missing from TalleRex.");
		sb.AppendLine();
		sb.AppendLine($"Display Name: {user.DisplayName ?? string.Empty}");
		sb.AppendLine($"User Principal Name: {user.UserPrincipalName ?? string.Empty}");
		if (!string.IsNullOrEmpty(user.AzureObjectId))
			sb.AppendLine($"Azure Object Id: {user.AzureObjectId}");
		if (!string.IsNullOrEmpty(user.Country))
			sb.AppendLine($"Country: {user.Country}");
		if (!string.IsNullOrEmpty(user.Notes))
			sb.AppendLine($"Licenses: {user.Notes}");
		if (!string.IsNullOrEmpty(user.Roles))
			sb.AppendLine($"Roles: {user.Roles}");
		return sb.ToString();
	}

	#region Security Groups

		/// <summary>
		/// Reads Microsoft 365 groups from the local Exchange account rows, not from Azure. It maps
		/// each row's primary email to Mail, its account name to MailNickname and its Azure object
		/// id to ObjectId.
		/// </summary>
		public Microsoft365Group[] GetAllMicrosoft365Groups(int itemId)
		{
			var exchangeGroups = _exchangeServerController.Value.GetAccounts(
				itemId, ExchangeAccountType.Microsoft365Group, false);

			// return as Microsoft365Group[]
			return exchangeGroups.Select(a => new Microsoft365Group
			{
				DisplayName = a.DisplayName,
				Mail = a.PrimaryEmailAddress,
				MailNickname = a.AccountName,
				ObjectId = a.AzureObjectId
			}).ToArray();
		}

		public Microsoft365Group[] GetAllMicrosoft365GroupsFromAzure(int itemId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
			// A null provider result becomes an empty array, so callers never receive null.
			return mos.GetAllMicrosoft365Groups(o365Settings)?.ToArray() ?? [];
		}

		public Microsoft365Group GetMicrosoft365Group(int itemId, string groupDisplayNameOrId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
			return mos.GetMicrosoft365Group(o365Settings, groupDisplayNameOrId);
		}

		/// <summary>
		/// Fetches the live group and then tries to sync the local account row. A sync failure is
		/// logged in its own task and the group is still returned; null comes back only when the
		/// provider finds no group.
		/// </summary>
		public Microsoft365Group GetMicrosoft365GroupAndRefreshAccount(int itemId, string groupId)
		{
			var group = GetMicrosoft365Group(itemId, groupId);
			if (group == null) return null;
			try
			{
				RefreshMicrosoft365GroupAccount(group);
			}
			catch (Exception ex)
			{
				using (_taskManager.StartTask(MicrosoftOnlineServices, "REFRESH_M365_GROUP_ACCOUNT", itemId))
				{
					_taskManager.WriteError(ex, "Refresh M365 group account failed. " + group.ObjectId + " " + group.DisplayName);
				}
			}
			return group;
		}

		public bool RefreshMicrosoft365GroupAccount(Microsoft365Group group)
		{
			var account = _exchangeServerController.Value.GetAccountByAzureObjectId(group.ObjectId);
			if (account == null) return false;
			// update account properties
			if (account.DisplayName != group.DisplayName ||
				!string.Equals(account.AccountName, group.MailNickname, StringComparison.OrdinalIgnoreCase) ||
				!string.Equals(account.PrimaryEmailAddress, group.Mail, StringComparison.OrdinalIgnoreCase))
			{
				account.DisplayName = group.DisplayName;
				account.AccountName = group.MailNickname;
				account.PrimaryEmailAddress = group.Mail;
				_exchangeServerController.Value.UpdateAccount(account);
			}
			// The UPN update runs on its own, even when the block above changed nothing. An empty
			// group mail never overwrites the UPN.
			if (!string.IsNullOrEmpty(group.Mail) && !string.Equals(account.UserPrincipalName, group.Mail, StringComparison.OrdinalIgnoreCase))
			{
				_dataProvider.UpdateExchangeAccountUserPrincipalName(account.AccountId, group.Mail);
			}
			return true;
		}
        
		public ExchangeAccount[] GetGroupMembers(int itemId, string groupId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
			return mos.GetO365GroupMembers(o365Settings, groupId);
		}

		public void SetGroupMembers(int itemId, string groupId, ExchangeAccount[] members)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
			mos.SetO365GroupUsers(o365Settings, groupId, members, true);
		} 
		
	#endregion

		/// <summary>
		/// Uses the default service id with item id 0, so partner groups don't depend on any
		/// organization's settings.
		/// </summary>
		public OrganizationSecurityGroup[] GetPartnerSecurityGroups()
		{
			var mosId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();
			var mos = GetMicrosoftOnlineServices(mosId, 0);
			return mos.GetPartnerSecurityGroups();
		}

		/// <summary>
		/// The provider delete runs first; if it throws, the local row survives. The local row is
		/// removed only when an account with this object id exists.
		/// </summary>
		public void DeleteMicrosoft365Group(int itemId, string groupId)
		{
			// call method at the provider
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
			mos.DeleteMicrosoft365Group(o365Settings, groupId);
			
			// delete group from DB
			var account = _exchangeServerController.Value.GetAccountByAzureObjectId(groupId);
			if (account != null)
			{
				_dataProvider.DeleteExchangeAccount(itemId, account.AccountId);
			}
		}

		/// <summary>
		/// The description and owners go only to the provider. The local row takes just the display
		/// name and nickname, and its primary email is left as is.
		/// </summary>
		public void UpdateMicrosoft365Group(int itemId, string groupId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames)
		{
			// call method at the provider
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
			mos.UpdateMicrosoft365Group(o365Settings, groupId, displayName, mailNickname, description, ownersUserPrincipalNames);
			
			// update group in DB
			var account = _exchangeServerController.Value.GetAccountByAzureObjectId(groupId);
			if (account != null)
			{
				account.DisplayName = displayName;
				account.AccountName = mailNickname;
				_exchangeServerController.Value.UpdateAccount(account);
			}
		}

		/// <summary>
		/// Creates the group at the provider, then reads it back to get its mail address, which
		/// becomes empty if the lookup returns null. It then inserts a local account and stamps the
		/// new group id onto it, so later lookups by Azure object id find the row.
		/// </summary>
		public string CreateMicrosoft365Group(int itemId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames)
		{
			// call method at the provider
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
			var groupId = mos.CreateMicrosoft365Group(o365Settings, displayName, description, mailNickname, ownersUserPrincipalNames);
			// create group in DB
			var group = mos.GetMicrosoft365Group(o365Settings, groupId);
			var groupMail = group?.Mail ?? string.Empty;
			var accountId = _exchangeOnlineController.Value.AddAccountToDB(itemId, ExchangeAccountType.Microsoft365Group, mailNickname,
				displayName, groupMail, false, MailboxManagerActions.None, mailNickname, null, 0, null, null, null, null);
			// Without this step GetAccountByAzureObjectId could not find the new row, and update,
			// delete and refresh would skip it.
			_dataProvider.UpdateExchangeAccountAzureObjectId(accountId, groupId);
			return groupId;
		}

		/// <summary>
		/// Fetches OneDrive details for the given UPNs in pages of TenantSignInDefaultPageSize. For
		/// example, 250 names with a page size of 100 give calls of 100, 100 and 50. Exceptions are
		/// caught inside the task, so the caller gets whatever pages completed before a failure,
		/// possibly an empty list.
		/// </summary>
		public async Task<List<O365OneDriveInfo>> GetO365OneDrivesInfo(int itemId, string[] usersPrincipalNames)
		{
			var result = new List<O365OneDriveInfo>();

			await _taskManager.RunActionInsideTaskAsync(MicrosoftOnlineServices, "Get_O365_One_Drives_Info", async () =>
			{
				try
				{
					var organization = _organizationController.Value.GetOrganization(itemId);
					// This exception is caught by the handler below, so a missing organization
					// yields an empty list rather than a thrown error.
					if (organization == null)
						throw new NullReferenceException("Organization not found");

					var serviceId = GetMosServiceId(organization.PackageId);
					var mos = GetMicrosoftOnlineServices(serviceId, itemId);

					var o365Settings = _microsoftOnlineServiceUtils.Value.GetO365Settings(itemId);

					foreach (var chunk in usersPrincipalNames.Chunk(TenantSignInDefaultPageSize))
					{
						var oneDrives = await mos.GetO365OneDrivesInfoAsync(o365Settings, chunk);
						result.AddRange(oneDrives);					
					}
				}
				catch (Exception ex)
				{
					// skip error				
					if (!ex.Message.Contains("(404) Not Found"))
					{
						var upnsString = usersPrincipalNames.Aggregate("", (s, s1) => s + s1 + ",").TrimEnd(',');
						_taskManager.WriteError("Getting OneDrive info Error for '" + upnsString + "'. " + ex.Message);
					}
				}
			}, false);

			return result;
		}

		/// <summary>
		/// Emails the new OneDrive owner using the "AssignNewOneDriveOwner" template of userId. The
		/// template model carries the deleted account, the deleter's full name, the OneDrive link
		/// and the retention days. Body and subject are evaluated against that model, and the
		/// message is sent only when the new owner's account has a primary email; otherwise a
		/// warning is written.
		/// </summary>
		public void SendNewOneDriveOwnerMessage(int userId, int deletedBy, string organizationName, string deletedAccountDisplayName, string newOwnerUpn, int itemId, string deletedAccountPrincipalName)
		{
			int retentionDays = _sharePointOnlineController.Value.GetSharePointOneDriveRetentionDays(itemId);

			var linkToOneDrive = GetLinkToOneDrive(itemId, deletedAccountPrincipalName);

			var deletedByData = _userController.Value.GetUserInternally(deletedBy);
			var newOwnerData = _exchangeServerController.Value.GetUserByAccountName(newOwnerUpn);

			var emailTemplate = _userController.Value.GetMailTemplate(userId ,"AssignNewOneDriveOwner");

			var htmlBody = emailTemplate.HtmlBody;
			var emailSubject = emailTemplate.Subject;
			var emailFrom = emailTemplate.From;
			var emailCc = emailTemplate.CC;
			var deletedByName = $"{deletedByData.FirstName} {deletedByData.LastName}";

			var statementModel = MailTemplate.Extensions.NewOneDriveOwnerMessageExtension
				.GetSuccessModel(deletedAccountDisplayName, organizationName, deletedByName, linkToOneDrive, retentionDays)
				.GetTemplateHashtable(_userController.Value, _organizationController.Value);

			// The recipient object holds only the user id; it supplies the provider title and logo
			// lookups and the template's "user" entry.
			var recipientByMail = new UserInfo { UserId = userId };
			statementModel.AddProviderTitle(recipientByMail.Id);
			statementModel.AddLogoUrl(recipientByMail.Id, null);
			statementModel["user"] = recipientByMail;

			var sentHtmlBody = _packageController.Value.EvaluateTemplate(htmlBody, statementModel);
			var sentEmailSubject = _packageController.Value.EvaluateTemplate(emailSubject, statementModel);

			var priority = emailTemplate.Priority;

			if (!string.IsNullOrEmpty(newOwnerData.PrimaryEmailAddress))
			{
				_mailHelper.Value.SendMessage(emailFrom,
					newOwnerData.PrimaryEmailAddress,
					emailCc,
					sentEmailSubject,
					sentHtmlBody,
					_userController.Value.GetUserGlobalMailCSSSettings(userId),
					priority, true);
			}
			else
			{
				_taskManager.WriteWarning("User email is empty. Notification message was not sent.");
			}
		}

		public string GetLinkToOneDrive(int itemId, string userPrincipalName)
		{
			var orgDomain = _organizationController.Value.GetOrganizationO365Settings(itemId).Username.Split('@')[1].Split('.')[0];
			var sanitizedUser = userPrincipalName.Replace("@", "_").Replace(".", "_");

			return $"https://{orgDomain}-my.sharepoint.com/personal/{sanitizedUser}";
		}

		// GetOneDriveInfo
		public async Task<OneDriveInfo> GetOneDriveInfo(int organizationItemId, string userPrincipalName)
		{			
			// When nothing comes back, a blank info object supplies default values, so the caller
			// always gets an object.
			var oneDriveOrgInfo = await GetO365OneDrivesInfo(organizationItemId, [userPrincipalName]);
			var oneDrive = oneDriveOrgInfo.Count > 0 ? oneDriveOrgInfo[0] : new O365OneDriveInfo();

			var oneDriveInfo = new OneDriveInfo()
			{
				StorageQuotaMB = oneDrive.StorageQuotaMB,
				StorageUsageCurrentMB = oneDrive.StorageUsageCurrentMB,
				Url = oneDrive.Url,
				Owner = oneDrive.Owner,
				UrlTitle = oneDrive.UrlTitle
			};
			return oneDriveInfo;
		}
		
		/// <summary>
		/// This is the synchronous variant with item counts. It has no task wrapper, so a missing
		/// organization or provider errors reach the caller.
		/// </summary>
		public List<O365OneDriveInfo> GetO365OneDrivesInfoWithItemsNumber(int itemId, string[] usersPrincipalNames)
		{
			// Get organization
			var organization = _organizationController.Value.GetOrganization(itemId);
			
			if (organization == null)
				throw new NullReferenceException("Organization not found");

			// Get the MicrosoftOnlineServices
			var serviceId = GetMosServiceId(organization.PackageId);
			var mos = GetMicrosoftOnlineServices(serviceId, itemId);

			var o365Settings = _microsoftOnlineServiceUtils.Value.GetO365Settings(itemId);

			var result = new List<O365OneDriveInfo> ();

			foreach (var chunk in usersPrincipalNames.Chunk(TenantSignInDefaultPageSize))
			{
				result.AddRange(mos.GetO365OneDrivesInfoWithItemsNumber(o365Settings, chunk));
			}
			return result;
		}

		/// <summary>
		/// A missing organization throws ItemNotFoundException before any provider call.
		/// </summary>
		public void SetOneDriveNewOwner(int itemId, string userPrincipalName, string newOwnerIdentity)
		{
			var organization = _organizationController.Value.GetOrganization(itemId)
							   ?? throw new ItemNotFoundException("Organization not found");

			// Get the MicrosoftOnlineServices
			var serviceId = GetMosServiceId(organization.PackageId);
			var mos = GetMicrosoftOnlineServices(serviceId, itemId);

			var o365Settings = _microsoftOnlineServiceUtils.Value.GetO365Settings(itemId);

			mos.SetOneDriveNewOwner(o365Settings, userPrincipalName, newOwnerIdentity);
		}

		public void RemoveOneDriveOwner(int itemId, string userPrincipalName, string ownerIdentity)
		{
			var organization = _organizationController.Value.GetOrganization(itemId)
							   ?? throw new ItemNotFoundException("Organization not found");

			// Get the MicrosoftOnlineServices
			var serviceId = GetMosServiceId(organization.PackageId);
			var mos = GetMicrosoftOnlineServices(serviceId, itemId);

			var o365Settings = _microsoftOnlineServiceUtils.Value.GetO365Settings(itemId);

			mos.RemoveOneDriveOwner(o365Settings, userPrincipalName, ownerIdentity);
		}

		/// <summary>
		/// The owners of a user's OneDrive are the site collection admins of that user's personal
		/// site.
		/// </summary>
		public SiteUser[] GetOneDriveOwners(int itemId, string userPrincipalName)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
			return mos.GetSiteCollectionAdmins(o365Settings, userPrincipalName);
		}

		/// <summary>
		/// Turns a provider "ResourceNotFound" error into a warning. Every other exception still
		/// propagates.
		/// </summary>
		public void RemoveOneDriveSharedLinks(int itemId, string userPrincipalName)
		{
			try
			{
				var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
				mos.RemoveOneDriveSharedLinks(o365Settings, userPrincipalName);
			}
			catch (BusinessErrorException exc) when (exc.Errors.Any(er => er.Code == "ResourceNotFound"))
			{
				_taskManager.WriteWarning("OneDrive shared links for user '" + userPrincipalName + "' not found: " + exc.Message);
			}
		}

        /// <summary>
        /// Exchanges a Partner Center authorization code for a refresh token and saves it in the
        /// user's Azure policy. It returns false when the loaded settings belong to another user
        /// id, a required value is missing, or no token comes back. A failed exchange or save is
        /// logged and rethrown.
        /// </summary>
        public async Task<bool> CompletePartnerCenterAuthorization(int userId, string authorizationCode, string redirectUri)
        {
            // Load the user's Azure policy
            var policy = _userController.Value.GetUserSettingsWithoutCache(userId, UserSettings.AZURE_POLICY);
            if (policy.UserId != userId)
            {
                return false;
            }

            var azurePolicy = new AzurePolicy(policy);

            // Validate everything required to perform the code-to-token exchange
            if (authorizationCode.IsNullOrEmpty() ||
                azurePolicy.PartnerId.IsNullOrEmpty() ||
                azurePolicy.PartnerApplicationClientId.IsNullOrEmpty() ||
                azurePolicy.PartnerApplicationClientSecret.IsNullOrEmpty())
            {
                return false;
            }

            // The task starts only after validation, so the early false returns above leave no
            // task log.
            using var task = _taskManager.StartTask(MicrosoftOnlineServices, "COMPLETE_PARTNER_CENTER_AUTHORIZATION");

            try
            {
                // Exchange the authorization code for tokens (Partner Center token endpoint)
                var refreshToken = await new Common.OAuth2Utils(_httpClientFactory).GetRefreshTokenFromAuthorizationCode(
                    azurePolicy.PartnerId,
                    azurePolicy.PartnerApplicationClientId,
                    azurePolicy.PartnerApplicationClientSecret,
                    authorizationCode,
                    redirectUri,
                    PartnerCenterOAuthScope);

                if (refreshToken.IsNullOrEmpty())
                {
                    return false;
                }

                // Store the refresh token in the user's Azure policy
                policy[UserSettings.AZURE_AUTHORIZE_POLICY_PARTNER_CENTER_REFRESH_TOKEN] = refreshToken;

                var result = _userController.Value.UpdateUserSettings(policy);
                // A negative return code means the save failed. The exception is caught just
                // below, logged and rethrown.
                if (result < 0)
                {
                    throw new InvalidOperationException($"The Azure policy could not be saved (error code {result}).");
                }

                return true;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Failed to complete the Partner Center OAuth authorization");
                throw;
            }
        }

        /// <summary>
        /// Exchanges an authorization code for a delegated-admin refresh token bound to a specific customer tenant.
        /// </summary>
        public async Task<string> GetTenantAdminRefreshToken(int itemId, string tenantId, string authorizationCode, string redirectUri)
        {
            // Read partner credentials from package-context policy
            var organization = _organizationController.Value.GetOrganization(itemId);
            // Returns an empty string, not null, when the organization or any required input is
            // missing. Errors from the token exchange are neither caught nor logged here.
            if (organization == null)
            {
                return string.Empty;
            }

            // The partner credentials come from the organization's package settings, unlike
            // CompletePartnerCenterAuthorization, which reads the user's settings.
            var policy = _packageController.Value.GetPackageSettings(organization.PackageId, UserSettings.AZURE_POLICY);
            var partnerId = policy[UserSettings.AZURE_AUTHORIZE_POLICY_PARTNER_ID];
            var partnerClientId = policy[UserSettings.AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_ID];
            var partnerClientSecret = policy[UserSettings.AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_SECRET];

            if (authorizationCode.IsNullOrEmpty() ||
                tenantId.IsNullOrEmpty() ||
                partnerId.IsNullOrEmpty() ||
                partnerClientId.IsNullOrEmpty() ||
                partnerClientSecret.IsNullOrEmpty())
            {
                return string.Empty;
            }

            // Exchange the code against the customer tenant's OAuth endpoint
            var refreshToken = await new Common.OAuth2Utils(_httpClientFactory).GetRefreshTokenFromAuthorizationCode(
                tenantId,
                partnerClientId,
                partnerClientSecret,
                authorizationCode,
                redirectUri,
                TenantAdminOAuthScope);

            // A null token maps to an empty string, so callers test only for empty.
            return refreshToken ?? string.Empty;
        }

		#region Azure AD Reports

		/// <summary>
		/// Uses the default service with item id 0. Resellers and administrators read the
		/// organization's O365 settings through the organization controller, and other users go
		/// through the utility lookup. If the action never assigns a result, the empty list is
		/// returned.
		/// </summary>
		public List<RiskyUserModel> GetRiskyUsers(int itemId, bool suppressErrorLog = false)
		{
			var result = new List<RiskyUserModel>();

			_taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_RISKY_USERS", () =>
			{
				var mos = GetMicrosoftOnlineServices(_microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId(), 0);

                var orgSettings = _securityContext.User.IsInRole(Common.SecurityContext.ROLE_RESELLER) || _securityContext.User.IsInRole(Common.SecurityContext.ROLE_ADMINISTRATOR)
                    ? _organizationController.Value.GetOrganizationO365Settings(itemId)
                    : _microsoftOnlineServiceUtils.Value.GetO365Settings(itemId);

				result = mos.GetRiskyUsers(orgSettings);
			}, suppressErrorLog);

			return result;
		}

		/// <summary>
		/// Collects the organization item ids visited for the effective user, added in the order
		/// the callback is invoked.
		/// </summary>
		private List<int> GetOrganizationIdsForEffectiveUser()
		{
			var orgItemIds = new List<int>();
			var userId = _securityContext.User.EffectiveUserId;

			_microsoftOnlineServiceUtils.Value.ProcessActionForAllOrganizations(userId, 
				orgItemId => orgItemIds.Add(orgItemId));

			return orgItemIds;
		}
		
		/// <summary>
		/// Uses the same default-service pattern as GetRiskyUsers. An empty array is returned if
		/// the action does not assign a result.
		/// </summary>
		public UserAccountEnabled[] GetUsersAccountEnabled(int itemId, string[] userIds)
		{
			UserAccountEnabled[] result = [];

			_taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_USERS_ACCOUNT_ENABLED", () =>
			{
				var mos = GetMicrosoftOnlineServices(_microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId(), 0);
				var o365Settings = _microsoftOnlineServiceUtils.Value.GetO365Settings(itemId);

				result = mos.GetUsersAccountEnabled(o365Settings, userIds);
			}, false);

			return result;
		}

		#endregion
}
