/*
 * Sets the type of AgreementUrl in CloudAgreementAcceptances to NVARCHAR(512), so the column can
 * hold agreement URLs of up to 512 characters.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4587, "#13284: [Public Links] Move o365 -> Cloud Agreement to Public Links")]
    public class Migration4587 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
ALTER TABLE [dbo].[CloudAgreementAcceptances] 
ALTER COLUMN [AgreementUrl] NVARCHAR(512)
GO
");
        }

        public override void Down()
        {
        }
    }
}
