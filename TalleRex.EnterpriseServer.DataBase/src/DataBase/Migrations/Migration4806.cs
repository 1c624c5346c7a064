/*
 * Deletes stored UserSettings rows for a fixed list of mail template setting names and leaves rows
 * with other names untouched. Running it again deletes nothing more.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4806, "#12538 Remove unused mail templates: delete orphaned UserSettings rows")]
public class Migration4806 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"
DELETE FROM [dbo].[UserSettings]
WHERE [SettingsName] IN (
    N'AntiVirusAdminLetter',
    N'AntiVirusAccountLetter',
    N'AntiVirusUpdateFailAdminLetter',
    N'AzureInvoiceCreateLetter',
    N'InvoiceHtmlTemplate',
    N'ExchangeHostedEditionOrganizationSummary',
    N'AddManagerAsMemberOfEmptyGroupReportLetter',
    N'UsersMfaReportLetter'
)
");
    }

    /// <summary>
    /// Deleted rows are not kept, so there is nothing to restore.
    /// </summary>
    public override void Down()
    {
        throw new NotSupportedException();
    }
}
