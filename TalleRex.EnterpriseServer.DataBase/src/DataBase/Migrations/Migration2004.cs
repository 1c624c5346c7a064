/*
 * Migration 2004 uses plain UPDATE statements on ServiceItemTypes to point the Unix and MySQL 8
 * database item rows at other type names and at group 53.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Version 2004 runs this script after the provider fixes in 2002 and 2003.
    /// </summary>
    [Migration(2004, "Fix MySql Unix mess")]
    public class Migration2004 : Migration
    {
        /// <summary>
        /// A DisplayName with no matching row updates nothing, so the script can run again with the
        /// same result. MySQL8Database and MySQL8User change only GroupID and keep their TypeName.
        /// Both MySQL8 Unix rows set GroupID and TypeName in a single statement.
        /// </summary>
        public override void Up()
        {
			// Matching is by DisplayName; Unix database and user types map to shared
			// SqlDatabaseUnix and SqlUserUnix types, and all MySQL 8 types move to group 53.
			this.Execute.Sql(@"
UPDATE [dbo].[ServiceItemTypes] SET [TypeName] = N'TalleRex.Providers.Database.SqlDatabaseUnix, TalleRex.Providers.Base' WHERE [DisplayName] = 'MySQL4UnixDatabase'
UPDATE [dbo].[ServiceItemTypes] SET [TypeName] = N'TalleRex.Providers.Database.SqlUserUnix, TalleRex.Providers.Base' WHERE [DisplayName] = 'MySQL4UnixUser'
UPDATE [dbo].[ServiceItemTypes] SET [TypeName] = N'TalleRex.Providers.Database.SqlDatabaseUnix, TalleRex.Providers.Base' WHERE [DisplayName] = 'MySQL5UnixDatabase'
UPDATE [dbo].[ServiceItemTypes] SET [TypeName] = N'TalleRex.Providers.Database.SqlUserUnix, TalleRex.Providers.Base' WHERE [DisplayName] = 'MySQL5UnixUser'
UPDATE [dbo].[ServiceItemTypes] SET [TypeName] = N'TalleRex.Providers.Database.SqlDatabaseUnix, TalleRex.Providers.Base' WHERE [DisplayName] = 'MsSQL2017UnixDatabase'
UPDATE [dbo].[ServiceItemTypes] SET [TypeName] = N'TalleRex.Providers.Database.SqlUserUnix, TalleRex.Providers.Base' WHERE [DisplayName] = 'MsSQL2017UnixUser'

UPDATE [dbo].[ServiceItemTypes] SET [GroupID] = 53 WHERE [DisplayName] = 'MySQL8Database' 
UPDATE [dbo].[ServiceItemTypes] SET [GroupID] = 53 WHERE [DisplayName] = 'MySQL8User'

UPDATE [dbo].[ServiceItemTypes] SET [GroupID] = 53, [TypeName] = N'TalleRex.Providers.Database.SqlDatabaseUnix, TalleRex.Providers.Base' WHERE [DisplayName] = 'MySQL8UnixDatabase' 
UPDATE [dbo].[ServiceItemTypes] SET [GroupID] = 53, [TypeName] = N'TalleRex.Providers.Database.SqlUserUnix, TalleRex.Providers.Base' WHERE [DisplayName] = 'MySQL8UnixUser'
GO
");
        }

        /// <summary>
        /// Down is empty, so rolling back restores neither the old type names nor the old groups.
        /// </summary>
        public override void Down()
        {
        }
    }
}
