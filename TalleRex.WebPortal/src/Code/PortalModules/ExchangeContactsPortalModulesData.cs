/*
 * Wraps a reflected call to a method named in _getMethodName on a class loaded at run time, taking
 * a contacts filter and returning a PageDataTableModel. GetMethod and ClassObject fill their
 * fields on first read, and that first read requires the base class to have found the type. Every
 * call on one object then goes to the same target instance.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class ExchangeContactsPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getMethod;
        private object _classObject;
        private readonly string _getMethodName = "GetExchangeAccountsPaged";

        public ExchangeContactsPortalModulesData() :
            base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeContactsDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get
            {
                if (_getMethod == null)
                {
                    // If the resolved class has no public method with this name, null is returned
                    // and not cached, so each call repeats the lookup and then fails at Invoke.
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




        public PageDataTableModel GetExchangeAccountsPaged(ExchangeContactsFilter filter)
        {
            object[] methodParams = new object[] { filter };
            // The cast throws InvalidCastException if the target returns another type. A null
            // return passes through as null.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, methodParams);
        }
    }
}
