/*
 * Pages Eo dynamic distribution groups by passing the filter to
 * GetExchangeOnlineDynamicDistributionGroups, which is found by reflection on the inherited Type
 * and run on an instance made once. Unlike the contacts and distribution-group wrappers, it
 * catches nothing, so errors reach the caller wrapped by Invoke.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeOnline
{
    public class EoDynamicDistributionGroupsPortalModulesData : BasePortalModulesData
    {
        public EoDynamicDistributionGroupsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeOnline.EoDynamicDistributionGroupsDataTable")
        {
        }

        MethodInfo _getUserDataMethod;
        object _classObject;
        /// <summary>
        /// Must name a public method of Type exactly, because Type.GetMethod is case-sensitive.
        /// </summary>
        readonly string _getUserDataMethodName = "GetExchangeOnlineDynamicDistributionGroups";
        protected MethodInfo GetUserDataMethod =>
            _getUserDataMethod ?? (_getUserDataMethod = Type.GetMethod(_getUserDataMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Online Dynamic Distribution Groups.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetExchangeOnlineDynamicDistributionGroups(EoDynamicDistributionGroupsFilter filter)
        {
            var toReturn = GetUserDataMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
