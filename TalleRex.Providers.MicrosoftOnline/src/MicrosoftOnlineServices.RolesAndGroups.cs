/*
 * Reads and changes a tenant user's Office 365 administrator roles by running MSOnline PowerShell
 * commands in a runspace, and mirrors local security groups into Azure AD groups through a Graph
 * API client. Each role method checks the partner credentials, opens a runspace, connects with
 * ConnectToMsol and then queries or changes roles. GetAzureUserRoles is the shared step that turns
 * Get-MsolUserRole output into O365UserRoles flags through GetRoleByRoleId, and GetRoleIdByRole
 * gives the reverse mapping used when adding and removing roles. Each group method gets a Graph
 * client from the settings and finds the group by object id and display name, creating it when
 * needed before it changes members. Every runspace a method opens is closed in that method's
 * finally block.
 */
namespace TalleRex.Providers.MicrosoftOnline
{
    using TalleRex.Core;
    using TalleRex.Extensions;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
    using TalleRex.Providers.MicrosoftOnlineServices.Office365;
    using TalleRex.Providers.ExchangeOnlineServices;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.DirectoryServices.AccountManagement;
    using System.Linq;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
    using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
    using TalleRex.Providers.o365.Api;
    using Microsoft.Azure.ActiveDirectory.GraphClient;
    using TalleRex.Providers.o365.Api.Interfaces;

    public partial class MicrosoftOnlineServices : ExchangeOnline, IMicrosoftOnlineServices, ISharePointOnlineService, IExchangeOnlineServer, IAzureService, 
        ISkypeOnlineService, IAzureInformationProtectionService
    {
        #region Office 365

        /// <summary>
        /// Returns the role flags of one user. When the caller passes a runspace, the method reuses
        /// that connection and leaves it open; otherwise it opens and connects its own runspace.
        /// </summary>
        O365UserRoles GetO365UserRolesInternal(OrganizationO365Settings settings, String userPrincipalName, string azureObjectId, Runspace runspace = null)
        {
            Log.WriteStart("GetO365UserRoles");
            Log.WriteInfo("UPN: {0}", userPrincipalName);

            // These checks run before the try block, so a missing credential or UPN throws without
            // being logged and without opening a runspace.
            if (string.IsNullOrEmpty(PartnerUserName))
                throw new NullReferenceException("Office 365 partner user name is not set");

            if (string.IsNullOrEmpty(PartnerPassword))
                throw new NullReferenceException("Office 365 partner password is not set");

            if (string.IsNullOrEmpty(userPrincipalName))
                throw new ArgumentNullException("userPrincipalName");


            // This is captured before the runspace is assigned below, so the finally block closes
            // only a runspace this method opened itself, never one the caller passed, as
            // SetO365UserRoles does.
            bool runspaceCreated = (runspace == null);
            try
            {
                // UserOnly is the seed value handed to GetAzureUserRoles, which returns it
                // unchanged when the user has no roles.
                O365UserRoles result = O365UserRoles.UserOnly;

                if (runspace == null)
                {
                    runspace = _runspaceHelper.OpenRunspace();
                    object[] exceptions;
                    // Connection failures come back through the out array rather than as an
                    // exception; any entries are joined with ";" into one exception message.
                    _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out exceptions, TalleRexApplicationClientId,
                        TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                    if (exceptions.Any())
                        throw new Exception(string.Join(";", exceptions));
                }

                // The user is looked up by object id with the UPN passed alongside, and the UPN of
                // the returned user, not the argument, is what the role command later uses.
                var azureUser = GetGraphApiClient(settings).GetUserByObjectId(azureObjectId, userPrincipalName);

                if (azureUser == null)
                {
                    throw new Exception("Fail getting AzureADUser '" + userPrincipalName + "'");
                }

                result = this.GetAzureUserRoles(settings, runspace, result, azureUser);

                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                // The error is logged and then whatever Throw builds from it is thrown.
                throw Throw(ex);
            }
            finally
            {
                if (runspaceCreated)
                    _runspaceHelper.CloseRunspace(runspace);

                Log.WriteEnd("GetO365UserRoles");
            }
        }

        /// <summary>
        /// Only AccountId and AzureRole are set on each returned OrganizationUser, one per input
        /// account, in input order.
        /// </summary>
        public OrganizationUser[] GetO365UsersRoles(OrganizationO365Settings settings, ExchangeAccount[] accounts)
        {
            return GetO365UsersRolesInternal(settings, accounts).Select(t => new OrganizationUser() { AccountId = t.Item1, AzureRole = t.Item2 }).ToArray();
        }

        /// <summary>
        /// Shares one runspace and one Graph client across all accounts. A user missing from Azure
        /// AD throws outside the inner try and ends the whole batch, while a failed role query for
        /// one user is logged and that user is reported as UserOnly.
        /// </summary>
        List<Tuple<int, O365UserRoles>> GetO365UsersRolesInternal(OrganizationO365Settings settings, ExchangeAccount[] exchangeAccounts)
        {
            Log.WriteStart("GetO365UsersRoles");

            if (string.IsNullOrEmpty(PartnerUserName))
                throw new NullReferenceException("Office 365 partner user name is not set");

            if (string.IsNullOrEmpty(PartnerPassword))
                throw new NullReferenceException("Office 365 partner password is not set");

            var roles = new List<Tuple<int, O365UserRoles>>();
            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();
                object[] exceptions;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out exceptions, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                if (exceptions.Any())
                    throw new Exception(string.Join(";", exceptions));

                var client = GetGraphApiClient(settings);

                // An empty array yields an empty list, though the runspace is still opened and
                // connected.
                foreach (var item in exchangeAccounts)
                {
                    var result = O365UserRoles.UserOnly;
                    var azureUser = client.GetUserByObjectId(item.AzureObjectId, item.UserPrincipalName);

                    if (azureUser == null)
                    {
                        throw new Exception("Fail getting AzureADUser '" + item.UserPrincipalName + "'");
                    }

                    try
                    {
                        result = this.GetAzureUserRoles(settings, runspace, result, azureUser);

                        roles.Add(new Tuple<int, O365UserRoles>(item.AccountId, result));
                    }
                    catch (Exception ex)
                    {
                        Log.WriteError("'" + item.UserPrincipalName + "' get roles error", ex);
                        // The account keeps a place in the result with the default UserOnly role,
                        // so callers get one entry per processed account.
                        roles.Add(new Tuple<int, O365UserRoles>(item.AccountId, O365UserRoles.UserOnly));
                    }
                }

                return roles;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                // A bare throw rethrows the original exception with its stack trace, unlike the
                // single-user method, which goes through Throw.
                throw;
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("GetO365UsersRoles");
            }
        }

