/*
 * Builds the HTML domain expiration notice. The message text goes into the data table under
 * MessageText, and a logo URL is added for the given customer, or for id 1 when none is given.
 * Controllers are read through Value when the data is built, not in the constructor.
 */
using System.Collections;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments
{
    public class DomainExpirationMessageGenerator : HtmlGeneratorTemplate
    {
        private readonly int? _customerId;
        private readonly string _documentHtmlTemplate;
        private readonly string _message;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IUserController> _userController;

        /// <summary>
        /// customerId is optional; leaving it null selects the fallback logo id in GetDocumentData.
        /// </summary>
        public DomainExpirationMessageGenerator(Defer<IUserController> userController, Defer<IOrganizationController> organizationController, string message, int? customerId = null)
        {
            _userController = userController;
            _organizationController = organizationController;
            _message = message;
            _documentHtmlTemplate = $"{BaseNameSpace}.Templates.DomainExpirationMessage.html";
            _customerId = customerId;
        }

        protected override Hashtable GetDocumentData()
        {
            // Unlike the customer-specific generators, no customer object goes to
            // TemplateHashtable here, only the controllers and the message.
            var model = new TemplateHashtable(_userController.Value, _organizationController.Value)
                        {
                            ["MessageText"] = _message
                        };

            if (_customerId.HasValue)
            {
                model.AddLogoUrl(_customerId.Value);
            }
            else
            {
                // With no customer id, the logo lookup falls back to the literal id 1.
                model.AddLogoUrl(1);
            }

            return model;
        }

        protected override string GetDocumentTemplate()
        {
            return GetResourceContent(_documentHtmlTemplate);
        }
    }
}
