/*
 * Supplies the account statement PDF with its HTML template and its data. The constructor only
 * stores the statement, the two controller handles and the resource name. The controllers are read
 * through Value only when GetDocumentData runs, and GetDocumentTemplate loads the embedded
 * template by that name.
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
    public class AccountStatementPdfGenerator : PdfGeneratorTemplateSelectpdf
    {
        private readonly AccountStatementViewModel _accountStatement;
        private readonly string _accountStatementHtmlTemplateName;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IUserController> _userController;

        public AccountStatementPdfGenerator(AccountStatementViewModel accountStatement, Defer<IUserController> userController, Defer<IOrganizationController> organizationController)
        {
            _userController = userController;
            // Joined from BaseNameSpace and a fixed Templates path, so renaming or moving the HTML
            // template means changing this string.
            _accountStatementHtmlTemplateName = $"{BaseNameSpace}.Templates.AccountStatementNew.html";
            _organizationController = organizationController;
            _accountStatement = accountStatement;
        }

        protected override Hashtable GetDocumentData()
        {
            // The customer goes both into the TemplateHashtable constructor and under the Customer
            // key, and the whole statement sits under AccSt, so these key names must match what
            // the template reads.
            return new TemplateHashtable(_accountStatement.Customer, _userController.Value, _organizationController.Value)
                   {
                       ["Customer"] = _accountStatement.Customer,
                       ["AccSt"] = _accountStatement
                   };
        }

        protected override string GetDocumentTemplate()
        {
            return GetResourceContent(_accountStatementHtmlTemplateName);
        }
    }
}
