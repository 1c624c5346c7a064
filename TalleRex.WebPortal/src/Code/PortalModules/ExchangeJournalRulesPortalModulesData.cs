/*
 * Routes a journal-rules filter through reflection to a method, named by the string in
 * _getMethodName, on a class loaded at run time, and returns the result as a PageDataTableModel.
 * The base class supplies the Type. This class caches the MethodInfo and one target instance on
 * first read and reuses both for every later call.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class ExchangeJournalRulesPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getMethod;
        private object _classObject;
        private readonly string _getMethodName = "GetExchangeAccountsPage";

        public ExchangeJournalRulesPortalModulesData() :
            base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeJournalRulesDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get
            {
                if (_getMethod == null)
                {
                    // A missing method yields null, which is not stored, so each call retries the
                    // lookup. The Invoke below then throws NullReferenceException.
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
                    _classObject = Activator.CreateInstance(Type);
                }

                return _classObject;
            }
        }




        public PageDataTableModel GetExchangeAccountsPage(ExchangeJournalRulesFilter filter)
        {
            object[] methodParams = new object[] { filter };
            // The single filter argument must match the one parameter the target declares. If the
            // target returns another type, the cast throws InvalidCastException.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
        }
    }
}
