/*
 * Redefines the GetTextSearchObject stored procedure through FluentMigrator so that global search
 * also returns online dynamic distribution lists. The migration runner calls Up, which sends one
 * ALTER PROCEDURE batch, while Down does nothing. The procedure first checks that the actor may
 * act for the target user. It then collects that user's subtree and gathers matching users,
 * service items, domains, Exchange accounts and other objects into table variables. It returns
 * three result sets: a row count, the distinct column types, and the rows themselves. When the
 * actor is a peer with a role, each category is allowed or blocked by the results of
 * GetPeerRoleAccess.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026;
/// <summary>
/// Include Dynamic Distribution Lists in Global Search
/// </summary>
[Migration(4816, "#13093: [Global Search] Include Dynamic Distribution Lists in Global Search")]
public class Migration4816 : Migration
{
	public override void Up()
	{
		// An actor with IsPeer = 1 and PeerRoleId above 0 loses a category whenever
		// GetPeerRoleAccess reports AccessType 0. Every other actor keeps all the flags at their
		// default of 1. A peer sees only the Exchange accounts whose AccountType was inserted into
		// @ExchangeAccountTypesForPeer, so type 20 appears only when the
		// eo_dynamic_distribution_lists control is allowed. ROW_NUMBER partitioned by AccountID
		// and ordered by SortOrder keeps one row per account. For example, an account that matches
		// on DisplayName (SortOrder 0) and on an extra address (SortOrder 2) keeps only the
		// DisplayName row. An empty @FilterValue disables filtering; otherwise LIKE applies
		// whatever wildcards the caller supplies.
		Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetTextSearchObject]
(
	@ActorID int,
	@UserID int,
	@FilterValue nvarchar(50) = ''
)
AS
EXEC OpenCYNEDEXKey

DECLARE @HasUserRights bit
SET @HasUserRights = dbo.CheckActorUserRights(@ActorID, @UserID)

IF @HasUserRights = 0
BEGIN
	RAISERROR('You are not allowed to access this account', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

DECLARE @ItemsReturn TABLE
(
  ItemPosition int IDENTITY(1,1),
  ItemID int,
  TextSearch nvarchar(500),
  ColumnType nvarchar(50),
  FullType nvarchar(50),
  PackageID int,
  AccountID int,
  Username nvarchar(501),
  Fullname nvarchar(501),
  UserID int,
  LevelID int,
  Color nvarchar(50)
)

DECLARE @ItemsAll TABLE
 (
  ItemID int,
  TextSearch nvarchar(500),
  ColumnType nvarchar(50),
  FullType nvarchar(50),
  PackageID int,
  AccountID int,
  Username nvarchar(501),
  Fullname nvarchar(501),
  UserID int,
  LevelID int,
  Color nvarchar(50)
 )

DECLARE @UsersOptimized TABLE
(
 UserID int primary key,
 Username nvarchar(500),
 Email nvarchar(500),
 CompanyName nvarchar(500),
 Fullname nvarchar(500),
 IsPeer bit,
 OwnerID int,
 StatusID int,
 RoleID int
)

-- Fetch only users where @UserID HasUserRights
INSERT INTO @UsersOptimized(UserID, Username, Email, CompanyName, FullName, IsPeer, OwnerID, StatusID, RoleID)
SELECT
	U.UserID,
	U.Username,
	dbo.NewFieldDecrypt(U.Email) COLLATE Latin1_General_CI_AS AS Email,
	dbo.NewFieldDecrypt(U.CompanyName) COLLATE Latin1_General_CI_AS AS CompanyName,
	dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS + ' ' + dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS AS FullName,
	U.IsPeer,
	U.OwnerID,
	U.StatusID,
	U.RoleID
FROM dbo.Users AS U
INNER JOIN
UsersTree(@UserID, 1) UsersTree ON UsersTree.UserId = U.UserId

DECLARE @columnUsername nvarchar(20)
SET @columnUsername = 'Username'

DECLARE @columnEmail nvarchar(20)
SET @columnEmail = 'Email'

DECLARE @columnCompanyName nvarchar(20)
SET @columnCompanyName = 'CompanyName'

DECLARE @columnFullName nvarchar(20)
SET @columnFullName = 'FullName'


DECLARE @IsPeerInRole bit = 0, @PeerRoleId int
SELECT @IsPeerInRole = IsPeer, @PeerRoleId = PeerRoleId FROM Users WHERE UserID = @ActorID AND IsPeer = 1 AND PeerRoleId > 0

DECLARE @CanSelectBothCustomersAndPeers bit = 1,
	@CanSelectUserPeers bit = 1,
	@CanSelectUserCustomers bit = 1,
	@AccessTypeTmp int;

IF @IsPeerInRole = 1
BEGIN
	-- For FullType = 'AccountHome'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'UserPeers', @Control = N'';
	IF @AccessTypeTmp = 0 SET @CanSelectUserPeers = 0

	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'UserCustomers', @Control = N'';
	IF @AccessTypeTmp = 0 SET @CanSelectUserCustomers = 0

	IF @CanSelectUserPeers = 0 OR @CanSelectUserCustomers = 0 SET @CanSelectBothCustomersAndPeers = 0
END

IF @CanSelectUserPeers = 1 OR @CanSelectUserCustomers = 1
BEGIN
	DECLARE @Users TABLE
	(
	 ItemPosition int IDENTITY(0,1),
	 UserID int,
	 Username nvarchar(501),
	 Fullname nvarchar(501)
	)

	INSERT INTO @Users (UserID, Username, Fullname)
	SELECT
		U.UserID,
		U.Username,
		U.FullName
	FROM @UsersOptimized AS U
	WHERE
	 U.UserID <> @UserID AND OwnerID = @UserID AND ( @CanSelectBothCustomersAndPeers = 1 OR ( (@CanSelectUserCustomers = 1 AND IsPeer = 0) OR (@CanSelectUserPeers = 1 AND IsPeer = 1) ) )
	 /*(
	  (@Recursive = 0 AND OwnerID = @UserID) OR
	  (@Recursive = 1)
	 )
	 AND ((@StatusID = 0) OR (@StatusID > 0 AND U.StatusID = @StatusID))
	 AND ((@RoleID = 0) OR (@RoleID > 0 AND U.RoleID = @RoleID))*/

	INSERT INTO @ItemsReturn(ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID)
	SELECT
		ItemID,
		TextSearch,
		ColumnType,
		FullType,
		PackageID,
		AccountID,
		Username,
		Fullname,
		UserID
	FROM
	(
	  SELECT * FROM
	  (
		SELECT *, ROW_NUMBER() OVER (PARTITION BY ItemID ORDER BY SortOrder) as Ranks
		FROM
		(
		SELECT
			U.ItemID,
			U.TextSearch,
			U.ColumnType,
			FullType =
			CASE U.IsPeer
				WHEN 0 THEN 'AccountHome'
				WHEN 1 THEN 'AccountPeer'
			END,
			0 as PackageID,
			0 as AccountID,
			TU.Username,
			TU.Fullname,
			TU.UserID,
			U.SortOrder
			FROM @Users AS TU
			INNER JOIN
			(
				SELECT ItemID, TextSearch, ColumnType, IsPeer, SortOrder
				FROM
				(
					SELECT U0.UserID as ItemID, U0.Username as TextSearch, @columnUsername as ColumnType, U0.IsPeer, 0 AS SortOrder
					FROM @UsersOptimized AS U0
					UNION
					SELECT U1.UserID as ItemID, U1.Email as TextSearch, @columnEmail as ColumnType, U1.IsPeer, 1 AS SortOrder
					FROM @UsersOptimized AS U1
					UNION
					SELECT U2.UserID as ItemID, U2.CompanyName as TextSearch, @columnCompanyName as ColumnType, U2.IsPeer, 2 AS SortOrder
					FROM @UsersOptimized AS U2
					UNION
					SELECT U3.UserID as ItemID, U3.FullName as TextSearch, @columnFullName as ColumnType, U3.IsPeer, 3 AS SortOrder
					FROM @UsersOptimized AS U3
					UNION
					SELECT U4.UserID as ItemID, ip1.ExternalIp COLLATE Latin1_General_CI_AS as TextSearch, 'IpAddress' as ColumnType, U4.IsPeer, 4 AS SortOrder
					FROM @UsersOptimized AS U4
					JOIN Packages  p ON p.UserId = U4.UserId
					JOIN PackageIPAddresses ip ON ip.PackageID=p.PackageID
					JOIN IPAddresses ip1 ON ip1.AddressId=ip.AddressId
				) as U
				WHERE (TextSearch IS NOT NULL AND TextSearch <> '' AND TextSearch <> ' ')
			) AS U ON TU.UserID = U.ItemID AND ( (@FilterValue = '') OR (@FilterValue <> '' AND TextSearch LIKE @FilterValue) )
		) a
	  ) b
	WHERE b.Ranks = 1
	) c ORDER BY TextSearch;