        /// <summary>
        /// Runs Get-MsolUserRole scoped to the settings' tenant and folds the object id of each
        /// returned role into the seed flags passed in as result.
        /// </summary>
        private O365UserRoles GetAzureUserRoles(OrganizationO365Settings settings, Runspace runspace, O365UserRoles result, Microsoft.Azure.ActiveDirectory.GraphClient.IUser azureUser)
        {
            var cmd = new Command("Get-MsolUserRole");
            cmd.Parameters.Add("UserPrincipalName", azureUser.UserPrincipalName);

            // TenantId is a nullable Guid and must be set before it can be passed as a command
            // parameter.
            if (settings.TenantId == null)
                throw new System.ApplicationException("OrganizationO365Settings.TenantId is null");

            cmd.Parameters.Add("TenantId", settings.TenantId.Value);

            if (_runspaceHelper == null)
                throw new System.ApplicationException("_runspaceHelper is null");

            Collection<PSObject> psResult;
            object[] exceptions;
            psResult = _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out exceptions);

            // Shell errors are raised before any output is parsed, so partial output from a failed
            // command is never turned into roles.
            if (exceptions != null && exceptions.Any())
                throw new Exception(string.Join(";", exceptions));

            try
            {

                // No rows means the user holds no administrator role, so the result is reset to
                // UserOnly.
                if (psResult == null || !psResult.Any())
                {
                    result = O365UserRoles.UserOnly;
                }
                else
                {
                    // Roles calculation
                    foreach (var item in psResult)
                    {
                        // A row whose ObjectId cannot be read as a Guid is skipped silently, and a
                        // Guid that is not in the table maps to None.
                        try
                        {
                            var roleId = (Guid)_runspaceHelper.GetPSObjectProperty(item, "ObjectId");
                            result = result.Add(GetRoleByRoleId(roleId));
                        }
                        catch (Exception)
                        { }
                    }
                    // Clears the UserOnly bit once any row came back, so a user with roles is not
                    // also reported as user-only; this happens even when every row was skipped.
                    result = result & ~O365UserRoles.UserOnly;
                }
            }
            catch (Exception ex)
            {
                // Wraps the failure with the user's UPN so batch logs show which user failed.
                throw new System.ApplicationException("Fail Roles in '" + azureUser.UserPrincipalName + "'", ex);
            }

