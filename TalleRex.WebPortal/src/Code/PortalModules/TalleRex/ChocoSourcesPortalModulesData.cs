/*
 * Returns paged source entries by invoking GetChocoSources through reflection on a target instance
 * that is created on first use and kept for the wrapper's lifetime.
 */
using System;
using TalleRex.WebPortal.Models;
using System.Reflection;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Code.PortalModules.TalleRex
{
    public class ChocoSourcesPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetChocoSources";

        private MethodInfo _getMethod;
        private object _classObject;

        public ChocoSourcesPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.TalleRex.ChocoSourcesDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // A missing method leaves this null, so the Invoke in GetChocoSources throws
            // NullReferenceException.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetChocoSources(ChocoSourcesFilter filter)
        {
            // The filter is wrapped in an array because MethodInfo.Invoke takes its arguments as
            // object[].
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