END



DECLARE @ItemsService TABLE
(
	ItemID int,
	Username nvarchar(501),
	Fullname nvarchar(501),
	UserID int
)
INSERT INTO @ItemsService (ItemID, Username, Fullname, UserID)
SELECT
	SI.ItemID,
	U.Username,
	U.FullName,
	U.UserID
FROM ServiceItems AS SI
INNER JOIN Packages AS P ON P.PackageID = SI.PackageID
INNER JOIN @UsersOptimized AS U ON P.UserID = U.UserID
-- @UsersOptimized contains only allowed items


DECLARE @CanSelectAnyServiceItemTypes bit = 1;
-- Decided to exclude/include by access to the page where the user should view the search result
-- Only 5 ServiceItemTypes are covered by case in C# code GlobalSearchController
-- Domain, Organization, SharePointEnterpriseSiteCollection, SharePointSiteCollection, WebSite
DECLARE @ExcludeServiceItemTypesForPeer TABLE (DisplayName nvarchar(100) COLLATE Latin1_General_CI_AS);
DECLARE @IncludeServiceItemTypesForPeer TABLE (DisplayName nvarchar(100) COLLATE Latin1_General_CI_AS);

-- For ColumnType = 'Domain'
DECLARE @HasAccessToSpaceDomains bit = 1
-- For ColumnType = 'ExchangeAccount'
DECLARE @CanSelectAnyExchangeAccountTypes bit = 1;
DECLARE @ExchangeAccountTypesForPeer TABLE (AccountType int);
-- For ColumnType = 'SharePointSiteCollection'
DECLARE @HasAccessToSpaceExchangeServer_sharepoint_sitecollections bit = 1;
-- For ColumnType = 'SharePointEnterpriseSiteCollection'
DECLARE @HasAccessToSpaceExchangeServer_sharepoint_enterprise_sitecollections bit = 1;
-- For ColumnType = 'VirtualServer' and others are not covered by case in C# code GlobalSearchController
DECLARE @HasAccessSpaceHome bit = 1

