/*
 * Invokes a parameterless method, found by name, on a class loaded at run time, and returns its
 * result cast to PageDataTableModel. The first call resolves the type through the base class,
 * looks up the method and constructs one instance. Both the method and the instance are kept in
 * fields and reused by later calls.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class ExchangeMailboxPlansPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getUserDataMethod;
        private object _classObject;
        private readonly string _getUserDataMethodName = "GetExchangeMailboxPlans";

        public ExchangeMailboxPlansPortalModulesData() :
            base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeMailboxPlansDataTable")
        {
        }

        protected MethodInfo GetUserDataMethod
        {
            get
            {
                if (_getUserDataMethod == null)
                {
                    // The lookup matches only a public method with this exact name. It throws
                    // AmbiguousMatchException if more than one overload carries the name.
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
                    _classObject = Activator.CreateInstance(Type);
                }

                return _classObject;
            }
        }




        public PageDataTableModel GetExchangeMailboxPlans()
        {
            object[] methodParams = new object[] { };
            // No arguments are passed, so the target must take no parameters. Exceptions raised
            // inside it come back wrapped in TargetInvocationException.
            return (PageDataTableModel)GetUserDataMethod.Invoke(ClassObject, methodParams);
        }
    }
}
