/*
 * Gives the portal paged RDS local administrators without a compile-time reference: the data-table
 * type is named to the base constructor, and GetRDSLocalAdminsPaged hands an RDSUsersFilter to
 * that type's GetRDSLocalAdminsPaged by reflection. The returned object is cast to
 * PageDataTableModel.
 */
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System;
using System.Web;
using System.Reflection;
using Microsoft.AspNet.Identity;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class RDSLocalAdminsPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getMethod;
        private object _classObject;

        public RDSLocalAdminsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.RDSLocalAdminsDataTable")
        {
        }

        private readonly string _getMethodName = "GetRDSLocalAdminsPaged";

        protected MethodInfo GetMethod
        {
            get {
                // Cached after the first lookup; the name must match exactly one public method on
                // the target type.
                if (_getMethod == null)
                    _getMethod = Type.GetMethod(_getMethodName);
                return _getMethod; }
        }

        protected object ClassObject
        {
            get
            {
                // Needs a public parameterless constructor on the target type, or CreateInstance
                // throws.
                if (_classObject == null)
                    _classObject = Activator.CreateInstance(Type);
                return _classObject;
            }
        }

        public PageDataTableModel GetRDSLocalAdminsPaged(RDSUsersFilter filter)
        {
            object[] parameters = { filter };
            // The single-element array must line up with the target's parameter list, so the
            // filter type there must accept RDSUsersFilter.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, parameters);
        }
    }
}
