/*
 * Gets Eo retention policy tags as a PageDataTableModel by invoking GetRetentionPolicyTags through
 * reflection on an instance of the inherited Type. The lookup and the construction are done once,
 * on first use.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeOnline
{
    public class EoRetentionPolicyTagsPortalModulesData : BasePortalModulesData
    {
        public EoRetentionPolicyTagsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeOnline.EoRetentionPolicyTagsDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        /// <summary>
        /// Renaming the target method breaks this lookup only at run time, when GetMethod returns
        /// null.
        /// </summary>
        readonly string _getMethodName = "GetRetentionPolicyTags";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Online Retention Policy Tags.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetRetentionPolicyTags(EoRetentionPolicyTagsFilter filter)
        {
            // A null return casts to null without error.
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
