/*
 * Fetches paged private IP address data through reflection, calling GetPackagePrivateIPAddresses
 * with a VdcPrivateNetworkFilter on an instance of the reflected data-table class.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.VPS2016;

namespace TalleRex.WebPortal.Code.PortalModules.VPS2016
{
    public class VdcPrivateNetworkPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetPackagePrivateIPAddresses";

        private MethodInfo _getMethod;
        private object _classObject;

        public VdcPrivateNetworkPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.VPS2016.VdcPrivateNetworkDataTable")
        {

        }

        protected MethodInfo GetMethod
        {
            // The lookup is by name only; if the target type lacks this public method, the field
            // stays null and Invoke throws NullReferenceException.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            // There is one target instance per wrapper object, created on first access.
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetPackagePrivateIPAddresses(VdcPrivateNetworkFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }

    }
}
