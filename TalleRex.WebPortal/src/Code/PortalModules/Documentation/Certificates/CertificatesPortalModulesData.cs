/*
 * Returns pages of certificates by reflecting into the inherited Type and invoking its
 * GetCertificatesPage with the filter. The MethodInfo and the instance it runs on are both cached
 * in fields after the first call.
 */
using System;
using System.Reflection;
using System.Web;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Certificates;

namespace TalleRex.WebPortal.Code.PortalModules.Documentation.Certificates
{
    public class CertificatesPortalModulesData : BasePortalModulesData
    {
        public CertificatesPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.Documentation.Certificates.CertificatesDataTable")
        {
        }


        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetCertificatesPage";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Gets Certificates paged
        /// </summary>
        /// <param name="filter">Filter</param>
        public PageDataTableModel GetCertificatesPage(CertificatesFilter filter)
        {
            // An exception thrown by the target arrives wrapped in a TargetInvocationException. A
            // null result passes through the cast as null.
            var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
            return (PageDataTableModel)toReturn;
        }
    }
}
