/*
 * Exposes two parameterless reflected calls on one class that is loaded by name at run time. Each
 * call has its own cached MethodInfo, resolved from a separate name field on first use. Both calls
 * share the single instance held by ClassObject, so state the target keeps between calls is seen
 * by both. Either call can run first, since each property fills itself on demand. Each result is
 * cast to PageDataTableModel.
 */
using System;
using System.Reflection;
using System.Web;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class ExchangeDomainNamesPortalModulesData : BasePortalModulesData
    {
        /// <summary>
        /// Cached lookup for the first method name. It stays null until
        /// GetExchangeDomainNamesMethod is first read, and stays null if no public method with that
        /// name exists.
        /// </summary>
        private MethodInfo _getExchangeDomainNamesMethod;
        /// <summary>
        /// Cached lookup for the second method name. It is filled independently of the field above,
        /// so one method can resolve while the other does not.
        /// </summary>
        private MethodInfo _getOrganizationDomainNamesMethod;
        private object _classObject;
        private readonly string _getExchangeDomainNamesMethodName = "GetExchangeDomainNames";
        private readonly string _getOrganizationDomainNamesMethodName = "GetOrganizationDomainNames";

        public ExchangeDomainNamesPortalModulesData() :
            base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeDomainNamesDataTable")
        {
        }

        protected MethodInfo GetExchangeDomainNamesMethod
        {
            get
            {
                if (_getExchangeDomainNamesMethod == null)
                {
                    _getExchangeDomainNamesMethod = Type.GetMethod(_getExchangeDomainNamesMethodName);
                }

                return _getExchangeDomainNamesMethod;
            }
        }


        protected MethodInfo GetOrganizationDomainNamesMethod
        {
            get
            {
                if (_getOrganizationDomainNamesMethod == null)
                {
                    _getOrganizationDomainNamesMethod = Type.GetMethod(_getOrganizationDomainNamesMethodName);
                }

                return _getOrganizationDomainNamesMethod;
            }
        }


        protected object ClassObject
        {
            get
            {
                if (_classObject == null)
                {
                    // Both public methods invoke on this one instance. It needs a public
                    // parameterless constructor on the resolved type.
                    _classObject = Activator.CreateInstance(Type);
                }

                return _classObject;
            }
        }




        public PageDataTableModel GetExchangeDomainNames()
        {
            object[] methodParams = new object[] { };
            // The empty argument array requires a target method with no parameters. A mismatch
            // throws TargetParameterCountException.
            return (PageDataTableModel)GetExchangeDomainNamesMethod.Invoke(ClassObject, methodParams);
        }

        public PageDataTableModel GetOrganizationDomainNames()
        {
            object[] methodParams = new object[] { };
            // Same call pattern as above, but on the other cached MethodInfo. Exceptions from the
            // target arrive wrapped in TargetInvocationException.
            return (PageDataTableModel)GetOrganizationDomainNamesMethod.Invoke(ClassObject, methodParams);
        }
    }
}
