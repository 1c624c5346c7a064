/*
 * Installs a stored procedure that returns, through an output parameter, the ID of one service
 * under a given parent package whose provider belongs to a named resource group.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2099, "#1074. Space Statistics Page - Add SP GetPackageServiceIDByParentPackageIdAndGroupName")]
    public class Migration2099 : Migration
    {
        public override void Up()
        {
            // The existence check and DROP let the script run again. @ServiceID is set to 0 before
            // the lookup, so it stays 0 when nothing matches. An unknown @GroupName leaves
            // @GroupID NULL, and P.GroupID = NULL never holds, so that case also returns 0.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackageServiceIDByParentPackageIdAndGroupName')
	DROP PROCEDURE [dbo].[GetPackageServiceIDByParentPackageIdAndGroupName]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetPackageServiceIDByParentPackageIdAndGroupName]
(
	@ActorID int,
	@ParentPackageID int,
	@GroupName nvarchar(100),
	@ServiceID int OUTPUT
)
AS
	IF dbo.CheckActorPackageRights(@ActorID, @ParentPackageID) = 0
	RAISERROR('You are not allowed to access this package', 16, 1)
		
	SET @ServiceID = 0

	DECLARE @GroupID int
	SELECT @GroupID = GroupID FROM ResourceGroups
	WHERE GroupName = @GroupName

	SELECT TOP 1
		@ServiceID = PS.ServiceID
	FROM PackageServices AS PS
	INNER JOIN PackagesTreeCache PTC ON PTC.PackageID = PS.PackageID
	INNER JOIN Services AS S ON PS.ServiceID = S.ServiceID
	INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
	WHERE PTC.ParentPackageID = @ParentPackageID AND P.GroupID = @GroupID
RETURN
GO");
        }

        public override void Down()
        {
        }
    }
}
