/*
 * View model for a cloud agreement page: holds the customer, an anti-forgery key, the message and
 * the acceptance record. It derives a PDF viewer URL on the host that served the agreement, so
 * links stay on that host.
 */
using System;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.o365;
using MSCloudAgreement = TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;

public class MSCloudAgreementViewModel
{
    public MSCloudAgreementViewModel(UserInfo customer, string antiForgeryKey)
    {
        Customer = customer;
        AntiForgeryKey = antiForgeryKey;
    }

    public UserInfo Customer { get; }

    public string AntiForgeryKey { get; }

    public string AgreementMessage { get; set; }

    public MSCloudAgreement.CloudAgreementAcceptance Acceptance { get; set; }

    /// <summary>
    /// Reads Acceptance and its AgreementUrl, so both must be set before this is read or it throws.
    /// </summary>
    public string AgreementPdfUrl
    {
        get
        {
            var domain = Acceptance.AgreementUrl
                .Split('/')
                .Take(3)
                .Aggregate("", (s, s1) => s + s1 + "/");

            var id = HttpUtility.UrlEncode(Acceptance.Id);
            // The whole PDF address is URL-encoded so it travels as one query value of the
            // viewer's file parameter.
            var file = HttpUtility.UrlEncode(domain + "api/CloudAgreementPdf/Get?id=" + id);

            var subUrl = $"api/Shared/PdfViewer/Get?file={file}";
            return domain + subUrl;
        }
    }
}
