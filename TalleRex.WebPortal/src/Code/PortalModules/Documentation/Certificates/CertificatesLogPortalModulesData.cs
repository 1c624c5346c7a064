/*
 * Serves pages of the certificates log by calling GetCertificatesLogPage through reflection on the
 * Type inherited from the base class. The MethodInfo and the target instance are each created on
 * first use. Every later call on this object then reuses them.
 */
using System;
using System.Reflection;
using System.Web;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Certificates;

namespace TalleRex.WebPortal.Code.PortalModules.Documentation.Certificates
{
    public class CertificatesLogPortalModulesData : BasePortalModulesData
    {
        public CertificatesLogPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.Documentation.Certificates.CertificatesLogDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        /// <summary>
        /// Type.GetMethod matches this name case-sensitively and only among public methods, so the
        /// string must match the target exactly.
        /// </summary>
        readonly string _getMethodName = "GetCertificatesLogPage";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Gets Certificates Log paged
        /// </summary>
        /// <param name="filter">Filter</param>
        public PageDataTableModel GetCertificatesLogPage(CertificatesLogFilter filter)
        {
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
