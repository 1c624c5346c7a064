/*
 * Removes the provider named CerberusFTP6 from Providers; the preceding SELECT only reads the
 * Services linked to that provider.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3250, "#5661: FTP: move FTP providers to .net core")]
    public class Migration3250 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"SELECT * FROM Services WHERE ProviderID IN (SELECT ProviderID FROM Providers WHERE ProviderName='CerberusFTP6')
GO
DELETE FROM Providers WHERE ProviderName='CerberusFTP6'
GO");
        }

        public override void Down()
        {
        }
    }
}
