using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Rename CheckInApprovalRequests.UserId to AccountId and CheckInHistory.CheckInUserId to CheckInAccountId.
    ///
    /// These columns actually store AccountIDs (FK to ExchangeAccounts.AccountID), not USR_ UserIDs.
    /// The original names suggested UserId, causing confusion. Renaming for clarity.
    /// </summary>
    [Migration(4681, "Rename CheckInApprovalRequests.UserId to AccountId and CheckInHistory.CheckInUserId to CheckInAccountId for clarity")]
    public class Migration4681 : Migration
    {
        /// <summary>
        /// Order matters: the foreign key on CheckInUserId is dropped before the rename and
        /// recreated on the new name afterwards. Every step checks state first, so rerunning after
        /// a partial failure finishes the work.
        /// </summary>
        public override void Up()
        {
            // Rename CheckInApprovalRequests.UserId to AccountId
            Execute.Sql(@"
IF COL_LENGTH('dbo.CheckInApprovalRequests', 'UserId') IS NOT NULL
   AND COL_LENGTH('dbo.CheckInApprovalRequests', 'AccountId') IS NULL
BEGIN
    EXEC sp_rename N'[dbo].[CheckInApprovalRequests].[UserId]', N'AccountId', 'COLUMN'
END
");

            // Rename CheckInHistory.CheckInUserId to CheckInAccountId
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.foreign_keys WHERE name = 'FK_CheckInHistory_CheckInUserId_ExchangeAccounts_AccountID')
BEGIN
    ALTER TABLE [dbo].[CheckInHistory] DROP CONSTRAINT [FK_CheckInHistory_CheckInUserId_ExchangeAccounts_AccountID]
END
");

            // Renames only when the old column exists and the new one does not, so a database
            // already holding CheckInAccountId is left as is.
            Execute.Sql(@"
IF COL_LENGTH('dbo.CheckInHistory', 'CheckInUserId') IS NOT NULL
   AND COL_LENGTH('dbo.CheckInHistory', 'CheckInAccountId') IS NULL
BEGIN
    EXEC sp_rename N'[dbo].[CheckInHistory].[CheckInUserId]', N'CheckInAccountId', 'COLUMN'
END
");

            // Re-add the FK constraint with the new column name
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = 'FK_CheckInHistory_CheckInAccountId_ExchangeAccounts_AccountID')
BEGIN
    ALTER TABLE [dbo].[CheckInHistory]
    ADD CONSTRAINT [FK_CheckInHistory_CheckInAccountId_ExchangeAccounts_AccountID]
    FOREIGN KEY ([CheckInAccountId]) REFERENCES [dbo].[ExchangeAccounts] ([AccountID])
END
");
        }

        /// <summary>
        /// No rollback; restoring the old names would need the rename and constraint steps reversed
        /// by hand.
        /// </summary>
        public override void Down()
        {
        }
    }
}