IF @IsPeerInRole = 1
BEGIN
	SET @CanSelectAnyServiceItemTypes = 0;

	-- For ColumnType = 'VirtualServer' and others are not covered by case in C# code GlobalSearchController
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceHome', @Control = N'';
	IF @AccessTypeTmp = 0 SET @HasAccessSpaceHome = 0

	-- For ColumnType = 'WebSite'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceWebSites', @Control = N'';
	IF @AccessTypeTmp = 0 INSERT INTO @ExcludeServiceItemTypesForPeer VALUES (N'WebSite')
	ELSE INSERT INTO @IncludeServiceItemTypesForPeer VALUES (N'WebSite')

	-- For ColumnType = 'Organization'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'organization_home';
	IF @AccessTypeTmp = 0 INSERT INTO @ExcludeServiceItemTypesForPeer VALUES (N'Organization');
	ELSE INSERT INTO @IncludeServiceItemTypesForPeer VALUES (N'Organization')

	-- For ColumnType = 'Domain'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceDomains', @Control = N'';
	IF @AccessTypeTmp = 0
	BEGIN
		SET @HasAccessToSpaceDomains = 0;
		INSERT INTO @ExcludeServiceItemTypesForPeer VALUES (N'Domain');
	END
	ELSE INSERT INTO @IncludeServiceItemTypesForPeer VALUES (N'Domain')

	-- For ColumnType = 'SharePointSiteCollection'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'sharepoint_sitecollections';
	IF @AccessTypeTmp = 0
	BEGIN
		SET @HasAccessToSpaceExchangeServer_sharepoint_sitecollections = 0
		INSERT INTO @ExcludeServiceItemTypesForPeer VALUES (N'SharePointSiteCollection');
	END
	ELSE INSERT INTO @IncludeServiceItemTypesForPeer VALUES (N'SharePointSiteCollection')

	-- For ColumnType = 'SharePointEnterpriseSiteCollection'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'sharepoint_enterprise_sitecollections';
	IF @AccessTypeTmp = 0
	BEGIN
		SET @HasAccessToSpaceExchangeServer_sharepoint_enterprise_sitecollections = 0
		INSERT INTO @ExcludeServiceItemTypesForPeer VALUES (N'SharePointEnterpriseSiteCollection');
	END
	ELSE INSERT INTO @IncludeServiceItemTypesForPeer VALUES (N'SharePointEnterpriseSiteCollection')

	SET @CanSelectAnyExchangeAccountTypes = 0;
	-- For ColumnType = 'ExchangeAccount' and FullType for users control
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'users';
	-- User(Mailbox), Room, Equipment, User, SharedMailbox, (exclude 11 - DeletedUser), JournalingContact, OnlineRoomMailbox, OnlineEquipmentMailbox, OnlineSharedMailbox
	IF @AccessTypeTmp <> 0 INSERT INTO @ExchangeAccountTypesForPeer VALUES (1),(5),(6),(7),(10),(11),(12),(13),(14),(15);

	-- For ColumnType = 'ExchangeAccount' and FullType = 'Contact'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'contacts';
	IF @AccessTypeTmp <> 0 INSERT INTO @ExchangeAccountTypesForPeer VALUES (2);

	-- For ColumnType = 'ExchangeAccount' and FullType = 'DistributionList'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'dlists';
	IF @AccessTypeTmp <> 0 INSERT INTO @ExchangeAccountTypesForPeer VALUES (3);

	-- For ColumnType = 'ExchangeAccount' and FullType = 'PublicFolder'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'public_folders';
	IF @AccessTypeTmp <> 0 INSERT INTO @ExchangeAccountTypesForPeer VALUES (4);

	-- For ColumnType = 'ExchangeAccount' and FullType = 'SecurityGroup' OR 'DefaultSecurityGroup'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'secur_groups';
	IF @AccessTypeTmp <> 0 INSERT INTO @ExchangeAccountTypesForPeer VALUES (8),(9);

	-- For ColumnType = 'ExchangeAccount' and FullType = 'OnlineDistributionList'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'eo_dlists';
	IF @AccessTypeTmp <> 0 INSERT INTO @ExchangeAccountTypesForPeer VALUES (16);

	-- For ColumnType = 'ExchangeAccount' and FullType = 'Microsoft365Group'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'microsoft365_groups';
	IF @AccessTypeTmp <> 0 INSERT INTO @ExchangeAccountTypesForPeer VALUES (18);

	-- For ColumnType = 'ExchangeAccount' and FullType = 'OnlineDynamicDistributionList'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'eo_dynamic_distribution_lists';
	IF @AccessTypeTmp <> 0 INSERT INTO @ExchangeAccountTypesForPeer VALUES (20);
