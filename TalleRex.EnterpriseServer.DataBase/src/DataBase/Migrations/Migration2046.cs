/*
 * Copies each subscription's package plan, addon and price details into two tables keyed by
 * subscription id, so a subscription keeps that data after its package or price rows are gone. The
 * script then recreates DeletePackage so that deleting a package detaches and archives its
 * subscriptions before removing the package rows. Finally it drops the foreign key on
 * EcSubscriptions.PriceId. Each GO line ends a batch, which CREATE PROCEDURE needs because it must
 * be the first statement in its batch.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 2046 places this script between 2045 and 2047. Once applied, the runner records the
    /// version and does not run Up again on that database.
    /// </summary>
    [Migration(2046, "Decoupling Subscriptions data")]
    public class Migration2046 : Migration
    {
        public override void Up()
        {
            // The copy INSERTs sit inside the IF NOT EXISTS blocks, so they fill a table only when
            // it is first created. Packages and HostingPlans are inner-joined, so a subscription
            // without a package is not copied. The addon joins are outer joins: with no addon, the
            // three addon columns are NULL. In DeletePackage, subscriptions are nulled and stamped
            // with ArchivedAt before any delete, inside one transaction. The constraint lookup
            // yields NULL when no foreign key exists, and then nothing is dropped.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'U' AND name = 'EcSubscriptionsPackageData')
BEGIN
	CREATE TABLE [dbo].[EcSubscriptionsPackageData](
		[SubscriptionId] int NOT NULL PRIMARY KEY,
		[PackagePlanName] nvarchar(256) NOT NULL,
		[PackagePlanDescription] ntext NULL,
		[PackageAddonPlanName] nvarchar(256) NULL,
		[PackageAddonPlanDescription] ntext NULL,
		[PackageAddonQuantity] int NULL
	) ON [PRIMARY]

	CREATE UNIQUE INDEX IXP_EcSubscriptionsPackageData ON EcSubscriptionsPackageData (SubscriptionId)

	INSERT INTO [dbo].[EcSubscriptionsPackageData]
	SELECT Id, php.PlanName, php.PlanDescription, pahp.PlanName, pahp.PlanDescription, pa.Quantity
	FROM EcSubscriptions s
		JOIN Packages p ON s.PackageId = p.PackageID
		JOIN HostingPlans php ON p.PlanID = php.PlanID
		LEFT OUTER JOIN PackageAddons pa ON s.PackageAddonId = pa.PackageAddonID
		LEFT OUTER JOIN HostingPlans pahp ON pa.PlanID = pahp.PlanID
END
GO

IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'U' AND name = 'EcSubscriptionsPriceData')
BEGIN
	CREATE TABLE [dbo].[EcSubscriptionsPriceData](
		[SubscriptionId] int NOT NULL PRIMARY KEY,
		[Name] [nvarchar](256) NOT NULL,
		[Price] [decimal](18, 2) NULL
	) ON [PRIMARY]

	CREATE UNIQUE INDEX IXP_EcSubscriptionsPriceData ON EcSubscriptionsPriceData (SubscriptionId)

	INSERT INTO [dbo].[EcSubscriptionsPriceData]
	SELECT Id, p.Name, p.Price
	FROM EcSubscriptions s
		JOIN EcProductPrices p ON s.PriceId = p.PriceId
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeletePackage')
DROP PROCEDURE DeletePackage
GO

CREATE PROCEDURE [dbo].[DeletePackage]
(
	@ActorID int,
	@PackageID int
)
AS
BEGIN
	IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
	RAISERROR('You are not allowed to access this package', 16, 1)

	BEGIN TRAN
	
	UPDATE EcSubscriptions SET PackageAddonId = NULL, ArchivedAt=GetDate() WHERE PackageAddonId IN (SELECT PackageAddonID FROM PackageAddons WHERE PackageID = @PackageID);
	UPDATE EcSubscriptions SET PackageId = NULL, ArchivedAt=GetDate() WHERE PackageId = @PackageID;
	
	DELETE FROM PackagesTreeCache
	WHERE
		ParentPackageID = @PackageID OR
		PackageID = @PackageID
	
	DELETE FROM Comments
	WHERE ItemID = @PackageID AND ItemTypeID = 'PACKAGE'

	DELETE FROM PackagesDiskspace
	WHERE PackageID = @PackageID
	
	DELETE FROM PackagesBandwidth
	WHERE PackageID = @PackageID
	
	DELETE FROM PackageSettings
	WHERE PackageID = @PackageID
	
	DELETE FROM Domains
	WHERE PackageID = @PackageID
	
	DELETE FROM PackageIPAddresses
	WHERE PackageID = @PackageID
	
	DELETE FROM ServiceItems
	WHERE PackageID = @PackageID
	
	DELETE FROM GlobalDnsRecords
	WHERE PackageID = @PackageID
	
	DELETE FROM PackageServices
	WHERE PackageID = @PackageID
	
	DELETE FROM PackageQuotas
	WHERE PackageID = @PackageID
	
	DELETE FROM PackageResources
	WHERE PackageID = @PackageID
	
	DELETE FROM Packages
	WHERE PackageID = @PackageID

	COMMIT TRAN
END
GO

DECLARE @ConstraintName nvarchar(200)
SELECT 
    @ConstraintName = KCU.CONSTRAINT_NAME
FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS AS RC 
INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS KCU
    ON KCU.CONSTRAINT_CATALOG = RC.CONSTRAINT_CATALOG  
    AND KCU.CONSTRAINT_SCHEMA = RC.CONSTRAINT_SCHEMA 
    AND KCU.CONSTRAINT_NAME = RC.CONSTRAINT_NAME
WHERE
    KCU.TABLE_NAME = 'EcSubscriptions' AND
    KCU.COLUMN_NAME = 'PriceId'
IF @ConstraintName IS NOT NULL EXEC('alter table EcSubscriptions drop CONSTRAINT ' + @ConstraintName)
GO
");
        }

        /// <summary>
        /// Down issues no SQL, so moving below 2046 keeps the new tables, the rewritten procedure
        /// and the dropped constraint.
        /// </summary>
        public override void Down()
        {
        }
    }
}
