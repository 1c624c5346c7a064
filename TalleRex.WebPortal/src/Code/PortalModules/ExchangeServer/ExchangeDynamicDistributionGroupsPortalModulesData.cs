/*
 * Pages Exchange dynamic distribution groups by reflecting into the inherited Type and invoking
 * GetExchangeDynamicDistributionGroups with the filter. The lookup and the instance are both made
 * lazily and then kept in fields for later calls.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeServer
{
    public class ExchangeDynamicDistributionGroupsPortalModulesData : BasePortalModulesData
    {
        public ExchangeDynamicDistributionGroupsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeServer.ExchangeDynamicDistributionGroupsDataTable")
        {
        }

        MethodInfo _getUserDataMethod;
        object _classObject;
        /// <summary>
        /// Must match the target's public method name exactly. A mismatch shows up only at run
        /// time, as a NullReferenceException from Invoke.
        /// </summary>
        readonly string _getUserDataMethodName = "GetExchangeDynamicDistributionGroups";
        protected MethodInfo GetUserDataMethod =>
            _getUserDataMethod ?? (_getUserDataMethod = Type.GetMethod(_getUserDataMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Server Dynamic Distribution Groups.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetExchangeDynamicDistributionGroups(ExchangeDynamicDistributionGroupsFilter filter)
        {
            var toReturn = GetUserDataMethod.Invoke(ClassObject, new object[] {filter});
            return (PageDataTableModel)toReturn;
        }
    }
}
