/*
 * Checks one organization account against the settings its assigned user roles require, and builds
 * a compliance result of issues, warnings and role-definition warnings. EvaluateUserAsync loads
 * the account and its roles and turns them into requirements. EvaluateRequirementsAsync runs
 * EvaluateAsync on each requirement, catching failures one requirement at a time, and the outcomes
 * are sorted into warnings, definition problems or issues. Per-user reads are kept on a UserState
 * created for each evaluation, so several requirements of one kind for the same user reach the
 * remote controller once. The ComplianceContext passed to every call carries the state shared
 * across users: roles, RoleWarnings, LoggedFailures and Cache.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.RemoteDesktopServices;
using RoleDefinition = TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline.RoleDefinition;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    /// <summary>
    /// Its fields are set only in the constructor, and any caching the shown code does lives in the
    /// ComplianceContext and UserState passed into each call.
    /// </summary>
    internal sealed class UserRoleEvaluator
    {
        private IDbContextFactory _dbContextFactory;
        private ITaskManager _taskManager;
        /// <summary>
        /// The controllers are wrapped in Defer and reached through Value only inside the branches
        /// that need them.
        /// </summary>
        private Defer<IOrganizationController> _organizationController;
        private Defer<IExchangeServerController> _exchangeServerController;
        private Defer<IExchangeOnlineController> _exchangeOnlineController;
        private Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private Defer<IRemoteDesktopServicesController> _remoteDesktopServicesController;
        /// <summary>
        /// _describer builds the display text for targets, values and descriptions, and _reads does
        /// the directory and permission lookups, including GetNames for the tables of known
        /// collections, apps, disclaimers, signatures and license upgrades.
        /// </summary>
        private UserRoleDescriber _describer;
        private UserRoleDirectoryReads _reads;

        public UserRoleEvaluator(IDbContextFactory dbContextFactory, ITaskManager taskManager,
            Defer<IOrganizationController> organizationController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IRemoteDesktopServicesController> remoteDesktopServicesController,
            UserRoleDescriber describer, UserRoleDirectoryReads reads)
        {
            _dbContextFactory = dbContextFactory;
            _taskManager = taskManager;
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _exchangeOnlineController = exchangeOnlineController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _remoteDesktopServicesController = remoteDesktopServicesController;
            _describer = describer;
            _reads = reads;
        }

        /// <summary>
        /// Reads the ids of the roles assigned to the account and maps them to definitions from
        /// context.Roles. Ids that context.Roles does not contain are dropped without a warning.
        /// The result is sorted by name, ignoring case, and then by id, so two roles with the same
        /// name keep a fixed order. An account with no assignments gives an empty list.
        /// </summary>
        internal List<UserRoleDefinition> GetAssignedRoles(ComplianceContext context, int accountId)
        {
            using (var db = _dbContextFactory.Create())
            {
                // The first ToList runs the database query, so the ContainsKey filter and the
                // dictionary lookup that follow run in memory against context.Roles.
                return db.UserRoleAssignments
                    .Where(a => a.AccountId == accountId)
                    .Select(a => a.UserRoleId)
                    .ToList()
                    .Where(context.Roles.ContainsKey)
                    .Select(id => context.Roles[id])
                    .OrderBy(r => r.Name, StringComparer.OrdinalIgnoreCase)
                    .ThenBy(r => r.Id)
                    .ToList();
            }
        }

        /// <summary>
        /// When rolesOverride is given, those roles are checked instead of the stored assignments,
        /// and GetAssignedRoles is not called. A missing account throws InvalidOperationException
        /// rather than returning an empty result.
        /// </summary>
        internal async Task<UserRoleComplianceResult> EvaluateUserAsync(ComplianceContext context, int accountId,
            IReadOnlyCollection<UserRoleDefinition> rolesOverride = null)
        {
            OrganizationUser account = _organizationController.Value.GetAccount(context.ItemId, accountId, false)
                ?? throw new InvalidOperationException($"Account {accountId} not found");
            IReadOnlyCollection<UserRoleDefinition> roles = rolesOverride ?? GetAssignedRoles(context, accountId);

            var result = new UserRoleComplianceResult
            {
                AccountId = accountId,
                DisplayName = account.DisplayName,
                UserPrincipalName = account.UserPrincipalName,
                AssignedRoles = roles.Select(r => new UserRoleReference { Id = r.Id, Name = r.Name }).ToList(),
                CheckedDate = DateTime.UtcNow,
                IsReadOnlyTenant = context.IsReadOnly
            };

            // With no roles there is nothing to check, so the result goes back with empty issue
            // and warning lists and counts left at zero.
            if (roles.Count == 0)
            {
                return result;
            }

            // A new UserState per call means every cached read on it is scoped to this account and
            // this evaluation only.
            var state = new UserState { ItemId = context.ItemId, Account = account };
            // Requirements are built from the roles together with their merged settings, and
            // conflicting settings arrive as requirements with IsConflict set.
            List<Requirement> requirements = UserRoleRequirements.BuildRequirements(roles, UserRoleMerger.Merge(roles));

            // The order of the checks decides the outcome. An exception becomes a warning with its
            // reason, and a Present of null becomes a plain could-not-verify warning. A definition
            // problem is recorded only when Present has a value, and only an evaluation with
            // Present false becomes an issue. Present true adds nothing.
            foreach (var (requirement, evaluation, error) in await EvaluateRequirementsAsync(context, state, requirements))
            {
                if (error != null)
                {
                    result.Warnings.Add(UserRolesTexts.Get("Warning.CouldNotVerifyWithReason",
                        _describer.DescribeTarget(context, requirement), UserRolesShared.ReasonText(error)));
                }
                else if (!evaluation.Present.HasValue)
                {
                    result.Warnings.Add(UserRolesTexts.Get("Warning.CouldNotVerify",
                        _describer.DescribeTarget(context, requirement)));
                }
                else if (evaluation.DefinitionProblem != null)
                {
                    RecordDefinitionProblem(context, result, requirement, evaluation.DefinitionProblem);
                }
                else if (evaluation.Present == false)
                {
                    result.Issues.Add(ToIssue(context, requirement, evaluation));
                }
            }

            // Pending issues are counted apart from the others. For example, five issues of which
            // two are pending give PendingCount 2 and IssueCount 3.
            result.PendingCount = result.Issues.Count(i => i.IsPending);
            result.IssueCount = result.Issues.Count - result.PendingCount;
            return result;
        }

        /// <summary>
        /// A requirement can come from several roles, so one warning is raised for each
        /// contributing role. Each warning is created and written to the task log once per context,
        /// keyed by role id and requirement key. It is then added to this user's result unless the
        /// result already holds one with the same role, target and kind.
        /// </summary>
        private void RecordDefinitionProblem(ComplianceContext context, UserRoleComplianceResult result,
            Requirement requirement, string problem)
        {
            string target = _describer.DescribeTarget(context, requirement);
            for (int index = 0; index < requirement.RoleIds.Count; index++)
            {
                int roleId = requirement.RoleIds[index];
                // RoleNames can be shorter than RoleIds, and a role without a name at its index
                // gets an empty name.
                string roleName = index < requirement.RoleNames.Count ? requirement.RoleNames[index] : string.Empty;
                // For example, role 7 and requirement key "X" give the key "7|X", so the same role
                // and requirement checked for another user reuses the stored warning.
                string key = $"{roleId}|{requirement.Key}";

                UserRoleDefinitionWarning warning;
                if (!context.RoleWarnings.TryGetValue(key, out warning))
                {
                    warning = new UserRoleDefinitionWarning
                    {
                        RoleId = roleId,
                        RoleName = roleName,
                        Kind = requirement.Kind,
                        Target = requirement.Target,
                        DisplayName = _describer.DisplayValue(context, requirement.Kind, requirement.Field,
                            requirement.Target, requirement.SiteList),
                        Message = UserRolesTexts.Get("RoleWarning.Dangling", roleName, target, problem)
                    };
                    // Storing the warning on the context is what keeps later users from creating
                    // and logging it again.
                    context.RoleWarnings[key] = warning;
                    _taskManager.WriteWarning($"User Roles: User Role '{roleName}' (id {roleId}) - {warning.Message}");
                }

                UserRoleDefinitionWarning current = warning;
                // The match here uses role, target (ignoring case) and kind, not the requirement
                // key, so two requirements that differ only in field collapse into one entry on
                // the result.
                if (!result.RoleWarnings.Any(w => w.RoleId == roleId
                    && string.Equals(w.Target, current.Target, StringComparison.OrdinalIgnoreCase)
                    && w.Kind == current.Kind))
                {
                    result.RoleWarnings.Add(current);
                }
            }
        }

        /// <summary>
        /// Gives one tuple per requirement, in input order. The Evaluation is null exactly when the
        /// Exception is set, and EvaluateUserAsync relies on that when it tests the error first.
        /// </summary>
        internal async Task<List<(Requirement, Evaluation, Exception)>> EvaluateRequirementsAsync(
            ComplianceContext context, UserState state, IEnumerable<Requirement> requirements)
        {
            _reads.GetNames(context);
            var results = new List<(Requirement, Evaluation, Exception)>();

            foreach (Requirement requirement in requirements)
            {
                try
                {
                    results.Add((requirement, await EvaluateAsync(context, state, requirement), null));
                }
                catch (OperationCanceledException ex) when (UserRolesShared.IsTaskCancel(ex, context.CancellationToken))
                {
                    throw;
                }
                catch (MissingReferenceException ex)
                {
                    results.Add((requirement, UserRolesShared.Dangling(ex.Message), null));
                }
                catch (Exception ex)
                {
                    // The failure is always added to the results, but it is logged only the first
                    // time this account and requirement key appear in context.LoggedFailures.
                    results.Add((requirement, null, ex));
                    int accountId = state.Account.AccountId;
                    if (context.LoggedFailures.Add($"{accountId}|{requirement.Key}"))
                    {
                        _taskManager.WriteError(ex,
                            $"User Roles: could not verify {_describer.DescribeTarget(context, requirement)} for account {accountId} ({state.Account.UserPrincipalName})");
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// An issue is fixable only if it is not a conflict, not pending, fixable by its evaluation
        /// and the tenant is not read-only. The reason follows the same priority: a conflict hint,
        /// then the pending text, then the evaluation's own reason, and finally the read-only text.
        /// For example, a plain fixable mismatch in a read-only tenant gets Reason.ReadOnlyTenant.
        /// The reason is dropped when the issue can be fixed.
        /// </summary>
        private UserRoleIssue ToIssue(ComplianceContext context, Requirement requirement, Evaluation evaluation)
        {
            bool canFix = !requirement.IsConflict && !evaluation.Pending && evaluation.CanFix && !context.IsReadOnly;
            string reason = requirement.IsConflict
                ? UserRolesShared.ConflictResolutionHint(requirement)
                : evaluation.Pending
                    ? UserRolesShared.PendingMailboxReason
                    : !evaluation.CanFix
                        ? evaluation.CannotFixReason
                        : UserRolesTexts.Get("Reason.ReadOnlyTenant");

            return new UserRoleIssue
            {
                Key = requirement.Key,
                Kind = requirement.Kind,
                Field = requirement.Field,
                Target = requirement.Target,
                DisplayName = _describer.DisplayValue(context, requirement.Kind, requirement.Field,
                    requirement.Target, requirement.SiteList),
                ExpectedValue = requirement.IsConflict
                    ? string.Join(" / ", requirement.ConflictValues.Select(v =>
                        v.RoleName + ": " + _describer.DisplayValue(context, requirement.Kind, requirement.Field, v.Value, null)))
                    : _describer.DisplayExpected(context, requirement),
                ActualValue = evaluation.Actual,
                RoleNames = requirement.RoleNames.ToArray(),
                IsConflict = requirement.IsConflict,
                CanFix = canFix,
                CannotFixReason = canFix ? null : reason,
                Description = _describer.Describe(context, requirement),
                IsPending = evaluation.Pending
            };
        }

        /// <summary>
        /// Routes each requirement by kind. Conflicts are routed first to EvaluateConflict. A
        /// target that no longer exists gives a dangling evaluation, and a user who cannot hold the
        /// setting gives a missing one. Membership tests go through UserRolesShared.Result.
        /// Per-user lookups are read lazily and kept on state for the requirements that follow.
        /// </summary>
        private async Task<Evaluation> EvaluateAsync(ComplianceContext context, UserState state, Requirement requirement)
        {
            OrganizationUser account = state.Account;
            int itemId = context.ItemId;

            if (requirement.IsConflict)
            {
                return EvaluateConflict(context, state, requirement);
            }

            switch (requirement.Kind)
            {
                case UserRoleSettingKind.SecurityGroup:
                {
                    // A security group that cannot be found makes the requirement a definition
                    // problem, not a user issue.
                    ExchangeAccount group = _reads.FindSecurityGroup(context, requirement.Target);
                    if (group == null)
                    {
                        return UserRolesShared.Dangling(UserRolesTexts.Get("Dangling.SecurityGroup"));
                    }

                    // Membership is confirmed from two sides: the group's member list, which gets
                    // the account only outside organization mode, and the user's own group list.
                    // The second side is read only if the first does not list the user.
                    return UserRolesShared.Result(ConfirmedMember(context, state, "security group", group.AccountName,
                        () => _reads.GetSecurityGroupMembers(context, group, context.OrganizationMode ? null : account)
                            .Contains(account.AccountId),
                        () =>
                        {
                            // The names of the user's security groups are read once per evaluation
                            // and compared ignoring case. A null reply is treated as no groups.
                            if (state.SecurityGroupNames == null)
                            {
                                state.SecurityGroupNames = (_organizationController.Value.GetSecurityGroupsByMemberFast(itemId, account.AccountId, false)
                                        ?? Array.Empty<ExchangeAccount>())
                                    .Select(g => g.AccountName)
                                    .ToHashSet(StringComparer.OrdinalIgnoreCase);
                            }
                            return state.SecurityGroupNames.Contains(group.AccountName);
                        }));
                }

                case UserRoleSettingKind.DistributionList:
                {
                    ExchangeAccount list = _reads.FindDistributionList(context, requirement.Target);
                    if (list == null)
                    {
                        return UserRolesShared.Dangling(UserRolesTexts.Get("Dangling.DistributionList"));
                    }

                    // Distribution list membership needs a mailbox, and MailboxMissing can report
                    // a mailbox that is still being provisioned as pending rather than missing.
                    if (!state.HasMailbox)
                    {
                        return MailboxMissing(state, UserRolesTexts.Get("User.NoMailbox"));
                    }

                    // Lists that are not online lists are checked only through the user's
                    // on-premises list memberships, without the two-sided check used for online
                    // lists.
                    if (list.AccountType != ExchangeAccountType.OnlineDistributionList)
                    {
                        if (state.OnPremDistributionListNames == null)
                        {
                            state.OnPremDistributionListNames = (_exchangeServerController.Value.GetDistributionListsByMember(itemId, account.AccountId)
                                    ?? Array.Empty<ExchangeAccount>())
                                .Select(l => l.AccountName)
                                .ToHashSet(StringComparer.OrdinalIgnoreCase);
                        }
                        return UserRolesShared.Result(state.OnPremDistributionListNames.Contains(list.AccountName));
                    }

                    return UserRolesShared.Result(ConfirmedMember(context, state, "distribution list", list.AccountName,
                        () => _reads.GetDistributionListMembers(context, list).Contains(account.PrimaryEmailAddress ?? string.Empty),
                        () =>
                        {
                            if (state.OnlineDistributionListEmails == null)
                            {
                                // The user's online groups are flattened into one case-insensitive
                                // set of emails, aliases, display names and ids, so the list
                                // matches on either its primary address or its account name.
                                state.OnlineDistributionListEmails = (_exchangeOnlineController.Value.GetDistributionGroupMemberOf(itemId, account.PrimaryEmailAddress)
                                        ?? new List<ExchangeOnlineDistributionGroup>())
                                    .SelectMany(g => new[] { g.PrimaryEmailAddress, g.Alias, g.DisplayName, g.Id })
                                    .Where(v => !string.IsNullOrEmpty(v))
                                    .ToHashSet(StringComparer.OrdinalIgnoreCase);
                            }
                            return state.OnlineDistributionListEmails.Contains(list.PrimaryEmailAddress ?? string.Empty)
                                || state.OnlineDistributionListEmails.Contains(list.AccountName);
                        }));
                }

                case UserRoleSettingKind.Microsoft365Group:
                {
                    Microsoft365Group group = _reads.FindMicrosoft365Group(context, requirement.Target);
                    if (group == null)
                    {
                        return UserRolesShared.Dangling(UserRolesTexts.Get("Dangling.Microsoft365Group"));
                    }

                    // Microsoft 365 group membership is only checked for accounts synchronized to
                    // Microsoft 365.
                    if (!account.IsO365Account)
                    {
                        return UserRolesShared.Missing(UserRolesTexts.Get("User.NotSynchronized"));
                    }

                    // Members are read through UserRolesShared.Remember under a key built from the
                    // group's object id, and each member is matched to the account with IsSameUser
                    // on its account id and user principal name.
                    ExchangeAccount[] members = UserRolesShared.Remember(context, "m365-group-members|" + group.ObjectId,
                        () => _microsoftOnlineServicesController.Value.GetGroupMembers(itemId, group.ObjectId)
                            ?? Array.Empty<ExchangeAccount>());
                    return UserRolesShared.Result(members.Any(m =>
                        UserRolesShared.IsSameUser(m.AccountId, m.UserPrincipalName, account)));
                }

                case UserRoleSettingKind.RdsCollection:
                {
                    // Target holds the collection id as an invariant integer. A target that is not
                    // numeric throws FormatException, which EvaluateRequirementsAsync records as a
                    // failed check for this requirement.
                    int collectionId = int.Parse(requirement.Target, CultureInfo.InvariantCulture);
                    if (!_reads.GetNames(context).RdsCollections.ContainsKey(collectionId))
                    {
                        return UserRolesShared.Dangling(UserRolesTexts.Get("Dangling.RdsCollection"));
                    }

                    // The user's RDS collection ids are read once per evaluation, and a null reply
                    // counts as no collections.
                    if (state.RdsCollectionIds == null)
                    {
                        state.RdsCollectionIds = (_remoteDesktopServicesController.Value.GetRdsCollectionsByAccountId(account.AccountId)
                                ?? new List<RdsCollection>())
                            .Select(c => c.Id)
                            .ToHashSet();
                    }
                    return UserRolesShared.Result(state.RdsCollectionIds.Contains(collectionId));
                }

                case UserRoleSettingKind.SharedFolder:
                {
                    // A null permission set means the folder can no longer be found, so the
                    // requirement is treated as dangling.
                    EsPermissionsWithHash permissions = _reads.GetFolderPermissions(context, requirement.Target);
                    if (permissions == null)
                    {
                        return UserRolesShared.Dangling(UserRolesTexts.Get("Dangling.SharedFolder"));
                    }

                    // Each access entry is a permission, a flag for inherited access and a third
                    // text. Direct and inherited grants are tested apart, and Inherited is true
                    // only when inheritance alone satisfies the expected level.
                    List<(string, bool, string)> access = _reads.GetFolderAccess(context, permissions, account.AccountId);
                    bool direct = access.Where(a => !a.Item2)
                        .Any(a => UserRolesShared.FolderAccessSatisfies(a.Item1, requirement.Expected));
                    bool inherited = access.Where(a => a.Item2)
                        .Any(a => UserRolesShared.FolderAccessSatisfies(a.Item1, requirement.Expected));

                    var evaluation = new Evaluation
                    {
                        Present = direct | inherited,
                        Inherited = inherited && !direct,
                        Actual = access.Count == 0
                            ? null
                            : string.Join(", ", access.Select(a => a.Item2 ? a.Item1 + " (" + a.Item3 + ")" : a.Item1).Distinct())
                    };

                    // Without an agreed expected permission the requirement is still evaluated,
                    // but it can never be fixed automatically.
                    if (string.IsNullOrWhiteSpace(requirement.Expected))
                    {
                        evaluation.CanFix = false;
                        evaluation.CannotFixReason = UserRolesTexts.Get("Reason.FolderPermissionNotAgreed");
                    }
                    return evaluation;
                }

                case UserRoleSettingKind.SharePointPermission:
                {
                    // SharePoint checks need a synchronized account with a user principal name,
                    // and otherwise report the user as not synchronized.
                    if (!account.IsO365Account || string.IsNullOrEmpty(account.UserPrincipalName))
                    {
                        return UserRolesShared.Missing(UserRolesTexts.Get("User.NotSynchronized"));
                    }

                    var access = _reads.GetUserListAccess(context, requirement.SiteList, account);
                    // Expected holds a RoleDefinition name. A value that Enum.Parse rejects throws
                    // ArgumentException, which is recorded as a failed check for this requirement.
                    RoleDefinition expected = Enum.Parse<RoleDefinition>(requirement.Expected);
                    // Item1 holds the levels granted directly, and Item2 holds pairs whose first
                    // value is a level granted through a group.
                    bool direct = access.Item1.Any(l => UserRolesShared.PermissionLevelSatisfies(l, expected));
                    bool inherited = access.Item2.Any(g => UserRolesShared.PermissionLevelSatisfies(g.Item1, expected));

                    return new Evaluation
                    {
                        Present = direct | inherited,
                        Inherited = inherited && !direct,
                        Actual = UserRolesShared.DescribeListAccess(access)
                    };
                }

                case UserRoleSettingKind.License:
                {
                    if (!account.IsO365Account)
                    {
                        return UserRolesShared.Missing(UserRolesTexts.Get("User.NotSynchronized"));
                    }

                    // Licenses are reduced to their base offer ids once per evaluation, compared
                    // ignoring case. IsLicenseHeld also receives the upgrade table from GetNames.
                    if (state.LicenseOffers == null)
                    {
                        state.LicenseOffers = (_microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, account.AccountId, false, false)
                                ?? new List<O365UserLicense>())
                            .Select(l => UserRoleRequirements.OfferBase(l.OfferId))
                            .ToHashSet(StringComparer.OrdinalIgnoreCase);
                    }
                    return UserRolesShared.Result(UserRolesShared.IsLicenseHeld(requirement.Target, state.LicenseOffers,
                        _reads.GetNames(context).LicenseUpgrades));
                }

                case UserRoleSettingKind.IntuneApp:
                {
                    // As with RDS collections, the app id is parsed from Target and must exist in
                    // the known Intune apps, or the requirement is dangling.
                    int appId = int.Parse(requirement.Target, CultureInfo.InvariantCulture);
                    if (!_reads.GetNames(context).IntuneApps.ContainsKey(appId))
                    {
                        return UserRolesShared.Dangling(UserRolesTexts.Get("Dangling.IntuneApp"));
                    }

                    // The user's Intune app ids are read asynchronously once per evaluation, and a
                    // null list counts as no apps.
                    if (state.IntuneAppIds == null)
                    {
                        List<IntuneAppOrg> apps = await _microsoftOnlineServicesController.Value.GetOrgIntuneAppsByAccountId(itemId, account.AccountId);
                        state.IntuneAppIds = (apps ?? new List<IntuneAppOrg>())
                            .Select(a => a.Id)
                            .ToHashSet();
                    }
                    return UserRolesShared.Result(state.IntuneAppIds.Contains(appId));
                }

                case UserRoleSettingKind.FullAccessDelegate:
                case UserRoleSettingKind.SendAsDelegate:
                case UserRoleSettingKind.SendOnBehalfDelegate:
                {
                    // All three delegate kinds need an Exchange Online mailbox. A synchronized
                    // account without one can still come out as pending through MailboxMissing.
                    if (!account.IsO365Account)
                    {
                        return UserRolesShared.Missing(UserRolesTexts.Get("User.NoExchangeOnlineMailbox"));
                    }

                    if (!state.HasMailbox)
                    {
                        return MailboxMissing(state, UserRolesTexts.Get("User.NoExchangeOnlineMailbox"));
                    }

                    return UserRolesShared.Result(await IsDelegateGrantedAsync(context, state, requirement));
                }

                case UserRoleSettingKind.Flag:
                {
                    // A flag that cannot be read leaves Present null, which EvaluateUserAsync
                    // reports as a could-not-verify warning rather than an issue.
                    bool? flag = ReadFlag(context, state, requirement.Field);
                    var evaluation = new Evaluation
                    {
                        Present = flag,
                        Actual = flag.HasValue ? flag.Value.ToString() : null
                    };

                    // NewAzureAdUser mirrors IsO365Account, so it is never marked fixable here.
                    if (requirement.Field == "NewAzureAdUser")
                    {
                        evaluation.CanFix = false;
                        evaluation.CannotFixReason = UserRolesTexts.Get("Reason.EnableMicrosoft365Sync");
                    }
                    return evaluation;
                }

                case UserRoleSettingKind.Value:
                {
                    // A mailbox type requirement is taken as met for accounts that are not
                    // synchronized or have no mailbox, so they never get a mailbox type issue.
                    if (requirement.Field == "MailboxType")
                    {
                        if (!account.IsO365Account || !state.HasMailbox)
                        {
                            return UserRolesShared.Result(true);
                        }
                    }

                    // Expected is parsed as an invariant integer before the field is known. A
                    // value that is not numeric throws and is recorded as a failed check.
                    int expected = int.Parse(requirement.Expected, CultureInfo.InvariantCulture);
                    Names names = _reads.GetNames(context);
                    switch (requirement.Field)
                    {
                        // For disclaimer and signature fields, the expected id must still exist in
                        // the known tables, or the requirement is a definition problem.
                        case "DeclaimerId":
                            if (!names.Disclaimers.ContainsKey(expected))
                            {
                                return UserRolesShared.Dangling(UserRolesTexts.Get("Dangling.Disclaimer"));
                            }
                            break;
                        case "EmailSignatureId":
                        case "ReplySignatureId":
                            if (!names.Signatures.ContainsKey(expected))
                            {
                                return UserRolesShared.Dangling(UserRolesTexts.Get("Dangling.Signature"));
                            }
                            break;
                    }

                    int? value = ReadValue(state, requirement.Field);
                    var evaluation = new Evaluation
                    {
                        Present = value == expected,
                        Actual = value.HasValue
                            ? _describer.DisplayValue(context, requirement.Kind, requirement.Field,
                                value.Value.ToString(CultureInfo.InvariantCulture), null)
                            : null
                    };

                    // A missing disclaimer on a synchronized account whose mailbox is still being
                    // provisioned is reported as pending instead of as an issue.
                    if (evaluation.Present == false && requirement.Field == "DeclaimerId" && account.IsO365Account
                        && !state.HasMailbox && IsMailboxPending(state))
                    {
                        return UserRolesShared.Pending();
                    }
                    return evaluation;
                }

                default:
                    return new Evaluation { Present = null };
            }
        }

        /// <summary>
        /// Handles a setting on which the roles disagree. The requirement counts as met when the
        /// user's current value satisfies any one of the roles' values, compared as strings
        /// ignoring case. For example, values {"1","2"} and a current value of 2 give Present true,
        /// while an unset value gives Present false.
        /// </summary>
        private Evaluation EvaluateConflict(ComplianceContext context, UserState state, Requirement requirement)
        {
            HashSet<string> values = requirement.ConflictValues
                .Select(v => v.Value)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            if (requirement.Kind == UserRoleSettingKind.SharePointPermission)
            {
                // Without a site list, or for an account that is not synchronized, the conflict is
                // reported as not met rather than as missing.
                if (requirement.SiteList == null || !state.Account.IsO365Account)
                {
                    return new Evaluation { Present = false };
                }

                var access = _reads.GetUserListAccess(context, requirement.SiteList, state.Account);
                List<RoleDefinition> levels = access.Item1.Concat(access.Item2.Select(g => g.Item1)).ToList();
                // A value that is not a RoleDefinition name becomes RoleDefinition.None, and any
                // granted level, direct or through a group, that satisfies any wanted level
                // counts.
                List<RoleDefinition> wanted = values
                    .Select(v => Enum.TryParse<RoleDefinition>(v, out var level) ? level : RoleDefinition.None)
                    .ToList();

                return new Evaluation
                {
                    Present = levels.Any(l => wanted.Any(w => UserRolesShared.PermissionLevelSatisfies(l, w))),
                    Actual = UserRolesShared.DescribeListAccess(access)
                };
            }

            // Shared folder conflicts span every folder in Folders. A folder that cannot be found
            // makes the whole requirement dangling. Otherwise every granted access must satisfy
            // one of the values, and a user with no access at all does not meet the requirement.
            if (requirement.Field == "SharedFoldersPermission")
            {
                var granted = new List<string>();
                foreach (string folder in requirement.Folders)
                {
                    EsPermissionsWithHash permissions = _reads.GetFolderPermissions(context, folder);
                    if (permissions == null)
                    {
                        return UserRolesShared.Dangling(UserRolesTexts.Get("Dangling.SharedFolder"));
                    }
                    granted.AddRange(_reads.GetFolderAccess(context, permissions, state.Account.AccountId).Select(a => a.Item1));
                }

                return new Evaluation
                {
                    Present = granted.Count > 0
                        && granted.All(a => values.Any(v => UserRolesShared.FolderAccessSatisfies(a, v))),
                    Actual = granted.Count == 0
                        ? null
                        : string.Join(", ", granted.Distinct(StringComparer.OrdinalIgnoreCase))
                };
            }

            // Same exemption as the non-conflict MailboxType branch in EvaluateAsync.
            if (requirement.Field == "MailboxType")
            {
                if (!state.Account.IsO365Account || !state.HasMailbox)
                {
                    return new Evaluation { Present = true };
                }
            }

            int? value = ReadValue(state, requirement.Field);
            return new Evaluation
            {
                Present = value.HasValue && values.Contains(value.Value.ToString(CultureInfo.InvariantCulture)),
                Actual = value.HasValue
                    ? _describer.DisplayValue(context, UserRoleSettingKind.Value, requirement.Field,
                        value.Value.ToString(CultureInfo.InvariantCulture), null)
                    : null
            };
        }

        /// <summary>
        /// For each delegate kind, the mailbox's granted users are read once and kept on state,
        /// with empty entries removed, and the target is then looked up with IsDelegatePresent.
        /// Send on behalf is first matched against the mailbox identities, with the last argument
        /// true. Only when that finds nothing does it fall back to the full delegation read.
        /// </summary>
        private async Task<bool> IsDelegateGrantedAsync(ComplianceContext context, UserState state, Requirement requirement)
        {
            int itemId = context.ItemId;
            string email = state.Account.PrimaryEmailAddress;

            switch (requirement.Kind)
            {
                case UserRoleSettingKind.FullAccessDelegate:
                    if (state.FullAccessUsers == null)
                    {
                        ExchangeOnlineMailboxFullAccessItem[] fullAccess = await _exchangeOnlineController.Value.GetMailboxFullAccessUsers(itemId, email);
                        state.FullAccessUsers = (fullAccess ?? Array.Empty<ExchangeOnlineMailboxFullAccessItem>())
                            .Select(u => u.User)
                            .Where(v => !string.IsNullOrEmpty(v))
                            .ToList();
                    }
                    return _reads.IsDelegatePresent(context, state.FullAccessUsers, requirement.Target, false);

                case UserRoleSettingKind.SendAsDelegate:
                    if (state.SendAsUsers == null)
                    {
                        ExchangeOnlineMailboxSendAsItem[] sendAs = await _exchangeOnlineController.Value.GetMailboxSendAsUsers(itemId, email);
                        state.SendAsUsers = (sendAs ?? Array.Empty<ExchangeOnlineMailboxSendAsItem>())
                            .Select(u => u.Trustee)
                            .Where(v => !string.IsNullOrEmpty(v))
                            .ToList();
                    }
                    return _reads.IsDelegatePresent(context, state.SendAsUsers, requirement.Target, false);

                default:
                    if (state.SendOnBehalfIdentities == null)
                    {
                        ExchangeOnlineMailboxSendOnBehalfItem[] sendOnBehalf = await _exchangeOnlineController.Value.GetMailboxSendOnBehalfUsers(itemId, email);
                        state.SendOnBehalfIdentities = (sendOnBehalf ?? Array.Empty<ExchangeOnlineMailboxSendOnBehalfItem>())
                            .Select(u => u.MailboxIdentity)
                            .Where(v => !string.IsNullOrEmpty(v))
                            .ToList();
                    }

                    if (_reads.IsDelegatePresent(context, state.SendOnBehalfIdentities, requirement.Target, true))
                    {
                        return true;
                    }

                    // GetFullDelegation throws on an incomplete read, so a failed read comes back
                    // as a could-not-verify warning through EvaluateRequirementsAsync, not as an
                    // absent delegate.
                    ExchangeOnlineMailboxDelegation delegation = GetFullDelegation(state, itemId);
                    return _reads.IsDelegatePresent(context,
                        (delegation.SendOnBehalfUsers ?? new List<ExchangeOnlineMailboxSendOnBehalfItem>()).Select(u => u.User),
                        requirement.Target, false);
            }
        }

        /// <summary>
        /// The delegation is kept on state only after a complete read, so a failed read is tried
        /// again by the next requirement that needs it. A null reply, or any warning that mentions
        /// Send On Behalf, throws InvalidOperationException.
        /// </summary>
        private ExchangeOnlineMailboxDelegation GetFullDelegation(UserState state, int itemId)
        {
            if (state.Delegation != null)
            {
                return state.Delegation;
            }

            ExchangeOnlineMailboxDelegation delegation = _exchangeOnlineController.Value.GetMailboxDelegation(itemId, state.Account.PrimaryEmailAddress)
                ?? throw new InvalidOperationException("The mailbox delegation could not be read");

            List<string> warnings = (delegation.Warnings ?? new List<string>())
                .Where(w => w.Contains("Send On Behalf", StringComparison.OrdinalIgnoreCase))
                .ToList();
            if (warnings.Count > 0)
            {
                throw new InvalidOperationException("The Send on Behalf delegates could not be read: " + string.Join("; ", warnings));
            }

            state.Delegation = delegation;
            return delegation;
        }

        /// <summary>
        /// Decides membership from two sources, read in an order set by OrganizationMode: the
        /// group's member list first in organization mode, the user's own groups first otherwise.
        /// If the first source lists the user, the second is never read. If only the second lists
        /// the user, the account is still treated as a member, and a warning is logged once per
        /// account, kind and group.
        /// </summary>
        private bool ConfirmedMember(ComplianceContext context, UserState state, string kind, string groupName,
            Func<bool> viaGroup, Func<bool> viaUser)
        {
            Func<bool> primary, secondary;
            string primarySource, secondarySource;

            if (!context.OrganizationMode)
            {
                primary = viaUser;
                secondary = viaGroup;
                primarySource = "groups of the user";
                secondarySource = "member list of the group";
            }
            else
            {
                primary = viaGroup;
                secondary = viaUser;
                primarySource = "member list of the group";
                secondarySource = "groups of the user";
            }

            if (primary())
            {
                return true;
            }

            if (!secondary())
            {
                return false;
            }

            string key = $"membership-disagreement|{state.Account.AccountId}|{kind}|{groupName}";
            if (context.LoggedFailures.Add(key))
            {
                _taskManager.WriteWarning($"User Roles: the {primarySource} does not list account {state.Account.AccountId} {state.Account.UserPrincipalName} "
                    + $"in the {kind} '{groupName}', but the {secondarySource} does - treated as a member");
            }
            return true;
        }

        /// <summary>
        /// Turns "no mailbox" into Pending while the mailbox is still being provisioned, and into
        /// Missing with the given reason otherwise.
        /// </summary>
        private Evaluation MailboxMissing(UserState state, string reason)
        {
            if (!IsMailboxPending(state))
            {
                return UserRolesShared.Missing(reason);
            }
            return UserRolesShared.Pending();
        }

        /// <summary>
        /// Only a synchronized account without a mailbox can be pending. A MailboxPending status
        /// settles it at once. Otherwise the account's creation date is read from the database at
        /// most once per evaluation, once a value is found, and the account counts as pending while
        /// its age is under PendingMailboxWindow.
        /// </summary>
        private bool IsMailboxPending(UserState state)
        {
            OrganizationUser account = state.Account;
            if (state.HasMailbox || !account.IsO365Account)
            {
                return false;
            }

            if (account.AccountStatus == ExchangeAccountStatus.MailboxPending)
            {
                return true;
            }

            if (!state.CreatedDate.HasValue)
            {
                state.CreatedDate = ReadCreatedDate(account.AccountId);
            }

            return state.CreatedDate.HasValue && DateTime.Now - state.CreatedDate.Value < UserRolesShared.PendingMailboxWindow;
        }

        /// <summary>
        /// Reads the creation date without tracking, since the entity is only read here.
        /// </summary>
        private DateTime? ReadCreatedDate(int accountId)
        {
            using (var db = _dbContextFactory.Create())
            {
                return db.ExchangeAccounts
                    .AsNoTracking()
                    .Where(a => a.AccountID == accountId)
                    .Select(a => a.CreatedDate)
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// Most flags come straight from the account. The mailbox logon blocking exclusion and the
        /// signature settings are read lazily and kept on state, and an unknown flag name gives
        /// null.
        /// </summary>
        private bool? ReadFlag(ComplianceContext context, UserState state, string flag)
        {
            OrganizationUser account = state.Account;
            switch (flag)
            {
                case "IsVip":
                    return account.IsVIP;
                case "AutoRenewPassword":
                    return account.AutoRenewPassword;
                case "ExcludeFromInactivityReport":
                    return account.ExcludedFromIUReport;
                case "ExcludeFromMailchimpSyncing":
                    return account.ExcludeFromMailchimpSync;
                case "NewAzureAdUser":
                    return account.IsO365Account;
                case "ExcludeFromMfaCompliance":
                    return account.ExcludeFromMFACompliance;
                case "ExcludeFromMailboxLogonBlocking":
                    // The exclusion is kept only when the call returns a value, so a null reply is
                    // asked for again by a later requirement.
                    if (!state.BlockingExclude.HasValue)
                    {
                        state.BlockingExclude = _organizationController.Value.GetAccountBlockingExcluding(account.AccountId);
                    }
                    return state.BlockingExclude;
                case "BlockLocalSignatures":
                {
                    // The signature settings are shared with ReadValue's signature fields. Null
                    // settings make the flag unknown and are read again next time.
                    if (state.Signatures == null)
                    {
                        state.Signatures = _exchangeServerController.Value.GetEmailSignatureSettings(account.AccountId);
                    }
                    EmailSignatureSettings signatures = state.Signatures;
                    if (signatures == null)
                    {
                        return null;
                    }
                    return signatures.BlockLocalSignatures;
                }
                case "PasswordNeverExpired":
                    // In organization mode the organization-wide list is tried first, and only a
                    // positive match sets the flag. An account not on that list, or a failed list
                    // read, falls through to the per-user settings read, which leaves null when it
                    // returns no settings.
                    if (!state.PasswordNeverExpires.HasValue && context.OrganizationMode)
                    {
                        HashSet<string> accounts = GetPasswordNeverExpiresAccounts(context);
                        if (accounts != null && accounts.Contains(UserRolesShared.BareAccountName(account)))
                        {
                            state.PasswordNeverExpires = true;
                        }
                    }
                    if (!state.PasswordNeverExpires.HasValue)
                    {
                        state.PasswordNeverExpires = _organizationController.Value
                            .GetUserGeneralSettings(context.ItemId, account.AccountId)?.PasswordNeverExpires;
                    }
                    return state.PasswordNeverExpires;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The organization-wide list is read at most once per context. On failure, null is cached
        /// under the same key, so later users skip straight to their own reads instead of retrying.
        /// Task cancellation is not caught here.
        /// </summary>
        private HashSet<string> GetPasswordNeverExpiresAccounts(ComplianceContext context)
        {
            object cached;
            if (context.Cache.TryGetValue("password-never-expires", out cached))
            {
                // A cached null, stored after a failed read, comes back as null here through the
                // as cast.
                return cached as HashSet<string>;
            }

            try
            {
                HashSet<string> accounts = (_organizationController.Value.GetOrganizationPasswordNeverExpiresAccounts(context.ItemId)
                        ?? Array.Empty<string>())
                    .ToHashSet(StringComparer.OrdinalIgnoreCase);
                context.Cache["password-never-expires"] = accounts;
                return accounts;
            }
            catch (Exception ex) when (!UserRolesShared.IsTaskCancel(ex, context.CancellationToken))
            {
                context.Cache["password-never-expires"] = null;
                _taskManager.WriteWarning(ex,
                    $"User Roles: the organization-wide password-never-expires read failed for organization {context.ItemId} - each user is read on its own");
                return null;
            }
        }

        /// <summary>
        /// Reads an integer setting for comparison with an expected id. Unset or non-positive ids
        /// become null, and MailboxType is normalized first.
        /// </summary>
        private int? ReadValue(UserState state, string field)
        {
            OrganizationUser account = state.Account;
            switch (field)
            {
                case "ServiceLevelId":
                    if (account.LevelId <= 0)
                    {
                        return null;
                    }
                    return account.LevelId;

                case "MailboxType":
                    return UserRoleMailboxType.Normalize((int)account.AccountType);

                case "DeviceProfileOverride":
                    return account.DeviceProfileOverride;

                case "DeclaimerId":
                    if (!state.DisclaimerId.HasValue)
                    {
                        state.DisclaimerId = _exchangeServerController.Value.GetExchangeAccountDisclaimerId(state.ItemId, account.AccountId);
                    }
                    // The lifted comparison is false for null, so both a missing disclaimer id and
                    // 0 give null.
                    if (!(state.DisclaimerId > 0))
                    {
                        return null;
                    }
                    return state.DisclaimerId;

                case "EmailSignatureId":
                    if (state.Signatures == null)
                    {
                        state.Signatures = _exchangeServerController.Value.GetEmailSignatureSettings(account.AccountId);
                    }
                    // A null settings object and a signature id of 0 both give null, for the same
                    // lifted comparison reason.
                    if (!(state.Signatures?.SignatureId > 0))
                    {
                        return null;
                    }
                    return state.Signatures.SignatureId;

                case "ReplySignatureId":
                    if (state.Signatures == null)
                    {
                        state.Signatures = _exchangeServerController.Value.GetEmailSignatureSettings(account.AccountId);
                    }
                    if (!(state.Signatures?.ReplySignatureId > 0))
                    {
                        return null;
                    }
                    return state.Signatures.ReplySignatureId;

                default:
                    return null;
            }
        }
    }
}
