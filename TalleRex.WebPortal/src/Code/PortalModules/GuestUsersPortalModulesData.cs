/*
 * Fetches a page of guest users through reflection: the base class is given the assembly and type
 * names, and GetGuestUsersPage forwards its filter to the same-named method on a lazily built
 * instance of that type. The result is then cast to PageDataTableModel.
 */
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System;
using System.Reflection;
using Microsoft.AspNet.Identity;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class GuestUsersPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getMethod;
        private object _classObject;

        public GuestUsersPortalModulesData(): base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.GuestUsersDataTable")
        {
        }

        private readonly string _getMethodName = "GetGuestUsersPage";

        protected MethodInfo GetMethod
        {
            get {
                // Resolved on first use and kept, so later pages skip the reflection lookup.
                if (_getMethod == null)
                    _getMethod = Type.GetMethod(_getMethodName);
                return _getMethod; }
        }

        protected object ClassObject
        {
            get
            {
                // Created lazily through the parameterless constructor and reused for every page
                // request on this object.
                if (_classObject == null)
                    _classObject = Activator.CreateInstance(Type);
                return _classObject;
            }
        }

        public PageDataTableModel GetGuestUsersPage(GuestUsersFilter filter)
        {
            object[] parameters = { filter };
            // The filter is the only argument, so the target method must take exactly one
            // parameter that accepts a GuestUsersFilter.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, parameters);
        }
    }
}
