using System.Web;

namespace TalleRex.WebPortal.Models.Filters.Documentation.Certificates
{
    /// <summary>
    /// CertificatesLogFilter
    /// </summary>
    public class CertificatesLogFilter : SortedPageDataTableFilter
    {
        /// <summary>
        /// Certificate id
        /// </summary>
        public int CertificateId { get; set; }
    }
}
