/*
 * Four FluentMigrator migrations, versions 4553 to 4556, change schema and data by running raw
 * T-SQL from Up. One drops the GetPeerRoles procedure, one moves a quota to another QuotaTypeID,
 * one adds a nullable ContainsMfaSecretKey bit to Passwords and PasswordsHistory and rebuilds the
 * password procedures around it, and one registers a scheduled task. The runner applies migrations
 * in ascending version order and records each applied version, so a database receives only the
 * versions it lacks. Every Down is empty, so rolling back any of these versions leaves the
 * database as it is. Existence checks and narrow WHERE clauses let most statements run again
 * against a database that already has the change.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Drops GetPeerRoles and does not recreate it, so after this migration the procedure is absent
/// unless a later script creates it.
/// </summary>
[Migration(4553, "#13154 [Account > Peers] Behavior of the Import Roles from Parent List (Visibility and Restrictions)")]
public class Migration4553 : Migration
{
    /// <summary>
    /// FluentMigrator calls Up only while version 4553 is not yet recorded as applied, and records
    /// it afterwards. From then on, any EXEC of GetPeerRoles against this database errors because
    /// the procedure no longer exists.
    /// </summary>
    public override void Up()
    {
        // The IF EXISTS guard lets the script run against databases that never had the procedure,
        // and a rerun does nothing.
        Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPeerRoles')
    DROP PROCEDURE [dbo].[GetPeerRoles]
GO");
    }

    /// <summary>
    /// Down is empty, so rolling back this version leaves the procedure dropped.
    /// </summary>
    public override void Down() { }
}

/// <summary>
/// Changes data only: rows in Quotas with QuotaID 15 move from QuotaTypeID 2 to QuotaTypeID 4, with
/// no schema or procedure change.
/// </summary>
[Migration(4554, "#13535: [Account > Hosting Plan] Unable to Edit Existing Reseller Hosting Plans Despite Available Resources")]
public class Migration4554 : Migration
{
    /// <summary>
    /// Example: a row (QuotaID 15, QuotaTypeID 2) becomes (15, 4), while (15, 3) and (16, 2) keep
    /// their values. If no row matches, the UPDATE affects zero rows and the migration still
    /// succeeds.
    /// </summary>
    public override void Up()
    {
        // Only rows for QuotaID 15 that still have QuotaTypeID 2 change, so a rerun, or a row
        // already on another type, is left untouched.
        Execute.Sql(@"UPDATE Quotas set QuotaTypeID=4 WHERE QuotaID=15 And QuotaTypeID=2");
    }

    /// <summary>
    /// Down is empty, so rolling back does not restore QuotaTypeID 2.
    /// </summary>
    public override void Down() { }
}

/// <summary>
/// Adds ContainsMfaSecretKey to Passwords and PasswordsHistory, then rebuilds the password
/// procedures so they read and write it.
/// </summary>
[Migration(4555, "#13307: [Documentation -> Passwords] Add ContainsMfaSecretKey Column")]
public class Migration4555 : Migration
{
    /// <summary>
    /// The column additions run first because SQL Server rejects a procedure that names a column
    /// missing from an existing table, and GetPasswordById, UpdatePassword and AddPassword name
    /// ContainsMfaSecretKey directly. The columns are nullable with no default, so rows that
    /// existed earlier read NULL. GetPasswordById raises a severity 16 error when
    /// HasDocumentationAccess returns 0, and otherwise yields one row per matching tag, or one row
    /// with NULL tag columns when there are none. AddPassword inserts the row, takes its id from
    /// SCOPE_IDENTITY, adds a TaggedItems row per TagItemModel in the XML and selects the id.
    /// UpdatePassword and AddPassword are altered rather than created, so they must already exist.
    /// </summary>
    public override void Up()
    {
        // UpdatePassword UNIONs the stored row with the new values, and UNION drops duplicates.
        // The count is therefore 1 when the compared columns match and 2 when any differs, and
        // only then is the old row copied to PasswordsHistory before the update. An unknown Id
        // also gives 1, so nothing is written. GetPasswordsPaged swaps a peer actor for its owner
        // and parses the sort: 'N.UpdatedDate asc' becomes '[UpdatedDate] ASC', and an unknown
        // column falls back to '[CreatedDate] DESC'. It returns the total count and then the page,
        // where StartRow 20 and MaximumRows 10 keep rows 21 to 30.
        Execute.Sql(
            @"
				IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'ContainsMfaSecretKey' AND [object_id] = OBJECT_ID(N'Passwords'))
					BEGIN
						ALTER TABLE [dbo].[Passwords] ADD ContainsMfaSecretKey bit NULL;
					END
				GO

				IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'ContainsMfaSecretKey' AND [object_id] = OBJECT_ID(N'PasswordsHistory'))
					BEGIN
						ALTER TABLE [dbo].[PasswordsHistory] ADD ContainsMfaSecretKey bit NULL;
					END
				GO

				IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPasswordById')
					DROP PROCEDURE [dbo].[GetPasswordById]
				GO

				SET ANSI_NULLS ON
				GO

				SET QUOTED_IDENTIFIER OFF
				GO

				CREATE PROCEDURE [dbo].[GetPasswordById]	
				(
					@ActorId int,
					@Id int
				)
				AS
				BEGIN
					DECLARE @LinkedItemTypePassword int = 2;
					if [dbo].[HasDocumentationAccess](@ActorId, @LinkedItemTypePassword, @Id) = 0
					BEGIN
					RAISERROR('You are not allowed to access this password', 16, 1);
					RETURN;
					END

					exec dbo.OpenCYNEDEXKey;
 					SELECT
					 n.ID,
					 n.CreatedDate,
					 n.IsPrivate,
					 ISNULL(dbo.CYNEDEXDecryptString(n.Description), n.Description) as Description,
					 n.UserId,
					 n.UpdatedDate,
					 ti.ID as 'TaggedItemId',
					 ti.LinkedItemId,
					 ti.LinkedItemType as 'LinkedItemTypeInt',
					 ti.TagType as 'TagTypeInt',
					 ti.TagTypeId,
					 ti.TagTypeName,
					 U.username,
					 N.CreatedBy,
					 N.UpdatedBy,
					 n.NotifyOnAccess,
					 n.ContainsMfaSecretKey,
					 ISNULL(dbo.CYNEDEXDecryptString(ObjectName), ObjectName) as ObjectName,
					 ISNULL(dbo.CYNEDEXDecryptString(Version), Version) as Version
					 FROM [dbo].[Passwords] n
					 LEFT OUTER JOIN [dbo].[TaggedItems] ti
					 ON n.ID = ti.LinkedItemId and ti.LinkedItemType=2
					 INNER JOIN UsersDecrypted U 
					 ON U.UserID = n.UserId
					 WHERE n.ID = @Id
					 exec dbo.CloseCYNEDEXKey;
				END
				GO

				ALTER PROCEDURE [dbo].[UpdatePassword]	
				(
					@Id int,
					@IsPrivate bit,
					@UserId int,	
					@Description nvarchar(max),
					@CreatedDate datetime,
					@UpdatedDate datetime,
					@UpdatedBy int,
				    @Version nvarchar(max),
					@NotifyOnAccess bit,
					@ContainsMfaSecretKey bit
				)
				AS
				BEGIN
				    exec dbo.OpenCYNEDEXKey;
				    IF ((SELECT COUNT(*) FROM (SELECT [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version] FROM Passwords WHERE ID = @Id
				UNION SELECT @UserId, ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description), @CreatedDate, @UpdatedDate, @IsPrivate, @UpdatedBy,ISNULL(dbo.CYNEDEXEncryptString(@Version), @Version) ) T) > 1)
				    BEGIN
				        INSERT INTO PasswordsHistory (PasswordId, [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version], [NotifyOnAccess], [ContainsMfaSecretKey])
				        SELECT @Id, [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version], [NotifyOnAccess], [ContainsMfaSecretKey] FROM Passwords WHERE Id=@Id;
					    UPDATE [dbo].[Passwords]
					       SET [UserId] = @UserId
						      ,[Description] = ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description)
						      ,[CreatedDate] = @CreatedDate
						      ,[UpdatedDate] = @UpdatedDate
						      ,[IsPrivate] = @IsPrivate
						      ,[UpdatedBy] = @UpdatedBy
				              ,[Version]= ISNULL(dbo.CYNEDEXEncryptString(@Version), @Version)
						      ,[NotifyOnAccess]=@NotifyOnAccess
						      ,[ContainsMfaSecretKey]=@ContainsMfaSecretKey
					     WHERE ID = @Id;
				    END
				    exec dbo.CloseCYNEDEXKey;
				END
				GO
				
				IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPasswordsPaged')
					DROP PROCEDURE [dbo].[GetPasswordsPaged]
				GO

				CREATE PROCEDURE [dbo].[GetPasswordsPaged]	
				(
					@ActorId int,
					@FilterColumn nvarchar(50) = '',
					@FilterValue nvarchar(50) = '',
					@SortColumn nvarchar(50),
					@StartRow int,
					@MaximumRows int,
					@UserId int,
					@Tags DocumentationTagsFilter READONLY,
				    @ShowDeleted bit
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
						SET @condition = @condition + ' AND ISNULL(dbo.CYNEDEXDecryptString(N.' + QUOTENAME(@FilterColumn) + '), N.' + QUOTENAME(@FilterColumn) + ') LIKE @FilterValue'
					ELSE
						SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
				END

				IF @SortColumn IS NULL OR @SortColumn = ''
				SET @SortColumn = 'N.CreatedDate DESC'

				DECLARE @SortDirection nvarchar(10) = ''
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

				IF LEFT(@SortColumn, 2) = 'N.'
					SET @SortColumn = SUBSTRING(@SortColumn, 3, 50)

				IF NOT EXISTS (SELECT * FROM sys.columns WHERE [object_id] = OBJECT_ID(N'dbo.Passwords') AND [name] = @SortColumn)
				BEGIN
					SET @SortColumn = 'CreatedDate'
					SET @SortDirection = ' DESC'
				END

				SET @OrderSortColumn = QUOTENAME(@SortColumn) + @SortDirection

				DECLARE @fromSql nvarchar(700)
				SET @fromSql = '
				FROM Passwords N
				INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
				INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

				IF EXISTS (SELECT * FROM @Tags)
				BEGIN
					SET @fromSql = @fromSql + ' INNER JOIN (SELECT DISTINCT LinkedItemId FROM TaggedItems JOIN @Tags t ON TaggedItems.TagType = t.TagType AND TaggedItems.TagTypeId = t.TagTypeId WHERE LinkedItemType=2) AS ti ON N.ID = ti.LinkedItemId ' 
				END

				DECLARE @sql nvarchar(3500)

				set @sql = '
				SELECT COUNT(N.ID) ' + @fromSql + ' WHERE (@ShowDeleted = 1 OR DeletedAt IS NULL) AND ' + @condition + '

				DECLARE @Items AS TABLE
				(
					ID int
				);

				WITH TempItems AS (
					SELECT ROW_NUMBER() OVER (ORDER BY N.' + @OrderSortColumn + ') as Row, N.ID '
					+ @fromSql + ' WHERE (@ShowDeleted  = 1 OR DeletedAt IS NULL) AND ' + @condition + '
				)

				INSERT INTO @Items
				SELECT ID FROM TempItems
				WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

				SELECT 
					N.ID,
					N.UserId,
					ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) as Description,
					ISNULL(dbo.CYNEDEXDecryptString(N.ObjectName), N.ObjectName) as ObjectName,
					N.CreatedDate,
					N.IsPrivate,
					N.UpdatedDate,
					U.Username,
					N.CreatedBy,
					N.UpdatedBy,
				    N.DeletedAt,
				    N.ContainsMfaSecretKey
				' +	@fromSql +'
					JOIN @Items I ON I.ID = N.ID
					ORDER BY ' + @OrderSortColumn

				print @sql
					
				exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @Tags DocumentationTagsFilter READONLY, @ShowDeleted bit, @FilterValue nvarchar(50)',
				@ActorId, @UserId, @StartRow, @MaximumRows, @Tags, @ShowDeleted, @FilterValue

				EXEC CloseCYNEDEXKey
				END
				GO
				
				ALTER PROCEDURE [dbo].[AddPassword]	
				(
					@Description nvarchar(max),	
					@IsPrivate bit,
					@UserId int,	
					@LinkedTypesXml ntext,
					@LinkedItemType int,
					@CreatedDate datetime,
					@UpdatedDate datetime,
					@CreatedBy int,
					@UpdatedBy int,
					@NotifyOnAccess bit,
					@ContainsMfaSecretKey bit
				)
				AS
				BEGIN
 					DECLARE @Passwordid int
					DECLARE @idoc int
					exec dbo.OpenCYNEDEXKey;
					INSERT INTO [dbo].[Passwords]
				           ([UserId],[Description],[CreatedDate],[IsPrivate],[UpdatedDate],[CreatedBy],[UpdatedBy], [NotifyOnAccess], [ContainsMfaSecretKey])
				    VALUES
				           (@UserId,ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description),@CreatedDate,@IsPrivate,@UpdatedDate,@CreatedBy,@UpdatedBy,@NotifyOnAccess,@ContainsMfaSecretKey)
					exec dbo.CloseCYNEDEXKey;

					SELECT @Passwordid = SCOPE_IDENTITY()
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
					 @Passwordid,
					 @CreatedDate,
					 tim.Text
					 FROM OPENXML(@idoc, '/ArrayOfTagItemModel/TagItemModel',1) WITH
					(
						TagTypeId int 'Id',
						TagTypeInt int 'TagTypeInt',
						[Text] nvarchar(100) 'Text'
					) as tim

					SELECT @Passwordid
				END
				GO
				");
    }

    /// <summary>
    /// Down is empty, so rollback keeps the columns and the rebuilt procedures.
    /// </summary>
    public override void Down() { }
}

/// <summary>
/// Registers the weekly overtime approval scheduled task.
/// </summary>
[Migration(4556, "[#13339] Add Send Weekly Overtime Approval Requests Scheduled Task")]
public class Migration4556 : Migration
{
    /// <summary>
    /// The TaskID string appears in both the NOT EXISTS check and the INSERT, so renaming it means
    /// changing both together. RoleID is written as 1, and any other ScheduleTasks columns take
    /// their defaults or NULL.
    /// </summary>
    public override void Up()
    {
        // The NOT EXISTS check keeps a single row per TaskID, so a rerun adds nothing. TaskType is
        // an assembly-qualified type name and must match the task class and its assembly exactly,
        // or the scheduler cannot load the task.
        Execute.Sql(@"
-- Add the scheduled task to ScheduleTasks table
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_SEND_WEEKLY_OVERTIME_APPROVAL_REQUESTS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_SEND_WEEKLY_OVERTIME_APPROVAL_REQUESTS', 
	        'TalleRex.EnterpriseServer.Code.SchedulerTasks.SendWeeklyOvertimeApprovalRequestsTask, TalleRex.EnterpriseServer.Code', 
	        1);
END
GO
");
    }

    /// <summary>
    /// Down is empty, so rollback leaves the ScheduleTasks row in place.
    /// </summary>
    public override void Down() { }
}
