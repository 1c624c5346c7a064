/*
 * Recreates RDSCollectionUsersResetLocalAdmins, which clears the pending admin flags of one RDS
 * collection's users. When @OnSave is 0 it first applies those flags: rows with AdminNewRecord
 * become local admins, and rows with AdminMarkedForDeletion stop being local admins.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2120, "RDSCollectionUsersResetLocalAdmins updated")]
    public class Migration2120 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // The flag reset must run after the two updates because they pick rows by those same
            // flags. With @OnSave 1, the flags are cleared and IsLocalAdmin is left unchanged.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'RDSCollectionUsersResetLocalAdmins')
DROP PROCEDURE RDSCollectionUsersResetLocalAdmins
GO

CREATE PROCEDURE [dbo].[RDSCollectionUsersResetLocalAdmins]
	@RDSCollectionId INT,
    @OnSave BIT
AS
BEGIN
    IF @OnSave = 0
    BEGIN
        UPDATE RDSCollectionUsers SET IsLocalAdmin = 1 WHERE AdminNewRecord = 1 AND RdsCollectionID = @RDSCollectionId
        UPDATE RDSCollectionUsers SET IsLocalAdmin = 0 WHERE AdminMarkedForDeletion = 1 AND RdsCollectionID = @RDSCollectionId
    END
	
UPDATE RDSCollectionUsers SET AdminMarkedForDeletion = 0, AdminNewRecord = 0 WHERE RdsCollectionID = @RDSCollectionId    
END
GO
");
        }
    }
}
