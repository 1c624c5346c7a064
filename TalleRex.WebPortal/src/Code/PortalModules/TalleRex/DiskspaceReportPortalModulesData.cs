/*
 * Fetches paged disk space report rows through reflection, calling GetPackagesDiskspacePaged with
 * a DiskspaceReportFilter on a cached instance of the reflected data-table class.
 */
using System;
using TalleRex.WebPortal.Models;
using System.Reflection;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Code.PortalModules.TalleRex
{
    public class DiskspaceReportPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetPackagesDiskspacePaged";

        private MethodInfo _getMethod;
        private object _classObject;


        /// <summary>
        /// The compiler does not check the type name string, so a rename surfaces only at run time.
        /// </summary>
        public DiskspaceReportPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.TalleRex.DiskspaceReportDataTable")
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

        public PageDataTableModel GetPackagesDiskspacePaged(DiskspaceReportFilter filter)
        {
            object[] invokeParams = { filter };
            // A null page from the target passes through the cast as null.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
