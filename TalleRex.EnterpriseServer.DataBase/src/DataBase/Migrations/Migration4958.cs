/*
 * Stored procedures that take an @ActorID now return only the rows that actor may reach. Each adds
 * a rights test to its WHERE clause rather than raising an error, so a caller without rights gets
 * an empty result. Package-owned rows go through dbo.CheckActorPackageRights on the package found
 * through the row itself, its domain or its service item. Notes go through
 * dbo.CheckActorUserRights on the customer. @ActorID has no default in any of them, so every call
 * must pass it.
 */
using System;
using FluentMigrator;

// ---------------------------------------------------------------------------
// Each procedure is handed an @ActorID and must only hand back rows the actor
// is entitled to. The variants below add that check, and do nothing else.
// ---------------------------------------------------------------------------
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// GetAllOrganizationsForActor and GetExchangeAccountByIdForActor are created under new names
    /// next to the existing procedures. The other procedures are replaced in place by CREATE OR
    /// ALTER.
    /// </summary>
    [Migration(4958, "#16974 Actor checks for package IP address, domain DNS records and pointers, global DNS records, organizations, Exchange account by id and AI flagged notes")]
    public class Migration4958 : Migration
    {
        /// <summary>
        /// The SET options run first so every procedure created after them keeps ANSI_NULLS and
        /// QUOTED_IDENTIFIER on. Each GO starts a new batch because a CREATE OR ALTER PROCEDURE has
        /// to be the first statement of its batch.
        /// </summary>
        public override void Up()
        {
            // Global DNS records with PackageID NULL, 0 or 1 pass ISNULL(NR.PackageID, 0) <= 1 for
            // any actor, while PackageID 57 needs the rights test. In GetAllOrganizationsForActor,
            // @ActorID -1 skips the tree filter. For a peer, @TreeRoot becomes its OwnerID; for
            // any other actor the assignment finds no row and keeps @ActorID. Procedures reading
            // decrypted data call OpenCYNEDEXKey before the SELECT and CloseCYNEDEXKey after it.
            // Flagged notes need both UseInAIDecisionMaking and UseDocNotesInAI set to 1, and they
            // are sorted newest UpdatedDate first.
            Execute.Sql(@"
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

-- ===== Package IP address: the row has to belong to a package the actor can reach =====
CREATE OR ALTER PROCEDURE [dbo].[GetPackageIPAddress]
	@ActorID int,
	@PackageAddressID int
AS
BEGIN

SELECT
	PA.PackageAddressID,
	PA.AddressID,
	IP.ExternalIP,
	IP.InternalIP,
	IP.SubnetMask,
	IP.DefaultGateway,
	PA.ItemID,
	SI.ItemName,
	PA.PackageID,
	P.PackageName,
	P.UserID,
	U.Username,
	PA.IsPrimary
FROM dbo.PackageIPAddresses AS PA
INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
INNER JOIN dbo.Packages P ON PA.PackageID = P.PackageID
INNER JOIN dbo.Users U ON U.UserID = P.UserID
LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
WHERE PA.PackageAddressID = @PackageAddressID
	AND dbo.CheckActorPackageRights(@ActorID, PA.PackageID) = 1

END
GO

-- ===== Domain DNS records and pointers: the domain has to belong to a package the actor can reach =====
CREATE OR ALTER PROCEDURE [dbo].[GetDomainDnsRecords]
(
	@ActorID INT,
	@DomainID INT,
	@RecordType INT
)
AS
SELECT
	R.ID,
	R.DomainID,
	R.DnsServer,
	R.RecordType,
	R.Value,
	R.Date
FROM [dbo].[DomainDnsRecords] AS R
INNER JOIN [dbo].[Domains] AS D ON D.DomainID = R.DomainID
WHERE R.[DomainID] = @DomainID AND R.[RecordType] = @RecordType
	AND dbo.CheckActorPackageRights(@ActorID, D.PackageID) = 1
GO

CREATE OR ALTER PROCEDURE [dbo].[GetDomainAllDnsRecords]
(
	@ActorID INT,
	@DomainID INT
)
AS
SELECT
	R.ID,
	R.DomainID,
	R.DnsServer,
	R.RecordType,
	R.Value,
	R.Date
FROM [dbo].[DomainDnsRecords] AS R
INNER JOIN [dbo].[Domains] AS D ON D.DomainID = R.DomainID
WHERE R.[DomainID] = @DomainID
	AND dbo.CheckActorPackageRights(@ActorID, D.PackageID) = 1
GO

CREATE OR ALTER PROCEDURE [dbo].[GetDomainPointers]
(
	@ActorID int,
	@DomainID int
)
AS

SELECT
	D.DomainID,
	D.DomainName,
	D.WebSiteID,
	WS.ItemName AS WebSiteName
FROM Domains AS D
LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
WHERE D.DomainItemID = @DomainID
	AND dbo.CheckActorPackageRights(@ActorID, D.PackageID) = 1
RETURN
GO

-- ===== Global DNS records: records of a package are for the actors of that package, records without a package are shared =====
CREATE OR ALTER PROCEDURE [dbo].[GetDnsRecordsByService]
(
	@ActorID int,
	@ServiceID int
)
AS

SELECT
	NR.RecordID,
	NR.ServiceID,
	NR.ServerID,
	NR.PackageID,
	NR.RecordType,
	NR.RecordName,
	CASE
		WHEN NR.RecordType = 'A' AND NR.RecordData = '' THEN dbo.GetFullIPAddress(IP.ExternalIP, IP.InternalIP)
		WHEN NR.RecordType = 'MX' THEN CONVERT(varchar(3), NR.MXPriority) + ', ' + NR.RecordData
		WHEN NR.RecordType = 'SRV' THEN CONVERT(varchar(3), NR.SrvPort) + ', ' + NR.RecordData
		ELSE NR.RecordData
	END AS FullRecordData,
	NR.RecordData,
	NR.MXPriority,
	NR.SrvPriority,
	NR.SrvWeight,
	NR.SrvPort,
	NR.IPAddressID,
	dbo.GetFullIPAddress(IP.ExternalIP, IP.InternalIP) AS IPAddress,
	IP.ExternalIP,
	IP.InternalIP
FROM
	GlobalDnsRecords AS NR
LEFT OUTER JOIN IPAddresses AS IP ON NR.IPAddressID = IP.AddressID
WHERE
	NR.ServiceID = @ServiceID
	AND (ISNULL(NR.PackageID, 0) <= 1 OR dbo.CheckActorPackageRights(@ActorID, NR.PackageID) = 1)
RETURN
GO

CREATE OR ALTER PROCEDURE [dbo].[GetDnsRecordsByServer]
(
	@ActorID int,
	@ServerID int
)
AS

SELECT
	NR.RecordID,
	NR.ServiceID,
	NR.ServerID,
	NR.PackageID,
	NR.RecordType,
	NR.RecordName,
	NR.RecordData,
	CASE
		WHEN NR.RecordType = 'A' AND NR.RecordData = '' THEN dbo.GetFullIPAddress(IP.ExternalIP, IP.InternalIP)
		WHEN NR.RecordType = 'MX' THEN CONVERT(varchar(3), NR.MXPriority) + ', ' + NR.RecordData
		WHEN NR.RecordType = 'SRV' THEN CONVERT(varchar(3), NR.SrvPort) + ', ' + NR.RecordData
		ELSE NR.RecordData
	END AS FullRecordData,
	NR.MXPriority,
	NR.SrvPriority,
	NR.SrvWeight,
	NR.SrvPort,
	NR.IPAddressID,
	dbo.GetFullIPAddress(IP.ExternalIP, IP.InternalIP) AS IPAddress,
	IP.ExternalIP,
	IP.InternalIP
FROM
	GlobalDnsRecords AS NR
LEFT OUTER JOIN IPAddresses AS IP ON NR.IPAddressID = IP.AddressID
WHERE
	NR.ServerID = @ServerID
	AND (ISNULL(NR.PackageID, 0) <= 1 OR dbo.CheckActorPackageRights(@ActorID, NR.PackageID) = 1)
RETURN
GO

-- ===== All organizations the actor can reach (GetAllOrganizations stays for the system callers) =====
CREATE OR ALTER PROCEDURE [dbo].[GetAllOrganizationsForActor]
(
	@ActorID int
)
AS
BEGIN

-- a peer works on behalf of its owner
DECLARE @TreeRoot int
SET @TreeRoot = @ActorID
SELECT @TreeRoot = OwnerID FROM Users WHERE UserID = @ActorID AND IsPeer = 1

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	SI.ServiceID,
	SI.PackageID,
	P.PackageName,
	S.ServiceName,
	SRV.ServerID,
	SRV.ServerName,
	RG.GroupName,
	U.UserID,
	U.Username,
	(U.FirstName + U.LastName) AS UserFullName,
	SI.CreatedDate
FROM ServiceItems AS SI
INNER JOIN ServiceItemTypes AS SIT ON SI.ItemTypeID = SIT.ItemTypeID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN Services AS S ON SI.ServiceID = S.ServiceID
INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
INNER JOIN ResourceGroups AS RG ON SIT.GroupID = RG.GroupID
INNER JOIN Users AS U ON P.UserID = U.UserID
WHERE SI.ItemTypeID = 29
	AND (@ActorID = -1 OR P.UserID IN (SELECT UserID FROM dbo.UsersTree(@TreeRoot, 1)))
END
GO

-- ===== Exchange account by id for an actor (GetExchangeAccountById stays for the system callers) =====
CREATE OR ALTER PROCEDURE [dbo].[GetExchangeAccountByIdForActor]
(
	@ActorID int,
	@Id int
)
AS
BEGIN
	exec dbo.OpenCYNEDEXKey;
	SELECT
		E.AccountID,
		E.ItemID,
		E.AccountType,
		E.AccountName,
		E.DisplayName,
		E.PrimaryEmailAddress,
		E.MailEnabledPublicFolder,
		E.MailboxManagerActions,
		E.SamAccountName,
		E.MailboxPlanId,
		E.SubscriberNumber,
		E.UserPrincipalName,
		E.ArchivingMailboxPlanID,
		E.EnableArchiving,
		E.LevelID,
		E.IsVIP,
		E.IsO365Account,
		E.IsO365PasswordSynced,
		E.O365WrongAccount,
		E.OrganizationLocationId,
		E.AccountStatus,
		E.ExcludedFromIUReport,
		E.AlternateEmailAddress,
		E.AzureObjectId,
		E.AutoRenewPassword,
		E.SavePasswordToVault,
		E.ExcludeFromUsersWithoutManagerReport,
		E.ExcludeFromMFACompliance,
		E.ExclusionReasonMFACompliance,
		E.ExclusionReasonMFAComplianceUpdatedBy,
		E.ExclusionReasonMFAComplianceUpdatedOn,
		E.ExcludeFromMFAEnforcement,
		E.IgnoreOversizedMailboxCondition
	FROM
		ExchangeAccountsDecrypted AS E
	INNER JOIN ServiceItems AS SI ON SI.ItemID = E.ItemID
	WHERE
		E.AccountID = @Id
		AND dbo.CheckActorPackageRights(@ActorID, SI.PackageID) = 1;
	exec dbo.CloseCYNEDEXKey;
END
GO

-- ===== AI flagged notes: the customer has to be a user the actor can reach =====
CREATE OR ALTER PROCEDURE [dbo].[GetAIFlaggedNotesByUserId]
(
	@ActorID int,
	@UserId int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT
		N.ID,
		N.UserId,
		dbo.NewFieldDecrypt(N.Note) as NoteText,
		N.CreatedDate,
		N.UpdatedDate,
		N.UseInAIDecisionMaking
	FROM [dbo].[Notes] N
	INNER JOIN [dbo].[Users] U ON U.UserID = N.UserId
	WHERE N.UserId = @UserId
	  AND dbo.CheckActorUserRights(@ActorID, @UserId) = 1
	  AND N.UseInAIDecisionMaking = 1
	  AND U.UseDocNotesInAI = 1
	ORDER BY N.UpdatedDate DESC

	EXEC CloseCYNEDEXKey
END
GO
");
        }

        /// <summary>
        /// Down throws NotSupportedException, so rollback below version 4958 fails rather than
        /// restoring the procedures without the actor checks.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
