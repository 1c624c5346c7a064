/*
 * Passes a collections filter to a paged data-table method reached through reflection and returns
 * the resulting page model, reusing one cached MethodInfo and one target instance per wrapper.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class RDSCollectionsPortalModulesData : BasePortalModulesData
    {
        /// <summary>
        /// This must match the target's public method name character for character, because the
        /// reflection lookup is case-sensitive by default.
        /// </summary>
        private readonly string _getMethodName = "GetRDSCollectonsPaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public RDSCollectionsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.RDSCollectionsDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetRDSCollectonsPaged(RDSCollectionsFilter filter)
        {
            object[] invokeParams = { filter };
            // Exceptions thrown by the target surface wrapped in TargetInvocationException.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
