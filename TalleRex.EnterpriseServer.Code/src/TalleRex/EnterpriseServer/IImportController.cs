/*
 * Contract for listing the names of importable items of one type in a package, then importing one
 * of them by name.
 */
using System;
using System.Collections.Generic;
using TalleRex.Providers;

namespace TalleRex.EnterpriseServer
{
    public interface IImportController
    {
        List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
    }
}
