/*
 * Moves the site, comment and IP address data of time entries into a new TimeEntryPoints table,
 * where each time entry can hold several dated points, and repoints TimeEntryLinks at those
 * points. The SQL runs as three guarded batches in order: create the table, strip the moved
 * columns from TimeEntries, then swap the link foreign key. Each guard lets a rerun skip a
 * finished step, and Down offers no rollback.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations {
    [Migration(4282, "#11882 [Check In\\Out] TimeEntryPoints")]
    public class Migration4282 : Migration {
        public override void Up() {
            // All TimeEntryLinks and TimeEntries rows are deleted, but only while TimeEntryPoints
            // is still absent, so a rerun keeps data entered since; links go first because they
            // reference entries. The Site default constraint has a generated name, so it is looked
            // up in sys.default_constraints and dropped through dynamic SQL, because SQL Server
            // refuses to drop a column that a default is bound to. Deleting a TimeEntries row
            // cascades to its points, while deleting an editor user only sets EditorId to NULL.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'TimeEntryPoints')
BEGIN
	Delete From [dbo].[TimeEntryLinks]

	Delete From [dbo].[TimeEntries]

	CREATE TABLE [dbo].[TimeEntryPoints](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[TimeEntryId] [int] NOT NULL,
		[Type] [int] NOT NULL,
		[Date] [datetimeoffset](7) NOT NULL,
		[Comment] [nvarchar](max) NULL,
		[Site] [int] NOT NULL,
		[IpAddress] [nvarchar](max) NULL,
		[EditorId] [int] NULL,
		[LastUpdated] [datetimeoffset](7) NOT NULL,
	 CONSTRAINT [PK_TimeEntryPoints] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

	ALTER TABLE [dbo].[TimeEntryPoints]  WITH CHECK ADD  CONSTRAINT [FK_TimeEntryPoints_TimeEntries] FOREIGN KEY([TimeEntryId])
	REFERENCES [dbo].[TimeEntries] ([Id])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[TimeEntryPoints] CHECK CONSTRAINT [FK_TimeEntryPoints_TimeEntries]

	ALTER TABLE [dbo].[TimeEntryPoints]  WITH CHECK ADD  CONSTRAINT [FK_TimeEntryPoints_Editor] FOREIGN KEY([EditorId])
	REFERENCES [dbo].[Users] ([UserID])
	ON DELETE SET NULL

	ALTER TABLE [dbo].[TimeEntryPoints] CHECK CONSTRAINT [FK_TimeEntryPoints_Editor]

	CREATE NONCLUSTERED INDEX [IX_TimeEntryPoints] ON [dbo].[TimeEntryPoints]
	(
		[TimeEntryId] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END
GO 

IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'TimeEntries' AND COLUMN_NAME='Site')
BEGIN
	-- Remove Constrait from Site column
	DECLARE @ConstraintName nvarchar(200)
	SELECT @ConstraintName = Name FROM SYS.DEFAULT_CONSTRAINTS
	WHERE PARENT_OBJECT_ID = OBJECT_ID('TimeEntries')
	AND PARENT_COLUMN_ID = (SELECT column_id FROM sys.columns
							WHERE NAME = N'Site'
							AND object_id = OBJECT_ID(N'TimeEntries'))
	IF @ConstraintName IS NOT NULL
	EXEC('ALTER TABLE TimeEntries DROP CONSTRAINT ' + @ConstraintName)

	ALTER TABLE TimeEntries DROP COLUMN [Site]
	ALTER TABLE TimeEntries DROP COLUMN [Comment]
	ALTER TABLE TimeEntries DROP COLUMN [IpAddress]
END
GO

IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS WHERE CONSTRAINT_NAME ='FK_TimeEntryLinks_TimeEntries')
BEGIN
	ALTER TABLE [dbo].[TimeEntryLinks] DROP CONSTRAINT [FK_TimeEntryLinks_TimeEntries]
	
	ALTER TABLE [dbo].[TimeEntryLinks]  WITH CHECK ADD  CONSTRAINT [FK_TimeEntryLinks_TimeEntryPoints] FOREIGN KEY([TimeEntryId])
	REFERENCES [dbo].[TimeEntryPoints] ([Id])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[TimeEntryLinks] CHECK CONSTRAINT [FK_TimeEntryLinks_TimeEntryPoints]
END
GO
");
        }

        /// <summary>
        /// Throws NotSupportedException, so the migration cannot be rolled back and the deleted
        /// rows and dropped columns are not restored.
        /// </summary>
        public override void Down() {
            throw new System.NotSupportedException();
        }
    }
}
