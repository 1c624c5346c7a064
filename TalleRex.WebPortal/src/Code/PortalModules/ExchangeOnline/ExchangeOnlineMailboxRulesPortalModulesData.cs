/*
 * Returns the Exchange Online mailbox rules as a PageDataTableModel by invoking
 * GetExchangeOnlineMailboxRules on the inherited Type through reflection. Unlike its neighbours,
 * it takes no filter.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeOnline
{
    public class ExchangeOnlineMailboxRulesPortalModulesData : BasePortalModulesData
    {
        public ExchangeOnlineMailboxRulesPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeOnline.ExchangeOnlineMailboxRulesDataTable")
        {
        }

        MethodInfo _getUserDataMethod;
        object _classObject;
        readonly string _getUserDataMethodName = "GetExchangeOnlineMailboxRules";
        protected MethodInfo GetUserDataMethod =>
            _getUserDataMethod ?? (_getUserDataMethod = Type.GetMethod(_getUserDataMethodName));

        /// <summary>
        /// Created once, on first use. Type must have a public parameterless constructor.
        /// </summary>
        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Online Mailbox Rules.
        /// </summary>
        public PageDataTableModel GetExchangeOnlineMailboxRules()
        {
            // The empty argument array requires the target to take no parameters; otherwise Invoke
            // throws TargetParameterCountException.
            var toReturn = GetUserDataMethod.Invoke(ClassObject, new object[] { });
            return (PageDataTableModel)toReturn;
        }
    }
}
