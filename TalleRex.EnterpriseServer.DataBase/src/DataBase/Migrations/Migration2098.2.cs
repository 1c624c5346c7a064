/*
 * Merges the VPS2012, VPS2016 and VPSForPC resource groups into the single VPS group and then
 * deletes them. Providers, quotas, service items and their types, virtual groups, plan resources
 * and package resources are repointed to VPS before the old groups are removed, so no row is left
 * referring to a deleted group. Item types are matched by DisplayName. VPSForPC providers are
 * dropped rather than moved.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2098, "#1042 Hyper-V - providers")]
	public class Migration2098 : Migration
	{
		/// <summary>
		/// The whole script runs only while a VPSForPC group exists, so once that group is gone a
		/// second run does nothing.
		/// </summary>
		public override void Up()
		{
			// Quotas of VPSForPC, VPS2012 and VPS are deleted, with their HostingPlanQuotas rows
			// removed first. VPS2016 quotas survive: their ItemTypeID is swapped for the VPS type
			// with the same DisplayName, and they move to VPS. ServiceItems are remapped the same
			// way before the old ServiceItemTypes are deleted, since the lookup needs those types.
			// For plan and package resources, a row moves to VPS only when that plan or package
			// has no VPS row yet. A plan holding VPS and VPS2016 keeps its VPS row and loses the
			// other, while a plan holding only VPS2012 has that row moved.
			Execute.Sql(@"
IF EXISTS(SELECT GroupId FROM ResourceGroups WHERE GroupName='VPSForPC')
BEGIN
    DELETE Providers where GroupID IN (SELECT GroupId FROM ResourceGroups WHERE GroupName='VPSForPC');
    
    UPDATE Providers SET GroupID=(SELECT GroupId FROM ResourceGroups WHERE GroupName='VPS') WHERE  groupid in (select groupid from ResourceGroups where GroupName in ('VPS', 'VPS2012', 'VPS2016', 'VPSForPC'));
    
    DELETE FROM HostingPlanQuotas WHERE QuotaID IN (SELECT QuotaID FROM Quotas WHERE GroupID IN (SELECT GroupId FROM ResourceGroups WHERE GroupName IN ('VPSForPC', 'VPS2012', 'VPS')))
    
    DELETE FROM Quotas WHERE GroupID IN (SELECT GroupId FROM ResourceGroups WHERE GroupName IN ('VPSForPC', 'VPS2012', 'VPS'));
    
    UPDATE q
        SET q.ItemTypeID = (SELECT ItemTypeID FROM ServiceItemTypes sit1 JOIN ResourceGroups rg1 ON sit1.GroupID=rg1.GroupID and rg1.GroupName='VPS' WHERE sit1.DisplayName=sit.DisplayName)
    FROM Quotas q
    JOIN  ServiceItemTypes sit ON sit.ItemTypeID = q.ItemTypeID
    JOIN ResourceGroups rg ON sit.GroupID=rg.GroupID AND rg.GroupName in ('VPS2012', 'VPS2016', 'VPSForPC')
    WHERE q.ItemTypeID is not null;

    UPDATE Quotas SET GroupID=(SELECT GroupId FROM ResourceGroups WHERE GroupName='VPS') WHERE GroupID=(SELECT GroupId FROM ResourceGroups WHERE GroupName='VPS2016');

    UPDATE si
        set si.ItemTypeID = (SELECT ItemTypeID FROM ServiceItemTypes sit1 JOIN ResourceGroups rg1 ON sit1.GroupID=rg1.GroupID and rg1.GroupName='VPS' WHERE sit1.DisplayName=sit.DisplayName)
        FROM ServiceItems si
        JOIN  ServiceItemTypes sit ON sit.ItemTypeID = si.ItemTypeID
        JOIN ResourceGroups rg ON sit.GroupID=rg.GroupID AND rg.GroupName in ('VPS2012', 'VPS2016', 'VPSForPC');

    DELETE FROM ServiceItemTypes WHERE GroupId IN (SELECT GroupID  FROM ResourceGroups WHERE GroupName IN ('VPS2012', 'VPS2016', 'VPSForPC'));

    UPDATE VirtualGroups
        SET GroupID = (SELECT GroupId FROM ResourceGroups WHERE GroupName='VPS')
        WHERE GroupID IN (SELECT GroupID  FROM ResourceGroups WHERE GroupName IN ('VPS2012', 'VPS2016', 'VPSForPC'));

    UPDATE hpr
        SET hpr.GroupID = (SELECT GroupId FROM ResourceGroups WHERE GroupName='VPS')
    FROM HostingPlanResources hpr
    WHERE 
        GroupID IN (SELECT GroupID  FROM ResourceGroups WHERE GroupName IN ('VPS2012', 'VPS2016', 'VPSForPC'))
        AND NOT EXISTS(SELECT * FROM HostingPlanResources hpr1 WHERE hpr1.GroupID=(SELECT GroupId FROM ResourceGroups WHERE GroupName='VPS') AND hpr1.PlanID=hpr.PlanId)

    DELETE FROM HostingPlanResources WHERE GroupID IN (SELECT GroupID  FROM ResourceGroups WHERE GroupName IN ('VPS2012', 'VPS2016', 'VPSForPC'));

    UPDATE pr
    SET pr.GroupID = (SELECT GroupId FROM ResourceGroups WHERE GroupName='VPS')
    FROM PackageResources pr
    WHERE 
        GroupID IN (SELECT GroupID  FROM ResourceGroups WHERE GroupName IN ('VPS2012', 'VPS2016', 'VPSForPC'))
        AND NOT EXISTS(SELECT * FROM PackageResources pr1 WHERE pr1.GroupID=(SELECT GroupId FROM ResourceGroups WHERE GroupName='VPS') AND pr1.PackageID=pr.PackageID);
    
    DELETE FROM PackageResources WHERE GroupID IN (SELECT GroupID  FROM ResourceGroups WHERE GroupName IN ('VPS2012', 'VPS2016', 'VPSForPC'));
    
    DELETE FROM ResourceGroups WHERE GroupName IN ('VPS2012', 'VPS2016', 'VPSForPC');

    UPDATE Providers SET DisplayName='Microsoft Hyper-V 2008' WHERE ProviderName='HyperV';

END
GO
            ");
        }

		public override void Down()
		{
		}
	}
}
