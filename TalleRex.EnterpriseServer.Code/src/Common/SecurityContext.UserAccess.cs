using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Code.Common;

public partial class SecurityContext
{
	/// <summary>
	/// Sets each item's <see cref="IAccess.Access"/> for the signed-in user: ViewAndChange where
	/// IsDocAuthorizerOrHasOpenAccess lets the user open the item of <paramref name="userId"/>,
	/// Pending where the user's access request waits, NotSet otherwise (the notes, passwords,
	/// certificates and gallery lists call it before they withhold private content).
	/// </summary>
	public void FillUserAccessStatus<T>(int userId, IEnumerable<T> items, LinkedItemType linkedItemType) where T : IAccess
	{
		if (items == null)
		{
			return;
		}

		foreach (var item in items)
		{
			if (IsDocAuthorizerOrHasOpenAccess(userId, linkedItemType, item.Id))
			{
				item.Access = AccessStatus.ViewAndChange;
				continue;
			}

			using var ctx = _dbContextFactory.Value.Create();
			var pending = ctx.AccessItems.Any(a => a.LinkedItemId == item.Id
				&& a.LinkedItemType == (int)linkedItemType
				&& a.AccessUserId == User.UserId
				&& a.AccessStatus == (int)AccessStatus.Pending);
			item.Access = pending ? AccessStatus.Pending : AccessStatus.NotSet;
		}
	}
}
