/*
 * Fetches a page of user sessions by invoking GetRDSUserSessionsPage on a reflected data-table
 * instance, which is created lazily and shared by all calls on this wrapper.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class RDSUserSessionsPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetRDSUserSessionsPage";

        private MethodInfo _getMethod;
        private object _classObject;

        public RDSUserSessionsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.RDSUserSessionsDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            // Activator needs a public parameterless constructor on the target type; otherwise
            // MissingMethodException is thrown on first access.
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetRDSUserSessionsPage(RDSUserSessionsFilter filter)
        {
            object[] invokeParams = { filter };
            // A null filter is still passed as the single argument.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
