/*
 * Passes a distribution-list filter to the method named in _getMethodName on a class resolved at
 * run time, and casts the reflected result to PageDataTableModel. The constructor fixes the
 * assembly and class names. The method and instance are looked up once and cached, so every call
 * on one object reaches the same instance.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class ExchangeDistributionListsPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getMethod;
        private object _classObject;
        private readonly string _getMethodName = "GetExchangeAccountsPage";

        public ExchangeDistributionListsPortalModulesData() :
            base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeDistributionListsDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get
            {
                if (_getMethod == null)
                {
                    // GetMethod with only a name matches public methods. Overloads with the same
                    // name on the target type would make this throw AmbiguousMatchException.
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




        public PageDataTableModel GetExchangeAccountsPage(ExchangeDistributionListsFilter filter)
        {
            object[] methodParams = new object[] { filter };
            // The filter is boxed into a one-element array. The reflected method must take exactly
            // one parameter that the filter can be assigned to.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
        }
    }
}
