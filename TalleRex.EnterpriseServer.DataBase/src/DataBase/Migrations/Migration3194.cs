/*
 * Copies the application pool settings onto every existing service of provider 108, so services
 * created before these defaults existed get the same per-service properties. A cursor walks the
 * ServiceIDs one at a time and, for each one, inserts whichever of the eleven ServiceProperties
 * rows are still missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3194, "#4308: Websites - manage App Pool creation")]
    public class Migration3194 : Migration
    {
        /// <summary>
        /// Up runs the whole loop as one SQL batch. The cursor is declared, opened, drained, closed
        /// and deallocated in the same script, so nothing from it is left behind after the
        /// migration.
        /// </summary>
        public override void Up()
        {
            // Property names here are lower case, unlike the mixed-case names in
            // ServiceDefaultProperties, and the existence checks compare against these lower-case
            // names. The checks run per service, so a service that already has
            // installclassicaspnet20pool = 'false' keeps that value while its missing properties
            // are filled in. WHILE @@FETCH_STATUS = 0 ends once a fetch goes past the last row.
            // The FETCH at the end of the body is what moves the loop forward. If no service uses
            // provider 108, the body never runs.
            base.Execute.Sql(@"DECLARE @serviceID INT
DECLARE service_cursor CURSOR FOR SELECT [ServiceID] FROM [Services] WHERE [ProviderID] = 108
  
OPEN service_cursor  
FETCH NEXT FROM service_cursor INTO @serviceID  

WHILE @@FETCH_STATUS = 0  
BEGIN  
  
IF NOT EXISTS (SELECT * FROM [ServiceProperties] WHERE [ServiceID]=@serviceID AND [PropertyName]='aspnomanagedcodepool')
INSERT [dbo].[ServiceProperties] ([ServiceID], [PropertyName], [PropertyValue]) 
VALUES (@serviceID, N'aspnomanagedcodepool', N'No Managed Code (ASP.NET 5+)')
  
IF NOT EXISTS (SELECT * FROM [ServiceProperties] WHERE [ServiceID]=@serviceID AND [PropertyName]='aspnomanagedcodepooldisplayname')
INSERT [dbo].[ServiceProperties] ([ServiceID], [PropertyName], [PropertyValue]) 
VALUES (@serviceID, N'aspnomanagedcodepooldisplayname', N'No Managed Code (ASP.NET 5+)')
  
IF NOT EXISTS (SELECT * FROM [ServiceProperties] WHERE [ServiceID]=@serviceID AND [PropertyName]='installaspnomanagedcodepool')
INSERT [dbo].[ServiceProperties] ([ServiceID], [PropertyName], [PropertyValue]) 
VALUES (@serviceID, N'installaspnomanagedcodepool', N'true')
  
IF NOT EXISTS (SELECT * FROM [ServiceProperties] WHERE [ServiceID]=@serviceID AND [PropertyName]='classicaspnet20pooldisplayname')
INSERT [dbo].[ServiceProperties] ([ServiceID], [PropertyName], [PropertyValue]) 
VALUES (@serviceID, N'classicaspnet20pooldisplayname', N'ASP.NET 2.0 (Classic)')
  
IF NOT EXISTS (SELECT * FROM [ServiceProperties] WHERE [ServiceID]=@serviceID AND [PropertyName]='installclassicaspnet20pool')
INSERT [dbo].[ServiceProperties] ([ServiceID], [PropertyName], [PropertyValue]) 
VALUES (@serviceID, N'installclassicaspnet20pool', N'true')
  
IF NOT EXISTS (SELECT * FROM [ServiceProperties] WHERE [ServiceID]=@serviceID AND [PropertyName]='integratedaspnet20pooldisplayname')
INSERT [dbo].[ServiceProperties] ([ServiceID], [PropertyName], [PropertyValue]) 
VALUES (@serviceID, N'integratedaspnet20pooldisplayname', N'ASP.NET 2.0 (Integrated)')
  
IF NOT EXISTS (SELECT * FROM [ServiceProperties] WHERE [ServiceID]=@serviceID AND [PropertyName]='installintegratedaspnet20pool')
INSERT [dbo].[ServiceProperties] ([ServiceID], [PropertyName], [PropertyValue]) 
VALUES (@serviceID, N'installintegratedaspnet20pool', N'true')
  
IF NOT EXISTS (SELECT * FROM [ServiceProperties] WHERE [ServiceID]=@serviceID AND [PropertyName]='classicaspnet40pooldisplayname')
INSERT [dbo].[ServiceProperties] ([ServiceID], [PropertyName], [PropertyValue]) 
VALUES (@serviceID, N'classicaspnet40pooldisplayname', N'ASP.NET 4.0 (Classic)')
  
IF NOT EXISTS (SELECT * FROM [ServiceProperties] WHERE [ServiceID]=@serviceID AND [PropertyName]='installclassicaspnet40pool')
INSERT [dbo].[ServiceProperties] ([ServiceID], [PropertyName], [PropertyValue]) 
VALUES (@serviceID, N'installclassicaspnet40pool', N'true')
  
IF NOT EXISTS (SELECT * FROM [ServiceProperties] WHERE [ServiceID]=@serviceID AND [PropertyName]='integratedaspnet40pooldisplayname')
INSERT [dbo].[ServiceProperties] ([ServiceID], [PropertyName], [PropertyValue]) 
VALUES (@serviceID, N'integratedaspnet40pooldisplayname', N'ASP.NET 4.0 (Integrated)')
  
IF NOT EXISTS (SELECT * FROM [ServiceProperties] WHERE [ServiceID]=@serviceID AND [PropertyName]='installintegratedaspnet40pool')
INSERT [dbo].[ServiceProperties] ([ServiceID], [PropertyName], [PropertyValue]) 
VALUES (@serviceID, N'installintegratedaspnet40pool', N'true')

FETCH NEXT FROM service_cursor INTO @serviceID  
END  
  
CLOSE service_cursor  
DEALLOCATE service_cursor
");
        }

        public override void Down()
        {
        }
    }
}
