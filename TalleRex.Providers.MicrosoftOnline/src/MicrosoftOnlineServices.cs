/*
 * Provisions, restores and queries Azure AD users for a customer tenant, using the Graph API
 * clients and MSOnline PowerShell runspaces. User creation first waits for the on-premises AD user
 * to have its country attribute set. It then turns that user's GUID into an immutable id and
 * checks for an existing cloud user. If there is none, it tries to restore a deleted one and
 * otherwise creates a new one, retrying once when the immutable id is already taken. Each
 * PowerShell operation opens its own runspace, connects to MSOnline with the partner credentials,
 * runs its commands and closes the runspace in a finally block. Guest removal then polls until the
 * guest can no longer be read.
 */
using Microsoft.Azure.ActiveDirectory.GraphClient;
using TalleRex.Core;
using TalleRex.Extensions;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.o365.Api;
using TalleRex.Providers.o365.Api.Entities;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor;
using TalleRex.Providers.o365.Api.Interfaces;
using TalleRex.Providers.ResultObjects;
using Newtonsoft.Json;
using o365Api = TalleRex.Providers.o365.Api;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using System.Threading;
using aad = TalleRex.Providers.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : ExchangeOnlines.ExchangeOnline, TalleRex.Providers.MicrosoftOnlineServices.IMicrosoftOnlineServices, TalleRex.Providers.Base.SharePointOnlineServices.ISharePointOnlineService, IExchangeOnlineServer, TalleRex.Providers.MicrosoftOnlineServices.AzureAD.IAzureService, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.ISkypeOnlineService, TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection.IAzureInformationProtectionService
    {
        public const string O365ServicePrincipalName = "GraphWebClientApp";

        private readonly System.Lazy<TalleRex.Providers.o365.Api.CustomersCrestApiClient> _customersApiClient;
        private readonly System.Lazy<TalleRex.Providers.o365.Api.CommunicationApiClient> _communicationApiClient;
        /// <summary>
        /// Source of every PowerShell session in this code: OpenRunspace, ConnectToMsol or
        /// ConnectToAzureAD, ExecuteShellCommand and CloseRunspace.
        /// </summary>
        protected readonly O365RunspaceHelper _runspaceHelper;
        protected readonly AzureRunspaceHelper _azureRunspaceHelper;
        private readonly System.Lazy<TalleRex.Providers.o365.Api.PartnerCenterApiClientAzure> _partnerCenterApiClient;
        protected readonly System.Lazy<TalleRex.Providers.o365.Api.PartnerCenterApiClientCustomers> PartnerCenterApiClientCustomers;
        protected readonly System.Lazy<TalleRex.Providers.o365.Api.PartnerCenterApiClientSubscriptions> PartnerCenterApiClientSubscriptions;
        protected readonly System.Lazy<TalleRex.Providers.o365.Api.PartnerCenterRestApiClientAzurePlan> PartnerCenterRestApiClientAzurePlan;

        /// <summary>
        /// Reorders its arguments into the private overload's order, with the manager values before
        /// the container. AzureObjectId is null when that overload returns before finding or
        /// creating a user, such as on missing credentials or an AD user that was not found.
        /// </summary>
        public HostedSolution.CreateO365UserResult CreateO365User(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, string orgDistinguishedName, string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired, OrganizationUser organizationUser)
        {
            IUser resultUser;
            var result = CreateO365User(settings, userPrincipalName, azureObjectId, managerPrincipalName, managerAzureObjectId, orgDistinguishedName, out resultUser, passwordNeverExpired, organizationUser);
            return new HostedSolution.CreateO365UserResult
            {
                Result = result,
                AzureObjectId = resultUser?.ObjectId
            };
        }

        /// <summary>
        /// Cloud-only creation with no on-premises AD lookup. The result starts out successful with
        /// an empty AzureObjectId. Value 101 means the user already existed; the restore and create
        /// paths leave Value untouched.
        /// </summary>
        public Base.HostedSolution.CreateUserInAADResult CreateUserInAAD(OrganizationO365Settings settings, string userPrincipalName, string country, bool passwordNeverExpired)
        {
            var res = new Base.HostedSolution.CreateUserInAADResult
            {
                Result = new Base.ResultObjects.IntResult { IsSuccess = true },
                AzureObjectId = string.Empty
            };
            try
            {
                var client = GetGraphApiClient(settings);
                var user = client.GetUser(userPrincipalName);
                // User already created
                if (user != null)
                {
                    res.AzureObjectId = user.ObjectId;
                    res.Result.Value = 101;
                    return res;
                }
                // Passing an empty object id and no immutable id makes the restore try only the
                // UserPrincipalName. A tenant-less settings object makes the restore fail at once,
                // so creation goes ahead.
                if (TryRestoreO365User(settings, userPrincipalName, string.Empty, out user).IsSuccess)
                {
                    // The restored user is read again through the Graph client to get its
                    // ObjectId; the null-conditional keeps a not-yet-visible user from throwing.
                    user = client.GetUser(userPrincipalName);
                    res.AzureObjectId = user?.ObjectId;
                    return res;
                }
                user = client.CreateUserInAAD(userPrincipalName, country, passwordNeverExpired);
                Log.WriteInfo($"Created user {user?.ObjectId} {user?.UserPrincipalName}");
                res.AzureObjectId = user?.ObjectId;
                return res;
            }
            catch (Exception ex)
            {
                // AzureObjectId is still empty here unless the failure came after it was assigned;
                // the original exception is kept as the inner exception.
                var error = $"Create new AAD User error. upn='{userPrincipalName}'; objectId='{res.AzureObjectId}'";
                Log.WriteError(error, ex);
                throw new Exception(error, ex);
            }
        }

        /// <summary>
        /// Configuration and input problems come back as errors on the IntResult, while failures
        /// during lookup or creation are logged, wrapped and thrown. The three validation returns
        /// happen before the try block, so they never reach the WriteEnd in the finally.
        /// </summary>
        private IntResult CreateO365User(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, string managerPrincipalName, string managerAzureObjectId, string orgDistinguishedName, out IUser resultUser, bool passwordNeverExpired = false, OrganizationUser organizationUser = null)
        {
            Log.WriteStart("SetUserO365Sync");
            Log.WriteInfo("userPrincipalName: {0}", userPrincipalName);
            var result = new IntResult { IsSuccess = true };
            resultUser = null;

            if (string.IsNullOrEmpty(PartnerUserName))
            {
                result.AddError("Office 365 partner user name is not set");
                return result;
            }
            if (string.IsNullOrEmpty(PartnerPassword))
            {
                result.AddError("Office 365 partner password is not set");
                return result;
            }
            if (string.IsNullOrEmpty(userPrincipalName))
            {
                // The exception is built only for its text: the argument becomes the message, so
                // the error recorded is just "userPrincipalName".
                result.AddError(new NullReferenceException(nameof(userPrincipalName)).Message);
                return result;
            }

            // Declared outside the try so the catch can put it in the error text; it stays empty
            // if the failure comes before it is computed.
            var immutableId = string.Empty;

            try
            {
                var client = GetGraphApiClient(settings);
                UserPrincipal user = null;

                // Returns whatever the last AD lookup found, so a user can come back even if the
                // country attribute never appeared.
                user = CheckAndWaitADAttributeCountry(userPrincipalName, orgDistinguishedName);


                // Null means the AD lookup never found the user, so nothing is created in the
                // cloud.
                if (user == null)
                {
                    Log.WriteError($"User with UPN = '{userPrincipalName}', RootDomain = '{RootDomain}' not found");
                    result.AddError($"User with UPN = '{userPrincipalName}', RootDomain = '{RootDomain}' not found");
                    return result;
                }

                // Base64 of the 16 GUID bytes gives a 24-character string ending in "==". When the
                // AD user has no Guid, a fresh random one is used, which matches no existing
                // object.
                immutableId = System.Convert.ToBase64String(user.Guid.GetValueOrDefault(Guid.NewGuid()).ToByteArray());
                // All three identifiers go to the lookup; a non-null result means the cloud user
                // already exists.
                resultUser = client.GetUserByObjectId(azureObjectId, userPrincipalName, immutableId);
                // User already created
                if (resultUser != null)
                {
                    if (settings.SyncImmutableId)
                    {
                        SetImmutableId(client, userPrincipalName, azureObjectId, null);
                    }
                    // 101 tells callers the user was already there; the created and restored paths
                    // below leave Value as it was.
                    result.Value = 101;
                    return result;
                }
                // The first pass restores without an immutable id and then creates. If either
                // throws with "immutableId already exists" anywhere up to two inner exceptions
                // deep, errorCounter becomes 1 and the loop runs again, this time passing the
                // immutable id. The restore can then find the deleted user that holds it. A second
                // failure, or any other message, is rethrown.
                var errorCounter = 0;
                while (true)
                {
                    try
                    {
                        // null on the first pass (errorCounter 0), the AD-derived id on the retry
                        // (errorCounter 1).
                        var resImmutableId = errorCounter == 0 ? null : immutableId;
                        if (TryRestoreO365User(settings, userPrincipalName, azureObjectId, out resultUser, resImmutableId).IsSuccess)
                        {
                            if (settings.SyncImmutableId)
                            {
                                SetImmutableId(client, userPrincipalName, azureObjectId, null);
                            }
                            return result;
                        }
                        // The loop is left only after a successful create; a restore returns
                        // straight from the method.
                        resultUser = client.CreateUser(user, settings.SyncImmutableId, managerPrincipalName, managerAzureObjectId, passwordNeverExpired);
                        break;
                    }
                    catch (Exception ex)
                    {
                        errorCounter++;
                        var errMsg = "immutableId already exists";
                        if (!ex.Message.Contains(errMsg) && (ex.InnerException == null || !ex.InnerException.Message.Contains(errMsg)) && (ex.InnerException?.InnerException == null || !ex.InnerException.InnerException.Message.Contains(errMsg)))
                        {
                            throw;
                        }
                        // With errorCounter at 2, even a matching message ends the retries.
                        if (errorCounter > 1)
                        {
                            throw;
                        }
                    }
                }
                Log.WriteInfo($"Created user {resultUser?.ObjectId} {resultUser?.UserPrincipalName}");
                // The user's details the enterprise server holds fill what AD left empty.
                if (organizationUser != null && resultUser != null)
                {
                    // Only the create path gets here; existing and restored users returned earlier
                    // without having their empty attributes filled.
                    client.UpdateEmptyAttributes(user, organizationUser, resultUser.ObjectId);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Every failure after validation ends here, wrapped with the UPN, object id and
                // immutable id for the log and the caller.
                var error = $"Create new AAD User error. upn='{userPrincipalName}'; objectId='{azureObjectId}'; immutableId='{immutableId}'";
                Log.WriteError(error, ex);
                throw new Exception(error, ex);
            }
            finally
            {
                Log.WriteEnd("SetUserO365Sync");
            }
        }

        internal UserPrincipal CheckAndWaitADAttributeCountry(string userPrincipalName, string orgDistinguishedName = null)
        {
            UserPrincipal user = null;
            // The lambda's return value is the success test: true only once the user exists and
            // its LDAP "c" (country) attribute is non-empty. The values 6 and 10000 are handed to
            // the repeat helper.
            Utils.RepeatingRunAttempts(6, 10000, () =>
            {
                Log.WriteInfo($"Find parameters: RootDomain = {RootDomain}, Container = {orgDistinguishedName}, User={userPrincipalName}");
                // An empty container is passed on as null, so the lookup is not limited to a
                // container.
                user = string.IsNullOrEmpty(orgDistinguishedName)
                    ? AdController.Execute(adManager => adManager.GetUser(userPrincipalName, null))
                    : AdController.Execute(adManager => adManager.GetUser(userPrincipalName, orgDistinguishedName));

                return user != null && !string.IsNullOrEmpty(user.GetProperty("c"));
            });
            return user;
        }

        private const string DomainServicesAppId = "2565bd9d-da50-47d4-8b85-4c97f669dc36";
        private const string DomainServiceProviderNameSpace = "Microsoft.AAD";
        private const string DomainServiceType = "DomainServices";

        private const string AdministratorGroup = "AAD DC Administrators";
        private const string AdministratorGroupDescription = "Delegated group to administer Azure AD Domain Services";
        private const string AdministratorGroupMailNikname = "AADDCAdministrators";


        private ActionGroup[] _actionGroups;

        /// <summary>
        /// Returns failure without opening a runspace when the settings have no TenantId. Otherwise
        /// it tries to restore by ObjectId if one is given, then by UserPrincipalName, then by
        /// ImmutableId if one is given. Each attempt keeps the same UPN as the new name. An attempt
        /// counts as successful only when its command reports no errors. Exceptions inside the try
        /// are recorded on the result instead of being thrown.
        /// </summary>
        private Common.ResultObject TryRestoreO365User(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, out IUser resultUser, string immutableId = null)
        {
            Log.WriteStart("TryRestoreO365User");
            resultUser = null;
            if (!settings.TenantId.HasValue)
            {
                return new TalleRex.Providers.Common.ResultObject { IsSuccess = false };
            }
            var result = new TalleRex.Providers.Common.ResultObject { IsSuccess = true };
            Runspace runspace = null;
            try
            {
                // The finally closes the runspace on every path, including the early returns
                // below; it receives null if OpenRunspace threw.
                runspace = _runspaceHelper.OpenRunspace();
                object[] errors1;
                // Connection errors are copied onto the result, and the method gives up before any
                // restore command runs.
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors1, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                AddErrors(result, errors1);
                if (!result.IsSuccess) { return result; }

                Collection<PSObject> list;
                object[] errors;
                if (!string.IsNullOrEmpty(azureObjectId))
                {
                    var cmd = new Command("Restore-MsolUser");
                    // A string that is not a GUID makes the Guid constructor throw, which lands in
                    // the catch below.
                    cmd.Parameters.Add("ObjectId", new Guid(azureObjectId));
                    cmd.Parameters.Add("TenantId", settings.TenantId.Value);
                    cmd.Parameters.Add("NewUserPrincipalName", userPrincipalName);
                    list = _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);

                    // An empty error array counts as success; the first returned object is
                    // converted and may be null when nothing was returned.
                    if (errors.Length == 0)
                    {
                        resultUser = ConvertToUserWithIncompleteInfo(list.FirstOrDefault());
                        return result;
                    }
                }

                // Restores by UserPrincipalName. This runs when no object id was given or when the
                // ObjectId restore reported errors.
                var cmdById = new Command("Restore-MsolUser");
                cmdById.Parameters.Add("UserPrincipalName", userPrincipalName);
                cmdById.Parameters.Add("TenantId", settings.TenantId.Value);
                cmdById.Parameters.Add("NewUserPrincipalName", userPrincipalName);
                list = _runspaceHelper.ExecuteShellCommand(runspace, cmdById, false, out errors);
                if (errors.Length == 0)
                {
                    resultUser = ConvertToUserWithIncompleteInfo(list.FirstOrDefault());
                    return result;
                }


                // Try to restore by ImmutableId
                if (!string.IsNullOrEmpty(immutableId))
                {
                    // Lists every user of the tenant, including deleted ones, and picks the first
                    // whose ImmutableId equals the given one exactly.
                    var userListCmd = new Command("Get-MsolUser");
                    userListCmd.Parameters.Add("TenantId", settings.TenantId.Value);
                    userListCmd.Parameters.Add("All");
                    userListCmd.Parameters.Add("ReturnDeletedUsers");
                    var users = _runspaceHelper.ExecuteShellCommand(runspace, userListCmd, false, out errors);
                    var user = users?.FirstOrDefault(o => (string)o.Properties["ImmutableId"].Value == immutableId);
                    if (user != null)
                    {
                        // The ObjectId value is passed through as PowerShell returned it, with no
                        // conversion.
                        var objectId = user.Properties["ObjectId"].Value;
                        cmdById = new Command("Restore-MsolUser");
                        cmdById.Parameters.Add("ObjectId", objectId);
                        cmdById.Parameters.Add("TenantId", settings.TenantId.Value);
                        cmdById.Parameters.Add("NewUserPrincipalName", userPrincipalName);
                        list = _runspaceHelper.ExecuteShellCommand(runspace, cmdById, false, out errors);
                        if (errors.Length == 0)
                        {
                            resultUser = ConvertToUserWithIncompleteInfo(list.FirstOrDefault());
                            return result;
                        }
                    }
                    else
                    {
                        // No live or deleted user carries this immutable id, so the restore fails;
                        // the listing's errors are still added below.
                        result.IsSuccess = false;
                    }
                }
                // errors holds whatever the last command run reported: the UPN restore, the
                // listing or the ImmutableId restore.
                AddErrors(result, errors);
                
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("TryRestoreO365User", ex);
                // The exception is recorded with an empty message, and control falls through to
                // the return after the finally.
                result.AddError("", ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("TryRestoreO365User");
            }
            return result;
        }

        public aad.UsersResponse GetAADUsers(Guid tenantId, string deltaUrl)
        {
            // A new client is built on every call from partner-level credentials and the partner
            // refresh token. The tenant GUID uses the "D" format: 32 hex digits in 8-4-4-4-12
            // groups with hyphens.
            return new o365Api.GraphRestApiClientUsers(TalleRexApplicationDisplayName, CSPartnerId, tenantId.ToString("D"), TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken).GetUsers(deltaUrl);
        }

        public aad.User GetAADUser(OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            // Uses the tenant's own refresh token from the settings; TenantId.Value throws
            // InvalidOperationException when the settings have no tenant.
            return new o365Api.GraphRestApiClientUsers(o365Settings.TenantId.Value.ToString("D"), TalleRexApplicationClientId, TalleRexApplicationClientSecret, o365Settings.RefreshToken).GetUser(userPrincipalName);
        }

        /// <summary>
        /// Lists all tenant users except those whose UserType is Guest, and returns their MFA
        /// methods and requirements. Connection or listing errors are thrown as
        /// ApplicationException with the first error's text, then logged and rethrown. Without a
        /// TenantId it still connects but returns an empty array.
        /// </summary>
        public aad.UserStrongAuthentication[] GetAADUsersStrongAuthenticationData(OrganizationO365Settings settings)
        {
            var result = new List<aad.UserStrongAuthentication>();
            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();
                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                if (errors.Any())
                {
                    throw new ApplicationException(errors.First().ToString());
                }
                if (settings.TenantId != null)
                {
                    var cmd = new Command("Get-MsolUser");
                    cmd.Parameters.Add("TenantId", settings.TenantId.Value);
                    cmd.Parameters.Add("All");
                    var users = _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);
                    if (errors.Any())
                    {
                        throw new ApplicationException(errors.First().ToString());
                    }
                    foreach (var userObj in users.Where(u => !u.Properties["UserType"].Value.ToString().EqualsCI("Guest")))
                    {
                        // A JSON round trip turns the PowerShell property values into the typed
                        // arrays by matching property names.
                        var sar = JsonConvert.DeserializeObject<aad.StrongAuthenticationRequirements[]>(JsonConvert.SerializeObject(userObj.Properties["StrongAuthenticationRequirements"].Value));
                        var methods = JsonConvert.DeserializeObject<aad.StrongAuthenticationMethod[]>(JsonConvert.SerializeObject(userObj.Properties["StrongAuthenticationMethods"].Value));

                        var user = new aad.UserStrongAuthentication
                        {
                            UserPrincipalName = userObj.Properties["UserPrincipalName"].Value.ToString(),
                            StrongAuthenticationMethods = methods,
                            StrongAuthenticationRequirements = sar.Length == 0 ? null : sar[0],
                        };
                        result.Add(user);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteError("GetAADUsersStrongAuthenticationData", ex);
                throw;
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Same listing as the strong-authentication query with the opposite filter: only users
        /// whose UserType is Guest are returned.
        /// </summary>
        public aad.GuestUser[] GetGuestUsers(OrganizationO365Settings settings)
        {
            var result = new List<aad.GuestUser>();
            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();
                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                if (errors.Any())
                {
                    throw new ApplicationException(errors.First().ToString());
                }
                if (settings.TenantId != null)
                {
                    var cmd = new Command("Get-MsolUser");
                    cmd.Parameters.Add("TenantId", settings.TenantId.Value);
                    cmd.Parameters.Add("All");
                    var users = _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);
                    if (errors.Any())
                    {
                        throw new ApplicationException(errors.First().ToString());
                    }
                    foreach (var userObj in users.Where(u => u.Properties["UserType"].Value.ToString().EqualsCI("Guest")))
                    {
                        var user = new aad.GuestUser
                        {
                            ObjectId = (Guid)userObj.Properties["ObjectId"].Value,
                            DisplayName = userObj.Properties["DisplayName"].Value.ToString(),
                            SignInName = userObj.Properties["SignInName"].Value.ToString(),
                            UserPrincipalName = userObj.Properties["UserPrincipalName"].Value.ToString(),
                            WhenCreated = userObj.Properties["WhenCreated"].Value as DateTime?,
                            EmailAddress = ((IEnumerable<object>)userObj.Properties["AlternateEmailAddresses"].Value).FirstOrDefault()?.ToString()
                        };
                        result.Add(user);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteError("GetGuestUsers", ex);
                throw;
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Returns an empty GuestUser, not null, when the settings have no tenant or no user comes
        /// back. Errors from Get-MsolUser are thrown, and RemoveGuestUser uses that to detect that
        /// a user is gone.
        /// </summary>
        public aad.GuestUser GetGuestUser(OrganizationO365Settings settings, string objectId)
        {
            var result = new aad.GuestUser();
            RunActionInMsolRunspace(runspace =>
            {
                if (settings.TenantId != null)
                {
                    var cmd = new Command("Get-MsolUser");
                    cmd.Parameters.Add("TenantId", settings.TenantId.Value);
                    cmd.Parameters.Add("ObjectId", objectId);
                    object[] errors;
                    var user = _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors).FirstOrDefault();
                    if (errors.Any())
                    {
                        throw new ApplicationException(errors.First().ToString());
                    }
                    if (user != null)
                    {
                        var account = new aad.GuestUser
                        {
                            ObjectId = (Guid)user.Properties["ObjectId"].Value,
                            DisplayName = user.Properties["DisplayName"].Value.ToString(),
                            SignInName = user.Properties["SignInName"].Value.ToString(),
                            UserPrincipalName = user.Properties["UserPrincipalName"].Value.ToString(),
                            WhenCreated = user.Properties["WhenCreated"].Value as DateTime?,
                            EmailAddress = ((IEnumerable<object>)user.Properties["AlternateEmailAddresses"].Value).FirstOrDefault()?.ToString()
                        };
                        result = account;
                    }
                }
            }, nameof(GetGuestUser));
            return result;
        }

        /// <summary>
        /// Shared open, connect, run and close wrapper. A null action only connects. Connection
        /// errors are thrown as ApplicationException, every exception is logged under actionName
        /// and rethrown, and the runspace is always closed.
        /// </summary>
        private void RunActionInMsolRunspace(Action<Runspace> action, string actionName)
        {
            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();
                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                if (errors.Any())
                {
                    throw new ApplicationException(errors.First().ToString());
                }
                action?.Invoke(runspace);
            }
            catch (Exception ex)
            {
                Log.WriteError(actionName, ex);
                throw;
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
            }
        }

        /// <summary>
        /// Unlike the MSOnline wrapper, it connects with the tenant's own default domain, username
        /// and password from the settings instead of the partner credentials.
        /// </summary>
        private void RunActionInAzureADRunspace(OrganizationO365Settings settings, Action<Runspace> action, string actionName)
        {
            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace("AzureAD");
                object[] errors;
                _runspaceHelper.ConnectToAzureAD(runspace, settings.TenantDefaultDomain, settings.Username, settings.Password, out errors);
                if (errors.Any())
                {
                    throw new ApplicationException(errors.First().ToString());
                }
                action?.Invoke(runspace);
            }
            catch (Exception ex)
            {
                Log.WriteError(actionName, ex);
                throw;
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
            }
        }

        public void SetAADUserDateProperty(OrganizationO365Settings o365Settings, string userPrincipalName, string propertyName, DateTime value)
        {
            // Built the same way as the client in GetAADUser, with the tenant refresh token, so it
            // has the same requirement that TenantId is set.
            new o365Api.GraphRestApiClientUsers(o365Settings.TenantId.Value.ToString("D"), TalleRexApplicationClientId, TalleRexApplicationClientSecret, o365Settings.RefreshToken).SetUserDateProperty(userPrincipalName, propertyName, value);
        }

        public void RemoveGuestUser(OrganizationO365Settings settings, string objectId)
        {
            RunActionInMsolRunspace(runspace =>
            {
                if (settings.TenantId != null)
                {
                    // -Force skips PowerShell's confirmation prompt, which a non-interactive
                    // runspace could not answer.
                    var cmd = new Command("Remove-MsolUser");
                    cmd.Parameters.Add("TenantId", settings.TenantId.Value);
                    cmd.Parameters.Add("ObjectId", objectId);
                    cmd.Parameters.Add("Force");
                    object[] errors;
                    _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);
                    if (errors.Any())
                    {
                        throw new ApplicationException(errors.First().ToString());
                    }
                }
            }, nameof(RemoveGuestUser));
            // Without a tenant nothing was removed and GetGuestUser never throws, so the polling
            // loop below would never end.
            if (settings.TenantId == null)
            {
                return;
            }
            // Polls once a second until reading the guest throws. Each poll opens and connects a
            // new runspace, and there is no limit on attempts. Any exception, including a
            // connection failure, ends the wait.
            while (true)
            {
                try
                {
                    GetGuestUser(settings, objectId);
                    Thread.Sleep(1000);
                }
                catch (Exception)
                {
                    break;
                }
            }
        }
    }
}
