/*
 * Declares the bulk import contract: list importable item types and items for a package, then
 * import named items. ImportItems has an async flag and task id, while ImportItemsInternal has no
 * async flag.
 */
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer;
using TalleRex.Core.Common;

namespace TalleRex.EnterpriseServer
{
    public interface IFullImportController
    {
        List<ServiceProviderItemType> GetImportableItemTypes(int packageId);
        List<string> GetImportableItems(int packageId, int itemTypeId);
        /// <summary>
        /// Items are identified only by name strings, as returned by GetImportableItems.
        /// </summary>
        int ImportItems(bool async, string taskId, int packageId, string[] items);
        int ImportItemsInternal(string taskId, int packageId, string[] items);
    }
}
