/*
 * Replaces the UpdatePackageResellerData procedure, which moves a package under a new parent
 * package and plan. The caller must have rights to the package, checked through
 * CheckActorPackageRights.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
	using System;
	using FluentMigrator;


	/// <summary>
	/// #1564. Reseller - move subaccount to other reseller. Add updating package info for reseller
	/// </summary>
	[Migration(2289L, "#1564. Reseller - move subaccount to other reseller. Add updating package info for reseller")]
	public class Migration2289 : Migration
	{
		#region Methods

		/// <summary>
		/// The script drops any existing procedure first, so it can be run again without CREATE
		/// failing.
		/// </summary>
		public override void Up()
		{
			// SQL Server stores the ANSI_NULLS and QUOTED_IDENTIFIER settings with the procedure
			// when it is created, so they are set in earlier batches. If the rights check fails,
			// the procedure raises an error and returns before the transaction starts.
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
			throw new NotImplementedException();
		}

		#endregion
	}
}
