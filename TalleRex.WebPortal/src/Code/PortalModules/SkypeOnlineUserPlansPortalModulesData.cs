/*
 * Returns paged user plan data by passing a LyncUserPlansFilter to GetSkypeOnlineUserPlans on a
 * data-table instance reached through reflection.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class SkypeOnlineUserPlansPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetSkypeOnlineUserPlans";

        private MethodInfo _getMethod;
        private object _classObject;

        public SkypeOnlineUserPlansPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.SkypeOnlineUserPlansDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // The method is resolved once by its exact public name on the inherited Type, then
            // reused.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetSkypeOnlineUserPlans(LyncUserPlansFilter filter)
        {
            object[] invokeParams = { filter };
            // The result is cast to PageDataTableModel, which throws InvalidCastException for any
            // other type.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
