/*
 * Manages the tenant application that each organization's Microsoft 365 tenant holds: its Graph
 * API permissions and roles, its credentials and redirect URIs, a bulk token, and audit log
 * searches. Most public methods first resolve a service proxy and the organization's O365 settings
 * from the item id, then act only when both a tenant id and an application client id are set.
 * Mutating calls run inside a named task scope from `_taskManager`, log the tenant id, and on
 * failure write the error and rethrow. Secrets are read from and saved to `_passwordsController`,
 * keyed by item id and application client id. Permission checks compare the required Graph roles
 * with those actually granted, and turn any gap into a caller-facing explanation.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Extensions;
using TalleRex.Base.MvcWebApi;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
	{
		#region Azure AD Tenant register/remove

		/// <summary>
		/// Deletes the tenant application's roles using the proxy's own access, with no admin token
		/// supplied. When the tenant or client id is missing it does nothing and logs nothing.
		/// </summary>
		public void DeleteRolesForTenantApplication(int itemId)
        {
            // The task scope is disposed when the using block ends, whether the method returns
            // normally or throws.
            using (_taskManager.StartTask(MicrosoftOnlineServices, "APP_DELETE_ROLES"))
            {
                // The out parameter supplies the organization's O365 settings that every later
                // check reads, so this call must come first.
                var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

				// An unprovisioned organization is a silent no-op, not an error, so callers cannot
				// tell it apart from a successful delete.
				if (o365Settings.TenantId != null && !string.IsNullOrEmpty(o365Settings.TenantApplicationClientId))
				{
                    try
                    {
                        // Unlike the other methods here, this passes the tenant id value itself to
                        // the proxy rather than its "D"-formatted string.
                        var tenantId = o365Settings.TenantId.Value;

                        microsoftOnlineServicesProxy.DeleteRolesForTenantApplication(tenantId);

                        _taskManager.Write("DeleteRolesForTenantApplication. TenantId=" + tenantId);
                    }
                    catch (Exception ex)
                    {
                        // The error is written to the task log, and then the bare throw rethrows
                        // the exception with its original stack trace.
                        _taskManager.WriteError(ex, "DeleteRolesForTenantApplication error.");
                        throw;
                    }
                }
			}
		}

        /// <summary>
        /// Same flow as the overload above, except the delete is done with the tenant admin refresh
        /// token the caller passes in.
        /// </summary>
        public void DeleteRolesForTenantApplication(int itemId, string tenantAdminRefreshToken)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "APP_DELETE_ROLES"))
            {
                var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                if (o365Settings.TenantId != null && !string.IsNullOrEmpty(o365Settings.TenantApplicationClientId))
                {
                    try
                    {
                        var tenantId = o365Settings.TenantId.Value;

                        // The refresh token is passed through unchanged; this method never checks
                        // or stores it.
                        microsoftOnlineServicesProxy.DeleteRolesForTenantApplication(tenantId, tenantAdminRefreshToken);

                        _taskManager.Write("DeleteRolesForTenantApplication. TenantId=" + tenantId);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "DeleteRolesForTenantApplication error.");
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Grants the tenant application API permissions for the given scope. It does nothing when
        /// the tenant or client id is unset.
        /// </summary>
        public void AddApplicationApiPermissions(int itemId, TenantAppPermissionsScope permissionsScope)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "ADD_APP_API_PERMISSIONS"))
            {
                var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                if (o365Settings.TenantId != null && !string.IsNullOrEmpty(o365Settings.TenantApplicationClientId))
                {
                    try
                    {
                        // The "D" format gives 32 hex digits in hyphen-separated groups, and the
                        // invariant culture keeps that text the same on every server locale.
                        var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

						// Only the AppId is filled in; no secret is read from storage for this
						// call.
						var tenantAppCredentials = new TenantAppCredentials
                        {
							AppId = o365Settings.TenantApplicationClientId,
                        };

                        microsoftOnlineServicesProxy.AddApplicationApiPermissions(tenantId, tenantAppCredentials, permissionsScope);

						// Written only after the proxy call returns, so the log records just the
						// grants that went through.
						_taskManager.Write("AddApplicationApiPermissions. TenantId=" + tenantId + ", PermissionsScope=" + permissionsScope);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "AddApplicationApiPermissions error.");
                        throw;
                    }
                }
			}
		}

        /// <summary>
        /// Same flow as the overload above, but the grant is made with the caller's tenant admin
        /// refresh token.
        /// </summary>
        public void AddApplicationApiPermissions(int itemId, TenantAppPermissionsScope permissionsScope, string tenantAdminRefreshToken)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "ADD_APP_API_PERMISSIONS"))
            {
                var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                if (o365Settings.TenantId != null && !string.IsNullOrEmpty(o365Settings.TenantApplicationClientId))
                {
                    try
                    {
                        var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

                        var tenantAppCredentials = new TenantAppCredentials
                        {
                            AppId = o365Settings.TenantApplicationClientId,
                        };

                        microsoftOnlineServicesProxy.AddApplicationApiPermissions(tenantId, tenantAppCredentials, permissionsScope, tenantAdminRefreshToken);

                        _taskManager.Write("AddApplicationApiPermissions. TenantId=" + tenantId + ", PermissionsScope=" + permissionsScope);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "AddApplicationApiPermissions error.");
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the proxy's answer when the tenant application is provisioned, and false when it
        /// is not. A false result therefore covers both a proxy refusal and a missing
        /// configuration.
        /// </summary>
        public bool RemoveApplicationApiPermissions(int itemId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "REMOVE_APP_API_PERMISSIONS"))
            {
                var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                if (o365Settings.TenantId != null && !string.IsNullOrEmpty(o365Settings.TenantApplicationClientId))
                {
                    try
                    {
                        var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

                        var tenantAppCredentials = new TenantAppCredentials
                        {
                            AppId = o365Settings.TenantApplicationClientId,
                        };

                        // Logged before the proxy call, so this line also appears when the removal
                        // then throws.
                        _taskManager.Write("RemoveApplicationApiPermissions. TenantId=" + tenantId);

                        return microsoftOnlineServicesProxy.RemoveApplicationApiPermissions(tenantId, tenantAppCredentials);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "RemoveApplicationApiPermissions error.");
                        throw;
                    }
                }

                // Reached only when the tenant id or client id is missing; in that case the proxy
                // is never called.
                return false;
            }
        }

        /// <summary>
        /// Same flow as the overload above, but the removal uses the caller's tenant admin refresh
        /// token.
        /// </summary>
        public bool RemoveApplicationApiPermissions(int itemId, string tenantAdminRefreshToken)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "REMOVE_APP_API_PERMISSIONS"))
            {
                var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                if (o365Settings.TenantId != null && !string.IsNullOrEmpty(o365Settings.TenantApplicationClientId))
                {
                    try
                    {
                        var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

                        var tenantAppCredentials = new TenantAppCredentials
                        {
                            AppId = o365Settings.TenantApplicationClientId,
                        };

                        _taskManager.Write("RemoveApplicationApiPermissions. TenantId=" + tenantId);

                        return microsoftOnlineServicesProxy.RemoveApplicationApiPermissions(tenantId, tenantAppCredentials, tenantAdminRefreshToken);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "RemoveApplicationApiPermissions error.");
                        throw;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the Graph roles from MailboxArchiveExportGraphRoles the
        /// tenant's service principal has no Graph grant for (so the Exchange
        /// Online archive export of the organization's mailboxes is denied), or
        /// empty when none is missing. The read is made as the tenant's own
        /// application identity, so no tenant admin consent is involved.
        /// </summary>
        public string[] GetMissingMailboxArchiveExportPermissions(int itemId)
        {
            return GetMissingGraphRoles(itemId, MailboxArchiveExportGraphRoles);
        }

        /// <summary>
        /// Returns the entries of roles that are not in the tenant application's granted Graph
        /// roles, keeping their order. It runs without a task scope and does not catch exceptions,
        /// so failures from the proxy or the password store reach the caller.
        /// </summary>
        private string[] GetMissingGraphRoles(int itemId, string[] roles)
        {
            var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

            // The null-conditional makes missing settings count as unprovisioned too, and in that
            // case every requested role is reported missing.
            if (o365Settings?.TenantId == null || string.IsNullOrEmpty(o365Settings.TenantApplicationClientId))
            {
                // The caller's own array is returned here, not a copy.
                return roles;
            }

            var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

            // Unlike the permission calls above, this read sends the stored application secret.
            var tenantAppCredentials = new TenantAppCredentials
            {
                AppId = o365Settings.TenantApplicationClientId,
                AppSecret = _passwordsController.Value.GetApplicationSecret(itemId, o365Settings.TenantApplicationClientId)
            };

            // A null result from the proxy is treated as no grants at all, which makes every role
            // missing.
            var granted = microsoftOnlineServicesProxy.GetTenantApplicationGrantedGraphRoles(tenantId, tenantAppCredentials) ?? [];

            // Matching ignores case. For example, roles ["A.Read", "B.Write"] with granted
            // ["a.read"] yields ["B.Write"].
            return roles.Where(role => !granted.Contains(role, StringComparer.OrdinalIgnoreCase)).ToArray();
        }

		/// <summary>
		/// Builds the user-facing text from whatever names are passed in, joined with ", ". It does
		/// not check whether the list is empty.
		/// </summary>
		public static string MailboxArchiveExportPermissionsMessage(IEnumerable<string> missingPermissions) =>
            "TalleRex's application in this tenant has not been granted " + string.Join(", ", missingPermissions)
            + ", which exporting Exchange Online mailboxes needs. They are granted by the Office 365 Tenant ClientKey Regeneration task, or in Azure Settings with tenant admin consent (tenants that deny GDAP or have no policy-match GDAP relationship).";

        /// <summary>
        /// Asks the proxy for fresh application credentials and stores the secret only when it
        /// differs from the one held now. It returns silently, still inside the task, when the
        /// tenant isn't provisioned.
        /// </summary>
        public void RegenerateApplicationCredentials(int itemId)
		{
            using (_taskManager.StartTask(MicrosoftOnlineServices, "REGENERATE_APPLICATION_CREDENTIALS"))
            {
                try
                {
	                var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

	                if (o365Settings.TenantId == null || string.IsNullOrEmpty(o365Settings.TenantApplicationClientId))
		                return;

					var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

					var applicationSecret = _passwordsController.Value.GetApplicationSecret(itemId, o365Settings.TenantApplicationClientId);

					var tenantAppCredentials = new TenantAppCredentials
					{
						AppId = o365Settings.TenantApplicationClientId,
						AppSecret = applicationSecret
					};

					// The current secret is sent with the request, so it has to be read from
					// storage before this call.
					var tenantAppCredentialsNew = microsoftOnlineServicesProxy.RegenerateApplicationCredentials(tenantId, tenantAppCredentials);

					// An unchanged secret is not written back, which avoids a needless save.
					if (tenantAppCredentialsNew.AppSecret != applicationSecret)
					{
						// The secret is saved under the AppId the proxy returned, not the one held
						// in the settings.
						_passwordsController.Value.SaveApplicationSecret(itemId, tenantAppCredentialsNew.AppId, tenantAppCredentialsNew.AppSecret);
                    }

                    _taskManager.Write("RegenerateApplicationCredentials. TenantId=" + tenantId);
                }
                catch (Exception ex)
                {
                	_taskManager.WriteError(ex, "RegenerateApplicationCredentials error.");
					throw;
                }
            }
		}

		/// <summary>
		/// True only when the settings exist, have a tenant id and a non-empty client id, and the
		/// store also holds a non-empty secret for that client id.
		/// </summary>
		private bool IsTenantApplicationProvisioned(OrganizationO365Settings settings, int itemId)
		{
			if (settings is { TenantId: { }, TenantApplicationClientId: { Length: > 0 } })
			{
				return _passwordsController.Value.GetApplicationSecret(itemId, settings.TenantApplicationClientId) is { Length: > 0 };
			}

			return false;
		}

		#endregion

        /// <summary>
        /// Reads the tenant application's current permission scope. When the application isn't
        /// provisioned it returns AvailabilityAccess. There is no task scope or logging here, and
        /// proxy errors reach the caller unchanged.
        /// </summary>
        public TenantAppPermissionsScope GetApiPermissionsScope(int itemId)
        {
            var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

            if (o365Settings.TenantId != null && !string.IsNullOrEmpty(o365Settings.TenantApplicationClientId))
            {
                var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

                var tenantAppCredentials = new TenantAppCredentials
                {
                    AppId = o365Settings.TenantApplicationClientId,
                };

                return microsoftOnlineServicesProxy.GetApiPermissionsScope(tenantId, tenantAppCredentials);
			}

            return TenantAppPermissionsScope.AvailabilityAccess;
        }

        /// <summary>
        /// Same as the overload above, but the scope is read with the caller's tenant admin refresh
        /// token.
        /// </summary>
        public TenantAppPermissionsScope GetApiPermissionsScope(int itemId, string tenantAdminRefreshToken)
        {
            var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

            if (o365Settings.TenantId != null && !string.IsNullOrEmpty(o365Settings.TenantApplicationClientId))
            {
                var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

                var tenantAppCredentials = new TenantAppCredentials
                {
                    AppId = o365Settings.TenantApplicationClientId,
                };

                return microsoftOnlineServicesProxy.GetApiPermissionsScope(tenantId, tenantAppCredentials, tenantAdminRefreshToken);
            }

            return TenantAppPermissionsScope.AvailabilityAccess;
		}

		#region Regenerate app credentials

		/// <summary>
		/// Throws unless the tenant application holds every role in WufbProvisioningGraphRoles. The
		/// feature text goes into the error message.
		/// </summary>
		public void EnsureGraphWritePermissionsForWufb(int itemId)
		{
			EnsureGraphWritePermissions(itemId, WufbProvisioningGraphRoles, "the WUfB update ring");
		}

		/// <summary>
		/// Same check as above, against DevicesGroupGraphRoles.
		/// </summary>
		private void EnsureGraphWritePermissionsForDevicesGroup(int itemId)
		{
			EnsureGraphWritePermissions(itemId, DevicesGroupGraphRoles, "the devices group sync");
		}

		/// <summary>
		/// Throws when the tenant application has not been granted the Graph roles from roles, telling whether the
		/// automatic nightly grant (MosO365CredentialRegenerateTask) can deliver them - including what keeps it
		/// from doing so.
		/// </summary>
		private void EnsureGraphWritePermissions(int itemId, string[] roles, string feature)
		{
			// These settings come from the organization controller. GetMissingGraphRoles reads
			// them again through the service utilities, so the two reads are separate.
			var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

			// A missing tenant is reported before any role lookup, so no proxy call is made in
			// that case.
			if (o365Settings?.TenantId == null)
			{
				throw new InsufficientTenantApiPermissionsException(
					$"Organization {itemId} has no Microsoft 365 tenant configured.");
			}

			// When the client id is empty, this returns every role in roles, and the steps below
			// then explain that gap.
			var missing = GetMissingGraphRoles(itemId, roles);

			// Returning here is the only way the method finishes without throwing.
			if (missing.Length == 0)
				return;

			var message = $"Organization {itemId} tenant application has not been granted {string.Join(", ", missing)}, " +
				$"which {feature} needs.";

			// The checks run in this order: read-only setting, then GDAP denial, then the
			// relationship lookup. Only the first matching reason is reported.
			if (o365Settings.AppPermissionsReadOnly)
			{
				throw new InsufficientTenantApiPermissionsException(message +
					" The organization's tenant application is set to read-only permissions, so the automatic " +
					"MosO365CredentialRegenerateTask rollout does not grant it write access.");
			}

			if (o365Settings.CustomerDeniesGdap)
			{
				throw new InsufficientTenantApiPermissionsException(message +
					" The customer denies GDAP, so the automatic MosO365CredentialRegenerateTask rollout will not " +
					"(re)provision full access for this tenant.");
			}

			// The relationship lookup runs only when neither setting above already explains the
			// gap.
			if (!PolicyMatchRelationshipExists(itemId, true))
			{
				throw new InsufficientTenantApiPermissionsException(message +
					" There is no matching GDAP Admin relationship, so the automatic MosO365CredentialRegenerateTask " +
					"rollout will not (re)apply full access until one exists.");
			}

			// With no blocking reason found, the caller is still refused, and is told that the
			// nightly run should grant the roles.
			throw new InsufficientTenantApiPermissionsException(message +
				" Full access should be (re)applied by the next MosO365CredentialRegenerateTask run.");
		}

		/// <summary>
		/// Updates the tenant application through its stored credentials and the portal redirect
		/// URIs. It then keeps any new secret or app id the proxy returns. Errors are captured in
		/// the returned result instead of being thrown.
		/// </summary>
		public ResultObject AdjustTenantApplicationWithUsingAppCredentials(int itemId)
		{
            return _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "UPDATE_TENANT_APP", result =>
            {
                try
                {
	                var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

					// Only the tenant id is checked here, so a null or empty client id is still
					// passed on to the secret lookup and the proxy.
					if (o365Settings.TenantId != null)
					{
						var applicationSecret = _passwordsController.Value.GetApplicationSecret(itemId, o365Settings.TenantApplicationClientId);

						var tenantAppCredentialsOld = new TenantAppCredentials
						{
							AppId = o365Settings.TenantApplicationClientId,
							AppSecret = applicationSecret
						};

						var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

						// An empty redirect array is passed when no portal URL is configured.
						var tenantAppCredentialsNew = microsoftOnlineServicesProxy.UpdateApplicationByTenantAppCredentials(tenantId, tenantAppCredentialsOld, GetWebRedirectUris());

                        _taskManager.Write("UpdateApplication. TenantId=" + tenantId);

						if (tenantAppCredentialsNew.AppSecret != applicationSecret)
						{
							_passwordsController.Value.SaveApplicationSecret(itemId, tenantAppCredentialsNew.AppId, tenantAppCredentialsNew.AppSecret);
						}

						// The settings are saved only when the proxy returns a non-empty AppId
						// that is not EqualsCI to the stored one.
						if (!tenantAppCredentialsNew.AppId.EqualsCI(o365Settings.TenantApplicationClientId) && !string.IsNullOrEmpty(tenantAppCredentialsNew.AppId))
						{
							o365Settings.TenantApplicationClientId = tenantAppCredentialsNew.AppId;
							_organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);

                            // This blocks the calling thread for EntraAccessGroupAddDelayMs, and
                            // only when the app id changed.
                            Thread.Sleep(EntraAccessGroupAddDelayMs);
						}
					}
                }
				catch (Exception ex)
				{
					// The item id is put into the message so the error can be traced in both the
					// result and the task log.
					var msg = $"AdjustApplications error. ItemId = {itemId}. ";

					result.AddError(msg, ex);

					_taskManager.WriteError(ex, msg);
				}

                return result;
            });
		}

        /// <summary>
        /// Registers or refreshes the tenant application for an organization. It reports problems
        /// through the result rather than by throwing.
        /// </summary>
        public O365RegisterNewApiClientResult O365RegisterNewApiClient(int itemId)
        {
	        // The result starts as successful, and only the error paths below change it.
	        var result = new O365RegisterNewApiClientResult
	        {
		        IsSuccess = true,
	        };

			using (_taskManager.StartTask(MicrosoftOnlineServices, "REGISTER_NEW_API_CLIENT"))
            {
                try
                {
	                var org = _organizationController.Value.GetOrganization(itemId);

	                if (org == null)
	                {
		                result.IsSuccess = false;
		                // An empty error code is used here, and the cause is carried only by the
		                // wrapped exception's message.
		                result.AddError("", new NullReferenceException("Organization not found"));

		                return result;
	                }

	                // Only the first error code from the adjustment is carried over, with a fixed
	                // code used when that result has none.
	                var r = AdjustTenantApplication(itemId, null);

	                if (!r.IsSuccess)
	                    result.AddError(r.ErrorCodes.FirstOrDefault() ?? "AdjustApplications error");

	                return result;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    // A GDAP consent that isn't ready yet gets a readable explanation. Any other
                    // exception is wrapped under a fixed error code.
                    if (IsTenantAppConsentNotReady(ex))
                    {
                        // The nightly-retry sentence is added only when IsIndirectPartner()
                        // returns false.
                        result.SetError(TenantAppConsentNotReadyMessage(!IsIndirectPartner()));
                    }
                    else
                    {
                        result.AddError("MICROSOFT_ONLINE_SERVICES_REGISTER_NEW_API_CLIENT", ex);
                    }
                }

                return result;
			}
		}

		/// <summary>
		/// Detects Partner Center's "Unsupported token" refusal for lack of an authorization context,
		/// raised while the GDAP access for the tenant has not been applied yet.
		/// </summary>
		private static bool IsTenantAppConsentNotReady(Exception ex)
		{
			// ToString() includes inner exceptions and stack text, so a refusal wrapped inside
			// another exception still matches.
			var text = ex.ToString();

			// Both phrases must appear, so a message with only one of them is not treated as a
			// consent delay.
			return text.Contains("Unsupported token", StringComparison.OrdinalIgnoreCase)
				&& text.Contains("authorization context", StringComparison.OrdinalIgnoreCase);
		}

		private static string TenantAppConsentNotReadyMessage(bool nightlyTaskRetries)
		{
			var message = "Microsoft has not finished applying the GDAP access for this tenant yet, so the " +
				"application could not be registered (Partner Center: \"Unsupported token\"). For a new tenant this can " +
				"take an hour or two after the GDAP access assignment. Try again later.";

			// With nightlyTaskRetries true, one more sentence about the nightly retry is appended
			// to the same message.
			return nightlyTaskRetries
				? $"{message} The nightly Office 365 Tenant ClientKey Regeneration task will also retry it."
				: message;
		}

		/// <summary>
		/// Assigns the Azure subscription roles the tenant application needs, in up to 5 attempts. A final
		/// failure is only reported as an info message.
		/// </summary>
		private ResultObject AssignAzureSubscriptionRoles(int itemId)
		{
			// Nothing in this method sets IsSuccess to false, so callers see any failure only in
			// InfoMessages.
			var result = new ResultObject { IsSuccess = true };
			var rolesAssigned = false;

			Common.EsCodeCommonUtils.RunActionWithAttempts(5, EntraAccessGroupAddDelayMs,
				attemptNumber =>
				{
					try
					{
						// Returning true reports success to the attempt runner, and a thrown
						// exception makes the lambda return false.
						rolesAssigned = _azureSubscriptionsController.Value.AssignRequiredSubscriptionRolesIfNotExists(itemId, false);

						return true;
					}
					catch (Exception ex)
					{
						_taskManager.Write("AssignRequiredRolesIfNotExists. FailAttempt=" + attemptNumber);

						// Only the fifth failed attempt writes the error and adds it to the info
						// messages; earlier failures are only logged as attempt numbers.
						if (attemptNumber >= 5)
						{
							var errorString = "ItemId=" + itemId + ". " +
							                  "Assign Required Azure Subscription Roles If Not Exists Fail. " +
												(ex is BusinessErrorException businessEx ? string.Join("; ", businessEx.Errors.Select(x => x.Message)) : ex.Message);

							_taskManager.WriteError(ex, errorString);

							result.InfoMessages.Add(errorString);
						}

						return false;
					}
				});

			// Reached whenever rolesAssigned ended false, that is, when the assignment reported
			// false or never finished without throwing.
			if (result.IsSuccess && !rolesAssigned)
			{
				result.InfoMessages.Add("No live Azure subscription was found for this tenant, so Azure subscription role assignment was skipped.");
			}

			return result;
		}

		/// <summary>
		/// Exchanges an authorization code for a bulk token and stores it in the organization's
		/// O365 settings. The task is disposed in the finally block instead of a using block, so it
		/// ends after the awaited call completes or fails.
		/// </summary>
		public async Task GenerateBprt(int orgItemId, string authCode, string redirectUri, int expirationDays = 180)
		{
			var task = _taskManager.StartTask(MicrosoftOnlineServices, "GENERATE_BPRT");
			try
			{
				_taskManager.Write("GenerateBprt. OrgItemId=" + orgItemId + ", ExpirationDays=" + expirationDays);

				var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);

				// The whole settings object is handed to the proxy, which creates the token with
				// the caller's redirect URI and expiration days.
				var tokenResult = await microsoftOnlineServicesProxy.GenerateBprtTokenAsync(
					o365Settings, authCode, redirectUri, expirationDays);

				_taskManager.Write("GenerateBprt completed. ExpirationDate=" + tokenResult.ExpirationDate.ToString("yyyy-MM-dd")
					+ ", UPN=" + tokenResult.PackageUserUpn);

				// Any bulk token already stored is replaced as a whole, and the full settings
				// object is then saved.
				o365Settings.AzureBulkToken = new OrganizationO365SettingsAzureBulkToken
				{
					Token = tokenResult.Token,
					ExpirationDate = tokenResult.ExpirationDate,
					PackageUserUpn = tokenResult.PackageUserUpn
				};
				_organizationController.Value.UpdateOrganizationO365Settings(orgItemId, o365Settings);

				_taskManager.Write("BPRT saved to database.");
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, "GenerateBprt failed.");
				throw;
			}
			finally
			{
                // The null-conditional lets disposal be skipped when StartTask returned null.
                task?.Dispose();
			}
		}

		/// <summary>
		/// Gives the OAuth redirect URI under the configured portal URL, or an empty array when no
		/// portal URL is set.
		/// </summary>
		private string[] GetWebRedirectUris()
		{
			var settings = _systemController.Value.GetSystemSettings("AccountSettings");

			// A trailing slash is trimmed so the appended path doesn't get a double slash.
			var portalUrl = settings?["PortalUrl"]?.TrimEnd('/');

			if (string.IsNullOrEmpty(portalUrl))
				return [];

			return [portalUrl + "/api/TenantAppOAuth"];
		}
        #endregion

		#region Tenant audit log (Purview alternative)

		/// <summary>
		/// Validates the request before looking up the tenant. A bad range or filter set therefore
		/// fails with 400 and makes no service lookup, while a missing tenant fails with 403.
		/// </summary>
		public AuditLogQuery StartTenantAuditLogQuery(int itemId, DateTime fromUtc, DateTime? toUtc, string[] operations,
			string[] userPrincipalNames, string[] recordTypes, string[] objectIds, string freeText)
		{
			var query = BuildTenantAuditLogQuery(DateTimeOffset.UtcNow, fromUtc, toUtc, operations, userPrincipalNames, recordTypes, objectIds, freeText);

			var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

			if (o365Settings.TenantId == null)
			{
				throw CallerFacingError.Mark(new InvalidOperationException(
					$"Organization {itemId} has no Microsoft 365 tenant configured, so its audit log can not be searched."), 403, null);
			}

			// The tenant id is sent in "D" format, but without the invariant culture the other
			// calls use.
			return microsoftOnlineServicesProxy.CreateAuditLogQuery(o365Settings.TenantId.Value.ToString("D"), query);
		}

		/// <summary>
		/// The Purview audit query for a range, the operation/user/record-type/object id filters and a
		/// free-text entity search. Shared so the guardrails and filter formats are pinned down by the tests.
		/// </summary>
		public static AuditLogQuery BuildTenantAuditLogQuery(DateTimeOffset now, DateTime fromUtc, DateTime? toUtc,
			string[] operations, string[] userPrincipalNames, string[] recordTypes, string[] objectIds, string freeText)
		{
			// With no end given, the range ends at now.
			var rangeTo = toUtc.HasValue ? new DateTimeOffset(TenantAuditAsUtc(toUtc.Value)) : now;

			if (rangeTo > now)
			{
				// A range end can not be in the future.
				rangeTo = now;
			}

			// Both range ends are converted to UTC before they are compared.
			var rangeFrom = new DateTimeOffset(TenantAuditAsUtc(fromUtc));

			// For example, a start of 10:00 with an end of 09:00, or two equal times, is rejected
			// here.
			if (rangeFrom >= rangeTo)
			{
				throw BadAuditSearchRequest(
					$"The start of the range ({rangeFrom:yyyy-MM-dd HH:mm} UTC) must be before its end ({rangeTo:yyyy-MM-dd HH:mm} UTC).");
			}

			// The start must not be more than TenantAuditMaxDaysBack days before now; the error
			// message gives the earliest start allowed.
			if (rangeFrom < now.AddDays(-TenantAuditMaxDaysBack))
			{
				throw BadAuditSearchRequest(
					$"The audit log can be searched at most {TenantAuditMaxDaysBack} days back: start no earlier than " +
					$"{now.AddDays(-TenantAuditMaxDaysBack):yyyy-MM-dd HH:mm} UTC.");
			}

			var query = new AuditLogQuery
			{
				DisplayName = TenantAuditQueryNamePrefix + " " + now.ToString("yyyy-MM-dd HH:mm:ss") + "Z",
				FilterStartDateTime = rangeFrom,
				FilterEndDateTime = rangeTo,
				OperationFilters = CleanAuditFilter(operations),
				UserPrincipalNameFilters = CleanAuditFilter(userPrincipalNames),
				RecordTypeFilters = CleanAuditFilter(recordTypes),
				ObjectIdFilters = CleanAuditFilter(objectIds),
				FreeText = string.IsNullOrWhiteSpace(freeText) ? null : freeText.Trim()
			};

			// A filter counts as absent only after cleaning, so a list that holds only blank
			// entries does not satisfy this check.
			if (query.OperationFilters == null && query.UserPrincipalNameFilters == null
				&& query.RecordTypeFilters == null && query.ObjectIdFilters == null && query.FreeText == null)
			{
				// A filterless query returns the tenant's whole audit log for the range.
				throw BadAuditSearchRequest(
					"Give at least one filter (operations, users, record types, object ids or free text): a search " +
					"with none would return the whole tenant's audit log for the range.");
			}

			return query;
		}

		/// <summary>
		/// Naive (unspecified) values are treated as UTC; local and UTC values are converted to UTC.
		/// </summary>
		private static DateTime TenantAuditAsUtc(DateTime value)
		{
			// For example, a Local value of 10:00 on a server at UTC+2 becomes 08:00 UTC, while an
			// Unspecified 10:00 stays 10:00 and is marked UTC.
			return value.Kind != DateTimeKind.Unspecified ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc);
		}

		/// <summary>
		/// Human-entered filter values routinely come with stray whitespace, which breaks the audit
		/// log's exact string matching silently - trim, skip empty entries and dedupe case-insensitively.
		/// </summary>
		private static string[] CleanAuditFilter(string[] values)
		{
			// For example, [" Foo ", "foo", "", null] becomes ["Foo"], with the first spelling of
			// each duplicate kept. A null input stays null.
			var cleaned = values?
				.Where(x => !string.IsNullOrWhiteSpace(x))
				.Select(x => x.Trim())
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.ToArray();

			// An empty result is turned into null so the no-filter check can test each list
			// against null alone.
			return cleaned is { Length: > 0 } ? cleaned : null;
		}

		/// <summary>
		/// Marks the exception with status 400 so it reaches the caller as a bad request.
		/// </summary>
		private static ArgumentException BadAuditSearchRequest(string message) =>
			CallerFacingError.Mark(new ArgumentException(message), 400, null);

		#endregion
    }
}
