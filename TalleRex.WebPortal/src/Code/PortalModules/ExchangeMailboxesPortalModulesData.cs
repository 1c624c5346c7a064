/*
 * Forwards a mailbox page request from the portal to a data table class in another library that is
 * found by name at run time. The constructor hands the library and class names to the base, and
 * the inherited Type is searched for a public GetExchangeAccountsPage method. Both that method and
 * one instance of the class are created on first use and kept in fields. GetExchangeAccountsPage
 * runs the kept method on the kept instance with its filter and casts the result.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    /// <summary>
    /// Adapter for the mailboxes table. It calls GetExchangeAccountsPage on
    /// ExchangeMailboxesDataTable.
    /// </summary>
    public class ExchangeMailboxesPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getMethod;
        private object _classObject;
        private readonly string _getMethodName = "GetExchangeAccountsPage";

        public ExchangeMailboxesPortalModulesData() :
            base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeMailboxesDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get
            {
                // A null field means the lookup has not succeeded yet. A miss leaves it null, so
                // the search runs again on the next call.
                if (_getMethod == null)
                {
                    _getMethod = Type.GetMethod(_getMethodName);
                }

                return _getMethod;
            }
        }

        protected object ClassObject
        {
            get
            {
                if (_classObject == null)
                {
                    // Throws MissingMethodException if the class has no public parameterless
                    // constructor.
                    _classObject = Activator.CreateInstance(Type);
                }

                return _classObject;
            }
        }




        public PageDataTableModel GetExchangeAccountsPage(ExchangeAccountsFilter filter)
        {
            // Takes the general ExchangeAccountsFilter, unlike the list and journal adapters.
            object[] methodParams = new object[] { filter };
            // Reading GetMethod and ClassObject here is what triggers the lookup and the
            // construction on the first call.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
        }
    }
}
