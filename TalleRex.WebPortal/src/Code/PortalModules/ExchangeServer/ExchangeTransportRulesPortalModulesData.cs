/*
 * Fetches pages of Exchange transport rules by passing the filter to GetExchangeTransportRules.
 * The method is looked up on the inherited Type by reflection and run on an instance built once.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeServer
{
    public class ExchangeTransportRulesPortalModulesData : BasePortalModulesData
    {
        public ExchangeTransportRulesPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeServer.ExchangeTransportRulesDataTable")
        {
        }

        MethodInfo _getUserDataMethod;
        object _classObject;
        readonly string _getUserDataMethodName = "GetExchangeTransportRules";
        protected MethodInfo GetUserDataMethod =>
            _getUserDataMethod ?? (_getUserDataMethod = Type.GetMethod(_getUserDataMethodName));

        /// <summary>
        /// Every call on this wrapper shares this instance, so the target keeps whatever state it
        /// holds between requests.
        /// </summary>
        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Server Transport Rules.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetExchangeTransportRules(ExchangeTransportRulesFilter filter)
        {
            // Errors thrown by the target arrive as a TargetInvocationException.
            var toReturn = GetUserDataMethod.Invoke(ClassObject, new object[] {filter});
            return (PageDataTableModel)toReturn;
        }
    }
}
