/*
 * Forwards a call with no arguments to a method on a class loaded by name at run time, and returns
 * its result as a PageDataTableModel. The base class resolves the type. This class caches the
 * MethodInfo in GetUserDataMethod and a single instance in ClassObject, so only the first call
 * pays for the lookup and construction.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class ExchangeDisclaimersPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getUserDataMethod;
        private object _classObject;
        private readonly string _getUserDataMethodName = "GetExchangeDisclaimers";

        public ExchangeDisclaimersPortalModulesData() :
            base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeDisclaimersDataTable")
        {
        }

        protected MethodInfo GetUserDataMethod
        {
            get
            {
                if (_getUserDataMethod == null)
                {
                    _getUserDataMethod = Type.GetMethod(_getUserDataMethodName);
                }

                return _getUserDataMethod;
            }
        }

        protected object ClassObject
        {
            get
            {
                if (_classObject == null)
                {
                    // One instance is created on first use and kept for the life of this object.
                    // Any state the target keeps between calls therefore carries over from one
                    // call to the next.
                    _classObject = Activator.CreateInstance(Type);
                }

                return _classObject;
            }
        }




        public PageDataTableModel GetExchangeDisclaimers()
        {
            // An empty argument array means the target method must declare no parameters.
            // Otherwise Invoke throws TargetParameterCountException.
            object[] methodParams = new object[] { };
            return (PageDataTableModel)GetUserDataMethod.Invoke(ClassObject, methodParams);
        }
    }
}
