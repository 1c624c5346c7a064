using TalleRex.EnterpriseServer.Base.Security;

namespace TalleRex.EnterpriseServer.Code.Common;

public partial class SecurityContext
{
	/// <summary>
	/// The check the service controllers make before they change a space's service item: an active, non-demo account,
	/// then an active space; the first negative result, else the space check's result.
	/// </summary>
	public int CheckAccountAndPackage(int packageId)
	{
		var accountCheck = CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		return CheckPackage(packageId, DemandPackage.IsActive);
	}
}
