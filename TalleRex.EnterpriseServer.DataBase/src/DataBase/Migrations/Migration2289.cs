using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Recreates UpdatePackageResellerData, which moves a package under another parent package and
    /// plan. It first checks the actor's rights to that package; without them it raises an error
    /// and changes nothing.
    /// </summary>
    [Migration(2289, "#1564. Reseller - move subaccount to other reseller. Add updating package info for reseller")]
    public class Migration2289 : Migration
    {
        public override void Up()
        {
			// The SET options sit in their own batches ahead of CREATE PROCEDURE, so SQL Server
			// stores those settings with the new procedure.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdatePackageResellerData')
DROP PROCEDURE [dbo].[UpdatePackageResellerData]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[UpdatePackageResellerData]
(
	@ActorID int,
	@PackageID int,
	@ParentPackageID int,
	@PlanID int
)
AS
BEGIN

	IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
	BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
	END

	BEGIN TRAN

	UPDATE Packages 
	SET
		ParentPackageID = @ParentPackageID,
		PlanID = @PlanID
	WHERE
		PackageID = @PackageID

	COMMIT TRAN
END
GO
");
		}

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
