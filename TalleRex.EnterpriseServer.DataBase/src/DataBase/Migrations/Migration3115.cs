/*
 * Retires several provider groups. For each group, it hides the resource group, then deletes rows
 * that link to services of that group's provider ids, the services themselves, their default
 * properties and the providers. It then deletes related plan resources, virtual groups or plan
 * quotas, and for some groups empties a per-user table. A few web quotas are hidden rather than
 * deleted.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 3115 sets this script's place in FluentMigrator's ascending run order.
    /// </summary>
    [Migration(3115, "#3187: Remove old providers")]
    public class Migration3115 : Migration
    {
        public override void Up()
        {
            // Within each group, VirtualServices and ServiceItems rows are deleted before Services
            // because they are found by joining through Services. Once those Services rows are
            // gone, the join would match nothing and the dependent rows would remain.
            Execute.Sql(
                @"
  UPDATE Quotas  
SET HideQuota = 1
WHERE QuotaName = 'Web.AspNet11' or QuotaName = 'Web.Asp' or QuotaName = 'Web.Htaccess' or QuotaName = 'Web.CpuThrottleLimit' or QuotaName = 'Web.CpuThrottleUnderLoadLimit';

--HeliconZoo
UPDATE ResourceGroups
SET ShowGroup = 0
WHERE GroupName = 'HeliconZoo';

DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 135;

DELETE from Services WHERE ProviderID = 135;
DELETE from Providers WHERE ProviderID = 135;
DELETE from HostingPlanResources WHERE GroupID = 42
DELETE from VirtualGroups WHERE GroupID = 42

--MsSQL2000, MsSQL2005, MsSQL2008, MySQL4
UPDATE ResourceGroups
SET ShowGroup = 0
WHERE GroupName = 'MsSQL2000' or GroupName = 'MsSQL2005' or GroupName = 'MsSQL2008' or GroupName = 'MySQL4';

DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 5 or ProviderID = 16 or ProviderId = 202 or ProviderID = 6;

DELETE from Services WHERE ProviderID = 5 or ProviderID = 16 or ProviderId = 202 or ProviderID = 6;
DELETE from ServiceDefaultProperties WHERE ProviderID = 5 or ProviderID = 16 or ProviderId = 202 or ProviderID = 6;
DELETE from Providers WHERE ProviderID = 5 or ProviderID = 16 or ProviderId = 202 or ProviderID = 6;
DELETE from HostingPlanResources WHERE GroupID = 5 or GroupID = 10 or GroupId = 22 or GroupID = 6;
DELETE from VirtualGroups WHERE GroupID = 5 or GroupID = 10 or GroupId = 22 or GroupID = 6;

--Statistics
UPDATE ResourceGroups
SET ShowGroup = 0
WHERE GroupName = 'Statistics';

DELETE SI
FROM 
Services S INNER JOIN ServiceItems SI ON
S.ServiceID = SI.ServiceID
WHERE S.ProviderID = 8 or S.ProviderID = 10 or S.ProviderId = 31 or S.ProviderID = 62;

DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 8 or ProviderID = 10 or ProviderId = 31 or ProviderID = 62;

DELETE from Services WHERE ProviderID = 8 or ProviderID = 10 or ProviderId = 31 or ProviderID = 62;
DELETE from ServiceDefaultProperties WHERE ProviderID = 8 or ProviderID = 10 or ProviderId = 31 or ProviderID = 62;
DELETE from Providers WHERE GroupID = 8;

--BlackBerry
UPDATE ResourceGroups
SET ShowGroup = 0
WHERE GroupName = 'BlackBerry';

DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 203 or ProviderID = 204;

DELETE from Services WHERE ProviderID = 203 or ProviderID = 204;
DELETE from ServiceDefaultProperties WHERE ProviderID = 203 or ProviderID = 204;
DELETE from Providers WHERE ProviderID = 203 or ProviderID = 204;
DELETE from BlackBerryUsers;

--OCS
UPDATE ResourceGroups
SET ShowGroup = 0
WHERE GroupName = 'OCS';

DELETE HPQ
  FROM 
Quotas Q INNER JOIN HostingPlanQuotas HPQ ON
Q.QuotaId = HPQ.QuotaID
WHERE Q.GroupID = 32;

DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 205 or ProviderID = 206;

DELETE from Services WHERE ProviderID = 205 or ProviderID = 206;
DELETE from ServiceDefaultProperties WHERE ProviderID = 205 or ProviderID = 206;
DELETE from Providers WHERE ProviderID = 205 or ProviderID = 206;

DELETE from OCSUsers;

--CRM
UPDATE ResourceGroups
SET ShowGroup = 0
WHERE GroupName = 'Hosted CRM' or GroupName = 'Hosted CRM2013';

DELETE HPQ
FROM 
Quotas Q INNER JOIN HostingPlanQuotas HPQ ON
Q.QuotaId = HPQ.QuotaID
WHERE Q.GroupID = 21 or Q.GroupID = 24;

DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 201 or ProviderID = 1201 or ProviderID = 1202 or ProviderID = 1205 or ProviderID = 1404;

DELETE from Services WHERE ProviderID = 201 or ProviderID = 1201 or ProviderID = 1202 or ProviderID = 1205 or ProviderID = 1404;
DELETE from ServiceDefaultProperties WHERE ProviderID = 201 or ProviderID = 1201 or ProviderID = 1202 or ProviderID = 1205 or ProviderID = 1404;
DELETE from Providers WHERE ProviderID = 201 or ProviderID = 1201 or ProviderID = 1202 or ProviderID = 1205 or ProviderID = 1404;
DELETE from CRMUsers;
");
        }

        /// <summary>
        /// Deleted rows cannot be restored here, so Down always throws.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
