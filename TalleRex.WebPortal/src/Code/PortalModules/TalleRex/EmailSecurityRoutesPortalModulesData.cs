/*
 * Gets paged routing entries by passing an EmailSecurityRoutesFilter to GetEmailSecurityRoutes,
 * which is found by name on a reflected data-table class and run on one cached instance.
 */
using System;
using TalleRex.WebPortal.Models;
using System.Reflection;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Code.PortalModules.TalleRex
{
    public class EmailSecurityRoutesPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetEmailSecurityRoutes";

        private MethodInfo _getMethod;
        private object _classObject;


        public EmailSecurityRoutesPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.TalleRex.EmailSecurityRoutesDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // An overloaded target name would make this lookup throw AmbiguousMatchException.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetEmailSecurityRoutes(EmailSecurityRoutesFilter filter)
        {
            // The one-element array is what MethodInfo.Invoke expects for a single parameter.
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
