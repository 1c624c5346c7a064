/*
 * Returns pages by passing an ExchangeOnlineAccountListPopupSinglFilter to the reflected GetData
 * on the inherited Type. The method lookup and the instance creation are lazy and cached for later
 * calls.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeOnline
{
    public class ExchangeOnlineAccountListPopupSinglPortalModulesData : BasePortalModulesData
    {
        public ExchangeOnlineAccountListPopupSinglPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeOnline.ExchangeOnlineAccountListPopupSinglDataTable")
        {
        }

        MethodInfo _getMethod;
        object _classObject;
        /// <summary>
        /// This name is looked up with Type.GetMethod, which throws AmbiguousMatchException if the
        /// target overloads GetData.
        /// </summary>
        readonly string _getMethodName = "GetData";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Online User Accounts.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetData(ExchangeOnlineAccountListPopupSinglFilter filter)
        {
            // Exceptions raised by the target come back wrapped in a TargetInvocationException.
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
