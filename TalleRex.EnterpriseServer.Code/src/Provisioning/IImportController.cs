/*
 * Declares per-type import for a resource group: list the names of importable items of one type,
 * then import one item by name.
 */
using TalleRex.EnterpriseServer.Base.Servers;
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Provisioning
{
    public interface IImportController
    {
        List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);

        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
    }
}
