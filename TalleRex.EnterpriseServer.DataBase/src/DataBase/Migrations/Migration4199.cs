using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Every column is added only when missing, so a partial earlier run can be repeated safely.
    /// All the new columns are nullable, which lets existing rows stay valid.
    /// </summary>
    [Migration(4199, "#10860: [Documentation -> Passwords] Implementation of a Consistent Approval Confirmation for Item Requests")]
    public class Migration4199 : Migration
    {
        public override void Up()
        {
            // The foreign key is added through sp_executesql because RequestReviewedBy does not
            // exist when the batch is compiled. ON DELETE SET NULL clears the reviewer of the
            // access items a user reviewed when that user is deleted; the items stay.
            Execute.Sql(@"
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'RequestReason' AND Object_ID = Object_ID(N'dbo.AccessItems'))
BEGIN
	ALTER TABLE [dbo].[AccessItems]	ADD RequestReason nvarchar(max) NULL
END
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'RequestReviewedBy' AND Object_ID = Object_ID(N'dbo.AccessItems'))
BEGIN
	ALTER TABLE [dbo].[AccessItems]	ADD RequestReviewedBy int NULL;
	exec sp_executesql N'ALTER TABLE [AccessItems] ADD FOREIGN KEY (RequestReviewedBy) REFERENCES Users(UserId) ON DELETE SET NULL';
END
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'RequestReviewedResult' AND Object_ID = Object_ID(N'dbo.AccessItems'))
BEGIN
	ALTER TABLE [dbo].[AccessItems]	ADD RequestReviewedResult bit NULL;
END
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'RequestReviewedDateUtc' AND Object_ID = Object_ID(N'dbo.AccessItems'))
BEGIN
	ALTER TABLE [dbo].[AccessItems]	ADD RequestReviewedDateUtc datetime NULL;
END
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'RequestExpirationDateUtc' AND Object_ID = Object_ID(N'dbo.AccessItems'))
BEGIN
	ALTER TABLE [dbo].[AccessItems]	ADD RequestExpirationDateUtc datetime NULL;
END");
        }

        public override void Down()
        {
        }
    }
}
