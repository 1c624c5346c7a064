using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.WebPortal.Code.PortalModules.UserControls
{
    /// <summary>
    /// Adapter of the users invitations table: calls UsersInvitationsDataTable.GetUsersInvitationsPage in the modules assembly by reflection.
    /// </summary>
    public class UsersInvitationsPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetUsersInvitationsPage";

        private MethodInfo _getMethod;
        private object _classObject;

        public UsersInvitationsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.UserControls.UsersInvitationsDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetUsersInvitationsPage(UserInvitationFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
