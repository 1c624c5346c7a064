/*
 * Copies a fixed list of Hyper-V settings from one VPS service's ServiceProperties into
 * UserSettings as VpsPolicy properties of user 1. The list covers CPU limits, template and DVD
 * library paths, disk type, private network addressing, hostname pattern, and start and stop
 * actions.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2123, "HyperV: moving settings from provider to policies")]
    public class Migration2123 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // Only one service is read: TOP 1 with ORDER BY ProviderID DESC picks the service
            // whose provider has the highest ProviderID in the VPS group. The whole copy is
            // skipped once any VpsPolicy CpuReserve row exists, so a rerun adds no duplicates.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM UserSettings WHERE SettingsName='VpsPolicy' AND PropertyName='CpuReserve')
BEGIN
    INSERT INTO UserSettings (UserID, SettingsName, PropertyName, PropertyValue) select 1, 'VpsPolicy', PropertyName, PropertyValue from ServiceProperties WHERE PropertyName IN ('CpuLimit',
        'CpuReserve',
        'CpuWeight',
        'OsTemplatesPath',
        'OsTemplates',
        'DvdLibraryPath',
        'DvdLibrary',
        'VirtualDiskType',
        'PrivateNetworkFormat',
        'PrivateIPAddress',
        'PrivateSubnetMask',
        'PrivateDefaultGateway',
        'PrivatePreferredNameServer',
        'PrivateAlternateNameServer',
        'HostnamePattern',
        'StartAction',
        'StartupDelay',
        'StopAction')
    AND ServiceID IN (SELECT TOP 1 ServiceId FROM Services WHERE ProviderId IN (SELECT ProviderID FROM Providers WHERE GroupID IN (SELECT GroupId FROM ResourceGroups WHERE GroupName='VPS')) ORDER BY ProviderID DESC)
END
GO
");
        }
    }
}
