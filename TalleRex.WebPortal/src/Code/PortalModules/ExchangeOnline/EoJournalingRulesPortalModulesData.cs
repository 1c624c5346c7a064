/*
 * Returns pages of Eo journaling rules by invoking GetJournalingRulesPaged on the inherited Type
 * via reflection. The MethodInfo and the object it runs on are made on the first call and kept in
 * fields.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeOnline
{
    public class EoJournalingRulesPortalModulesData : BasePortalModulesData
    {
        public EoJournalingRulesPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeOnline.EoJournalingRulesDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetJournalingRulesPaged";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        /// <summary>
        /// Needs a public parameterless constructor on Type.
        /// </summary>
        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Online Journaling Rules.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetJournalingRulesPaged(EoJournalingRulesFilter filter)
        {
            // Errors from the target arrive as a TargetInvocationException, with the real
            // exception as its InnerException.
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
