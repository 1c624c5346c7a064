/*
 * Gets a page of users by reflecting into a data-table class and invoking GetSkypeOnlineUsersPaged
 * with a LyncUsersFilter.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class SkypeOnlineUsersPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetSkypeOnlineUsersPaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public SkypeOnlineUsersPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.SkypeOnlineUsersDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // Default binding finds public instance or static methods; overloads with this name
            // would make the lookup ambiguous.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            // Each wrapper builds its own instance, so separate wrappers do not share target
            // state.
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetSkypeOnlineUsersPaged(LyncUsersFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
