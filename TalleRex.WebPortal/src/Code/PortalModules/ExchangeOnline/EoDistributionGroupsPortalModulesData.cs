/*
 * Gets pages of Eo distribution groups by reflecting into the inherited Type and invoking
 * GetDistributionGroupsPaged with the filter. The MethodInfo and the instance are cached after
 * first use. Errors are routed to the shared warning helper in
 * ExchangeOnlineMailBoxesPortalModulesData.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeOnline
{
    public class EoDistributionGroupsPortalModulesData : BasePortalModulesData
    {
        public EoDistributionGroupsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeOnline.EoDistributionGroupsDataTable")
        {
        }

        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetDistributionGroupsPaged";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Online Distribution Groups.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetDistributionGroupsPaged(EoDistributionGroupsFilter filter)
        {
            try
            {
                var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
                return (PageDataTableModel)toReturn;
            }
            catch (Exception e)
            {
                // The helper rethrows an exception that has no inner exception. If the inner
                // message holds the known "account not found" text, it returns a page with a
                // warning instead.
                return ExchangeOnlineMailBoxesPortalModulesData.PageDataTableModelWithWarning(e);
            }
        }
    }
}
