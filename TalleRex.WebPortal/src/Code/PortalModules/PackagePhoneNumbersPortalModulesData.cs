/*
 * Serves paged phone-number data by reflecting into a data-table class. The method actually
 * invoked is the one named in _getMethodName, not one derived from the class or wrapper name.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class PackagePhoneNumbersPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetPackageIPAddresses";

        private MethodInfo _getMethod;
        private object _classObject;

        public PackagePhoneNumbersPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.PackagePhoneNumbersDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // The lookup is by name only, so an overloaded target would make Type.GetMethod throw
            // AmbiguousMatchException.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetPackageIPAddresses(PackagePhoneNumbersFilter filter)
        {
            object[] invokeParams = { filter };
            // The filter reaches the target as its single argument.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
