/*
 * Pages Eo retention policies by handing the filter to GetRetentionPoliciesPaged, looked up by
 * name on the inherited Type. The result is cast back to PageDataTableModel.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeOnline
{
    public class EoRetentionPoliciesPortalModulesData : BasePortalModulesData
    {
        public EoRetentionPoliciesPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeOnline.EoRetentionPoliciesDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetRetentionPoliciesPaged";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        /// <summary>
        /// Activator.CreateInstance creates one instance on first access, and it serves all calls
        /// on this object. Any state it keeps therefore carries over between pages.
        /// </summary>
        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));



        /// <summary>
        /// Get Exchange Online Retention Policies.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetRetentionPoliciesPaged(EoRetentionPoliciesFilter filter)
        {
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