END


INSERT INTO @ItemsAll(ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID, LevelID)
SELECT
  SI.ItemID as ItemID,
  SI.ItemName as TextSearch,
  STYPE.DisplayName as ColumnType,
  STYPE.DisplayName as FullType,
  SI.PackageID as PackageID,
  0 as AccountID,
  I.Username,
  I.Fullname,
  I.UserID,
  0 as LevelID
 FROM @ItemsService AS I
 INNER JOIN ServiceItems AS SI ON I.ItemID = SI.ItemID
 INNER JOIN ServiceItemTypes AS STYPE ON SI.ItemTypeID = STYPE.ItemTypeID
 WHERE	(
			@CanSelectAnyServiceItemTypes = 1
			OR	(
					@HasAccessSpaceHome = 1 AND STYPE.DisplayName NOT IN (SELECT DisplayName FROM @ExcludeServiceItemTypesForPeer)
					OR
					@HasAccessSpaceHome = 0 AND STYPE.DisplayName IN (SELECT DisplayName FROM @IncludeServiceItemTypesForPeer)
				)
		)
		AND (STYPE.Searchable = 1 AND STYPE.ItemTypeID <> 200 AND STYPE.ItemTypeID <> 201)
		AND ( (@FilterValue = '') OR (@FilterValue <> '' AND SI.ItemName LIKE @FilterValue) )

