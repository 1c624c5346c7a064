/*
 * Pages the cloud folders dashboard by invoking GetCloudFoldersDashboardPaged on the inherited
 * Type with an EnterpriseStorageFoldersFilter. The reflection lookup and the instantiation happen
 * once, on the first call, and are then reused.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeServer
{
    public class CloudFoldersDashboardModulesData : BasePortalModulesData
    {
        /// <summary>
        /// Initiates an instance of the class
        /// </summary>
        public CloudFoldersDashboardModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeServer.CloudFoldersDashboardDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        /// <summary>
        /// Type.GetMethod matches this name case-sensitively and only among public methods. A miss
        /// leaves GetMethod null, and Invoke then throws a NullReferenceException.
        /// </summary>
        readonly string _getMethodName = "GetCloudFoldersDashboardPaged";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Gets Cloud Folders Dashboard paged
        /// </summary>
        /// <param name="filter">Filter</param>
        public PageDataTableModel GetCloudFoldersDashboardPaged(EnterpriseStorageFoldersFilter filter)
        {
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
