/*
 * Returns a page of the devices grid by calling GetDevicesGridPage with the given filter. The
 * method is found by reflection on the inherited Type and runs on an instance that is created once
 * and kept.
 */
using System;
using System.Reflection;
using System.Web;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeServer
{
    public class DevicesGridPortalModulesData : BasePortalModulesData
    {
        public DevicesGridPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeServer.DevicesGridDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetDevicesGridPage";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Gets devices grid page
        /// </summary>
        /// <param name="filter">Filter</param>
        public PageDataTableModel GetDevicesGridPage(DevicesGridFilter filter)
        {
            // The cast throws InvalidCastException if the target returns anything other than a
            // PageDataTableModel or null.
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