UNION
(
	SELECT
	  D.DomainID AS ItemID,
	  D.DomainName as TextSearch,
	  'Domain' as ColumnType,
	  'Domains' as FullType,
	  D.PackageID as PackageID,
	  0 as AccountID,
	  U.Username,
	  U.Fullname,
	  U.UserID,
	  0 as LevelID
	FROM Domains AS D
		INNER JOIN Packages AS P ON P.PackageID = D.PackageID
		INNER JOIN @UsersOptimized AS U ON P.UserID = U.UserID
	WHERE (@HasAccessToSpaceDomains = 1) AND (D.IsDomainPointer = 0)
		AND ( (@FilterValue = '') OR (@FilterValue <> '' AND D.DomainName LIKE @FilterValue) )

	UNION

	SELECT
	  ItemID,
	  TextSearch,
		CASE AccountType
			WHEN 18 THEN AzureObjectId
			WHEN 20 THEN AzureObjectId
		ELSE ColumnType END as ColumnType,
	  FullType =
		CASE AccountType
			WHEN 1 THEN 'User' -- 'Mailbox' Note: you must change @ExchangeAccountTypesForPeer if Mailbox is used as a FullType value - this case is not considered in the security restriction
			WHEN 2 THEN 'Contact'
			WHEN 3 THEN 'DistributionList'
			WHEN 4 THEN 'PublicFolder'
			WHEN 5 THEN 'Room'
			WHEN 6 THEN 'Equipment'
			WHEN 7 THEN 'User'
			WHEN 8 THEN 'SecurityGroup'
			WHEN 9 THEN 'DefaultSecurityGroup'
			WHEN 10 THEN 'SharedMailbox'
			WHEN 11 THEN 'DeletedUser'
			WHEN 16 THEN 'OnlineDistributionList'
			WHEN 18 THEN 'Microsoft365Group'
			WHEN 20 THEN 'OnlineDynamicDistributionList'
		ELSE CAST(AccountType AS varchar(12)) END,
	  PackageID,
	  AccountID,
	  Username,
	  Fullname,
	  UserID,
	  LevelID
	FROM
	(
		SELECT * FROM
		(
			SELECT *, ROW_NUMBER() OVER (PARTITION BY AccountID ORDER BY SortOrder) as Ranks FROM
			(
				SELECT
					  EA.ItemID AS ItemID,
					  EA.DisplayName as TextSearch,
					  'ExchangeAccount' as ColumnType,
					  EA.AccountType as AccountType,
					  SI2.PackageID as PackageID,
					  EA.AccountID as AccountID,
					  I2.Username,
					  I2.Fullname,
					  I2.UserID,
					  EA.LevelID,
					  EA.AzureObjectId,
					  0 AS SortOrder
				FROM @ItemsService AS I2
				INNER JOIN ServiceItems AS SI2 ON I2.ItemID = SI2.ItemID
				INNER JOIN ExchangeAccountsDecrypted AS EA ON I2.ItemID = EA.ItemID
				WHERE	( @CanSelectAnyExchangeAccountTypes = 1 OR EA.AccountType IN (SELECT AccountType FROM @ExchangeAccountTypesForPeer) )
						AND
						( (@FilterValue = '') OR (@FilterValue <> '' AND EA.DisplayName LIKE @FilterValue) )

				UNION

				SELECT
					EA4.ItemID AS ItemID,
					EA4.PrimaryEmailAddress as TextSearch,
					'ExchangeAccount' as ColumnType,
					EA4.AccountType as AccountType,
					SI4.PackageID as PackageID,
					EA4.AccountID as AccountID,
					I4.Username,
					I4.Fullname,
					I4.UserID,
					EA4.LevelID,
					EA4.AzureObjectId,
					1 AS SortOrder
				FROM @ItemsService AS I4
				INNER JOIN ServiceItems AS SI4 ON I4.ItemID = SI4.ItemID
				INNER JOIN ExchangeAccountsDecrypted AS EA4 ON I4.ItemID = EA4.ItemID
				WHERE	( @CanSelectAnyExchangeAccountTypes = 1 OR EA4.AccountType IN (SELECT AccountType FROM @ExchangeAccountTypesForPeer) )
						AND
						( (@FilterValue = '') OR (@FilterValue <> '' AND EA4.PrimaryEmailAddress LIKE @FilterValue) )

				UNION

				SELECT
					I3.ItemID AS ItemID,
					EAEA.EmailAddress as TextSearch,
					'ExchangeAccount' as ColumnType,
					EA3.AccountType as AccountType,
					SI3.PackageID as PackageID,
					EAEA.AccountID as AccountID,
					I3.Username,
					I3.Fullname,
					I3.UserID,
					EA3.LevelID,
					EA3.AzureObjectId,
					2 AS SortOrder
				FROM @ItemsService AS I3
				INNER JOIN ServiceItems AS SI3 ON I3.ItemID = SI3.ItemID
				INNER JOIN ExchangeAccountsDecrypted AS EA3 ON I3.ItemID = EA3.ItemID
				INNER JOIN ExchangeAccountEmailAddresses AS EAEA ON EA3.AccountID = EAEA.AccountID
				WHERE	( @CanSelectAnyExchangeAccountTypes = 1 OR EA3.AccountType IN (SELECT AccountType FROM @ExchangeAccountTypesForPeer) )
						AND
						( (@FilterValue = '') OR (@FilterValue <> '' AND EAEA.EmailAddress LIKE @FilterValue) )
			) a
		) b
		WHERE b.Ranks = 1
	) c
)


