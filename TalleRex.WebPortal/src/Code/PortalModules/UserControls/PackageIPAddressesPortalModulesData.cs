using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.WebPortal.Code.PortalModules.UserControls
{
    /// <summary>
    /// Adapter of the package i p addresses table: calls PackageIPAddressesDataTable.GetPackageIPAddresses in the modules assembly by reflection.
    /// </summary>
    public class PackageIPAddressesPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetPackageIPAddresses";

        private MethodInfo _getMethod;
        private object _classObject;

        public PackageIPAddressesPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.UserControls.PackageIPAddressesDataTable")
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

        public PageDataTableModel GetPackageIPAddresses(PackageIPAddressesFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
