/*
 * Redefines the access-request lookup procedure so that its user filter is optional; because 4375
 * runs after Migration4372, this definition replaces that one.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

// ReSharper disable once IdentifierTypo
[Migration(4375, "[#12240] [Documentation > Privileged Access] Reorganize PIM section")]
public class Migration4375 : Migration
{
    public override void Up()
    {
        // When @AccessUserId is omitted or NULL, the WHERE clause is true for every row, so all
        // requests are returned; when it has a value, only that user's requests are returned. Rows
        // still come highest Id first.
        Execute.Sql(@"ALTER PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByAccessUserId]
(
    @AccessUserId INT = NULL
)
AS
BEGIN
    EXEC [dbo].[UpdateExpiredPAMRequests]

    SELECT
        [Id],
        [AccessTokenGuid],
        [CustomerId],
        [AccessUserId],
        [TimeToLeave],
        [AccessStatus],
        [Comment],
        [CreatedDate],
        [UpdatedDate],
        [UpdatedBy],
        [ReasonForElevation],
        [IPAddress]
    FROM
        [dbo].[PrivilegedAccessManagementRequest]
    WHERE
        @AccessUserId IS NULL OR AccessUserId = @AccessUserId
    ORDER BY
        [Id] DESC
END
GO");
    }

    public override void Down()
    {
    }
}
