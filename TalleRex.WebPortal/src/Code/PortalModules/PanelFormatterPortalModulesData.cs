/*
 * Turns numeric role and account-status ids into display names by calling two public static
 * methods on a type reached through reflection. Each MethodInfo is looked up on first use and
 * cached in its own field. No instance is created, because the targets are static.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class PanelFormatterPortalModulesData : BasePortalModulesData
    {
        private readonly string _getUserRoleNameMethodName = "GetUserRoleName";
        private readonly string _getAccountStatusNameMethodName = "GetAccountStatusName";

        private MethodInfo _getUserRoleNameMethod;
        private MethodInfo _getAccountStatusNameMethod;

        public PanelFormatterPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.PanelFormatter")
        {
        }

        protected MethodInfo GetUserRoleNameMethod
        {
            // These BindingFlags limit the search to public static members, so an instance method
            // with the same name is not found.
            get { return _getUserRoleNameMethod ?? (_getUserRoleNameMethod = Type.GetMethod(_getUserRoleNameMethodName, BindingFlags.Public | BindingFlags.Static)); }
        }

        protected MethodInfo GetAccountStatusNameMethod
        {
            get { return _getAccountStatusNameMethod ?? (_getAccountStatusNameMethod = Type.GetMethod(_getAccountStatusNameMethodName, BindingFlags.Public | BindingFlags.Static)); }
        }

        public string GetUserRoleName(int roleId)
        {
            object[] invokeParams = { roleId };
            // The int is boxed into the array, and a null target is allowed because the method is
            // static.
            return (string)GetUserRoleNameMethod.Invoke(null, invokeParams);
        }

        public string GetAccountStatusName(int statusId)
        {
            object[] invokeParams = { statusId };
            return (string)GetAccountStatusNameMethod.Invoke(null, invokeParams);
        }
    }
}
