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

        /// <summary>
        /// This constructor leaves the message and customer id unset, so MessageText is null and
        /// the logo for id 1 is used.
        /// </summary>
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
            // Without a customer id the logo for id 1 is added.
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
        /// This constructor sets no controllers, so the TemplateHashtable in GetDocumentData
        /// receives null controllers.
        /// </summary>
        public DomainExpirationMessageGenerator(string message, int? customerId = null)
        {
            _message = message;
            _documentHtmlTemplate = BaseNameSpace + ".Templates.DomainExpirationMessage.html";
            _customerId = customerId;
        }
    }
}
