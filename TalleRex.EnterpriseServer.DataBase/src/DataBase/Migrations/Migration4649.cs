/*
 * Replaces the body of the SQL Server scalar function dbo.CalculateQuotaUsage, which returns how
 * much of one quota a package uses. Up sends one ALTER FUNCTION script through FluentMigrator's
 * Execute.Sql. Inside, the function branches on the quota ID or on the quota name. Most branches
 * count or sum rows of the packages that PackagesTreeCache lists under @PackageID as parent. Quota
 * 100000 counts every matching ExchangeMailboxRules row regardless of package, and 102210 and
 * VPS2016.NumberOfVirtualNetworks filter on PackageId directly. Down throws, so the runner cannot
 * migrate back past this version.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// FluentMigrator applies migrations in ascending order of this number, so 4649 runs after every
/// lower version. Once it is recorded as applied in the version table, the runner does not run it
/// again. The description text is stored with the version.
/// </summary>
[Migration(4649, "Fix calculation Microsoft External licenses quota usage")]
public class Migration4649 : Migration
{
    public override void Up()
    {
        // The IF/ELSE IF chain stops at the first match, and the name tests sit between ID tests,
        // so a quota reaches a name or prefix branch only if no earlier ID matched. For 754, two
        // VPS items with RamSize 2048 and 4096 give @Result1 = 6144. If the second item also has
        // dynamic memory enabled with maximum 8192, @Result2 = 8192 and wins; without it, 6144 > 0
        // returns 6144. A name 'Mos.O.X' counts licenses with OfferId 'X'. 'ServiceLevel.Gold'
        // counts accounts at the level named 'Gold', and gives 0 when no level has that name.
        Execute.Sql(@"
ALTER FUNCTION [dbo].[CalculateQuotaUsage]
(
    @PackageID int,
    @QuotaID int
)
RETURNS int
AS
    BEGIN

        DECLARE @QuotaTypeID int
        DECLARE @QuotaName nvarchar(120)
        SELECT @QuotaTypeID = QuotaTypeID, @QuotaName = QuotaName FROM Quotas
        WHERE QuotaID = @QuotaID

        IF @QuotaTypeID NOT IN (2,4)
            RETURN 0

        DECLARE @Result int;
        DECLARE @Result1 int;
        DECLARE @Result2 int;

        IF @QuotaID = 52 
            SET @Result = dbo.CalculatePackageDiskspace(@PackageID)
        ELSE IF @QuotaID = 51 
            SET @Result = dbo.CalculatePackageBandwidth(@PackageID)
        ELSE IF @QuotaID = 53 
            SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
                INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
                WHERE IsSubDomain = 0 AND IsInstantAlias = 0 AND IsDomainPointer = 0 AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 54 
            SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
                INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
                WHERE IsSubDomain = 1 AND IsInstantAlias = 0 AND IsDomainPointer = 0 AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 220 
            SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
                INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
                WHERE IsDomainPointer = 1 AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 71 
            SET @Result = (SELECT COUNT(S.ScheduleID) FROM PackagesTreeCache AS PT
                INNER JOIN Schedule AS S ON S.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)		
        ELSE IF @QuotaID = 754 BEGIN 

            SET @Result1 = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                            INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                            INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                            INNER JOIN ServiceItemTypes AS SIT ON SI.ItemTypeID = SIT.ItemTypeID
                            INNER JOIN ResourceGroups AS RG ON SIT.GroupID = RG.GroupID AND RG.GroupName = 'VPS'
                            WHERE SIP.PropertyName = 'RamSize' AND PT.ParentPackageID = @PackageID)
            SET @Result2 = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                            INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                            INNER JOIN ServiceItemProperties AS SIP2 ON 
                                SIP2.ItemID = SI.ItemID AND SIP2.PropertyName = 'DynamicMemory.Enabled' AND SIP2.PropertyValue = 'True'
                            INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                            INNER JOIN ServiceItemTypes AS SIT ON SI.ItemTypeID = SIT.ItemTypeID
                            INNER JOIN ResourceGroups AS RG ON SIT.GroupID = RG.GroupID AND RG.GroupName = 'VPS'
                            WHERE SIP.PropertyName = 'DynamicMemory.Maximum' AND PT.ParentPackageID = @PackageID)
            SET @Result = CASE WHEN isnull(@Result1,0) > isnull(@Result2,0) THEN @Result1 ELSE @Result2 END
        END
        ELSE IF @QuotaID = 755 
            SET @Result = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                            INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                            INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                            INNER JOIN ServiceItemTypes AS SIT ON SI.ItemTypeID = SIT.ItemTypeID
                            INNER JOIN ResourceGroups AS RG ON SIT.GroupID = RG.GroupID AND RG.GroupName = 'VPS'
                            WHERE SIP.PropertyName = 'HddSize' AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 753 
            SET @Result = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                            INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                            INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                            INNER JOIN ServiceItemTypes AS SIT ON SI.ItemTypeID = SIT.ItemTypeID
                            INNER JOIN ResourceGroups AS RG ON SIT.GroupID = RG.GroupID AND RG.GroupName = 'VPS'
                            WHERE SIP.PropertyName = 'CpuCores' AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 761 
            SET @Result = (SELECT COUNT(PIP.PackageAddressID) FROM PackageIPAddresses AS PIP
                            INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
                            INNER JOIN PackagesTreeCache AS PT ON PIP.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID AND IP.PoolID = 3)
        ELSE IF @QuotaID = 100 
            SET @Result = (SELECT COUNT(PIP.PackageAddressID) FROM PackageIPAddresses AS PIP
                            INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
                            INNER JOIN PackagesTreeCache AS PT ON PIP.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID AND IP.PoolID = 2)
        ELSE IF @QuotaID = 206 
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND EA.AccountType IN (1,5,6,7))
        ELSE IF @QuotaID = 78 
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID 
                AND EA.AccountType IN (1,5,6)
                AND EA.MailboxPlanId IS NOT NULL)
        ELSE IF @QuotaName = 'Exchange2013.SharedMailboxes'
            SET @Result = (SELECT COUNT(ea.AccountID) FROM ExchangeAccounts AS ea
                INNER JOIN ServiceItems  si ON ea.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache pt ON si.PackageID = pt.PackageID
                WHERE pt.ParentPackageID = @PackageID 
                AND ea.AccountType IN (10)
                AND ea.MailboxPlanId IS NOT NULL)
        ELSE IF @QuotaName = 'Exchange2013.ResourceMailboxes'
            SET @Result = (SELECT COUNT(ea.AccountID) FROM ExchangeAccounts AS ea
                INNER JOIN ServiceItems  si ON ea.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache pt ON si.PackageID = pt.PackageID
                WHERE pt.ParentPackageID = @PackageID 
                AND ea.AccountType IN (5,6)
                AND ea.MailboxPlanId IS NOT NULL)
        ELSE IF @QuotaName = 'HostedSolution.AdSyncUsers'
            SET @Result = (SELECT COUNT(ru.ID) FROM RemoteAdUsers AS ru
                INNER JOIN DeviceItemView di ON di.ID = ru.DeviceId
                INNER JOIN ServiceItems  si ON di.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache pt ON si.PackageID = pt.PackageID
                WHERE pt.ParentPackageID = @PackageID 
                AND isnull(ru.MappedAccountId, 0) > 0)
        ELSE IF @QuotaName = 'Exchange2013.SenderBasedRoutingDomains'
            SET @Result = (SELECT COUNT(s.ID) FROM SenderBasedRoutingDomains AS s
                INNER JOIN Domains d ON d.DomainId = s.DomainId
                INNER JOIN PackagesTreeCache pt ON pt.PackageID = d.PackageID
                WHERE pt.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 77 
            SET @Result = (SELECT SUM(B.MailboxSizeMB) FROM ExchangeAccounts AS EA 
            INNER JOIN ExchangeMailboxPlans AS B ON EA.MailboxPlanId = B.MailboxPlanId 
            INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
            INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
            WHERE PT.ParentPackageID = @PackageID AND EA.AccountType in (1, 5, 6, 10))
        ELSE IF @QuotaID = 370 
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN LyncUsers lu ON EA.AccountID = lu.AccountID
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 376 
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN LyncUsers lu ON EA.AccountID = lu.AccountID
                INNER JOIN LyncUserPlans lp ON lu.LyncUserPlanID = lp.LyncUserPlanID
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND lp.EnterpriseVoice = 1)
        ELSE IF @QuotaID = 381 
            SET @Result = (SELECT COUNT(PIP.PackageAddressID) FROM PackageIPAddresses AS PIP
                            INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
                            INNER JOIN PackagesTreeCache AS PT ON PIP.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID AND IP.PoolID = 5)
        ELSE IF @QuotaID = 430 
            SET @Result = (SELECT SUM(SSF.FsrmQuotaSizeBytes / 1024 / 1024) FROM [StorageSpaceFolders] AS SSF
                            INNER JOIN ServiceItems SI ON SSF.ItemID = SI.ItemID
                            INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID AND SSF.FsrmQuotaSizeBytes > 0 AND SSF.FolderType = 1) 
        ELSE IF @QuotaID = 431 
            SET @Result = (SELECT COUNT(SSF.ID) FROM [StorageSpaceFolders] AS SSF
                            INNER JOIN ServiceItems SI ON SSF.ItemID = SI.ItemID
                            INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID AND SSF.FolderType = 1) 
        ELSE IF @QuotaID = 423 
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND EA.AccountType IN (8,9))
        ELSE IF @QuotaID = 495 
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND EA.AccountType = 11)
        ELSE IF @QuotaID = 450
            SET @Result = (SELECT COUNT(DISTINCT(RCU.[AccountID])) FROM [dbo].[RDSCollectionUsers] RCU
                INNER JOIN ExchangeAccounts EA ON EA.AccountID = RCU.AccountID
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 451
            SET @Result = (SELECT COUNT(RS.[ID]) FROM [dbo].[RDSServers] RS
                INNER JOIN ServiceItems  si ON RS.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 491
            SET @Result = (SELECT COUNT(RC.[ID]) FROM [dbo].[RDSCollections] RC
                INNER JOIN ServiceItems  si ON RC.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 600 
            SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
                INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
                INNER JOIN ExchangeOrganizationDomains AS ED ON ED.DomainID = D.DomainID
                WHERE ED.MosDomainType > 0 AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 601 -- Mos.Office365Users
            SET @Result = (SELECT COUNT(DISTINCT(EA.[AccountID])) 
                 FROM ExchangeAccounts AS EA 
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND  EA.IsO365Account = 1 AND EA.AccountType IN (7,1,6,5))
        ELSE IF @QuotaID = 669 -- Mos.Office365SharedMailboxes
            SET @Result = (SELECT COUNT(DISTINCT(EA.[AccountID])) 
                 FROM ExchangeAccounts AS EA 
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND  EA.IsO365Account = 1 AND EA.AccountType IN (15))
        ELSE IF @QuotaID = 670 
            SET @Result = (SELECT COUNT(DISTINCT(EA.[AccountID])) 
                 FROM ExchangeAccounts AS EA 
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND  EA.IsO365Account = 1 AND EA.AccountType IN (8, 9))
        ELSE IF @QuotaID = 100000 
            SET @Result = (SELECT COUNT(*) FROM ExchangeMailboxRules WHERE ItemID IS NOT NULL)
        ELSE IF @QuotaID = 102210 
            SET @Result = (SELECT COUNT(*) FROM DomainRegistrarDomains WHERE PackageId=@PackageID)
        ELSE IF @QuotaID = 102222 
            SET @Result = (SELECT COUNT(*) FROM BelnetiaSites AS WS
                INNER JOIN PackagesTreeCache PT ON WS.PackageID = PT.PackageID
                WHERE PT.ParentPackageID =@PackageID)
        ELSE IF @QuotaID = 102400
            SET @Result = (SELECT COUNT(*) FROM ExchangeDynamicDistributionGroup eddg
                INNER JOIN ServiceItems  si ON eddg.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 102500
            SET @Result = (SELECT COUNT(*) FROM ExchangeTransportRule etr
                INNER JOIN ServiceItems  si ON etr.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND etr.IsO365 = 0)
        ELSE IF @QuotaID = 804
            SET @Result = (SELECT COUNT(*) FROM ExchangeAccountDailyJournalEmailEnabled eadjee
                INNER JOIN ServiceItems  si ON eadjee.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 469 
            SET @Result = (SELECT COUNT(SSF.ID) FROM [StorageSpaceFolders] AS SSF
                            INNER JOIN ServiceItems  SI ON SSF.ItemID = SI.ItemID
                            INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID AND SSF.FolderType = 0) 
        ELSE IF @QuotaID = 811 
            SET @Result = (SELECT SUM(SSF.FsrmQuotaSizeBytes / 1024 / 1024) FROM [StorageSpaceFolders] AS SSF
                            INNER JOIN ServiceItems  SI ON SSF.ItemID = SI.ItemID
                            INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID AND SSF.FsrmQuotaSizeBytes > 0 AND SSF.FolderType =  0) 
        ELSE IF @QuotaName = 'VPS2016.NumberOfVirtualNetworks'
            SET @Result = (SELECT COUNT(Id) FROM VirtualNetworks WHERE PackageId=@PackageID) 
        ELSE IF @QuotaName like 'Mos.O.%' 
        BEGIN
            DECLARE @OfferID nvarchar(200)

            SET @OfferID = REPLACE(@QuotaName,'Mos.O.','')

            IF (@OfferID IS NOT NULL)
            SET @Result = (SELECT COUNT(UL.OfferId)
                FROM O365UserLicenses AS UL
                INNER JOIN ExchangeAccounts AS EA ON EA.AccountID = UL.AccountID
                INNER JOIN ServiceItems  SI ON EA.ItemID = SI.ItemID
                INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                WHERE UL.OfferId = @OfferID AND (UL.OfferId <> '00000000-0000-0000-0000-000000000000') AND PT.ParentPackageID = @PackageID)
            ELSE SET @Result = 0
        END
        ELSE IF @QuotaName like 'ServiceLevel.%' 
        BEGIN
            DECLARE @LevelID int

            SELECT @LevelID = LevelID FROM SupportServiceLevels
            WHERE LevelName = REPLACE(@QuotaName,'ServiceLevel.','')

            IF (@LevelID IS NOT NULL)
            SET @Result = (SELECT COUNT(EA.AccountID)
                FROM SupportServiceLevels AS Sl
                INNER JOIN ExchangeAccounts AS EA ON Sl.LevelID = EA.LevelID
                INNER JOIN ServiceItems  SI ON EA.ItemID = SI.ItemID
                INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                WHERE EA.LevelID = @LevelID 
                    AND PT.ParentPackageID = @PackageID 
                    AND (EA.AccountType = 7 OR EA.AccountType = 1 
						OR EA.AccountType = 5 OR EA.AccountType = 6 OR EA.AccountType = 10
						 OR EA.AccountType = 13 OR EA.AccountType = 14 OR EA.AccountType = 15)
                    )
            ELSE SET @Result = 0
        END
        ELSE
            SET @Result = (SELECT COUNT(SI.ItemID) FROM Quotas AS Q
            INNER JOIN ServiceItems AS SI ON SI.ItemTypeID = Q.ItemTypeID
            INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID AND PT.ParentPackageID = @PackageID
            WHERE Q.QuotaID = @QuotaID)

        RETURN isnull(@Result, 0)
    END
GO
");
    }

    /// <summary>
    /// A down-migration that reaches this version stops with NotImplementedException, so the
    /// previous body of CalculateQuotaUsage is not restored by the runner.
    /// </summary>
    public override void Down()
    {
        throw new NotImplementedException();
    }
}
