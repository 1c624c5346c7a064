using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    // The per-account step of the bulk operations and the bulk "Fix all" preview.
    internal sealed partial class UserRoleBulkService
    {
        // Groups the fixes the selected users would get (what FixUserRoleIssuesBulk applies with no kind left out) by
        // requirement, with the users each applies to; a user that cannot be checked is listed as skipped with the
        // reason. A group is applicable unless the tenant is read-only or the caller lacks the permission; a license
        // group carries the seat-purchase warning, as the single-user preview does.
        public async Task<UserRoleBulkFixPreview> PreviewFixUserRoleIssuesBulk(int itemId, IReadOnlyList<int> accountIds)
        {
            var ids = UserRolesShared.NormalizeBulkAccountIds(accountIds);
            var preview = new UserRoleBulkFixPreview();
            if (ids.Count == 0)
            {
                return preview;
            }

            var context = this.compliance.CreateContext(itemId);
            var groups = new Dictionary<string, UserRoleBulkFixGroup>(StringComparer.OrdinalIgnoreCase);
            foreach (var accountId in ids)
            {
                FixSelection selection;
                try
                {
                    this.store.EnsureAccountInOrganization(itemId, accountId);
                    selection = await this.apply.SelectFixesAsync(context, accountId, null, null, null);
                }
                catch (Exception exception) when (!UserRolesShared.IsTaskCancel(exception))
                {
                    preview.Skipped.Add(new UserRoleBulkSkipped { AccountId = accountId, Reason = UserRolesShared.FailureText(exception) });
                    continue;
                }

                preview.UsersChecked++;
                foreach (var requirement in selection.ToFix)
                {
                    if (!groups.TryGetValue(requirement.Key, out var group))
                    {
                        var missing = this.writer.MissingPermissionReason(requirement, false);
                        group = new UserRoleBulkFixGroup
                        {
                            Kind = requirement.Kind,
                            Description = this.writer.AddDescription(context, requirement),
                            Target = requirement.Target,
                            DisplayName = this.describer.DisplayValue(context, requirement.Kind, requirement.Field, requirement.Target, requirement.SiteList),
                            CanApply = !context.IsReadOnly && missing == null,
                            Warning = context.IsReadOnly ? UserRolesTexts.Get("Reason.ReadOnlyTenant") : missing ?? this.apply.PurchaseWarning(context, requirement)
                        };
                        groups[requirement.Key] = group;
                        preview.Groups.Add(group);
                    }

                    group.AccountIds.Add(accountId);
                    group.UserCount = group.AccountIds.Count;
                }
            }

            return preview;
        }

        // One account of a bulk run: the step's outcome as the account's result (successful when nothing failed); an
        // exception becomes a failed result with its reason, so the loop goes on. A task cancellation propagates.
        private async Task<UserRoleBulkResult> RunBulkStepAsync(int accountId, string what, Func<Task<UserRoleApplyResult>> step)
        {
            try
            {
                var result = await step();
                return new UserRoleBulkResult
                {
                    AccountId = accountId,
                    Success = result.Failed.Count == 0,
                    Applied = result.Applied,
                    Failed = result.Failed,
                    Skipped = result.Skipped
                };
            }
            catch (Exception exception) when (!UserRolesShared.IsTaskCancel(exception))
            {
                this.tasks.WriteWarning(exception, "User Roles bulk: " + what + " for account " + accountId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " failed");
                return new UserRoleBulkResult
                {
                    AccountId = accountId,
                    Success = false,
                    Message = UserRolesShared.FailureText(exception)
                };
            }
        }
    }
}