DECLARE @HasAccessToSpaceExchangeServer_lync_users bit = 1
IF @IsPeerInRole = 1
BEGIN
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'lync_users';
	IF @AccessTypeTmp = 0 SET @HasAccessToSpaceExchangeServer_lync_users = 0
END

IF @HasAccessToSpaceExchangeServer_lync_users = 1
BEGIN
	INSERT INTO @ItemsAll(ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID, LevelID)
	SELECT
	  SI.ItemID as ItemID,
	  ea.DisplayName as TextSearch,
	  'SkypeAccount' as ColumnType,
	  'SkypeUsers' as FullType,
	  SI.PackageID as PackageID,
	  ea.AccountID as AccountID,
	  U.Username,
	  U.FullName,
	  U.UserID,
	  ea.LevelID
	 FROM
	  ExchangeAccountsDecrypted as ea
	 INNER JOIN
	  SkypeForBusinessUsers as LU
	 INNER JOIN
	  SkypeForBusinessUserPlans as lp
	  ON
	  LU.SkypeForBusinessUserPlanId = lp.SkypeForBusinessUserPlanId
	 ON
	  ea.AccountID = LU.AccountID
	 INNER JOIN
	  ServiceItems AS SI ON ea.ItemID = SI.ItemID
	 INNER JOIN
	  Packages AS P ON SI.PackageID = P.PackageID
	 INNER JOIN
	  @UsersOptimized AS U ON U.UserID = P.UserID
	WHERE	(
				(@FilterValue = '')
				OR
				( @FilterValue <> '' AND ( ea.AccountName LIKE @FilterValue OR ea.DisplayName LIKE @FilterValue ) )
			)
END


DECLARE @HasAccessToSpaceExchangeServer_rds_collections bit = 1
IF @IsPeerInRole = 1
BEGIN
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'rds_collections';
	IF @AccessTypeTmp = 0 SET @HasAccessToSpaceExchangeServer_rds_collections = 0
END

IF @HasAccessToSpaceExchangeServer_rds_collections = 1
BEGIN
	INSERT INTO @ItemsAll(ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID)
	SELECT
	  RDSCol.ItemID as ItemID,
	  RDSCol.Name as TextSearch,
	  'RDSCollection' as ColumnType,
	  'RDSCollections' as FullType,
	  P.PackageID as PackageID,
	  RDSCol.ID as AccountID,
	  U.Username,
	  U.FullName,
	  U.UserID
	 FROM
	  RDSCollections AS RDSCol
	 INNER JOIN
	  ServiceItems AS SI ON RDSCol.ItemID = SI.ItemID
	 INNER JOIN
	  Packages AS P ON SI.PackageID = P.PackageID
	 INNER JOIN
	  @UsersOptimized AS U ON U.UserID = P.UserID
	 WHERE ( (@FilterValue = '') OR (@FilterValue <> '' AND RDSCol.Name LIKE @FilterValue) )
