/*
 * Fetches pages of Eo contacts by invoking GetContactsPaged on the inherited Type through
 * reflection. Failures go to
 * ExchangeOnlineMailBoxesPortalModulesData.PageDataTableModelWithWarning. That helper turns one
 * known message into a warning page and rethrows everything else.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeOnline
{
    public class EoContactsPortalModulesData : BasePortalModulesData
    {
        public EoContactsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeOnline.EoContactsDataTable")
        {
        }

        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetContactsPaged";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Online Contacts.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetContactsPaged(EoContactsFilter filter)
        {
            // The try also covers the lazy lookup and the construction, so an error while creating
            // the instance takes the same path.
            try
            {
                var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
                return (PageDataTableModel)toReturn;
            }
            catch (Exception e)
            {
                // The helper examines only the inner exception's message, which is where Invoke
                // puts the target's own error.
                return ExchangeOnlineMailBoxesPortalModulesData.PageDataTableModelWithWarning(e);
            }
        }
    }
}
