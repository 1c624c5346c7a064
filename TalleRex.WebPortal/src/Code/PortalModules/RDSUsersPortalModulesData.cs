/*
 * Pages RDS users through reflection: the base constructor receives the assembly and data-table
 * type names, and GetRDSUsersPaged forwards its filter to that type's method of the same name on a
 * cached instance. The result is cast to PageDataTableModel.
 */
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System;
using System.Web;
using System.Reflection;
using Microsoft.AspNet.Identity;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class RDSUsersPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getMethod;
        private object _classObject;

        public RDSUsersPortalModulesData(): base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.RDSUsersDataTable")
        {
        }

        private readonly string _getMethodName = "GetRDSUsersPaged";

        protected MethodInfo GetMethod
        {
            get {
                // Lookup by name happens only on first use, and later calls reuse the cached
                // MethodInfo.
                if (_getMethod == null)
                    _getMethod = Type.GetMethod(_getMethodName);
                return _getMethod; }
        }

        protected object ClassObject
        {
            get
            {
                // Built on first access and then reused for the lifetime of this object.
                if (_classObject == null)
                    _classObject = Activator.CreateInstance(Type);
                return _classObject;
            }
        }

        public PageDataTableModel GetRDSUsersPaged(RDSUsersFilter filter)
        {
            object[] parameters = { filter };
            // An InvalidCastException results if the target returns anything other than a
            // PageDataTableModel.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, parameters);
        }
    }
}
