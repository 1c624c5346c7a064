using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.WebPortal.Code.PortalModules.UserControls
{
    /// <summary>
    /// Adapter of the peers invitations table: calls PeersInvitationsDataTable.GetPeersInvitationsPage in the modules assembly by reflection.
    /// </summary>
    public class PeersInvitationsPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetPeersInvitationsPage";

        private MethodInfo _getMethod;
        private object _classObject;

        public PeersInvitationsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.UserControls.PeersInvitationsDataTable")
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

        public PageDataTableModel GetPeersInvitationsPage(PeerInvitationFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