            return result;
        }

        /// <summary>
        /// Works out the difference between the user's current roles and newRoles and adds or
        /// removes one role at a time. The same runspace is used for reading and for writing.
        /// </summary>
        public void SetO365UserRoles(OrganizationO365Settings settings, String userPrincipalName, String azureObjectId, O365UserRoles newRoles)
        {
            Log.WriteStart("SetO365UserRoles");
            Log.WriteInfo("UPN: {0}", userPrincipalName);

            if (string.IsNullOrEmpty(PartnerUserName))
                throw new NullReferenceException("Office 365 partner user name is not set");

            if (string.IsNullOrEmpty(PartnerPassword))
                throw new NullReferenceException("Office 365 partner password is not set");

            if (string.IsNullOrEmpty(userPrincipalName))
                throw new ArgumentNullException("userPrincipalName");

            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();
                object[] exceptions;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out exceptions, TalleRexApplicationClientId,
                    TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                if (exceptions.Any())
                    throw new Exception(string.Join(";", exceptions));

                // Passing the runspace makes the read reuse this connection, so it neither
                // reconnects nor closes it.
                var currentRoles = GetO365UserRolesInternal(settings, userPrincipalName, azureObjectId, runspace);

                // Visits every defined enum member. Zero is skipped because HasFlag(0) is always
                // true. Example: current {CompanyAdministrator, UserOnly} and new
                // {BillingAdministrator} removes CompanyAdministrator and adds
                // BillingAdministrator; UserOnly has no role id, so its removal returns without
                // running a command.
                foreach (O365UserRoles role in Enum.GetValues(typeof(O365UserRoles)))
                {
                    if (role != 0)
                    {
                        // The user's resolved UPN, not the argument, is sent to the add and remove
                        // commands.
                        var azureUser = GetGraphApiClient(settings).GetUserByObjectId(azureObjectId, userPrincipalName);

                        // HasFlag is true only when every bit of role is set in the value it is
                        // called on.
                        if (currentRoles.HasFlag(role) && !newRoles.HasFlag(role))
                            RemoveRoleFromO365User(runspace, azureUser.UserPrincipalName, settings.TenantId.Value, role);

                        if (!currentRoles.HasFlag(role) && newRoles.HasFlag(role))
                            AddRoleToO365User(runspace, azureUser.UserPrincipalName, settings.TenantId.Value, role);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("SetO365UserRoles");
            }
        }

        /// <summary>
        /// Roles with no mapped Guid, such as None or UserOnly, return without running any command.
        /// The member is identified by passing the UPN as RoleMemberEmailAddress.
        /// </summary>
        void RemoveRoleFromO365User(Runspace runspace, string upn, Guid tenantId, O365UserRoles role)
        {
            var roleId = GetRoleIdByRole(role);

            if (!roleId.HasValue)
                return;

            var cmd = new Command("Remove-MsolRoleMember");
            cmd.Parameters.Add("RoleObjectId", roleId.Value);
            cmd.Parameters.Add("RoleMemberEmailAddress", upn);
            cmd.Parameters.Add("TenantId", tenantId);

            object[] errors;
            _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);
            // Command errors are joined with ";" into one exception, which stops the remaining
            // role changes in SetO365UserRoles.
            if (errors.Any())
                throw new Exception(string.Join(";", errors));
        }

        /// <summary>
        /// Mirrors RemoveRoleFromO365User with Add-MsolRoleMember, skipping roles that have no
        /// mapped Guid in the same way.
        /// </summary>
        void AddRoleToO365User(Runspace runspace, string upn, Guid tenantId, O365UserRoles role)
        {
            var roleId = GetRoleIdByRole(role);

            if (!roleId.HasValue)
                return;

            var cmd = new Command("Add-MsolRoleMember");
            cmd.Parameters.Add("RoleObjectId", roleId.Value);
            cmd.Parameters.Add("RoleMemberEmailAddress", upn);
            cmd.Parameters.Add("TenantId", tenantId);

            object[] errors;
            _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);
            if (errors.Any())
                throw new Exception(string.Join(";", errors));
        }

        /// <summary>
        /// Guid.ToString() yields lowercase hyphenated text, so these lowercase literals match
        /// whatever casing the id had in its source. Any Guid not listed maps to None.
        /// </summary>
        O365UserRoles GetRoleByRoleId(Guid roleId)
        {
            if (roleId.ToString() == "62e90394-69f5-4237-9190-012177145e10")
                return O365UserRoles.CompanyAdministrator;
            if (roleId.ToString() == "b0f54661-2d74-4c50-afa3-1ec803f12efe")
                return O365UserRoles.BillingAdministrator;
            if (roleId.ToString() == "29232cdf-9323-42fd-ade2-1d097af3e4de")
                return O365UserRoles.ExchangeServiceAdministrator;
            if (roleId.ToString() == "729827e3-9c14-49f7-bb1b-9608f156bbb8")
                return O365UserRoles.HelpdeskAdministrator;
            if (roleId.ToString() == "75941009-915a-4869-abe7-691bff18279e")
                return O365UserRoles.LyncServiceAdministrator;
            if (roleId.ToString() == "f023fd81-a637-4b56-95fd-791ac0226033")
                return O365UserRoles.ServiceAdministrator;
            if (roleId.ToString() == "f28a1f50-f6e7-4571-818b-6a12f2af6b6c")
                return O365UserRoles.SharepointServiceAdministrator;
            if (roleId.ToString() == "fe930be7-5e62-47db-91af-98c3a49a38b1")
                return O365UserRoles.UserAccountAdministrator;
            return O365UserRoles.None;
        }

        /// <summary>
        /// The inverse of GetRoleByRoleId; both tables must list the same pairs. It compares with
        /// ==, so a combined flag value or an unlisted member returns null.
        /// </summary>
        Guid? GetRoleIdByRole(O365UserRoles role)
        {
            if (role == O365UserRoles.CompanyAdministrator)
                return Guid.Parse("62e90394-69f5-4237-9190-012177145e10");
            if (role == O365UserRoles.BillingAdministrator)
                return Guid.Parse("b0f54661-2d74-4c50-afa3-1ec803f12efe");
            if (role == O365UserRoles.ExchangeServiceAdministrator)
                return Guid.Parse("29232cdf-9323-42fd-ade2-1d097af3e4de");
            if (role == O365UserRoles.HelpdeskAdministrator)
                return Guid.Parse("729827e3-9c14-49f7-bb1b-9608f156bbb8");
            if (role == O365UserRoles.LyncServiceAdministrator)
                return Guid.Parse("75941009-915a-4869-abe7-691bff18279e");
            if (role == O365UserRoles.ServiceAdministrator)
                return Guid.Parse("f023fd81-a637-4b56-95fd-791ac0226033");
            if (role == O365UserRoles.SharepointServiceAdministrator)
                return Guid.Parse("f28a1f50-f6e7-4571-818b-6a12f2af6b6c");
            if (role == O365UserRoles.UserAccountAdministrator)
                return Guid.Parse("fe930be7-5e62-47db-91af-98c3a49a38b1");
            return null;
        }

        #endregion

        #region O365 Groups

        /// <summary>
        /// Makes sure the Azure group exists, creating it from DisplayName, Notes and AccountName
        /// and then re-reading it by display name. The user is added only when no current member
        /// matches either its object id or its UPN.
        /// </summary>
        public void AddUserToO365Group(OrganizationO365Settings settings, OrganizationSecurityGroup groupToSync, ExchangeAccount user)
        {
            var client = GetGraphApiClient(settings);

            var o365Group = client.GetGroupByObjectId(groupToSync.AzureObjectId, groupToSync.DisplayName);
            if (o365Group == null)
            {
                client.CreateGroup(groupToSync.DisplayName, groupToSync.Notes, groupToSync.AccountName);
                o365Group = client.GetGroup(groupToSync.DisplayName);
            }

            var groupUsers = client.GetGroupUsers(o365Group.DisplayName).ToList();

            // All() is true for an empty member list, so the user is always added to a group that
            // was just created.
            if (groupUsers.All(x => x.ObjectId != user.AzureObjectId
                                    && x.UserPrincipalName != user.UserPrincipalName))
            {
                client.AddUserToGroup(o365Group, user.UserPrincipalName, user.AzureObjectId);
            }
        }

        /// <summary>
        /// Unlike AddUserToO365Group, this never creates the group; it throws when either the group
        /// or the user cannot be found. Membership is checked by UPN only.
        /// </summary>
        public void RemoveUserFromO365Group(OrganizationO365Settings settings, OrganizationSecurityGroup groupToSync, ExchangeAccount account)
        {
            var client = GetGraphApiClient(settings);

            var o365Group = client.GetGroupByObjectId(groupToSync.AzureObjectId, groupToSync.DisplayName);

            if (o365Group == null)
                throw new Exception("O365 group not found");

            var user = client.GetUserByObjectId(account.AzureObjectId, account.UserPrincipalName);

            if (user == null)
                throw new Exception("O365 User not found");

            var groupUsers = client.GetGroupUsers(o365Group.DisplayName).ToList();

            if (groupUsers.Any(x => x.UserPrincipalName == user.UserPrincipalName))
            {
                client.RemoveUserFromGroup(o365Group, user);
            }
        }

        /// <summary>
        /// With onlyChecking set, nothing changes and the result carries just the existing group's
        /// object id (null if absent) and an empty message list. Otherwise the group is created if
        /// needed and its membership is set from the filtered members.
        /// </summary>
        public SyncGroupWithO365Result SyncGroupWithO365(OrganizationO365Settings settings, OrganizationSecurityGroup groupToSync, List<ExchangeAccount> members, List<ExchangeAccount> oldMembers, bool deleteUnmatchedUsers, bool onlyChecking)
        {
            var client = GetGraphApiClient(settings);

            var o365Group = client.GetGroupByObjectId(groupToSync.AzureObjectId, groupToSync.DisplayName);

            List<String> messages = new List<string>();

            // AzureObjectId is captured before any creation, so a group created by this call is
            // not reflected in the result's id.
            var result = new SyncGroupWithO365Result
            {
                AzureObjectId = o365Group?.ObjectId
            };


            if (!onlyChecking)
            {
                if (o365Group == null)
                {
                    client.CreateGroup(groupToSync.DisplayName, groupToSync.Notes, groupToSync.AccountName);
                    o365Group = client.GetGroup(groupToSync.DisplayName);
                }

                // Only Office 365 accounts that are not security groups are sent as members.
                var membersUsers = members
                    .Where(m => m.IsO365Account && m.AccountType != Base.HostedSolution.ExchangeAccountType.SecurityGroup)
                    .ToList();

                // oldMembers and deleteUnmatchedUsers are passed on unchanged; the returned
                // messages become the result's ResultMessages.
                messages = client.SetGroupMembers(o365Group?.DisplayName, membersUsers, oldMembers, deleteUnmatchedUsers);
            }

            result.ResultMessages = messages.ToList();

            return result;
        }

        /// <summary>
        /// Finds the group by object id and display name and deletes it by display name.
        /// </summary>
        public void UnSyncGroupWithO365(OrganizationO365Settings settings, OrganizationSecurityGroup groupToSync)
        {
            var client = GetGraphApiClient(settings);

            var o365Group = client.GetGroupByObjectId(groupToSync.AzureObjectId, groupToSync.DisplayName);

            client.DeleteGroup(o365Group.DisplayName);
        }

        public List<OrganizationSecurityGroup> GetAllO365Groups(OrganizationO365Settings settings)
        {
            return GetGraphApiClient(settings).GetAllGroups().Select(Convert).ToList();
        }

        public OrganizationSecurityGroup[] GetO365SecurityGroups(OrganizationO365Settings settings)
        {
            // SecurityEnabled is a nullable bool, so comparing with true leaves out groups where
            // it is null.
            return GetGraphApiClient(settings).GetAllGroups().Where(g => g.SecurityEnabled == true).Select(Convert).ToArray();
        }

        public ExchangeAccount[] GetO365GroupMembers(OrganizationO365Settings settings, string groupDisplayName)
        {
            // Members are looked up by display name, so the result depends on how the client
            // resolves that name.
            return GetGraphApiClient(settings).GetGroupUsers(groupDisplayName).Select(Convert).ToArray();
        }

        public OrganizationSecurityGroup[] GetO365DistributionListGroups(OrganizationO365Settings settings)
        {
            // Keeps only mail-enabled groups; a null MailEnabled is left out as well.
            return GetGraphApiClient(settings).GetAllGroups().Where(g => g.MailEnabled == true).Select(Convert).ToArray();
        }

        #endregion

        /// <summary>
        /// Sets the cloud user's immutable id to the Guid of the matching on-premises AD user. The
        /// cloud UPN is replaced by the one found through objectId when that lookup succeeds, while
        /// the AD lookup always uses the original UPN. Any exception is logged and swallowed.
        /// </summary>
        private void SetImmutableId(IGraphApiClient client, string userPrincipalName, string objectId = null, string immutableId = null)
        {
            try
            {
                var acUsername = userPrincipalName;

                if (!string.IsNullOrEmpty(objectId))
                {
                    var user = client.GetUserByObjectId(objectId, acUsername, immutableId);

                    if (user != null)
                    {
                        acUsername = user.UserPrincipalName;
                    }
                }

                var user1 = AdController.Execute(adManager => adManager.GetUser(userPrincipalName));

                // Without a matching AD user nothing is set.
                if (user1 == null)
                    return;

                // When the AD user's Guid is null, a newly generated Guid is used as the immutable
                // id.
                client.SetImmutableId(acUsername, user1.Guid.GetValueOrDefault(Guid.NewGuid()));
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
            }
        }
    }
}
