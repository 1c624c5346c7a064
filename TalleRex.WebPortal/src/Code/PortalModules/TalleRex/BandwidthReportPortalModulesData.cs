/*
 * Serves paged bandwidth report data by invoking GetPackagesBandwidthPaged through reflection on a
 * data-table class in the TalleRex sub-namespace.
 */
using System;
using TalleRex.WebPortal.Models;
using System.Reflection;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Code.PortalModules.TalleRex
{
    public class BandwidthReportPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetPackagesBandwidthPaged";

        private MethodInfo _getMethod;
        private object _classObject;


        /// <summary>
        /// The second argument is the full type name of the reflected class. Renaming that class
        /// breaks the lookup at run time rather than at compile time.
        /// </summary>
        public BandwidthReportPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.TalleRex.BandwidthReportDataTable")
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


        public PageDataTableModel GetPackagesBandwidthPaged(BandwidthReportFilter filter)
        {
            object[] invokeParams = { filter };
            // The filter goes in as the sole argument.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
