/*
 * Declares the UltiPro contract: a sync run with test-mode and after-hours flags that returns
 * per-item results, and a user-data read filtered by a UkgLocation array. It also covers creating
 * and closing Ukg delete-user tickets; creating one returns an int.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.UltiPro;

public interface IUltiProController
{
	IList<UltiProSyncResultItem> SyncTalleRexDataWithUltiPro(bool testMode, bool skipAfterHours);

	IList<UltiProUserData> GetUltiProUsersData(int itemId, UkgLocation[] ukgLocations);

	void CloseCompletedUkgDeleteUserTickets();

	int CreateUkgDeleteUserTicket(ExchangeAccount account, string ticketCommentTemplate, bool skipAfterHours);
}
