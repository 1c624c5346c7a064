/*
 * Supplies the PdfGeneratorTemplateSelectpdf base class with an account statement's HTML template,
 * read through GetResourceContent by name, and a data table holding the statement and its
 * customer. The user and organization controllers arrive as Lazy values and are resolved only when
 * GetDocumentData runs.
 */
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using System;
using System.Collections;

namespace TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments
{
    public class AccountStatementPdfGenerator : PdfGeneratorTemplateSelectpdf
    {
        private readonly string _accountStatementHtmlTemplateName;
        private readonly AccountStatementViewModel _accountStatement;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;

        public AccountStatementPdfGenerator(AccountStatementViewModel accountStatement, Lazy<IUserController> userController, Lazy<IOrganizationController> organizationController)
        {
            _userController = userController;
            // The name is BaseNameSpace followed by the Templates path, so the HTML file has to
            // sit under that namespace for GetResourceContent to find it.
            _accountStatementHtmlTemplateName = BaseNameSpace + ".Templates.AccountStatementNew.html";
            _organizationController = organizationController;
            _accountStatement = accountStatement;
        }

        protected override Hashtable GetDocumentData()
        {
            // The Customer and AccSt entries are set after the TemplateHashtable constructor has
            // run with the same customer.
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
