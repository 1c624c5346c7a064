/*
 * Exposes certificate records as a web service that answers both as a classic ASMX service
 * (WebMethod) and as a WCF service (OperationContract), with WebGet or WebInvoke giving each
 * operation its HTTP verb for REST callers. Every method is a one-line pass-through. Its arguments
 * go unchanged to CertificatesController, or to CertificatesLogController for the log query, and
 * the result comes straight back, so this class does no validation, paging arithmetic or access
 * check. The class holds no state, so each call stands alone. Certificate bytes and their password
 * travel as separate arguments on add and update, and each is read back through its own method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using Microsoft.Web.Services3;
using TalleRex.Core.Web.Security;
using TalleRex.EnterpriseServer.Base.Constants;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Documentation.Certificates;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;

namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// The namespace URI matches the one in ServiceContract, as in the other services here, so SOAP
    /// and WCF clients see one contract namespace. AspNetCompatibilityRequirements set to Required
    /// means the WCF endpoint only activates when the host runs with ASP.NET compatibility enabled.
    /// The WSE PolicyAttribute applies the configured policy named ServerPolicy.
    /// </summary>
    [WebServiceAttribute(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [PolicyAttribute("ServerPolicy")]
    public class esCertificates : System.Web.Services.WebService
    {
        [WebGet]
        [WebMethod]
        [OperationContract]
        public CertificatesPaged GetCertificatesPaged(int userId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted)
        {
            // startRow and maximumRows are forwarded with no range check here, and showDeleted is
            // passed through so that the controller decides whether deleted certificates appear in
            // the page.
            return CertificatesController.GetCertificatesPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows, tagType, tagTypeId, showDeleted);
        }

        [WebInvoke(Method = "POST")]
        [OperationContract]
        [WebMethod]
        public int AddCertificate(string description, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, byte[] cert, string password)
        {
            // cert carries the raw certificate bytes and password its password, and both are
            // handed over exactly as received. The int returned is whatever the controller yields
            // for the new record.
            return CertificatesController.AddCertificate(description, isPrivate, userId, tagTypes, linkedItemType, createdDate, updatedDate, createdBy, updatedBy, cert, password);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteCertificate(int id)
        {
            // Mapped to HTTP DELETE for REST callers, while the SOAP path reaches the same
            // controller call.
            CertificatesController.DeleteCertificate(id);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public void DisableCertificate(int id)
        {
            // Bound with WebGet, so a REST client triggers this with a GET request that carries id
            // in the query string.
            CertificatesController.DisableCertificate(id);
        }


        [WebMethod]
        [OperationContract]
        [WebGet]
        public void EnableCertificate(int id)
        {
            // Counterpart of DisableCertificate: both take only the id and return nothing, so a
            // failure can reach the caller only as a fault.
            CertificatesController.EnableCertificate(id);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public Certificate GetCertificateById(int id)
        {
            return CertificatesController.GetCertificateById(id);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public CertificateHistory[] GetCertificatesHistory(int id)
        {
            // Returns a plain array rather than a paged result, so the whole history for the id
            // comes back in one response.
            return CertificatesController.GetCertificatesHistory(id);
        }


        [WebInvoke(Method = "PATCH")]
        [WebMethod]
        [OperationContract]
        public void UpdateCertificate(int certificateId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, byte[] cert , string password)
        {
            // This form takes userId and createdDate but no tags. userId and updatedBy are both
            // int, so swapping them in the forwarded call would still compile, and the argument
            // order must be kept matching the controller.
            CertificatesController.UpdateCertificate(certificateId, description, isPrivate, userId, createdDate, updatedDate, updatedBy, cert, password);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateCertificateWithTags(int certificateId, string description, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, byte[] cert, string password)
        {
            // Tag changes go through this form, which drops userId and the two dates. cert and
            // password are forwarded along with selectedTags.
            CertificatesController.UpdateCertificateWithTags(certificateId, description, isPrivate, selectedTags, updatedBy, cert, password);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public CertificatesLogPaged GetCertificatesLogPaged(int noteId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {            
            // This is the only call in the class routed to CertificatesLogController rather than
            // CertificatesController.
            return CertificatesLogController.GetCertificatesLogPaged(noteId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public byte[] GetCertificateValueById(int id)
        {            
            // Returns the stored bytes through a call of their own, separate from
            // GetCertificateById.
            return CertificatesController.GetCertificateValueById(id);
        }
        [WebMethod]
        [OperationContract]
        [WebGet]
        public string GetPasswordValueById(int id)
        {
            // Reads the password for the certificate through CertificatesController and pairs with
            // GetCertificateValueById, which returns the bytes.
            return CertificatesController.GetPasswordValueById(id);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public byte[] GetCertificateValueByIdVersion(int id, string version)
        {            
            // version is passed on as an unparsed string, so its accepted format is set by the
            // controller.
            return CertificatesController.GetCertificateValueByIdVersion(id, version);
        }

        [OperationContract]
        [WebMethod]
        [WebInvoke(Method = "PATCH")]
        public void SetRequiresAuthorization(List<int> ids, bool required)
        {
            // The same required value goes with the whole list of ids in a single controller call.
            CertificatesController.SetRequiresAuthorization(ids, required);
        }
    }
}
