/*
 * Rebuilds seven indexes on DeviceUsers, Device, StorageSpaceFolders, O365UserLicenses and
 * IpGeolocationData. Each is dropped in its own batch when an index of that name exists, then
 * created again, so rerunning the script replaces the indexes rather than failing on them.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3084, "Optimize Panel - add indexes")]
    public class Migration3084 : Migration
    {
        public override void Up()
        {
            // Key column order decides which lookups an index serves. (DeviceId, LastHeartbeat)
            // supports filtering on DeviceId alone, or on DeviceId with a LastHeartbeat range or
            // order, but not on LastHeartbeat alone. StorageSpaceFolders gets both (ItemId,
            // Domain, FolderType) and (Domain, FolderType): the first cannot seek on Domain
            // without ItemId, while the second can and also carries ItemId as an included column.
            // INCLUDE columns such as Device.Name are stored in the index leaf, so queries reading
            // them skip the table lookup.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_DeviceUsers_DeviceId_LastHeartbeat')
BEGIN
	DROP INDEX IX_DeviceUsers_DeviceId_LastHeartbeat ON [DeviceUsers]
END
GO
CREATE INDEX IX_DeviceUsers_DeviceId_LastHeartbeat ON [DeviceUsers] ([DeviceId], [LastHeartbeat])
GO

IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_Device_Deleted')
BEGIN
	DROP INDEX IX_Device_Deleted ON [Device]
END
GO
CREATE INDEX IX_Device_Deleted ON [Device] ([Deleted]) INCLUDE ([Name], [ItemID])
GO

IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_StorageSpaceFolders_StorageSpaceId')
BEGIN
	DROP INDEX IX_StorageSpaceFolders_StorageSpaceId ON [StorageSpaceFolders]
END
GO
CREATE INDEX IX_StorageSpaceFolders_StorageSpaceId ON [StorageSpaceFolders] ([StorageSpaceId]) INCLUDE ([FsrmQuotaSizeBytes])
GO

IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_O365UserLicenses_OfferId_IsExternal')
BEGIN
	DROP INDEX IX_O365UserLicenses_OfferId_IsExternal ON O365UserLicenses
END
GO
CREATE INDEX IX_O365UserLicenses_OfferId_IsExternal ON O365UserLicenses ([OfferId], [IsExternal]) INCLUDE ([AccountId])
GO

IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_StorageSpaceFolders_ItemId_Domain_FolderType')
BEGIN
	DROP INDEX IX_StorageSpaceFolders_ItemId_Domain_FolderType ON [StorageSpaceFolders]
END
GO
CREATE INDEX IX_StorageSpaceFolders_ItemId_Domain_FolderType ON [StorageSpaceFolders] ([ItemId], [Domain], [FolderType])
GO

IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_StorageSpaceFolders_Domain_FolderType')
BEGIN
	DROP INDEX IX_StorageSpaceFolders_Domain_FolderType ON [StorageSpaceFolders]
END
GO
CREATE INDEX IX_StorageSpaceFolders_Domain_FolderType ON [StorageSpaceFolders] ([Domain], [FolderType]) INCLUDE ([ItemId])
GO

IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_IpGeolocationData_ExternalIp')
BEGIN
	DROP INDEX IX_IpGeolocationData_ExternalIp ON [IpGeolocationData]
END
GO
CREATE INDEX IX_IpGeolocationData_ExternalIp ON [IpGeolocationData] ([ExternalIp])
GO
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