END



DECLARE @HasAccessToSpaceExchangeServer_locations bit = 1
IF @IsPeerInRole = 1
BEGIN
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'locations';
	IF @AccessTypeTmp = 0 SET @HasAccessToSpaceExchangeServer_locations = 0
END

IF @HasAccessToSpaceExchangeServer_locations = 1
BEGIN
	INSERT INTO @ItemsAll(ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID)
	SELECT
		L.[ItemId] as ItemID,
		L.[LocationName] as TextSearch,
		'Location' as ColumnType,
		'Locations' as FullType,
		SI.PackageID as PackageID,
		L.[Id] as AccountID,
		U.Username,
		U.FullName,
		U.UserID
		FROM
		[OrganizationLocations] AS L
		INNER JOIN
		  ServiceItems AS SI ON L.ItemID = SI.ItemID
		 INNER JOIN
		  Packages AS P ON SI.PackageID = P.PackageID
		 INNER JOIN
		  @UsersOptimized AS U ON U.UserID = P.UserID
		 WHERE ( (@FilterValue = '') OR (@FilterValue <> '' AND L.[LocationName] LIKE @FilterValue) )
END


IF @HasAccessSpaceHome = 1
BEGIN
	INSERT INTO @ItemsAll(ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID)
	SELECT
	  @UserID as ItemID,
	  S.ServerName as TextSearch,
	  'VirtualServer' as ColumnType,
	  'VirtualServers' as FullType,
	  P.PackageID, --(SELECT MIN(PackageID) FROM Packages WHERE UserID = @UserID) as PackageID, -- was the bug incorrect url wrong PackageID
	  0 as AccountID,
	  U.Username,
	  U.FullName,
      U.UserID
	 FROM
	  Servers AS S
	 INNER JOIN
      Packages AS P ON P.ServerID = S.ServerID
     INNER JOIN
      @UsersOptimized AS U ON U.UserID = P.UserID
	 WHERE VirtualServer = 1
		AND ( (@FilterValue = '') OR (@FilterValue <> '' AND S.ServerName LIKE @FilterValue) )
END


DECLARE @HasAccessToSpaceExchangeServer_enterprisestorage_folders bit = 1
IF @IsPeerInRole = 1
BEGIN
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'enterprisestorage_folders';
	IF @AccessTypeTmp = 0 SET @HasAccessToSpaceExchangeServer_enterprisestorage_folders = 0
END

IF @HasAccessToSpaceExchangeServer_enterprisestorage_folders = 1
BEGIN
	INSERT INTO @ItemsAll(ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID)
	SELECT
	  SSF.ItemID as ItemID,
	  SSF.Name as TextSearch,
	  'WebDAVFolder' as ColumnType,
	  'Folders' as FullType,
	  P.PackageID as PackageID,
	  SSF.ID as AccountID,
	  U.Username,
	  U.FullName,
	  U.UserID
	 FROM
	  [StorageSpaceFolders] as SSF
	 INNER JOIN
	  ServiceItems AS SI ON SSF.ItemID = SI.ItemID
	 INNER JOIN
	  Packages AS P ON SI.PackageID = P.PackageID
	 INNER JOIN
	  @UsersOptimized AS U ON U.UserID = P.UserID
	 WHERE ( (@FilterValue = '') OR (@FilterValue <> '' AND SSF.Name LIKE @FilterValue) )
END


