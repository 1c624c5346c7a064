/*
 * Forwards a paged request for an organization's assigned servers to a data-table class reached
 * only through reflection, and caches both the looked-up method and one instance of that class for
 * each wrapper object.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class AssignedRDSServersPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetOrganizationRdsServersPaged";

        private MethodInfo _getMethod;
        private object _classObject;


        public AssignedRDSServersPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.AssignedRDSServersDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // The method is looked up once by its exact public name. If no such public method
            // exists, the result is null and the later Invoke throws NullReferenceException.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetOrganizationRdsServersPaged(AssignedRDSServersFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
