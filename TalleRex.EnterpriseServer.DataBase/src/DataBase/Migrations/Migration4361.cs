/*
 * Creates the CheckInApprovalRequests table, where each row links one TimeEntryPoints row to an
 * approval status and timestamps.
 */
using FluentMigrator;
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4361, "#12635, [Check In/Out] Send Time Entry Approval Request to Authorizers")]
    public class Migration4361 : Migration
    {
        public override void Up()
        {
            // The existence check lets Up rerun without error. Status accepts only Approved,
            // Pending or Declined, and both timestamps default to insert time.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'CheckInApprovalRequests')
BEGIN
    CREATE TABLE [dbo].[CheckInApprovalRequests] (
        Id INT PRIMARY KEY IDENTITY,
        TimeEntryPointId INT NOT NULL FOREIGN KEY REFERENCES TimeEntryPoints(Id),
        Status NVARCHAR(50) NOT NULL CHECK (Status IN ('Approved', 'Pending', 'Declined')),
        CreatedAt DATETIME NOT NULL DEFAULT GETDATE(),
        UpdatedAt DATETIME NOT NULL DEFAULT GETDATE()
    );
END");
        }

        public override void Down()
        {
            // Dropping the table also discards every stored approval request.
            Execute.Sql(@"DROP TABLE [dbo].[CheckInApprovalRequests];");
        }
    }
}
