/*
 * Renders the agreement acceptance form as HTML inside its frame template. The constructor builds
 * the whole view model up front from the customer, the acceptance record's anti-forgery key and
 * the optional message. GetDocumentData then exposes that model under the single Model key,
 * together with the customer-based TemplateHashtable entries.
 */
using System.Collections;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Users;

// ReSharper disable LocalizableElement

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments
{
    public class MSCloudAgreementFormGenerator : HtmlGeneratorTemplate
    {
        private readonly string _documentHtmlTemplate;
        private readonly MSCloudAgreementViewModel _model;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IUserController> _userController;

        public MSCloudAgreementFormGenerator(UserInfo customer, CloudAgreementAcceptance acceptance, Defer<IUserController> userController, Defer<IOrganizationController> organizationController, string? message = null)
        {
            _userController = userController;
            _documentHtmlTemplate = $"{BaseNameSpace}.Templates.MSCloudAgreementFormWithFrame.html";
            _organizationController = organizationController;
            // The anti-forgery key is read from acceptance, so acceptance must be non-null here. A
            // null message becomes an empty string, so the model never carries null text.
            _model = new MSCloudAgreementViewModel(customer, acceptance.AntiForgeryKey)
                     {
                         AgreementMessage = message ?? "",
                         Acceptance = acceptance
                     };
        }

        protected override Hashtable GetDocumentData()
        {
            // The customer comes from the model, the same one given to the constructor.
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
