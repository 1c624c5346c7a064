/*
 * Gets pages of domain records by invoking GetRawDnsZoneRecords on the inherited Type through
 * reflection. The MethodInfo and the instance are cached after first use.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeServer
{
    public class ExchangeDomainRecordsPortalModulesData : BasePortalModulesData
    {
        public ExchangeDomainRecordsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeServer.ExchangeDomainRecordsDataTable")
        {
        }

        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetRawDnsZoneRecords";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        /// <summary>
        /// Activator.CreateInstance runs here only on first access, and it needs a public
        /// parameterless constructor on Type.
        /// </summary>
        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Server Domain Records.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetRawDnsZoneRecords(ExchangeDomainRecordsFilter filter)
        {
            // Errors inside the target reach the caller wrapped in a TargetInvocationException.
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
