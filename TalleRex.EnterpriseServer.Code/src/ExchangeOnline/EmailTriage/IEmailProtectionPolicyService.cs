/*
 * Declares one query that returns an AntiSpamPoliciesResult for an organization item id.
 */
using TalleRex.EnterpriseServer.Base.EmailTriage;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	public interface IEmailProtectionPolicyService
	{
		AntiSpamPoliciesResult GetAntiSpamPolicies(int orgItemId);
	}
}
