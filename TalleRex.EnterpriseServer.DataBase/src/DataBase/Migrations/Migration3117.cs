/*
 * Deletes VirtualServices rows linked to services of the provider ids retired in Migration3115,
 * grouped under the same labels.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3117, "#3187: Remove old providers(removed from VirtualServices table)")]
    public class Migration3117 : Migration
    {
        public override void Up()
        {
            // Rows are found by joining through Services, so only links whose Services row still
            // exists are removed. Links whose service is already gone are not matched.
            Execute.Sql(
                @"
--HeliconZoo
DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 135;


--MsSQL2000, MsSQL2005, MsSQL2008, MySQL4
DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 5 or ProviderID = 16 or ProviderId = 202 or ProviderID = 6;

--Statistics
DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 8 or ProviderID = 10 or ProviderId = 31 or ProviderID = 62;

--BlackBerry
DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 203 or ProviderID = 204;

--OCS
DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 205 or ProviderID = 206;

--CRM
DELETE VS
FROM 
Services S INNER JOIN VirtualServices VS ON
S.ServiceID = VS.ServiceID
WHERE ProviderID = 201 or ProviderID = 1201 or ProviderID = 1202 or ProviderID = 1205 or ProviderID = 1404;
");
        }

        /// <summary>
        /// Down always throws, so a rollback cannot pass this version.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
