/*
 * Declares the minimal import contract: list importable item names for a package and item type,
 * then import one of them by name.
 */
using System;
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public interface IImportController
    {
		List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
	}
}
