/*
 * Feeds the PDF base class the InfoMessage.html template and a TemplateHashtable holding the
 * message under the key Message. It takes the controllers directly rather than as Lazy values, so
 * they must already exist when the generator is built.
 */
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using System.Collections;

namespace TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments
{
    public class InfoMessagePdfGenerator : PdfGeneratorTemplateSelectpdf
    {
        private readonly string _htmlTemplateName;
        private readonly string _message;
        private readonly IUserController _userController;

        private readonly IOrganizationController _organizationController;
        public InfoMessagePdfGenerator(string message, IUserController userController, IOrganizationController organizationController)
        {
            _userController = userController;
            _htmlTemplateName = BaseNameSpace + ".Templates.InfoMessage.html";
            _organizationController = organizationController;
            _message = message;
        }

        protected override Hashtable GetDocumentData()
        {
            // No customer is passed to TemplateHashtable here, only the two controllers.
            return new TemplateHashtable(_userController, _organizationController)
            {
                ["Message"] = _message
            };
        }

        protected override string GetDocumentTemplate()
        {
            return GetResourceContent(_htmlTemplateName);
        }
    }
}
