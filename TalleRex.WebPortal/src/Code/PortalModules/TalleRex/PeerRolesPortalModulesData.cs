using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Code.PortalModules.TalleRex
{
    /// <summary>
    /// Adapter of the peer roles table: calls PeerRolesDataTable.GetPeerRoles in the modules assembly by reflection.
    /// </summary>
    public class PeerRolesPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetPeerRoles";

        private MethodInfo _getMethod;
        private object _classObject;

        public PeerRolesPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.TalleRex.PeerRolesDataTable")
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

        public PageDataTableModel GetPeerRoles(PeerRolesFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
