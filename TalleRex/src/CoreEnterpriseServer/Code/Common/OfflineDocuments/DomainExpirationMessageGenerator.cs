/*
 * Feeds HtmlGeneratorTemplate with the DomainExpirationMessage.html template and a
 * TemplateHashtable holding the message text and a logo URL. The two-argument constructor sets
 * only the controllers and the template name. The four-argument one chains to it and then stores
 * the message and an optional customer id, so when the shorter one is used, MessageText stays null
 * and the fallback logo is chosen.
 */
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using System;
using System.Collections;

namespace TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments
{
    public class DomainExpirationMessageGenerator : HtmlGeneratorTemplate
    {
        private readonly string _documentHtmlTemplate;
        private readonly string _message;
        private readonly int? _customerId;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;

        public DomainExpirationMessageGenerator(Lazy<IUserController> userController, Lazy<IOrganizationController> organizationController)
        {
            _userController = userController;
            _documentHtmlTemplate = BaseNameSpace + ".Templates.DomainExpirationMessage.html";
            _organizationController = organizationController;
        }

        protected override Hashtable GetDocumentData()
        {
            var data = new TemplateHashtable(_userController.Value, _organizationController.Value)
            {
                ["MessageText"] = _message
            };
            // A customer id selects that customer's logo, and with no id AddLogoUrl gets 1. So a
            // generator built with no id gets the same logo as one built with customerId 1.
            if(_customerId != null)
            {
                data.AddLogoUrl(_customerId.Value);
            } else
            {
                data.AddLogoUrl(1);
            }

            return data;
        }

        protected override string GetDocumentTemplate()
        {
            return GetResourceContent(_documentHtmlTemplate);
        }

        /// <summary>
        /// The controllers fill the TemplateHashtable in GetDocumentData and look up the logo.
        /// </summary>
        public DomainExpirationMessageGenerator(Lazy<IUserController> userController, Lazy<IOrganizationController> organizationController, string message, int? customerId = null)
            : this(userController, organizationController)
        {
            _message = message;
            _customerId = customerId;
        }
    }
}
