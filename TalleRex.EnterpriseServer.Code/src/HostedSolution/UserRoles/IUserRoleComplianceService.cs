/*
 * Declares four asynchronous drift checks at growing scope: one account, a list of accounts, and
 * the whole organization. The organization check comes in two forms, one returning a result list
 * and one returning a UserRoleComplianceRun.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.Providers.Base.HostedSolution;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	// Drift detection and scanning: user drift check, bulk check, organization
	// scanner, and persisted scan runs.
	public interface IUserRoleComplianceService
	{
		Task<UserRoleComplianceResult> CheckUserCompliance(int itemId, int accountId);
		Task<UserRoleBulkCheckSummary> CheckUserRolesComplianceBulk(int itemId, IReadOnlyList<int> accountIds);
		/// <summary>
		/// An omitted token is default(CancellationToken), which can never be cancelled.
		/// </summary>
		Task<List<UserRoleComplianceResult>> CheckOrganizationCompliance(int itemId, CancellationToken cancellationToken = default);
		Task<UserRoleComplianceRun> RunOrganizationComplianceCheck(int itemId, CancellationToken cancellationToken = default);
	}
}
