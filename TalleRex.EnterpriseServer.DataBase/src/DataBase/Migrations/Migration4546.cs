/*
 * Up adds two flag columns to dbo.IntuneSettingsCatalog and then creates a new link table, in that
 * order. Each step first checks the system catalog, so running it against a database that already
 * has the columns or the table skips that part instead of failing. Down is empty, so rolling back
 * past this version keeps both changes.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4546, "Add Deleted and MarkedAsDeprecated fields")]
    public class Migration4546 : Migration
    {
        public override void Up()
        {
            AlterIntuneSettingsCatalogTable();
            CreateConnectWiseIntuneSettingTable();
        }

        private void AlterIntuneSettingsCatalogTable()
        {
            // Both columns are NOT NULL with a named default of 0, so SQL Server fills every
            // existing row with 0 when the column is added. Each IF tests its own column, so a
            // database that has only one of the two gets just the other.
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE Name = N'Deleted' AND Object_ID = Object_ID(N'dbo.IntuneSettingsCatalog'))
BEGIN
    ALTER TABLE dbo.IntuneSettingsCatalog 
        ADD Deleted BIT NOT NULL CONSTRAINT DF_IntuneSettingsCatalog_Deleted DEFAULT(0);
END

IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE Name = N'MarkedAsDeprecated' AND Object_ID = Object_ID(N'dbo.IntuneSettingsCatalog'))
BEGIN
    ALTER TABLE dbo.IntuneSettingsCatalog 
        ADD MarkedAsDeprecated BIT NOT NULL CONSTRAINT DF_IntuneSettingsCatalog_MarkedAsDeprecated DEFAULT(0);
END
GO
");
        }

        private void CreateConnectWiseIntuneSettingTable()
        {
            // The default and foreign key are added inside the same IF as CREATE TABLE, so they
            // are only added when the table is created here. CreatedDate gets getdate() when an
            // insert leaves it out. Only ItemId is a foreign key, to ExchangeOrganizations, and ON
            // DELETE CASCADE removes a row when its organization is deleted. TicketId,
            // IntuneSettingCatalogId and OutdatedType carry no constraint beyond NOT NULL.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseIntuneSetting')
BEGIN
	CREATE TABLE [dbo].[ConnectWiseIntuneSetting](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[TicketId] [int] NOT NULL,
		[IntuneSettingCatalogId] [int] NOT NULL,
        [OutdatedType] [int] NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
	CONSTRAINT [PK_ConnectWiseIntuneSetting] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[ConnectWiseIntuneSetting] ADD  CONSTRAINT [DF_ConnectWiseIntuneSetting_CreatedDate] DEFAULT (getdate()) FOR [CreatedDate]
	ALTER TABLE [dbo].[ConnectWiseIntuneSetting]  WITH CHECK ADD CONSTRAINT [FK_ConnectWiseIntuneSetting_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemId])
	ON DELETE CASCADE
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
