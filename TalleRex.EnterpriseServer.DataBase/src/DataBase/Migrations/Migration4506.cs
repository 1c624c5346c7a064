/*
 * Alters UpdatePackageResellerData so that reparenting a package also rebuilds, in one
 * transaction, the PackagesTreeCache rows of that package and each package cached beneath it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4506, "Bug 13328: [Account > Subscriptions] Fix PackageTreeCache on moving customer to reseller")]
    public class Migration4506 : Migration
    {
        public override void Up()
        {
            // Descendants are collected from PackagesTreeCache before their rows are deleted,
            // because here the cache is their only source.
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

	DECLARE @Subtree TABLE (PackageID int)
	INSERT INTO @Subtree (PackageID)
	SELECT PackageID FROM PackagesTreeCache WHERE ParentPackageID = @PackageID
	UNION SELECT @PackageID

	DELETE FROM PackagesTreeCache
	WHERE PackageID IN (SELECT PackageID FROM @Subtree)

	INSERT INTO PackagesTreeCache (ParentPackageID, PackageID)
	SELECT P.PackageID, S.PackageID FROM @Subtree AS S
	CROSS APPLY dbo.PackageParents(S.PackageID) AS P

	COMMIT TRAN
END
            ");
        }

        /// <summary>
        /// Empty, so rolling back keeps the altered procedure.
        /// </summary>
        public override void Down()
        {
        }
    }
}
