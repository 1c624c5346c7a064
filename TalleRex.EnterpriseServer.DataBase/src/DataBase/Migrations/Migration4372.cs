/*
 * Redefines the stored procedure that returns the privileged access requests of one access user,
 * newest first.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

// ReSharper disable once IdentifierTypo
[Migration(4372, "[#12240]. [Documentation > Privileged Access] Reorganize PIM section")]
public class Migration4372 : Migration
{
    public override void Up()
    {
        // ALTER requires the procedure to exist already. The procedure first runs
        // UpdateExpiredPAMRequests so that expired requests are updated before being read. ORDER
        // BY 1 sorts on the first selected column, Id, in descending order.
        Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByAccessUserId]
(
	@AccessUserId int
)
AS
BEGIN
	EXEC [dbo].[UpdateExpiredPAMRequests]

	SELECT [Id]
		,[AccessTokenGuid]
		,[CustomerId]
        ,[AccessUserId]
		,[TimeToLeave]
        ,[AccessStatus]
        ,[Comment]
        ,[CreatedDate]
        ,[UpdatedDate]
        ,[UpdatedBy]
		,[ReasonForElevation]
		,[IPAddress]
	FROM [dbo].[PrivilegedAccessManagementRequest]
	WHERE AccessUserId = @AccessUserId
	ORDER BY 1 DESC
END
go
");
    }

    public override void Down()
    {
    }
}
