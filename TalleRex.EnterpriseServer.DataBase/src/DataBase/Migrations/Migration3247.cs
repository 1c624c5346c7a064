/*
 * Creates MissedMailboxItemContents with an identity Id key, a ClassName, an unbounded varchar
 * Content, and a non-unique index on ClassName. The whole block, index included, is skipped when
 * the table already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3247, "#4800: Content of Missed Mailbox messages")]
    public class Migration3247 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'MissedMailboxItemContents')
BEGIN
	CREATE TABLE [dbo].[MissedMailboxItemContents](
		[Id] int NOT NULL IDENTITY,
		[ClassName] nvarchar(256) NOT NULL,
		[Content] varchar(MAX) NOT NULL,
		CONSTRAINT [PK_MissedMailboxItemContents] PRIMARY KEY 
		(
			[Id] ASC
		)
	)

	CREATE INDEX IX_MissedMailboxItemContents ON dbo.MissedMailboxItemContents(ClassName)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
