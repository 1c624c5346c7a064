/*
 * Narrows the cache invalidation set up by Migration4257. Changes to Packages, PackageQuotas,
 * PackageAddons or HostingPlanQuotas now delete only the CacheAllocatedQuotas rows of packages
 * tied to the changed rows. A change to Quotas still empties the whole cache, since every package
 * holds one cached row per quota. As in 4257, Up picks between a script with WITH (SNAPSHOT) hints
 * and an otherwise identical one without them.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Runs after 4257 and replaces only its trigger bodies; the procedure and function altered
	/// there stay as they were.
	/// </summary>
	[Migration(4258, "#11958: [Db Optimization] Triggers for CacheAllocatedQuotas")]
	public class Migration4258 : Migration
	{
		public override void Up()
		{
			// This is the same switch as in 4257, and both branches must keep identical trigger
			// logic.
			if (MigrationHelper.SupportsMemoryTables(this))
			{
				// For the package-keyed tables, each trigger unions the PackageID values from
				// inserted and deleted, so inserts, deletes and both sides of an update are
				// counted. Each ID goes to PackagesTree with 1, and cache rows are deleted for
				// every package in Packages that it returns. GetPackageAllocatedQuota walks up the
				// parent chain, so a package's cached value goes stale when any package in that
				// chain changes.
				Execute.Sql(@"

ALTER TRIGGER [dbo].[CacheAllocatedQuotaQuotaTrigger]  
ON dbo.Quotas  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WITH (SNAPSHOT)
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackagesTrigger]  
ON dbo.Packages  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WITH (SNAPSHOT) WHERE PackageID IN 
			(SELECT DISTINCT P1.PackageID 
			FROM (SELECT DISTINCT PackageID FROM inserted UNION SELECT DISTINCT PackageID FROM deleted) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackageQuotasTrigger]  
ON dbo.PackageQuotas  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WITH (SNAPSHOT) WHERE PackageID IN 
			(SELECT DISTINCT P1.PackageID 
			FROM (SELECT DISTINCT PackageID FROM inserted UNION SELECT DISTINCT PackageID FROM deleted) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackageAddonsTrigger]  
ON dbo.PackageAddons  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WITH (SNAPSHOT) WHERE PackageID IN 
			(SELECT DISTINCT P1.PackageID 
			FROM (SELECT DISTINCT PackageID FROM inserted UNION SELECT DISTINCT PackageID FROM deleted) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaHostingPlanQuotasTrigger]  
ON dbo.HostingPlanQuotas  
AFTER INSERT, UPDATE, DELETE   
AS  
	IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WITH (SNAPSHOT) WHERE PackageID IN 
			(SELECT DISTINCT P1.PackageID 
			FROM (SELECT DISTINCT PackageID FROM inserted hp JOIN Packages p ON p.PlanID = hp.PlanID UNION SELECT DISTINCT PackageID FROM deleted hp JOIN Packages p ON p.PlanID = hp.PlanID) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO");
			}
			else
			{
				// HostingPlanQuotas has no PackageID, so its trigger first joins the changed rows
				// to Packages on PlanID, turning each changed plan into the packages that use it,
				// and then expands those IDs the same way. For example, updating a quota of a plan
				// held by packages 5 and 9 clears the rows that PackagesTree yields for 5 and for
				// 9.
				Execute.Sql(@"

ALTER TRIGGER [dbo].[CacheAllocatedQuotaQuotaTrigger]  
ON dbo.Quotas  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackagesTrigger]  
ON dbo.Packages  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WHERE PackageID IN 
			(SELECT DISTINCT P1.PackageID 
			FROM (SELECT DISTINCT PackageID FROM inserted UNION SELECT DISTINCT PackageID FROM deleted) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackageQuotasTrigger]  
ON dbo.PackageQuotas  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WHERE PackageID IN 
			(SELECT DISTINCT P1.PackageID 
			FROM (SELECT DISTINCT PackageID FROM inserted UNION SELECT DISTINCT PackageID FROM deleted) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackageAddonsTrigger]  
ON dbo.PackageAddons  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WHERE PackageID IN 
			(SELECT DISTINCT P1.PackageID 
			FROM (SELECT DISTINCT PackageID FROM inserted UNION SELECT DISTINCT PackageID FROM deleted) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaHostingPlanQuotasTrigger]  
ON dbo.HostingPlanQuotas  
AFTER INSERT, UPDATE, DELETE   
AS  
	IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WHERE PackageID IN 
			(SELECT DISTINCT P1.PackageID 
			FROM (SELECT DISTINCT PackageID FROM inserted hp JOIN Packages p ON p.PlanID = hp.PlanID UNION SELECT DISTINCT PackageID FROM deleted hp JOIN Packages p ON p.PlanID = hp.PlanID) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO");
			}
		}

		/// <summary>
		/// Down only throws, so this migration cannot be rolled back and 4257's clear-everything
		/// triggers are not restored.
		/// </summary>
		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
