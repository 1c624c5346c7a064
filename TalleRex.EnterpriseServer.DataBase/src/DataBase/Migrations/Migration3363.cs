/*
 * Adds a nullable StatusChanged datetime column to Users and rebuilds the UpdateUserStatus
 * procedure, the UsersDecrypted view and the GetUserById and GetUserByIdInternally procedures so
 * that they write and read it. The order of steps matters. The column must exist before the view
 * can select it, and the view must be recreated before the two read procedures that take
 * StatusChanged from it. Each object is dropped if it is present and then created again, so
 * running the script again gives the same result.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// The version number 3363 sets this migration's place in the FluentMigrator sequence, and the
/// runner applies it once and records that version.
/// </summary>
[Migration(3363, "#10627: [Account Home; Peer Roles] Enhancing Security and User Experience in Account Management")]
public class Migration3363 : Migration
{
	/// <summary>
	/// All changes go through one Execute.Sql string. Its GO lines split it into batches because
	/// SQL Server requires CREATE PROCEDURE and CREATE VIEW to be the first statement in their
	/// batch.
	/// </summary>
	public override void Up()
	{
		// The column is added with no default, so existing users hold NULL in StatusChanged until
		// UpdateUserStatus sets it. That procedure takes the time from its caller rather than the
		// server clock. The view decrypts text columns with NewFieldDecrypt under one collation.
		// It joins each user to its owner with a LEFT OUTER JOIN, so users with no owner still
		// appear, with NULL owner columns. GetUserById runs between OpenCYNEDEXKey and
		// CloseCYNEDEXKey. It returns no row unless CanGetUserDetails gives 1, and it returns an
		// empty Password unless CanGetUserPassword gives 1. GetUserByIdInternally has no actor
		// check and also returns Password and Salt.
		Execute.Sql(@"
				IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'StatusChanged' AND [object_id] = OBJECT_ID(N'Users'))
					BEGIN
						ALTER TABLE [dbo].[Users] ADD [StatusChanged] DATETIME;
					END
				GO

				IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateUserStatus')
				DROP PROCEDURE [dbo].[UpdateUserStatus]
				GO

				SET ANSI_NULLS ON
				GO
				SET QUOTED_IDENTIFIER ON
				GO
				CREATE PROCEDURE [dbo].[UpdateUserStatus]
					@UserID int,
					@StatusId int,
					@StatusChanged datetime
				AS
				BEGIN
					UPDATE Users 
					SET StatusId = @StatusId, 
						StatusChanged = @StatusChanged 
					WHERE UserID = @UserID
				END
				GO


				IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'UsersDecrypted')
				BEGIN
					DROP VIEW [dbo].[UsersDecrypted]
				END
				GO

				SET ANSI_NULLS ON
				GO

				SET QUOTED_IDENTIFIER ON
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
						ConnectWiseCompanyId = dbo.NewFieldDecrypt(U.ConnectWiseCompanyId) COLLATE Latin1_General_CI_AS
					FROM dbo.Users AS U 
						LEFT OUTER JOIN dbo.Users AS UP ON U.OwnerID = UP.UserID
				GO


				IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserById')
				DROP PROCEDURE [dbo].[GetUserById]
				GO

				SET ANSI_NULLS ON
				GO
				SET QUOTED_IDENTIFIER ON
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
					U.ConnectWiseCompanyId
				 FROM UsersDecrypted AS U
				 WHERE U.UserID = @UserID
				 AND dbo.CanGetUserDetails(@ActorID, @UserID) = 1 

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
						U.ConnectWiseCompanyId
					FROM UsersDecrypted AS U
					WHERE U.UserID = @UserID

				EXEC CloseCYNEDEXKey
				RETURN
				GO
			");
	}

	/// <summary>
	/// Down always throws NotSupportedException, so the runner cannot roll back past this version.
	/// </summary>
	public override void Down()
	{
		throw new NotSupportedException();
	}
}
