/*
 * Retrieves storage usage pages by invoking GetSharePointOnlineDataUsage through reflection on a
 * lazily created instance.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class SharePointOnlineStoageUsagePortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetSharePointOnlineDataUsage";

        private MethodInfo _getMethod;
        private object _classObject;

        /// <summary>
        /// This hands the base the same data-table type name as
        /// SharePointOnlineSiteCollectionsPortalModulesData, so both wrappers reflect into one
        /// class.
        /// </summary>
        public SharePointOnlineStoageUsagePortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.SharePointOnlineSiteCollectionsDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // The method is cached after the first successful lookup; a failed lookup leaves the
            // field null and is retried on the next call.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetSharePointOnlineDataUsage(SharePointOnlineSiteCollectionsFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
