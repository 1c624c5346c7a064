/*
 * Reads location IP addresses from a data-table type found by reflection: the base constructor
 * gets the assembly and class names, and GetOrganizationLocationIpAddresses passes a
 * PackageIPAddressesFilter to that type's method of the same name. The result comes back cast to
 * PageDataTableModel.
 */
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;
using System;
using System.Web;
using System.Reflection;
using Microsoft.AspNet.Identity;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class LocationIPAddressesPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getMethod;
        private object _classObject;

        public LocationIPAddressesPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.LocationIPAddressesDataTable")
        {
        }

        private readonly string _getMethodName = "GetOrganizationLocationIpAddresses";

        protected MethodInfo GetMethod
        {
            get {
                // A null result stays uncached, so a missing method is looked up again on each
                // call before Invoke fails.
                if (_getMethod == null)
                    _getMethod = Type.GetMethod(_getMethodName);
                return _getMethod; }
        }

        protected object ClassObject
        {
            get
            {
                // The instance is created once and shared by every call, so any state it keeps
                // carries over between requests on this object.
                if (_classObject == null)
                    _classObject = Activator.CreateInstance(Type);
                return _classObject;
            }
        }

        public PageDataTableModel GetOrganizationLocationIpAddresses(PackageIPAddressesFilter filter)
        {
            object[] parameters = { filter };
            // Exceptions from the target arrive wrapped in TargetInvocationException because the
            // call goes through Invoke.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, parameters);
        }
    }
}
