using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeServer
{
    /// <summary>
    /// Fetches pages of the IP addresses of all locations through the module library's data table type, found by
    /// reflection.
    /// </summary>
    public class AllLocationsIPAddressesModuleData : BasePortalModulesData
    {
        public AllLocationsIPAddressesModuleData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.AllLocationsIPAddressessDataTable")
        {
        }

        MethodInfo _getMethod;
        object _classObject;

        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod("GetAllLocationsIPAddresses"));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));

        public PageDataTableModel GetAllLocationsIPAddresses(AllLocationsIPAddressessDataTableFilter filter)
        {
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, new object[] { filter });
        }
    }
}
