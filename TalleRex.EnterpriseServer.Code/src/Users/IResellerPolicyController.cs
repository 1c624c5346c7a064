
/*
 * Exposes three argument-free boolean checks of what resellers and customer creation are allowed.
 */
namespace TalleRex.EnterpriseServer.Code.Users;

public interface IResellerPolicyController
{
	bool GetIsAllowResellerToEditTemplates();
	bool GetIsAllowResellerToCreateCustomPlans();
	bool GetIsAllowCustomerCreation();
}
