/*
 * Returns pages of unallocated IP addresses by invoking GetUnallocatedIPAddresses on the inherited
 * Type through reflection. The MethodInfo and the instance are made on first use and then reused.
 */
using System;
using System.Reflection;
using System.Web;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeServer
{
    public class UnallocatedIPAddressesCommentsModuleData : BasePortalModulesData
    {
        public UnallocatedIPAddressesCommentsModuleData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.UnallocatedIPAddressesCommentsDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        /// <summary>
        /// Type.GetMethod throws AmbiguousMatchException if the target has several public overloads
        /// with this name.
        /// </summary>
        readonly string _getMethodName = "GetUnallocatedIPAddresses";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Gets Unallocated IP Addresses paged
        /// </summary>
        /// <param name="filter">Filter</param>
        public PageDataTableModel GetUnallocatedIPAddresses(UnallocatedIPAddressesCommentsDataTableFilter filter)
        {
            // The result is cast directly, so any other return type throws InvalidCastException.
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
