/*
 * Returns a paged list of site collections by reflecting into a data-table class and invoking the
 * method named in _getMethodName on a cached instance of that class.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class SharePointOnlineSiteCollectionsPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetSharePointOnlineSiteCollectionPaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public SharePointOnlineSiteCollectionsPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.SharePointOnlineSiteCollectionsDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            // One instance is kept per wrapper, created on first access.
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        /// <summary>
        /// The public name differs from the reflected one: callers use this name, while the method
        /// invoked is GetSharePointOnlineSiteCollectionPaged.
        /// </summary>
        public PageDataTableModel GetSharePointEnterpriseSiteCollectionPaged(SharePointOnlineSiteCollectionsFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
