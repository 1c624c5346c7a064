/*
 * Declares tenant allow/block list access: listing entries by list type, plus guarded block, allow
 * and remove operations that take an IGuardedActionContext.
 */
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Code.GuardedActions;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	public interface ITenantAllowBlockListService
	{
		TenantAllowBlockListResult List(int orgItemId, string listType);
		GuardedActionResult BlockAddress(int orgItemId, string address, int expiresInDays, string note, IGuardedActionContext context);
		GuardedActionResult BlockDomain(int orgItemId, string domain, int expiresInDays, string note, IGuardedActionContext context);
		/// <summary>
		/// Unlike the block methods, Allow also takes a quarantine identity. Block and allow each
		/// take an expiry in days and a note.
		/// </summary>
		GuardedActionResult Allow(int orgItemId, string entry, int expiresInDays, string quarantineIdentity, string note, IGuardedActionContext context);
		/// <summary>
		/// Remove takes only the entry, with no expiry or note.
		/// </summary>
		GuardedActionResult Remove(int orgItemId, string entry, IGuardedActionContext context);
	}
}
