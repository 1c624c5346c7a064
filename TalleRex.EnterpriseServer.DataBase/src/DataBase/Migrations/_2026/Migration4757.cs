/*
 * Redefines the existing CalculateQuotaUsage function so that usage of the PBX.Tenants quota (ID
 * 102651) counts rows in PbxTenants instead of ServiceItems. The function returns 0 for any quota
 * whose type is not 2, and it hands disk space and bandwidth to their own functions. Most other
 * hard-coded quota IDs count or sum rows whose package PackagesTreeCache lists under
 * ParentPackageID = @PackageID, so usage on packages beneath a reseller is included. A quota with
 * no branch of its own falls back to counting ServiceItems of the quota's ItemTypeID.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(
        4757L,
        "PBX.Tenants quota usage: count PbxTenants via PackagesTreeCache so reseller usage rolls up")]
    public class Migration4757 : FluentMigrator.Migration
    {
        #region Members

        /// <summary>
        /// The SQL holds only the ALTER FUNCTION statement, which SQL Server requires to be alone
        /// in its batch. Any other statement added here needs a GO separator.
        /// </summary>
        public override void Up()
        {
            // If @QuotaID is not in Quotas, @QuotaTypeID stays NULL and the test NULL <> 2 is not
            // true, so execution goes on to the branches. An ID with no branch of its own then
            // reaches the final query, whose join on Q.QuotaID finds no rows, and the result is 0.
            // The RAM and HDD SUM branches give NULL rather than 0 when no property rows match.
            // Quotas 309 and 354 run the same pool-3 query. Example: if the cache lists packages
            // 11 and 12 under parent 10, holding two and one PbxTenants, quota 102651 usage for
            // package 10 is 3.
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
        SELECT @QuotaTypeID = QuotaTypeID FROM Quotas
        WHERE QuotaID = @QuotaID

        IF @QuotaTypeID <> 2
            RETURN 0

        DECLARE @Result int

        IF @QuotaID = 52 -- diskspace
            SET @Result = dbo.CalculatePackageDiskspace(@PackageID)
        ELSE IF @QuotaID = 51 -- bandwidth
            SET @Result = dbo.CalculatePackageBandwidth(@PackageID)
        ELSE IF @QuotaID = 53 -- domains
            SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
                INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
                WHERE IsSubDomain = 0 AND IsInstantAlias = 0 AND IsDomainPointer = 0 AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 54 -- sub-domains
            SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
                INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
                WHERE IsSubDomain = 1 AND IsInstantAlias = 0 AND IsDomainPointer = 0 AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 220 -- domain pointers
            SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
                INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
                WHERE IsDomainPointer = 1 AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 71 -- scheduled tasks
            SET @Result = (SELECT COUNT(S.ScheduleID) FROM PackagesTreeCache AS PT
                INNER JOIN Schedule AS S ON S.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 305 -- RAM of VPS
            SET @Result = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                            INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                            INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                            WHERE SIP.PropertyName = 'RamSize' AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 306 -- HDD of VPS
            SET @Result = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                            INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                            INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                            WHERE SIP.PropertyName = 'HddSize' AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 309 -- External IP addresses of VPS
            SET @Result = (SELECT COUNT(PIP.PackageAddressID) FROM PackageIPAddresses AS PIP
                            INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
                            INNER JOIN PackagesTreeCache AS PT ON PIP.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID AND IP.PoolID = 3)
        ELSE IF @QuotaID = 100 -- Dedicated Web IP addresses
            SET @Result = (SELECT COUNT(PIP.PackageAddressID) FROM PackageIPAddresses AS PIP
                            INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
                            INNER JOIN PackagesTreeCache AS PT ON PIP.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID AND IP.PoolID = 2)
        ELSE IF @QuotaID = 350 -- RAM of VPSforPc
            SET @Result = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                            INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                            INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                            WHERE SIP.PropertyName = 'Memory' AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 351 -- HDD of VPSforPc
            SET @Result = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                            INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                            INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                            WHERE SIP.PropertyName = 'HddSize' AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 354 -- External IP addresses of VPSforPc
            SET @Result = (SELECT COUNT(PIP.PackageAddressID) FROM PackageIPAddresses AS PIP
                            INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
                            INNER JOIN PackagesTreeCache AS PT ON PIP.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID AND IP.PoolID = 3)
        ELSE IF @QuotaID = 319 -- BB Users
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts EA
                            INNER JOIN BlackBerryUsers bu ON EA.AccountID = bu.AccountID
                            INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                            INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 320 -- OCS Users
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts EA
                            INNER JOIN OCSUsers ou ON EA.AccountID = ou.AccountID
                            INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                            INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                            WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 370 -- Lync.Users
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN LyncUsers lu ON EA.AccountID = lu.AccountID
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 376 -- Lync.EVUsers
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN LyncUsers lu ON EA.AccountID = lu.AccountID
                INNER JOIN LyncUserPlans lp ON lu.LyncUserPlanID = lp.LyncUserPlanID
                INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND lp.EnterpriseVoice = 1)
        ELSE IF @QuotaID = 102651 -- PBX.Tenants (Renvedor PBX tenants — stored in [PbxTenants], not [ServiceItems])
            SET @Result = (SELECT COUNT(PB.Id) FROM PackagesTreeCache AS PT
                INNER JOIN PbxTenants AS PB ON PB.PackageId = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE
            SET @Result = (SELECT COUNT(SI.ItemID) FROM Quotas AS Q
            INNER JOIN ServiceItems AS SI ON SI.ItemTypeID = Q.ItemTypeID
            INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID AND PT.ParentPackageID = @PackageID
            WHERE Q.QuotaID = @QuotaID)

        RETURN @Result
    END
");
        }

        /// <summary>
        /// Throws NotSupportedException, so the previous definition of CalculateQuotaUsage is not
        /// restored. A rollback that reaches version 4757 stops here.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }

        #endregion Members
    }
}
