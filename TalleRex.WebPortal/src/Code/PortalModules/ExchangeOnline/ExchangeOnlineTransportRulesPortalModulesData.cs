/*
 * Fetches pages of Exchange Online transport rules by passing the filter to
 * GetExchangeOnlineTransportRules, found on the inherited Type by reflection. The MethodInfo and
 * the instance are each built on first access and stored for every later call.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeOnline
{
    public class ExchangeOnlineTransportRulesPortalModulesData : BasePortalModulesData
    {
        public ExchangeOnlineTransportRulesPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeOnline.ExchangeOnlineTransportRulesDataTable")
        {
        }

        MethodInfo _getUserDataMethod;
        object _classObject;
        readonly string _getUserDataMethodName = "GetExchangeOnlineTransportRules";
        protected MethodInfo GetUserDataMethod =>
            _getUserDataMethod ?? (_getUserDataMethod = Type.GetMethod(_getUserDataMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Online Transport Rules.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetExchangeOnlineTransportRules(ExchangeOnlineTransportRulesFilter filter)
        {
            // Nothing is caught here, so an error in the target reaches the caller as a
            // TargetInvocationException.
            var toReturn = GetUserDataMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
