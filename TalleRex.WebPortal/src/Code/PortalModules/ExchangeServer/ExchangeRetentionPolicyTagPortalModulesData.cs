/*
 * Returns pages of Exchange retention policy tags by invoking GetExchangeRetentionPolicyTags on an
 * instance of the inherited Type, found through reflection. The MethodInfo and the instance are
 * created on the first call only.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeServer
{
    public class ExchangeRetentionPolicyTagPortalModulesData : BasePortalModulesData
    {
        public ExchangeRetentionPolicyTagPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeServer.ExchangeRetentionPolicyTagDataTable")
        {
        }

        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetExchangeRetentionPolicyTags";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Server Retention Policy Tags.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetExchangeRetentionPolicyTags(ExchangeRetentionPolicyTagFilter filter)
        {
            // A null filter is passed through as the single argument, and the target decides what
            // it means.
            var toReturn = GetMethod.Invoke(ClassObject, new object[] {filter});
            return (PageDataTableModel) toReturn;
        }
    }
}
