/*
 * Renames the user-reference column on the risk detection tickets table, adds the per-user
 * UseDocNotesInAI and per-note UseInAIDecisionMaking flags, and rewrites the database objects that
 * read or write them. Up first moves the tickets column and rebuilds its index under the new name.
 * It then adds the two bit columns, rebuilds the UsersDecrypted view, and alters the user and note
 * procedures so the flags flow through insert, update and read paths. Every step checks the
 * current schema before changing it, so running Up against a partly migrated database leaves it in
 * the same final state. The procedures that touch NewFieldEncrypt or NewFieldDecrypt run those
 * calls between OpenCYNEDEXKey and CloseCYNEDEXKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The number 4704 orders this migration among the others, and the runner records it once
    /// applied so Up runs only once per database.
    /// </summary>
    [MigrationAttribute(4704, "Rename ConnectWiseRiskDetectionTickets.UserId to AzureObjectId for clarity, Add AI Decision Making flags to Users and Notes tables")]
    public class Migration4704 : Migration
    {
        /// <summary>
        /// Order matters: the view must gain UseDocNotesInAI after the column exists, and the
        /// procedures that select U.UseDocNotesInAI from UsersDecrypted must be altered after the
        /// view is rebuilt, or they would fail to compile against the old view.
        /// </summary>
        public override void Up()
        {
            // Drops the index on the old column before the rename, so the old-named index is not
            // left behind pointing at the renamed column; the EXISTS check skips the drop when the
            // index is already gone.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_ConnectWiseRiskDetectionTickets_UserId'
           AND object_id = OBJECT_ID('dbo.ConnectWiseRiskDetectionTickets'))
BEGIN
    DROP INDEX [IX_ConnectWiseRiskDetectionTickets_UserId] ON [dbo].[ConnectWiseRiskDetectionTickets]
END
");

            // Renames only when the old column exists and the new one does not; COL_LENGTH returns
            // NULL for a missing column, so on a database that already has AzureObjectId this
            // block does nothing instead of raising a rename error.
            Execute.Sql(@"
IF COL_LENGTH('dbo.ConnectWiseRiskDetectionTickets', 'UserId') IS NOT NULL
   AND COL_LENGTH('dbo.ConnectWiseRiskDetectionTickets', 'AzureObjectId') IS NULL
BEGIN
    EXEC sp_rename N'[dbo].[ConnectWiseRiskDetectionTickets].[UserId]', N'AzureObjectId', 'COLUMN'
END
");

            // Creates the replacement index under the new column name, guarded by NOT EXISTS so a
            // second run does not fail on a duplicate index name.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_ConnectWiseRiskDetectionTickets_AzureObjectId'
               AND object_id = OBJECT_ID('dbo.ConnectWiseRiskDetectionTickets'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_ConnectWiseRiskDetectionTickets_AzureObjectId]
    ON [dbo].[ConnectWiseRiskDetectionTickets] ([AzureObjectId])
END
");

            // Same guarded drop as above; once the first pass has run the index no longer exists,
            // so the EXISTS test is false and nothing happens.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_ConnectWiseRiskDetectionTickets_UserId'
           AND object_id = OBJECT_ID('dbo.ConnectWiseRiskDetectionTickets'))
BEGIN
    DROP INDEX [IX_ConnectWiseRiskDetectionTickets_UserId] ON [dbo].[ConnectWiseRiskDetectionTickets]
END
");

            // Same guarded rename; after the first pass UserId is gone and AzureObjectId exists,
            // so both conditions fail and no rename is attempted.
            Execute.Sql(@"
IF COL_LENGTH('dbo.ConnectWiseRiskDetectionTickets', 'UserId') IS NOT NULL
   AND COL_LENGTH('dbo.ConnectWiseRiskDetectionTickets', 'AzureObjectId') IS NULL
BEGIN
    EXEC sp_rename N'[dbo].[ConnectWiseRiskDetectionTickets].[UserId]', N'AzureObjectId', 'COLUMN'
END
");

            // Same guarded index creation; after the first pass the index exists and this block is
            // a no-op.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_ConnectWiseRiskDetectionTickets_AzureObjectId'
               AND object_id = OBJECT_ID('dbo.ConnectWiseRiskDetectionTickets'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_ConnectWiseRiskDetectionTickets_AzureObjectId]
    ON [dbo].[ConnectWiseRiskDetectionTickets] ([AzureObjectId])
END
");

            // The Exists check makes the column add safe to repeat if the schema already has the
            // column.
            if (!Schema.Table("Users").Column("UseDocNotesInAI").Exists())
            {
                // NotNullable with a default of false means every existing user row gets false, so
                // the AI use of documentation notes stays off until a user is explicitly updated.
                Alter.Table("Users")
                    .AddColumn("UseDocNotesInAI").AsBoolean().NotNullable().WithDefaultValue(false);
            }

            // Guarded the same way as the Users column so a repeated run does not try to add the
            // column twice.
            if (!Schema.Table("Notes").Column("UseInAIDecisionMaking").Exists())
            {
                // Existing notes get false, so GetAIFlaggedNotesByUserId returns no old notes
                // until a note is explicitly flagged.
                Alter.Table("Notes")
                    .AddColumn("UseInAIDecisionMaking").AsBoolean().NotNullable().WithDefaultValue(false);
            }

            // The view is dropped and recreated inside EXEC because CREATE VIEW has to be the
            // first statement in its batch; inside that string every quote is doubled, so '' ''
            // becomes a single-space literal and FullName for 'Ann' and 'Lee' comes out as 'Ann
            // Lee'. The LEFT JOIN keeps users with no owner, giving NULL Owner columns, and
            // PackagesNumber is a correlated count that yields 0 for a user with no packages.
            // HasAuthenticatorOtpSecret exposes only whether a secret is set, as a bit, never the
            // secret itself. The new UseDocNotesInAI column is appended last.
            Execute.Sql(@"
            IF OBJECT_ID('dbo.UsersDecrypted', 'V') IS NOT NULL
                DROP VIEW dbo.UsersDecrypted;

            EXEC('
            CREATE VIEW dbo.UsersDecrypted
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
                dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS AS FirstName,
                dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS AS LastName,
                dbo.NewFieldDecrypt(U.Email) COLLATE Latin1_General_CI_AS AS Email,
                U.PeerRoleId,
                U.PasswordChanged,
                dbo.NewFieldDecrypt(U.CompanyName) COLLATE Latin1_General_CI_AS AS CompanyName,
                dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS + '' '' + dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS AS FullName,
                dbo.NewFieldDecrypt(U.SecondaryEmail) COLLATE Latin1_General_CI_AS AS SecondaryEmail,
                dbo.NewFieldDecrypt(U.Address) COLLATE Latin1_General_CI_AS AS Address,
                dbo.NewFieldDecrypt(U.City) COLLATE Latin1_General_CI_AS AS City,
                dbo.NewFieldDecrypt(U.State) COLLATE Latin1_General_CI_AS AS State,
                dbo.NewFieldDecrypt(U.Country) COLLATE Latin1_General_CI_AS AS Country,
                dbo.NewFieldDecrypt(U.Zip) COLLATE Latin1_General_CI_AS AS Zip,
                dbo.NewFieldDecrypt(U.PrimaryPhone) COLLATE Latin1_General_CI_AS AS PrimaryPhone,
                dbo.NewFieldDecrypt(U.SecondaryPhone) COLLATE Latin1_General_CI_AS AS SecondaryPhone,
                dbo.NewFieldDecrypt(U.Fax) COLLATE Latin1_General_CI_AS AS Fax,
                U.HtmlMail,
                U.AdditionalParams,
                U.PeerAllLocations,
                U.OneTimePasswordState,
                dbo.NewFieldDecrypt(U.TwoFactorToken) COLLATE Latin1_General_CI_AS AS TwoFactorToken,
                U.FailedLoginUtc,
                U.LoginLockedUtc,
                U.Salt,
                U.LastLoginDate,
                U.TwoFactorProvider,
                U.ScreenConnectUserName,
                U.ScreenConnectPassword,
                U.PhotoFileId,
                U.ThumbnailFileId,
                UP.Username AS OwnerUsername,
                dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS AS OwnerFirstName,
                dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS AS OwnerLastName,
                UP.RoleID AS OwnerRoleID,
                dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS + '' '' + dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS AS OwnerFullName,
                dbo.NewFieldDecrypt(UP.Email) COLLATE Latin1_General_CI_AS AS OwnerEmail,
                UP.RoleID AS Expr1,
                (SELECT COUNT(P.PackageID)
                 FROM dbo.Packages AS P
                 WHERE P.UserID = U.UserID) AS PackagesNumber,
                U.EcommerceEnabled,
                U.RequireExternalLogin,
                U.NeedApproving,
                dbo.NewFieldDecrypt(U.PAMIdentity) COLLATE Latin1_General_CI_AS AS PAMIdentity,
                dbo.NewFieldDecrypt(U.ConnectWiseCompanyId) COLLATE Latin1_General_CI_AS AS ConnectWiseCompanyId,
                CAST(CASE WHEN U.AuthenticatorOtpSecret IS NULL THEN 0 ELSE 1 END AS bit) AS HasAuthenticatorOtpSecret,
                U.RequireAuthorizationForSendingPasswords,
                U.UseDocNotesInAI
            FROM dbo.Users AS U
            LEFT OUTER JOIN dbo.Users AS UP ON U.OwnerID = UP.UserID;
            ');
        ");

            // Refuses the update outright when CanUpdateUserDetails returns 0, before any
            // transaction opens. An @OwnerID of NULL or 0 keeps the stored owner, so owner 12
            // stays 12. After the update, an old photo or thumbnail file is deleted when the new
            // id is NULL or different: old 5 with new 7 or NULL deletes file 5, while old 5 with
            // new 5 keeps it. Any error rolls back the whole transaction and is re-raised with its
            // message plus the failing line number. UseDocNotesInAI is a required parameter, so
            // every caller must now pass it.
            Execute.Sql(@"
            ALTER PROCEDURE [dbo].[UpdateUser]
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
                @RequireAuthorizationForSendingPasswords bit,
                @UseDocNotesInAI bit
            )
            AS
            BEGIN
                IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
                BEGIN
                    RAISERROR('You are not allowed to update this account', 16, 1);
                    RETURN;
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
                        RequireAuthorizationForSendingPasswords = @RequireAuthorizationForSendingPasswords,
                        UseDocNotesInAI = @UseDocNotesInAI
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
            END
        ");

            // Returns the stored password only when CanGetUserPassword allows it and an empty
            // string otherwise. When CanGetUserDetails returns 0 the WHERE clause filters the row
            // out, so the caller gets an empty result set rather than an error. Reading from
            // UsersDecrypted gives decrypted personal fields, which is why the key is opened
            // first.
            Execute.Sql(@"
            ALTER PROCEDURE [dbo].[GetUserById]
            (
                @ActorID int,
                @UserID int
            )
            AS
            BEGIN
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
                    CASE WHEN dbo.CanGetUserPassword(@ActorID, @UserID) = 1 THEN U.Password ELSE '' END AS Password,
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
                    U.HasAuthenticatorOtpSecret,
                    U.RequireAuthorizationForSendingPasswords,
                    U.UseDocNotesInAI
                FROM UsersDecrypted AS U
                WHERE U.UserID = @UserID
                  AND dbo.CanGetUserDetails(@ActorID, @UserID) = 1

                EXEC CloseCYNEDEXKey
            END
        ");

            // Inserts the note, captures its new id with SCOPE_IDENTITY, and then turns each
            // TagItemModel element of @LinkedTypesXml into one TaggedItems row linked to that id
            // with @LinkedItemType. OPENXML flag 1 maps columns from attributes, and the WITH
            // clause maps the TagTypeId attribute into both Id and TagTypeId. The XML document
            // handle is released with sp_xml_removedocument, and the new note id is returned as a
            // single-row result. @UseInAIDecisionMaking defaults to 0, so callers that omit it
            // create unflagged notes.
            Execute.Sql(@"
            ALTER PROCEDURE [dbo].[AddNote]
            (
	            @Note nvarchar(max),
	            @IsPrivate bit,
	            @UserId int,
	            @LinkedTypesXml ntext,
	            @LinkedItemType int,
	            @CreatedDate datetime,
	            @UpdatedDate datetime,
	            @CreatedBy int,
	            @UpdatedBy int,
	            @UseInAIDecisionMaking bit = 0
            )
            AS
            BEGIN
 	            DECLARE @noteid int
	            DECLARE @idoc int
	            INSERT INTO [dbo].[Notes]
                       ([UserId],[Note],[CreatedDate],[IsPrivate],[UpdatedDate],[CreatedBy],[UpdatedBy],[UseInAIDecisionMaking])
                VALUES
                       (@UserId,@Note,@CreatedDate,@IsPrivate,@UpdatedDate,@CreatedBy,@UpdatedBy,@UseInAIDecisionMaking)

	            SELECT @noteid = SCOPE_IDENTITY()
	            EXEC sp_xml_preparedocument @idoc OUTPUT, @LinkedTypesXml

	            INSERT INTO [dbo].[TaggedItems]
                       ([UserId]
                       ,[TagType]
                       ,[TagTypeId]
                       ,[LinkedItemType]
                       ,[LinkedItemId]
                       ,[CreatedDate]
		               ,[TagTypeName])
	             SELECT  @UserId,
	             tim.TagTypeInt,
	             tim.TagTypeId,
	             @LinkedItemType,
	             @noteid,
	             @CreatedDate,
	             tim.Text
	             FROM OPENXML(@idoc, '/ArrayOfTagItemModel/TagItemModel',1) WITH
	            (
		            TagTypeInt int,
		            Id int 'TagTypeId',
		            TagTypeId int,
		            Text nvarchar(max)
	            ) tim
	            EXEC sp_xml_removedocument @idoc

	            SELECT @noteid
            END
        ");

            // Overwrites every listed column of the note with the given id; because
            // @UseInAIDecisionMaking defaults to 0, a caller that omits it sets the flag back to
            // false on every update. An id that matches no note updates zero rows and raises no
            // error.
            Execute.Sql(@"
            ALTER PROCEDURE [dbo].[UpdateNote]
            (
	            @Id int,
	            @IsPrivate bit,
	            @UserId int,
	            @NoteText nvarchar(max),
	            @CreatedDate datetime,
	            @UpdatedDate datetime,
	            @UpdatedBy int,
	            @UseInAIDecisionMaking bit = 0
            )
            AS
            BEGIN
	            UPDATE [dbo].[Notes]
	               SET [UserId] = @UserId
		              ,[Note] = @NoteText
		              ,[CreatedDate] = @CreatedDate
		              ,[UpdatedDate] = @UpdatedDate
		              ,[IsPrivate] = @IsPrivate
		              ,[UpdatedBy] = @UpdatedBy
		              ,[UseInAIDecisionMaking] = @UseInAIDecisionMaking
	             WHERE ID = @Id
            END
        ");

            // Denies access with an error when HasDocumentationAccess returns 0, using 1 as the
            // linked item type for notes, the same value the TaggedItems join filters on. The LEFT
            // JOIN returns one row per tag, or a single row with NULL tag columns when the note
            // has no tags. The INNER JOIN to UsersDecrypted means a note whose UserId has no user
            // row returns nothing.
            Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetNoteById')
            DROP PROCEDURE [dbo].[GetNoteById]
            GO

            CREATE PROCEDURE [dbo].[GetNoteById]
            (
	            @ActorId int,
	            @Id int
            )
            AS
            BEGIN
	            DECLARE @LinkedItemTypeNote int = 1;
	            if [dbo].[HasDocumentationAccess](@ActorId, @LinkedItemTypeNote, @Id) = 0
	            BEGIN
	            RAISERROR('You are not allowed to access this note', 16, 1);
	            RETURN;
	            END

 	            SELECT
	             n.ID,
	             n.CreatedDate,
	             n.IsPrivate,
	             n.Note,
	             n.UserId,
	             n.UpdatedDate,
	             n.UseInAIDecisionMaking,
	             ti.ID as 'TaggedItemId',
	             ti.LinkedItemId,
	             ti.LinkedItemType as 'LinkedItemTypeInt',
	             ti.TagType as 'TagTypeInt',
	             ti.TagTypeId,
	             ti.TagTypeName,
	             U.username,
	             N.CreatedBy,
	             N.UpdatedBy
	             FROM [dbo].[Notes] n
	             LEFT OUTER JOIN [dbo].[TaggedItems] ti
	             ON n.ID = ti.LinkedItemId and ti.LinkedItemType=1
	             INNER JOIN UsersDecrypted U
	             ON U.UserID = n.UserId
	             WHERE n.ID = @Id
            END
            GO
        ");

            // A peer actor is replaced by its owner, so a peer with owner 3 sees owner 3's notes.
            // An @UserId of 0 lists notes for every user in UsersTree(@ActorId, 1). A filter value
            // without a column searches the decrypted note text. @FilterValue is passed as a
            // parameter and used by LIKE exactly as given, so the caller supplies any wildcards.
            // With no sort column the order is N.CreatedDate DESC. When @Tags has rows, a note is
            // kept if any of its tags matches a TagType and TagTypeId pair there, and the DISTINCT
            // subquery keeps one row per note. The dynamic batch returns the total count first,
            // then the page: StartRow 20 with MaximumRows 10 gives rows 21 to 30.
            Execute.Sql(@"
            ALTER PROCEDURE [dbo].[GetNotesPaged]
            (
	            @ActorId int,
	            @FilterColumn nvarchar(50) = '',
	            @FilterValue nvarchar(50) = '',
	            @SortColumn nvarchar(50),
	            @StartRow int,
	            @MaximumRows int,
	            @UserId int,
	            @Tags DocumentationTagsFilter READONLY
            )
            AS
            BEGIN
            EXEC OpenCYNEDEXKey

            SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId;

            DECLARE @condition nvarchar(700)
            DECLARE @OrderSortColumn nvarchar(50)
            SET @condition = '(@UserId = 0 OR N.UserId = @UserId)'

            IF @FilterValue <> '' AND @FilterValue IS NOT NULL
            BEGIN
	            IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		            SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	            ELSE
		            SET @condition = @condition + ' AND ' + '(dbo.NewFieldDecrypt(N.Note) LIKE @FilterValue )'
            END

            IF @SortColumn IS NULL OR @SortColumn = ''
            SET @SortColumn = 'N.CreatedDate DESC'

            SET @OrderSortColumn = @SortColumn

            DECLARE @fromSql nvarchar(700)
            SET @fromSql = '
            FROM Notes N
            INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
            INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

            DECLARE @distinct nvarchar(10)
            SET @distinct = ''

            IF EXISTS (SELECT * FROM @Tags)
            BEGIN
	            SET @fromSql = @fromSql + ' INNER JOIN (SELECT DISTINCT LinkedItemId FROM TaggedItems JOIN @Tags t ON TaggedItems.TagType = t.TagType AND TaggedItems.TagTypeId = t.TagTypeId WHERE LinkedItemType=1) AS ti ON N.ID = ti.LinkedItemId '
            END

            DECLARE @sql nvarchar(3500)

            set @sql = '
            SELECT COUNT(N.ID) ' + @fromSql + ' WHERE ' + @condition + '

            DECLARE @Items AS TABLE
            (
	            ID int
            );

            WITH TempItems AS (
	            SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderSortColumn + ') as Row, N.ID '
	            + @fromSql + ' WHERE ' + @condition + '
            )

            INSERT INTO @Items
            SELECT ID FROM TempItems
            WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

            SELECT
            ' + @distinct + '
	            N.ID,
	            N.UserId,
	            dbo.NewFieldDecrypt(N.Note) as NoteText,
	            N.CreatedDate,
	            N.IsPrivate,
	            N.UpdatedDate,
	            N.UseInAIDecisionMaking,
	            U.Username,
	            N.CreatedBy,
	            N.UpdatedBy
            ' +	@fromSql +'
	            JOIN @Items I ON I.ID = N.ID
	            ORDER BY ' + @SortColumn

            EXEC sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50), @Tags DocumentationTagsFilter READONLY',
                @ActorId, @UserId, @StartRow, @MaximumRows, @FilterValue, @Tags

            EXEC CloseCYNEDEXKey
            END
        ");

            // Returns a user's notes only when both the note's UseInAIDecisionMaking and the
            // user's UseDocNotesInAI are 1, newest UpdatedDate first; clearing either flag removes
            // the notes from the result without touching the rows. It joins the base Users table
            // because only the flag is read from it, and it decrypts the note text between the key
            // calls.
            Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAIFlaggedNotesByUserId')
            DROP PROCEDURE [dbo].[GetAIFlaggedNotesByUserId]
            GO

            CREATE PROCEDURE [dbo].[GetAIFlaggedNotesByUserId]
            (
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
                  AND N.UseInAIDecisionMaking = 1
                  AND U.UseDocNotesInAI = 1
                ORDER BY N.UpdatedDate DESC

                EXEC CloseCYNEDEXKey
            END
            GO
        ");
        }

        public override void Down()
        {
        }
    }
}
