/*
 * Creates ApplicationsWithBlockedUpdates, which links rows of Applications to an optional
 * OrgItemId, only when the table does not exist yet.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4393, "#12720, [MSCP Agent] Implement ability to deploy a Third Party Patching Scheduled Task Locally")]
    public class Migration4393 : Migration
    {
        public override void Up()
        {
            // ON DELETE CASCADE removes these rows when their application is deleted; OrgItemId is
            // nullable and has no foreign key.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'ApplicationsWithBlockedUpdates')
BEGIN
CREATE TABLE [dbo].[ApplicationsWithBlockedUpdates](
    [Id] INT NOT NULL PRIMARY KEY IDENTITY (1,1),
	[ApplicationId] [INT] NOT NULL,
	[OrgItemId] [INT] NULL,  
    FOREIGN KEY (ApplicationId) REFERENCES Applications(Id) ON DELETE CASCADE
)
END
GO
");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
