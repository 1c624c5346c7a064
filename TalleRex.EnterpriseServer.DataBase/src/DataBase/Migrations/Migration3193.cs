/*
 * Adds more default properties for provider 108: the display name of the no-managed-code pool,
 * plus five Install flags, one for each pool variant, all set to the string 'true'. Each insert is
 * guarded, so running the script again leaves existing rows untouched.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3193, "#4308: Websites - manage App Pool creation")]
    public class Migration3193 : Migration
    {
        public override void Up()
        {
            // Every block looks for a row with the same ProviderID and PropertyName before it
            // inserts, which makes the migration idempotent. For example, if
            // InstallClassicAspNet20Pool already exists with the value 'false', it stays 'false'
            // and no second row is added. The flags are stored as text, not as bit values.
            base.Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID]=108 AND [PropertyName]='AspNoManagedCodePoolDisplayName')
INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) 
VALUES (108, N'AspNoManagedCodePoolDisplayName', N'No Managed Code (ASP.NET 5+)')
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID]=108 AND [PropertyName]='InstallAspNoManagedCodePool')
INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) 
VALUES (108, N'InstallAspNoManagedCodePool', N'true')
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID]=108 AND [PropertyName]='InstallClassicAspNet20Pool')
INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) 
VALUES (108, N'InstallClassicAspNet20Pool', N'true')
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID]=108 AND [PropertyName]='InstallIntegratedAspNet20Pool')
INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) 
VALUES (108, N'InstallIntegratedAspNet20Pool', N'true')
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID]=108 AND [PropertyName]='InstallClassicAspNet40Pool')
INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) 
VALUES (108, N'InstallClassicAspNet40Pool', N'true')
GO
IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID]=108 AND [PropertyName]='InstallIntegratedAspNet40Pool')
INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) 
VALUES (108, N'InstallIntegratedAspNet40Pool', N'true')
GO

");
        }

        public override void Down()
        {
        }
    }
}
