/*
 * Contract for per-user Entra AD level and MFA state lookups within an organisation; single-user
 * lookups return nullable values, and the whole-organisation levels come back keyed by int.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Azure
{
	public interface ISecurityComplianceService
	{
		SecurityComplianceUserEntraAdLevel? GetUserEntraAdLevel(int orgId, int accountId);
		Dictionary<int, SecurityComplianceUserEntraAdLevel> GetAllUserEntraAdLevels(int orgId);
		SecurityComplianceUserMfaState? GetUserMfaState(int orgId, OrganizationUser user);
		/// <summary>
		/// Overload of the MFA lookup for an ExchangeAccount instead of an OrganizationUser.
		/// </summary>
		SecurityComplianceUserMfaState? GetUserMfaState(int orgId, ExchangeAccount user);
	}
}
