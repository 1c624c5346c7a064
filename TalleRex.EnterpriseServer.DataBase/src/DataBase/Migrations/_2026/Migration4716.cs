/*
 * Creates the ArchiveTransferLog table through raw SQL. The CREATE sits inside a check for an
 * existing user table (sys.objects type U) of that name, so running Up against a database that
 * already has the table does nothing. Down throws, so this change cannot be rolled back.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4716L, "#14229. Add ArchiveTransferLog table")]
    public class Migration4716 : FluentMigrator.Migration
    {
        #region Members

        public override void Up()
        {
            // Every row must reference an ExchangeAccountsArchives ID. The foreign key has no ON
            // DELETE rule, so an archive that still has log rows cannot be deleted until those
            // rows are removed.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects
    WHERE object_id = OBJECT_ID(N'[dbo].[ArchiveTransferLog]')
      AND type = N'U')
BEGIN
    CREATE TABLE [dbo].[ArchiveTransferLog] (
        [Id]             INT IDENTITY(1,1) NOT NULL,
        [ArchiveId]      INT NOT NULL,
        [TransferDate]   DATETIMEOFFSET NOT NULL,
        [SourcePath]     NVARCHAR(MAX) NOT NULL,
        [DestinationUrl] NVARCHAR(MAX) NOT NULL,
        CONSTRAINT [PK_ArchiveTransferLog]
            PRIMARY KEY CLUSTERED ([Id]),
        CONSTRAINT [FK_ArchiveTransferLog_ExchangeAccountsArchives]
            FOREIGN KEY ([ArchiveId])
            REFERENCES [dbo].[ExchangeAccountsArchives]([ID])
    )
END
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }

        #endregion Members
    }
}
