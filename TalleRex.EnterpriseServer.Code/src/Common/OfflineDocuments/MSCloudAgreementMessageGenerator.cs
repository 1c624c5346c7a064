/*
 * Renders the HTML confirmation shown once the cloud agreement is accepted. The optional thank-you
 * text goes under ThankYouMessage alongside the customer-based TemplateHashtable entries, and the
 * embedded MSCloudAgreementAcceptedMessage template supplies the layout.
 */
using System.Collections;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments
{
    public class MSCloudAgreementMessageGenerator : HtmlGeneratorTemplate
    {
        private readonly UserInfo _customer;
        private readonly string _documentHtmlTemplate;
        private readonly string _message;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IUserController> _userController;

        /// <summary>
        /// message defaults to null and is stored unchanged, so ThankYouMessage holds null when no
        /// text is given; the form generator substitutes an empty string instead.
        /// </summary>
        public MSCloudAgreementMessageGenerator(UserInfo customer, Defer<IUserController> userController, Defer<IOrganizationController> organizationController, string message = null)
        {
            _userController = userController;
            _documentHtmlTemplate =
                $"{BaseNameSpace}.Templates.MSCloudAgreementAcceptedMessage.html";
            _organizationController = organizationController;
            _message = message;
            _customer = customer;
        }

        protected override Hashtable GetDocumentData()
        {
            // Controllers are read through Value here, on each call, not when the generator is
            // built.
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
