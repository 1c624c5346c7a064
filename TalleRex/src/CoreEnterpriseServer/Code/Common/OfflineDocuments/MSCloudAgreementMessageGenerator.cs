/*
 * Feeds HtmlGeneratorTemplate with the MSCloudAgreementAcceptedMessage.html template and a
 * TemplateHashtable built from the customer and both controllers, with the message stored under
 * ThankYouMessage. The Lazy controllers are resolved only when GetDocumentData runs.
 */
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using System;
using System.Collections;

namespace TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments
{
    public class MSCloudAgreementMessageGenerator : HtmlGeneratorTemplate
    {
        private readonly string _documentHtmlTemplate;
        private readonly string _message;
        private readonly UserInfo _customer;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;

        public MSCloudAgreementMessageGenerator(UserInfo customer, Lazy<IUserController> userController, Lazy<IOrganizationController> organizationController, string message = null)
        {
            _userController = userController;
            _documentHtmlTemplate = BaseNameSpace + ".Templates.MSCloudAgreementAcceptedMessage.html";
            _organizationController = organizationController;
            // Unlike MSCloudAgreementFormGenerator, an omitted message is stored as null rather
            // than an empty string, so ThankYouMessage holds null in that case.
            _message = message;
            _customer = customer;
        }

        protected override Hashtable GetDocumentData()
        {
            return new TemplateHashtable(_customer, _userController.Value, _organizationController.Value)
            {
                ["ThankYouMessage"] = _message
            };
        }

        protected override string GetDocumentTemplate()
        {
            return GetResourceContent(_documentHtmlTemplate);
        }
    }
}
