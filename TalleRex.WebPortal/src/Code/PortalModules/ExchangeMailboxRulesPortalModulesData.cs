/*
 * Returns a PageDataTableModel by invoking, with no arguments, a method named in
 * _getUserDataMethodName on a class resolved at run time. The method lookup and the target
 * instance are each created on first use and then held in fields. Every call on one object
 * therefore goes through the same instance.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class ExchangeMailboxRulesPortalModulesData : BasePortalModulesData
    {
        private MethodInfo _getUserDataMethod;
        private object _classObject;
        private readonly string _getUserDataMethodName = "GetExchangeMailboxRules";

        public ExchangeMailboxRulesPortalModulesData() :
            base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeMailboxRulesDataTable")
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
                    // Construction happens once per object through the resolved type's public
                    // parameterless constructor. It throws if the base class could not find the
                    // type.
                    _classObject = Activator.CreateInstance(Type);
                }

                return _classObject;
            }
        }




        public PageDataTableModel GetExchangeMailboxRules()
        {
            object[] methodParams = new object[] { };
            // The empty array requires a target with no parameters. A null return is passed back
            // unchanged, because the cast accepts null.
            return (PageDataTableModel)GetUserDataMethod.Invoke(ClassObject, methodParams);
        }
    }
}
