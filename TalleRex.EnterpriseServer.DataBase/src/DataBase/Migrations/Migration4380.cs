/*
 * Adds the bit column AuthenticatorOtpIsSet to dbo.Users and recreates UpdateUser, the
 * UsersDecrypted view and the user read procedures so that the flag is stored and returned. Up
 * sends one script through Execute.Sql, and its GO lines split it into batches, since each CREATE
 * PROCEDURE or CREATE VIEW must start its own batch. The column is added before UpdateUser and the
 * view name it, and the view is rebuilt before the read procedures select it from the view. Read
 * procedures that take @ActorID gate access through CanGetUserDetails or CheckActorUserRights, and
 * where they return Password they blank it unless CanGetUserPassword returns 1. The procedures
 * named Internally take no actor and do no such check.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// FluentMigrator runs migrations in ascending order of this version number and records each
/// applied version, so Up runs once per database, after every migration with a lower number. The
/// number must stay unique among the migrations.
/// </summary>
[Migration(4380, "User Story 12755: [Privileged Access] Auth App")]
public class Migration4380 : Migration
{
	public override void Up()
	{
		// UpdateUser does its work in one transaction. A login status of 0 also resets
		// FailedLogins, an @OwnerID of null or 0 keeps the stored owner, and personal fields pass
		// through NewFieldEncrypt between OpenCYNEDEXKey and CloseCYNEDEXKey. A replaced photo or
		// thumbnail loses its Files row: old 7 and new 9 deletes file 7, old 7 and new null
		// deletes it, and old 7 and new 7 keeps it. On error, CATCH rolls back and re-raises the
		// message with the failing line appended. The view decrypts those fields with a
		// case-insensitive collation and left-joins the owner row, so users without an owner still
		// appear, with null owner columns.
		Execute.Sql(
			"""

						--add new column to table
						IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'AuthenticatorOtpIsSet' AND Object_ID = Object_ID(N'dbo.Users'))
						BEGIN
							ALTER TABLE [dbo].[Users]
							ADD AuthenticatorOtpIsSet Bit NOT NULL Default(0)
						END

						SET ANSI_NULLS ON
						GO
						SET QUOTED_IDENTIFIER ON
						GO

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateUser')
						    DROP PROCEDURE [dbo].[UpdateUser]
						GO

						CREATE PROCEDURE [dbo].[UpdateUser]
						(
							@ActorID int,
							@UserID int,
							@RoleID int,
							@StatusID int,
							@SubscriberNumber nvarchar(32),
							@LoginStatusID int,
							@IsPeer bit,
							@PeerRoleID int,
							@Comments ntext,
							@FirstName nvarchar(50),
							@LastName nvarchar(50),
							@Email nvarchar(255),
							@SecondaryEmail nvarchar(255),
							@Address nvarchar(200),
							@City nvarchar(50),
							@State nvarchar(50),
							@Country nvarchar(50),
							@Zip varchar(20),
							@PrimaryPhone varchar(30),
							@SecondaryPhone varchar(30),
							@Fax varchar(30),
							@HtmlMail bit,
							@CompanyName nvarchar(100),
							@EcommerceEnabled BIT,
							@AdditionalParams NVARCHAR(max),
							@TwoFactorProvider NVARCHAR(255),
							@ScreenConnectUserName NVARCHAR(255),
							@ScreenConnectPassword NVARCHAR(255),
							@PhotoFileId int,
							@ThumbnailFileId int,
							@OwnerID int,
						    @RequireExternalLogin bit,
							@PAMIdentity NVARCHAR(255),
							@ConnectWiseCompanyId NVARCHAR(255),
						    @AuthenticatorOtpIsSet bit
						)
						AS
						
						IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
						BEGIN
							RAISERROR('You are not allowed to update this account', 16, 1);
						END
						
						BEGIN TRY
							BEGIN TRAN
						
							IF @LoginStatusID = 0
							BEGIN
								UPDATE Users SET
									FailedLogins = 0
								WHERE UserID = @UserID
							END
						
							DECLARE @OldPhotoFileId int
							DECLARE @OldThumbnailFileId int
							DECLARE @OldOwnerID int
							SELECT @OldPhotoFileId = PhotoFileId,
								@OldThumbnailFileId = ThumbnailFileId,
								@OldOwnerID = OwnerID
							FROM Users
							WHERE UserID = @UserID
						
							IF @OwnerID IS NULL OR @OwnerID = 0 SET @OwnerID = @OldOwnerID 
						
						    exec OpenCYNEDEXKey
						
							UPDATE Users SET
								RoleID = @RoleID,
								StatusID = @StatusID,
								SubscriberNumber = @SubscriberNumber,
								LoginStatusID = @LoginStatusID,
								Changed = GetDate(),
								IsPeer = @IsPeer,
								PeerRoleId = @PeerRoleID,
								Comments = @Comments,
								FirstName = dbo.NewFieldEncrypt(@FirstName),
								LastName = dbo.NewFieldEncrypt(@LastName),
								Email = dbo.NewFieldEncrypt(@Email),
								SecondaryEmail = dbo.NewFieldEncrypt(@SecondaryEmail),
								Address = dbo.NewFieldEncrypt(@Address),
								City = dbo.NewFieldEncrypt(@City),
								State = dbo.NewFieldEncrypt(@State),
								Country = dbo.NewFieldEncrypt(@Country),
								Zip = dbo.NewFieldEncrypt(@Zip),
								PrimaryPhone = dbo.NewFieldEncrypt(@PrimaryPhone),
								SecondaryPhone = dbo.NewFieldEncrypt(@SecondaryPhone),
								Fax = dbo.NewFieldEncrypt(@Fax),
								HtmlMail = @HtmlMail,
								CompanyName = dbo.NewFieldEncrypt(@CompanyName),
								EcommerceEnabled = @EcommerceEnabled,
								[AdditionalParams] = @AdditionalParams,
								TwoFactorProvider = @TwoFactorProvider,
								ScreenConnectUserName = @ScreenConnectUserName,
								ScreenConnectPassword = @ScreenConnectPassword,
								PhotoFileId = @PhotoFileId,
							    ThumbnailFileId = @ThumbnailFileId,
								OwnerID = @OwnerID,
						        RequireExternalLogin = @RequireExternalLogin,
								PAMIdentity = dbo.NewFieldEncrypt(@PAMIdentity),
								ConnectWiseCompanyId = dbo.NewFieldEncrypt(@ConnectWiseCompanyId),
						        AuthenticatorOtpIsSet = @AuthenticatorOtpIsSet
							WHERE UserID = @UserID
						
							IF @OldPhotoFileId IS NOT NULL AND (@PhotoFileId IS NULL OR @OldPhotoFileId != @PhotoFileId)
								DELETE FROM Files 
								WHERE FileId = @OldPhotoFileId
						
							IF @OldThumbnailFileId IS NOT NULL AND (@ThumbnailFileId IS NULL OR @OldThumbnailFileId != @ThumbnailFileId)
								DELETE FROM Files 
								WHERE FileId = @OldThumbnailFileId
						
						    exec CloseCYNEDEXKey
						
							COMMIT TRAN
						END TRY
						BEGIN CATCH
							ROLLBACK TRANSACTION
						
							DECLARE @ErrorMessage NVARCHAR(4000);
							DECLARE @ErrorSeverity INT;
							DECLARE @ErrorState INT;
							SELECT
							 @ErrorMessage = ERROR_MESSAGE() + N' Error Line: ' + CAST(ERROR_LINE() as nvarchar(10)),
							 @ErrorSeverity = ERROR_SEVERITY(),
							 @ErrorState = ERROR_STATE();
							RAISERROR (@ErrorMessage, @ErrorSeverity, @ErrorState);
						END CATCH;
						RETURN
						GO

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'UsersDecrypted')
						BEGIN
							DROP VIEW [dbo].[UsersDecrypted]
						END
						GO
						
						CREATE VIEW [dbo].[UsersDecrypted]
											AS
												SELECT     
													U.UserID, 
													U.RoleID, 
													U.StatusID, 
													U.StatusChanged, 
													U.LoginStatusID, 
													U.SubscriberNumber, 
													U.FailedLogins, 
													U.OwnerID, 
													U.Created, 
													U.Changed, 
													U.Comments, 
													U.IsPeer, 
													U.Username, 
													U.Password,
													FirstName = dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS, 
													LastName = dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS, 
													Email = dbo.NewFieldDecrypt(U.Email) COLLATE Latin1_General_CI_AS, 
													U.PeerRoleId, 
													U.PasswordChanged,
													CompanyName = dbo.NewFieldDecrypt(U.CompanyName) COLLATE Latin1_General_CI_AS, 
													FullName = dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS + ' ' + dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS, 
													[SecondaryEmail] = dbo.NewFieldDecrypt(U.SecondaryEmail) COLLATE Latin1_General_CI_AS,
													[Address] = dbo.NewFieldDecrypt(U.Address) COLLATE Latin1_General_CI_AS,
													[City] = dbo.NewFieldDecrypt(U.City) COLLATE Latin1_General_CI_AS,
													[State] = dbo.NewFieldDecrypt(U.[State]) COLLATE Latin1_General_CI_AS,
													[Country] = dbo.NewFieldDecrypt(U.Country) COLLATE Latin1_General_CI_AS,
													[Zip] = dbo.NewFieldDecrypt(U.Zip) COLLATE Latin1_General_CI_AS,
													[PrimaryPhone] = dbo.NewFieldDecrypt(U.PrimaryPhone) COLLATE Latin1_General_CI_AS,
													[SecondaryPhone] = dbo.NewFieldDecrypt(U.SecondaryPhone) COLLATE Latin1_General_CI_AS,
													[Fax] = dbo.NewFieldDecrypt(U.Fax) COLLATE Latin1_General_CI_AS,
													U.[HtmlMail],
													U.[AdditionalParams],
													U.[PeerAllLocations],
													U.[OneTimePasswordState],
													[TwoFactorToken] = dbo.NewFieldDecrypt(U.TwoFactorToken) COLLATE Latin1_General_CI_AS,
													U.[FailedLoginUtc],
													U.[LoginLockedUtc],
													U.[Salt],
													U.LastLoginDate, 
													U.TwoFactorProvider,
													U.ScreenConnectUserName,
													U.ScreenConnectPassword,
													U.PhotoFileId,
													U.ThumbnailFileId,		
													UP.Username AS OwnerUsername, 
													OwnerFirstName = dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS, 
													OwnerLastName = dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS, 
													UP.RoleID AS OwnerRoleID, 
													dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS + ' ' + dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS AS OwnerFullName, 
													OwnerEmail = dbo.NewFieldDecrypt(UP.Email) COLLATE Latin1_General_CI_AS, 
													UP.RoleID AS Expr1,
													PackagesNumber =(SELECT COUNT(PackageID) AS Expr1 FROM dbo.Packages AS P WHERE (UserID = U.UserID)), 
													U.EcommerceEnabled,
													U.RequireExternalLogin,
													U.NeedApproving,
													PAMIdentity = dbo.NewFieldDecrypt(U.PAMIdentity) COLLATE Latin1_General_CI_AS,
													ConnectWiseCompanyId = dbo.NewFieldDecrypt(U.ConnectWiseCompanyId) COLLATE Latin1_General_CI_AS,
						                            U.AuthenticatorOtpIsSet
												FROM dbo.Users AS U 
													LEFT OUTER JOIN dbo.Users AS UP ON U.OwnerID = UP.UserID
						GO

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserByEmail')
						    DROP PROCEDURE [dbo].[GetUserByEmail]
						GO
						
						CREATE PROCEDURE [dbo].[GetUserByEmail]
						(
						    @ActorID int,
						    @Email nvarchar(101)
						)
						AS
						EXEC OpenCYNEDEXKey
						
						    SELECT
						    U.UserID,
						    U.RoleID,
						    U.StatusID,
						    U.SubscriberNumber,
						    U.LoginStatusID,
						    U.FailedLogins,
						    U.OwnerID,
						    U.Created,
						    U.Changed,
						    U.Comments,
						    U.IsPeer,
						    U.PeerRoleId,
						    U.Username,
						    CASE WHEN dbo.CanGetUserPassword(@ActorID, UserID) = 1 THEN U.Password
						    ELSE '' END AS Password,
						    U.FirstName,
						    U.LastName,
						    U.Email,
						    U.SecondaryEmail,
						    U.Address,
						    U.City,
						    U.State,
						    U.Country,
						    U.Zip,
						    U.PrimaryPhone,
						    U.SecondaryPhone,
						    U.Fax,
						    U.HtmlMail,
						    U.CompanyName,
						    U.EcommerceEnabled,
						    U.[AdditionalParams],
						    U.TwoFactorToken,
						    U.TwoFactorProvider,
						    U.PasswordChanged,
						    U.PhotoFileId,
						    U.ThumbnailFileId,
						    U.RequireExternalLogin,
							U.PAMIdentity,
							U.ConnectWiseCompanyId,
						    U.AuthenticatorOtpIsSet
						    FROM UsersDecrypted AS U
						    WHERE U.Email = @Email
						    AND dbo.CanGetUserDetails(@ActorID, UserID) = 1 
						
						EXEC CloseCYNEDEXKey
						RETURN
						GO

						

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserById')
						    DROP PROCEDURE [dbo].[GetUserById]
						GO
						
						CREATE PROCEDURE [dbo].[GetUserById]
												(
												 @ActorID int,
												 @UserID int
												)
												AS
												EXEC OpenCYNEDEXKey
						
												 SELECT
												  	U.UserID,
													U.RoleID,
													U.StatusID,
													U.StatusChanged,
													U.SubscriberNumber,
													U.LoginStatusID,
													U.FailedLogins,
													U.OwnerID,
													U.Created,
													U.Changed,
													U.Comments,
													U.IsPeer,
													U.PeerRoleId,
													U.Username,
													CASE WHEN dbo.CanGetUserPassword(@ActorID, @UserID) = 1 THEN U.Password
													ELSE '' END AS Password,
													U.FirstName,
													U.LastName,
													U.Email,
													U.SecondaryEmail,
													U.Address,
													U.City,
													U.State,
													U.Country,
													U.Zip,
													U.PrimaryPhone,
													U.SecondaryPhone,
													U.Fax,
													U.HtmlMail,
													U.CompanyName,
													U.EcommerceEnabled,
													U.[AdditionalParams],
													U.TwoFactorToken,
													U.TwoFactorProvider,
													U.PasswordChanged,
													U.ScreenConnectUserName,
													U.ScreenConnectPassword,
													U.PhotoFileId,
													U.ThumbnailFileId,
													U.RequireExternalLogin,
													U.NeedApproving,
													U.PAMIdentity,
													U.ConnectWiseCompanyId,
						                            U.AuthenticatorOtpIsSet
												 FROM UsersDecrypted AS U
												 WHERE U.UserID = @UserID
												 AND dbo.CanGetUserDetails(@ActorID, @UserID) = 1 
						
												EXEC CloseCYNEDEXKey
												RETURN
						GO

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUsers')
						    DROP PROCEDURE [dbo].[GetUsers]
						GO
						
						CREATE PROCEDURE [dbo].[GetUsers]
						(
						    @ActorID int,
						    @OwnerID int,
						    @Recursive bit = 0,
						    @IncludePeers bit = 0
						)
						AS
						EXEC OpenCYNEDEXKey
						
						DECLARE @CanGetDetails bit
						SET @CanGetDetails = dbo.CanGetUserDetails(@ActorID, @OwnerID)
						
						SELECT
						    U.UserID,
						    U.RoleID,
						    U.StatusID,
						    U.SubscriberNumber,
						    U.LoginStatusID,
						    U.FailedLogins,
						    U.OwnerID,
						    U.Created,
						    U.Changed,
						    U.Comments,
						    U.IsPeer,
						    U.Username,
						    U.FirstName,
						    U.LastName,
						    U.Email,
						    U.FullName,
						    U.OwnerUsername,
						    U.OwnerFirstName,
						    U.OwnerLastName,
						    U.OwnerRoleID,
						    U.OwnerFullName,
						    U.PackagesNumber,
						    U.CompanyName,
						    U.EcommerceEnabled,
						    U.NeedApproving,
						    U.PAMIdentity,
						    U.ConnectWiseCompanyId,
						    U.HtmlMail,
							U.PeerRoleId,
						    U.AuthenticatorOtpIsSet
						FROM UsersDecrypted AS U
						WHERE U.UserID <> @OwnerID AND
						((@Recursive = 1 AND dbo.CheckUserParent(@OwnerID, U.UserID) = 1) OR
						(@Recursive = 0 AND U.OwnerID = @OwnerID))
						AND (@IncludePeers = 1 OR (@IncludePeers = 0 AND U.IsPeer = 0))
						AND @CanGetDetails = 1 
						
						EXEC CloseCYNEDEXKey
						RETURN
						GO

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserByUsernameInternally')
						    DROP PROCEDURE [dbo].[GetUserByUsernameInternally]
						GO
						
						CREATE PROCEDURE [dbo].[GetUserByUsernameInternally]
						(
							@Username nvarchar(101)
						)
						AS
						EXEC OpenCYNEDEXKey
						
							SELECT
								U.UserID,
								U.RoleID,
								U.StatusID,
								U.SubscriberNumber,
								U.LoginStatusID,
								U.FailedLogins,
								U.OwnerID,
								U.Created,
								U.Changed,
								U.Comments,
								U.IsPeer,
								U.PeerRoleId,
								U.Username,
								U.Password,
								U.Salt,
								U.FirstName,
								U.LastName,
								U.Email,
								U.SecondaryEmail,
								U.Address,
								U.City,
								U.State,
								U.Country,
								U.Zip,
								U.PrimaryPhone,
								U.SecondaryPhone,
								U.Fax,
								U.HtmlMail,
								U.CompanyName,
								U.EcommerceEnabled,
								U.[AdditionalParams],
								U.OneTimePasswordState,
								U.TwoFactorToken,
								U.TwoFactorProvider,
								U.PasswordChanged,
								U.PhotoFileId,
								U.ThumbnailFileId,
								U.RequireExternalLogin,
								U.NeedApproving,
								U.PAMIdentity,
								U.ConnectWiseCompanyId,
						        U.AuthenticatorOtpIsSet
							FROM UsersDecrypted AS U
							WHERE U.Username = @Username
						
						EXEC CloseCYNEDEXKey
						RETURN
						GO

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUsersPaged')
						DROP PROCEDURE [dbo].[GetUsersPaged]
						GO
						
						CREATE PROCEDURE [dbo].[GetUsersPaged]
						(
							@ActorID int,
							@UserID int,
							@FilterColumn nvarchar(50) = '',
							@FilterValue nvarchar(50) = '',
							@StatusID int,
							@RoleID int,
							@SortColumn nvarchar(50),
							@StartRow int,
							@MaximumRows int,
							@Recursive bit
						)
						AS
						EXEC OpenCYNEDEXKey
						
						
						DECLARE @sql nvarchar(2000)
						
						SET @sql = '
						
						DECLARE @HasUserRights bit
						SET @HasUserRights = dbo.CheckActorUserRights(@ActorID, @UserID)
						
						DECLARE @EndRow int
						SET @EndRow = @StartRow + @MaximumRows
						DECLARE @Users TABLE
						(
							ItemPosition int IDENTITY(0,1),
							UserID int
						)
						INSERT INTO @Users (UserID)
						SELECT
							U.UserID
						FROM UsersDecrypted AS U
						WHERE 
							U.UserID <> @UserID AND U.IsPeer = 0 AND
							(
								(@Recursive = 0 AND OwnerID = @UserID) OR
								(@Recursive = 1 AND dbo.CheckUserParent(@UserID, U.UserID) = 1)
							)
							AND ((@StatusID = 0) OR (@StatusID > 0 AND U.StatusID = @StatusID))
							AND ((@RoleID = 0) OR (@RoleID > 0 AND U.RoleID = @RoleID))
							AND @HasUserRights = 1 '
						
						IF @FilterValue <> ''
						BEGIN
							IF @FilterColumn <> ''
								SET @sql = @sql + ' AND ' + QUOTENAME(@FilterColumn) + ' LIKE @FilterValue '
							ELSE
								SET @sql = @sql + '
									AND (Username LIKE @FilterValue
									OR FullName LIKE @FilterValue
									OR CompanyName LIKE @FilterValue
									OR Email LIKE @FilterValue) '
						END
						
						IF @SortColumn <> '' AND @SortColumn IS NOT NULL
						BEGIN
							DECLARE @SortDirection nvarchar(5) = ''
							SET @SortColumn = LTRIM(RTRIM(@SortColumn))
							IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
							BEGIN
								SET @SortDirection = ' DESC'
								SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
							END
							ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
							BEGIN
								SET @SortDirection = ' ASC'
								SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
							END
							SET @sql = @sql + ' ORDER BY ' + QUOTENAME(@SortColumn) + @SortDirection + ' '
						END
						
						SET @sql = @sql + ' SELECT COUNT(UserID) FROM @Users;
						SELECT
							U.UserID,
							U.RoleID,
							U.StatusID,
							U.SubscriberNumber,
							U.LoginStatusID,
							U.FailedLogins,
							U.OwnerID,
							U.Created,
							U.Changed,
							dbo.GetItemComments(U.UserID, ''USER'', @ActorID) AS Comments,
							U.IsPeer,
							U.Username,
							U.FirstName,
							U.LastName,
							U.Email,
							U.FullName,
							U.OwnerUsername,
							U.OwnerFirstName,
							U.OwnerLastName,
							U.OwnerRoleID,
							U.OwnerFullName,
							U.OwnerEmail,
							U.PackagesNumber,
							U.CompanyName,
							U.EcommerceEnabled,
							U.PAMIdentity,
							U.ConnectWiseCompanyId,
						    U.AuthenticatorOtpIsSet
						FROM @Users AS TU
						INNER JOIN UsersDecrypted AS U ON TU.UserID = U.UserID
						WHERE TU.ItemPosition BETWEEN @StartRow AND @EndRow'
						
						exec sp_executesql @sql, N'@StartRow int, @MaximumRows int, @UserID int, @FilterValue nvarchar(50), @ActorID int, @Recursive bit, @StatusID int, @RoleID int',
						@StartRow, @MaximumRows, @UserID, @FilterValue, @ActorID, @Recursive, @StatusID, @RoleID
						
						EXEC CloseCYNEDEXKey
						RETURN
						GO

						

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserByExchangeOrganizationIdInternally')
						DROP PROCEDURE [dbo].[GetUserByExchangeOrganizationIdInternally]
						GO
						
						CREATE PROCEDURE [dbo].[GetUserByExchangeOrganizationIdInternally]
						(
							@ItemID int
						)
						AS
						EXEC OpenCYNEDEXKey
						
							SELECT
								U.UserID,
								U.RoleID,
								U.StatusID,
								U.SubscriberNumber,
								U.LoginStatusID,
								U.FailedLogins,
								U.OwnerID,
								U.Created,
								U.Changed,
								U.Comments,
								U.IsPeer,
								U.Username,
								U.Password,
								U.FirstName,
								U.LastName,
								U.Email,
								U.SecondaryEmail,
								U.Address,
								U.City,
								U.State,
								U.Country,
								U.Zip,
								U.PrimaryPhone,
								U.SecondaryPhone,
								U.Fax,
								U.HtmlMail,
								U.CompanyName,
								U.EcommerceEnabled,
								U.[AdditionalParams],
								U.TwoFactorToken,
								U.TwoFactorProvider,
								U.PAMIdentity,
								U.ConnectWiseCompanyId,
						        U.AuthenticatorOtpIsSet
							FROM UsersDecrypted AS U
							WHERE U.UserID IN (SELECT UserID FROM Packages WHERE PackageID IN (
							SELECT PackageID FROM ServiceItems WHERE ItemID = @ItemID))
							
						EXEC CloseCYNEDEXKey
						RETURN
						GO

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserByIdInternally')
						DROP PROCEDURE [dbo].[GetUserByIdInternally]
						GO
						
						CREATE PROCEDURE [dbo].[GetUserByIdInternally]
												(
													@UserID int
												)
												AS
												EXEC OpenCYNEDEXKey
						
													SELECT
														U.UserID,
														U.RoleID,
														U.StatusID,
														U.StatusChanged,
														U.SubscriberNumber,
														U.LoginStatusID,
														U.FailedLogins,
														U.OwnerID,
														U.Created,
														U.Changed,
														U.Comments,
														U.IsPeer,
														U.PeerRoleId,
														U.Username,
														U.Password,
														U.Salt,
														U.FirstName,
														U.LastName,
														U.Email,
														U.SecondaryEmail,
														U.Address,
														U.City,
														U.State,
														U.Country,
														U.Zip,
														U.PrimaryPhone,
														U.SecondaryPhone,
														U.Fax,
														U.HtmlMail,
														U.CompanyName,
														U.EcommerceEnabled,
														U.[AdditionalParams],
														U.OneTimePasswordState,
														U.TwoFactorToken,
														U.TwoFactorProvider,
														U.PhotoFileId,
														U.ThumbnailFileId,
														U.RequireExternalLogin,
														U.PAMIdentity,
														U.ConnectWiseCompanyId,
						                                U.AuthenticatorOtpIsSet
													FROM UsersDecrypted AS U
													WHERE U.UserID = @UserID
						
												EXEC CloseCYNEDEXKey
												RETURN
						GO

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserByUsername')
						DROP PROCEDURE [dbo].[GetUserByUsername]
						GO
						
						CREATE PROCEDURE [dbo].[GetUserByUsername]
						(
						 @ActorID int,
						 @Username nvarchar(101)
						)
						AS
						EXEC OpenCYNEDEXKey
						
						 SELECT
						  U.UserID,
						  U.RoleID,
						  U.StatusID,
						  U.SubscriberNumber,
						  U.LoginStatusID,
						  U.FailedLogins,
						  U.OwnerID,
						  U.Created,
						  U.Changed,
						  U.Comments,
						  U.IsPeer,
						  U.PeerRoleId,
						  U.Username,
						  CASE WHEN dbo.CanGetUserPassword(@ActorID, UserID) = 1 THEN U.Password
						  ELSE '' END AS Password,
						  U.FirstName,
						  U.LastName,
						  U.Email,
						  U.SecondaryEmail,
						  U.Address,
						  U.City,
						  U.State,
						  U.Country,
						  U.Zip,
						  U.PrimaryPhone,
						  U.SecondaryPhone,
						  U.Fax,
						  U.HtmlMail,
						  U.CompanyName,
						  U.EcommerceEnabled,
						  U.[AdditionalParams],
						  U.TwoFactorToken,
						  U.TwoFactorProvider,
						  U.PasswordChanged,
						  U.PhotoFileId,
						  U.ThumbnailFileId,
						  U.RequireExternalLogin,
						  U.PAMIdentity,
						  U.ConnectWiseCompanyId,
						  U.AuthenticatorOtpIsSet
						 FROM UsersDecrypted AS U
						 WHERE U.Username = @Username
						 AND dbo.CanGetUserDetails(@ActorID, UserID) = 1 
						
						EXEC CloseCYNEDEXKey
						RETURN
						GO

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserParents')
						DROP PROCEDURE [dbo].[GetUserParents]
						GO
						
						CREATE PROCEDURE [dbo].[GetUserParents]
						(
							@ActorID int,
							@UserID int
						)
						AS
						EXEC OpenCYNEDEXKey
						
						
						IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
						RAISERROR('You are not allowed to access this account', 16, 1)
						
						SELECT
							U.UserID,
							U.RoleID,
							U.StatusID,
							U.SubscriberNumber,
							U.LoginStatusID,
							U.FailedLogins,
							U.OwnerID,
							U.Created,
							U.Changed,
							U.Comments,
							U.IsPeer,
							U.Username,
							U.FirstName,
							U.LastName,
							U.Email,
							U.CompanyName,
							U.EcommerceEnabled,
							U.PAMIdentity,
							U.ConnectWiseCompanyId,
						    U.AuthenticatorOtpIsSet
						FROM UserParents(@ActorID, @UserID) AS UP
						INNER JOIN UsersDecrypted AS U ON UP.UserID = U.UserID
						ORDER BY UP.UserOrder DESC
						
						EXEC CloseCYNEDEXKey
						RETURN
						GO

						

						IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserPeers')
						DROP PROCEDURE [dbo].[GetUserPeers]
						GO
						
						CREATE PROCEDURE [dbo].[GetUserPeers]
						(
							@ActorID int,
							@UserID int
						)
						AS
						EXEC OpenCYNEDEXKey
						
						DECLARE @CanGetDetails bit
						
						DECLARE @RealUserId int = CASE WHEN @UserID = 0 THEN 1 ELSE @UserID END
						SET @CanGetDetails = dbo.CanGetUserDetails(@ActorID, @RealUserId)
						
						SELECT
							U.UserID,
							U.RoleID,
							U.PeerRoleId,
							PR.Name as PeerRoleName,
							U.StatusID,
							U.LoginStatusID,
							U.FailedLogins,
							U.OwnerID,
							U.Created,
							U.Changed,
							U.Comments,
							U.IsPeer,
							U.Username,
							U.FirstName,
							U.LastName,
							U.Email,
							U.HtmlMail,
							U.FullName,
							(U.FirstName + ' ' + U.LastName) AS FullName,
							U.CompanyName,
							U.EcommerceEnabled,
							U.PasswordChanged,
							U.TwoFactorProvider,
							U.LastLoginDate,
							U.ThumbnailFileId,
							U.RequireExternalLogin,
							U.PAMIdentity,
							U.ConnectWiseCompanyId,
						    U.AuthenticatorOtpIsSet
						FROM UsersDecrypted AS U
						LEFT JOIN PeerRoles PR ON U.PeerRoleId = PR.Id
						WHERE (@UserID = 0 OR U.OwnerID = @RealUserId)
						AND IsPeer = 1
						AND @CanGetDetails = 1 
						ORDER BY U.Username
						
						EXEC CloseCYNEDEXKey
						RETURN
						GO
						

						""");
	}

	public override void Down()
	{
	}
}