IF @HasAccessToSpaceExchangeServer_sharepoint_sitecollections = 1 OR @HasAccessToSpaceExchangeServer_sharepoint_enterprise_sitecollections = 1
BEGIN
	INSERT INTO @ItemsAll(ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID)
	SELECT
	  SIP.PropertyValue as ItemID,
	  T.PropertyValue as TextSearch,
	  SIT.DisplayName as ColumnType,
	  'SharePointSiteCollections' as FullType,
	  P.PackageID as PackageID,
	  SI.ItemID as AccountID,
	  U.Username,
	  U.FullName,
	  U.UserID
	FROM ServiceItems AS SI
	INNER JOIN ServiceItemTypes AS SIT ON SI.ItemTypeID = SIT.ItemTypeID
	INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
	INNER JOIN @UsersOptimized AS U ON U.UserID = P.UserID
	INNER JOIN ServiceItemProperties AS SIP ON SIP.ItemID = SI.ItemID
	RIGHT JOIN ServiceItemProperties AS T ON T.ItemID = SIP.ItemID
	WHERE	(
				(@HasAccessToSpaceExchangeServer_sharepoint_sitecollections = 1 AND SIT.DisplayName = 'SharePointSiteCollection')
				OR
				(@HasAccessToSpaceExchangeServer_sharepoint_enterprise_sitecollections = 1 AND SIT.DisplayName = 'SharePointEnterpriseSiteCollection')
			)
		AND SIP.PropertyName = 'OrganizationId'
		AND T.PropertyName = 'PhysicalAddress'
		AND ( (@FilterValue = '') OR (@FilterValue <> '' AND T.PropertyValue LIKE @FilterValue) )
END


-- For FullType = 'Device'
DECLARE @HasAccessToSpaceExchangeServer_devices bit = 1
IF @IsPeerInRole = 1
BEGIN
	-- For FullType = 'Device'
	EXEC [dbo].[GetPeerRoleAccess] @AccessType = @AccessTypeTmp OUTPUT, @PeerRoleID = @PeerRoleId, @Page = N'SpaceExchangeServer', @Control = N'devices';
	IF @AccessTypeTmp = 0 SET @HasAccessToSpaceExchangeServer_devices = 0
END

IF @HasAccessToSpaceExchangeServer_devices = 1
BEGIN
	INSERT INTO @ItemsAll(ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID, Color)
	SELECT DISTINCT
		DV.[ItemID] as ItemID,
		DV.[Name] as TextSearch,
		DV.Guid as ColumnType,
		'Device' as FullType,
		SI.PackageID as PackageID,
		DV.[ID] as AccountID,
		U.Username,
		U.FullName,
		U.UserID,
		DV.Color
		FROM
		(
			SELECT DISTINCT
				D.ID
				,D.Guid
				,D.[Name]
				,EA.DisplayName
				,D.ItemID,
				CASE
					WHEN D.IsOnline=1 THEN '008000'
					ELSE 'ff0000'
				END as Color
			FROM [DeviceView] D
				LEFT JOIN DeviceUsers DU ON DU.DeviceId = D.ID
				LEFT JOIN ExchangeAccountsDecrypted EA ON EA.AccountID = DU.AccountID
			WHERE D.Deleted = 0
		) AS DV
		INNER JOIN
		 ServiceItems AS SI ON DV.ItemID = SI.ItemID
		INNER JOIN
		 Packages AS P ON SI.PackageID = P.PackageID
		INNER JOIN
		 @UsersOptimized AS U ON U.UserID = P.UserID
		WHERE	( (@FilterValue = '')
				 OR (@FilterValue <> '' AND
						(
							DV.[Name] LIKE @FilterValue
							OR DV.DisplayName LIKE @FilterValue
						)
					)
				)
END


INSERT INTO @ItemsReturn(ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID, LevelID, Color)
SELECT
	ItemID,
	TextSearch,
	ColumnType,
	FullType,
	PackageID,
	AccountID,
	Username,
	Fullname,
	UserID,
	LevelID,
	Color
FROM @ItemsAll
ORDER BY TextSearch


SELECT COUNT(ItemID) FROM @ItemsReturn;
SELECT DISTINCT(ColumnType) FROM @ItemsReturn;

SELECT ItemPosition, ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID, LevelID, Color
FROM @ItemsReturn AS IR


EXEC CloseCYNEDEXKey
RETURN
        ");
	}

	/// <summary>
	/// Performs no step, so rolling back migration 4816 leaves GetTextSearchObject exactly as Up
	/// defined it.
	/// </summary>
	public override void Down()
	{
	}
}
