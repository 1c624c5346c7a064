/*
 * Seeds the default properties of provider 108 with display names for the application pool
 * variants, so new services of that provider start with these labels.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3192, "#4308: Websites - manage App Pool creation")]
    public class Migration3192 : Migration
    {
        public override void Up()
        {
            // Each INSERT runs in its own GO batch and adds its row without any existence check.
            // The property values are Unicode literals (N prefix), so the labels are stored as
            // nvarchar text.
            base.Execute.Sql(@"INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) 
VALUES (108, N'AspNoManagedCodePool', N'No Managed Code (ASP.NET 5+)')
GO
INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) 
VALUES (108, N'ClassicAspNet20PoolDisplayName', N'ASP.NET 2.0 (Classic)')
GO
INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) 
VALUES (108, N'IntegratedAspNet20PoolDisplayName', N'ASP.NET 2.0 (Integrated)')
GO
INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) 
VALUES (108, N'ClassicAspNet40PoolDisplayName', N'ASP.NET 4.0 (Classic)')
GO
INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) 
VALUES (108, N'IntegratedAspNet40PoolDisplayName', N'ASP.NET 4.0 (Integrated)')
GO
");
        }

        public override void Down()
        {
        }
    }
}
