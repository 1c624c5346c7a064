using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4506, "Bug 13328: [Account > Subscriptions] Fix PackageTreeCache on moving customer to reseller")]
    public class Migration4506 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[UpdatePackageResellerData]
(
	@ActorID int,
	@PackageID int,
	@ParentPackageID int,
	@PlanID int
)
AS
BEGIN

	IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
	RAISERROR('You are not allowed to access this package', 16, 1)

	BEGIN TRAN

	UPDATE Packages 
	SET
		ParentPackageID = @ParentPackageID,
		PlanID = @PlanID
	WHERE
		PackageID = @PackageID

	DELETE FROM PackagesTreeCache
	WHERE ParentPackageID = @PackageID OR PackageID = @PackageID

	INSERT INTO PackagesTreeCache (ParentPackageID, PackageID)
	SELECT PackageID, @PackageID FROM dbo.PackageParents(@PackageID)

	COMMIT TRAN
END
            ");
        }

        public override void Down()
        {
        }
    }
}
