/*
 * Renders the passwords list view as HTML. A caller-built PasswordsListViewModel is stored as-is
 * and exposed to the template under the Model key. Its Customer feeds the TemplateHashtable
 * constructor along with the two controllers, which are read through Value.
 */
using System.Collections;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments
{
    public class PasswordsListViewFormGenerator : HtmlGeneratorTemplate
    {
        private readonly string _documentHtmlTemplate;
        private readonly PasswordsListViewModel _model;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IUserController> _userController;

        public PasswordsListViewFormGenerator(Defer<IUserController> userController, Defer<IOrganizationController> organizationController, PasswordsListViewModel viewModel)
        {
            _userController = userController;
            _documentHtmlTemplate = $"{BaseNameSpace}.Templates.PasswordsListView.html";
            _organizationController = organizationController;
            // Stored without checks, so a null model makes GetDocumentData fail when it reads
            // Customer.
            _model = viewModel;
        }

        protected override Hashtable GetDocumentData()
        {
            // The customer comes from the model, so the model must have its Customer set before
            // generation.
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
