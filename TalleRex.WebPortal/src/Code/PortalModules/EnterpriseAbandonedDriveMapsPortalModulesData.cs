/*
 * Reaches a data-table class in another assembly only by reflection: the base constructor gets the
 * assembly and type names, and the inherited Type is what the lookups use.
 * GetEnterpriseAbandonedFoldersPaged passes its filter to that type's
 * GetEnterpriseAbandonedDriveMapsPaged and casts the result to PageDataTableModel.
 */
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System;
using System.Web;
using System.Reflection;
using Microsoft.AspNet.Identity;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class EnterpriseAbandonedDriveMapsPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getMethod;
        private object _classObject;

        public EnterpriseAbandonedDriveMapsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.EnterpriseAbandonedDriveMapsDataTable")
        {
        }

        private readonly string _getMethodName = "GetEnterpriseAbandonedDriveMapsPaged";

        protected MethodInfo GetMethod
        {
            get {
                // Looked up by name once and then cached; Type.GetMethod throws if the name is
                // overloaded, and returns null if no public method has it.
                if (_getMethod == null)
                    _getMethod = Type.GetMethod(_getMethodName);
                return _getMethod; }
        }

        protected object ClassObject
        {
            get
            {
                // One instance, made with the parameterless constructor, serves every call on this
                // object.
                if (_classObject == null)
                    _classObject = Activator.CreateInstance(Type);
                return _classObject;
            }
        }

        public PageDataTableModel GetEnterpriseAbandonedFoldersPaged(EnterpriseStorageFoldersFilter filter)
        {
            object[] parameters = { filter };
            // The target must accept exactly this single filter and return a PageDataTableModel,
            // or Invoke or the cast throws.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, parameters);
        }
    }
}
