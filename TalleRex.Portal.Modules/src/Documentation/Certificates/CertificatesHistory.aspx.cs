/*
 * Shows a certificate's version history in a data table and serves the certificate value for one
 * version. Page_Load points the table at DataTableHandler.ashx, naming
 * GetCertificatesHistoryDataSource and the current LinkedItemId. The handler then calls that
 * static method with the request context to build each page of rows. Each row's link passes
 * "id|version" to the client function showCertificate, and GetValue splits that same string to
 * fetch one version's value.
 */
using TalleRex.Core;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using System;
using System.Collections.Generic;

namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesHistory : TalleRexDocumentationModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The URL is assigned before the access check, so the table has its source even when
            // the page stops early with an error.
            CertificatesHistoryDataTable.ApiUrl = $"DataTableHandler.ashx?callMethod=Certificates.GetCertificatesHistoryDataSource&CertificateId={LinkedItemId}";

            var availabilityMessage = CheckAvailableAccess();

            if (!String.IsNullOrEmpty(availabilityMessage))
            {
                messageBox.ShowErrorMessage(availabilityMessage);
                return;
            }
        }

        public static PageDataTableModel GetCertificatesHistoryDataSource(System.Web.HttpContext arg)
        {
            // int.Parse throws on a missing or non-numeric CertificateId; there is no fallback id.
            var id = int.Parse(arg.Request["CertificateId"]);
            var filter = PageDataTableFilter.Bind<SortedPageDataTableFilter>(arg).RestorePageSize();
            var certificates = ES.Services.Certificates.GetCertificatesHistory(id);

            if (certificates == null)
            {
                // A null history gives a null model rather than an empty page.
                return null;
            }

            // Rows are version, a tri-state status ("Enabled", "Disabled" or blank when Enabled is
            // null), NotBefore and Expires as default strings or blank, and the show link. The
            // predicate keeps a row when the query is empty or Version contains it ignoring case,
            // e.g. query "a1" matches version "3A1F".
            return certificates.Apply(filter, o => new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>
                {
                    new DataTableHelper().AddText(o.Version).Build(),
                    new DataTableHelper().AddText(o.Enabled.HasValue ? o.Enabled.Value ? "Enabled" : "Disabled" : "").Build(),
                    new DataTableHelper().AddText(o.NotBefore == null ? "" : "" + o.NotBefore).Build(),
                    new DataTableHelper().AddText(o.Expires == null ? "" : "" + o.Expires).Build(),
                    new DataTableHelper().AddJsLink(link => link.WithJsFunc("showCertificate", $"{id}|{o.Version}").WithText(PortalUtils.GetSharedLocalizedString("TalleRex", "ShowCertificate.Text"))).Build()
                }
            },
            o => string.IsNullOrEmpty(filter.Query) || o.Version.IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Id must be "certificateId|version", the string built by the history row link; "12|abc"
        /// calls GetCertificateValueByIdVersion(12, "abc"). A missing Id or one without '|' throws,
        /// and the value is wrapped under a Data property.
        /// </summary>
        internal static object GetValue(System.Web.HttpContext arg)
        {
            var ids = arg.Request["Id"];
            return new
            {
                Data = ES.Services.Certificates.GetCertificateValueByIdVersion(int.Parse(ids.Split('|')[0]), ids.Split('|')[1])
            };
        }
    }
}
