/*
 * Creates two tables for time entries and the links attached to them, each only if dbo has no
 * table of that name yet. A TimeEntries row belongs to an ExchangeAccounts row through UserId, and
 * a NULL EndDate leaves the entry open. A TimeEntryLinks row belongs to a TimeEntries row through
 * TimeEntryId. Both foreign keys cascade on delete, so deleting an account deletes its entries
 * and, through them, their links.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4226, "#11809. [Telrivan] Check In and out - Cynedex side")]
    public class Migration4226 : Migration
    {
        public override void Up()
        {
            // Each IF NOT EXISTS checks only the table name, so when a table already exists its
            // foreign key and index are skipped as well. TimeEntries has to be created first
            // because TimeEntryLinks references it. GO closes each block as a separate batch. The
            // IX_TimeEntries index covers lookups by UserId, or by UserId and Type together.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'TimeEntries')
BEGIN
	CREATE TABLE [dbo].[TimeEntries](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[UserId] [int] NOT NULL,
		[Type] [int] NOT NULL,
		[StartDate] [datetimeoffset](7) NOT NULL,
		[EndDate] [datetimeoffset](7) NULL,
	 CONSTRAINT [PK_TimeEntries] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[TimeEntries]  WITH CHECK ADD  CONSTRAINT [FK_TimeEntries_ExchangeAccounts] FOREIGN KEY([UserId])
	REFERENCES [dbo].[ExchangeAccounts] ([AccountID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[TimeEntries] CHECK CONSTRAINT [FK_TimeEntries_ExchangeAccounts]

	CREATE NONCLUSTERED INDEX [IX_TimeEntries] ON [dbo].[TimeEntries]
	(
		[UserId] ASC,
		[Type] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END
GO

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'TimeEntryLinks')
BEGIN
	CREATE TABLE [dbo].[TimeEntryLinks](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[TimeEntryId] [int] NOT NULL,
		[Type] [int] NOT NULL,
		[Value] [int] NULL,
	 CONSTRAINT [PK_TimeEntryLinks] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[TimeEntryLinks]  WITH CHECK ADD  CONSTRAINT [FK_TimeEntryLinks_TimeEntries] FOREIGN KEY([TimeEntryId])
	REFERENCES [dbo].[TimeEntries] ([Id])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[TimeEntryLinks] CHECK CONSTRAINT [FK_TimeEntryLinks_TimeEntries]

	CREATE NONCLUSTERED INDEX [IX_TimeEntryLinks] ON [dbo].[TimeEntryLinks]
	(
		[TimeEntryId] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END
GO
");
        }

        /// <summary>
        /// Down makes no changes, so rolling back this version keeps both tables and their rows.
        /// </summary>
        public override void Down()
        {
        }
    }
}
