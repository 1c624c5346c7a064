/*
 * Feeds HtmlGeneratorTemplate with the MSCloudAgreementFormWithFrame.html template and a view
 * model built once in the constructor. The model is made from the customer, the acceptance record
 * and that record's AntiForgeryKey. GetDocumentData places the model under the key Model and
 * passes the model's Customer to TemplateHashtable, so every call sees the same model instance.
 */
using TalleRex.CoreEnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using System;
using System.Collections;

namespace TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments
{
    public class MSCloudAgreementFormGenerator : HtmlGeneratorTemplate
    {
        private readonly string _documentHtmlTemplate;
        private readonly MSCloudAgreementViewModel _model;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;

        public MSCloudAgreementFormGenerator(UserInfo customer, CloudAgreementAcceptance acceptance, Lazy<IUserController> userController, Lazy<IOrganizationController> organizationController, string message = null)
        {
            _userController = userController;
            _documentHtmlTemplate = BaseNameSpace + ".Templates.MSCloudAgreementFormWithFrame.html";
            _organizationController = organizationController;
            // acceptance must be non-null because its AntiForgeryKey is read here. A null message
            // becomes an empty string, so AgreementMessage is never null.
            _model = new MSCloudAgreementViewModel(customer, acceptance.AntiForgeryKey)
            {
                AgreementMessage = message ?? "",
                Acceptance = acceptance
            };
        }

        protected override Hashtable GetDocumentData()
        {
            return new TemplateHashtable(_model.Customer, _userController.Value, _organizationController.Value)
            {
                ["Model"] = _model
            };
        }

        protected override string GetDocumentTemplate()
        {
            return GetResourceContent(_documentHtmlTemplate);
        }
    }
}
