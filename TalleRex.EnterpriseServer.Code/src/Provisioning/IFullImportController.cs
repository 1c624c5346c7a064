/*
 * Declares import of existing items into a package. GetImportableItemTypes yields types whose ids
 * feed GetImportableItems, and the string names that call returns match the string array
 * ImportItems takes. ImportItems adds a leading async flag and taskId, while ImportItemsInternal
 * takes the same arguments without async and carries no attribute.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.Common;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Provisioning
{
    public interface IFullImportController
    {
        [GeneratedFacadeMethod(MemberKeys.FullImport.GetImportableItemTypes, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        List<ServiceProviderItemType> GetImportableItemTypes(int packageId);

        [GeneratedFacadeMethod(MemberKeys.FullImport.GetImportableItems, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        List<string> GetImportableItems(int packageId, int itemTypeId);

        /// <summary>
        /// Passes false as the third attribute argument, whereas the two listing members pass none.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.FullImport.ImportItems, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        int ImportItems(bool async, string taskId, int packageId, string[] items);

        int ImportItemsInternal(string taskId, int packageId, string[] items);
    }
}
