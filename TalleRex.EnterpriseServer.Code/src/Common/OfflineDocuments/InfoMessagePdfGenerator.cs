/*
 * Renders a plain informational message into a PDF by placing the message under the Message key
 * and laying it into the embedded InfoMessage template. Unlike the other generators here, it takes
 * the user and organization controllers directly rather than as Defer handles, so they must
 * already exist when the generator is built.
 */
using System.Collections;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments
{
    public class InfoMessagePdfGenerator : PdfGeneratorTemplateSelectpdf
    {
        private readonly string _htmlTemplateName;
        private readonly string _message;
        private readonly IOrganizationController _organizationController;
        private readonly IUserController _userController;

        public InfoMessagePdfGenerator(string message, IUserController userController, IOrganizationController organizationController)
        {
            _userController = userController;
            _htmlTemplateName = $"{BaseNameSpace}.Templates.InfoMessage.html";
            _organizationController = organizationController;
            _message = message;
        }

        protected override Hashtable GetDocumentData()
        {
            // No customer is passed to TemplateHashtable, and the message is the single key added
            // here.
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
