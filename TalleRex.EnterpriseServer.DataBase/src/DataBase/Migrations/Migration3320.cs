/*
 * Renumbers QuotaOrder for the web quotas, matched by QuotaName, into a run from 3 to 37. This
 * places ASP.NET Core, inserted by Migration3318 at 4, at 5. It also places PHP 7 and PHP 8
 * directly after PHP 4 and PHP 5, at 8 and 9.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3320, "#9663. Change Web Quotas order")]
    public class Migration3320 : Migration
    {
        public override void Up()
        {
            // Each UPDATE writes an absolute value to a distinct name, so the statements can run
            // in any order and a rerun gives the same result. A name with no matching row changes
            // nothing, and quotas not named here keep whatever order they had. Migration3322 later
            // shifts orders 23 to 38 up by one, so Web.Headers, set to 23 here, ends at 24.
            // Web.AVStopSharedAppPool, set to 37, ends at 38.
            Execute.Sql(@"
UPDATE [dbo].[Quotas]
SET QuotaOrder = 3
WHERE QuotaName = 'Web.AspNet20'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 5
WHERE QuotaName = 'Web.AspNetCore'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 6
WHERE QuotaName = 'Web.Php4'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 7
WHERE QuotaName = 'Web.Php5'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 8
WHERE QuotaName = 'Web.Php7'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 9
WHERE QuotaName = 'Web.Php8'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 10
WHERE QuotaName = 'Web.Perl'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 11
WHERE QuotaName = 'Web.Python'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 12
WHERE QuotaName = 'Web.CgiBin'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 13
WHERE QuotaName = 'Web.SecuredFolders'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 14
WHERE QuotaName = 'Web.SharedSSL'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 15
WHERE QuotaName = 'Web.Redirections'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 16
WHERE QuotaName = 'Web.HomeFolders'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 17
WHERE QuotaName = 'Web.VirtualDirs'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 18
WHERE QuotaName = 'Web.FrontPage'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 19
WHERE QuotaName = 'Web.Security'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 20
WHERE QuotaName = 'Web.DefaultDocs'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 21
WHERE QuotaName = 'Web.AppPools'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 22
WHERE QuotaName = 'Web.AppPoolsRestart'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 23
WHERE QuotaName = 'Web.Headers'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 24
WHERE QuotaName = 'Web.Errors'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 25
WHERE QuotaName = 'Web.Mime'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 26
WHERE QuotaName = 'Web.ColdFusion'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 27
WHERE QuotaName = 'Web.CFVirtualDirectories'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 28
WHERE QuotaName = 'Web.IPAddresses'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 29
WHERE QuotaName = 'Web.RemoteManagement'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 30
WHERE QuotaName = 'Web.LetsEncryptSSL'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 31
WHERE QuotaName = 'Web.SSL'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 32
WHERE QuotaName = 'Web.EnableSSLOnSiteCreation'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 33
WHERE QuotaName = 'Web.AllowIPAddressModeSwitch'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 34
WHERE QuotaName = 'Web.EnableHostNameSupport'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 35
WHERE QuotaName = 'Web.AVStopWebSite'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 36
WHERE QuotaName = 'Web.AVStopDedicatedAppPool'

UPDATE [dbo].[Quotas]
SET QuotaOrder = 37
WHERE QuotaName = 'Web.AVStopSharedAppPool'
            ");
        }

        public override void Down()
        {
        }
    }
}
