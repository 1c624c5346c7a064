/*
 * Adds a nullable Expires datetime to Certificates and rewrites GetCertificatesPaged and
 * GetCertificateById so both return it. It also registers
 * SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION with its ASP.NET view control and a DAYS_BEFORE
 * Int parameter defaulting to 30. The column and the three task rows are each guarded by an
 * existence check, so rows already present are left as they are. The two ALTER PROCEDURE
 * statements run unconditionally, so both procedures must already exist.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Version 2281 sets this migration's place in FluentMigrator's ordering; 2282 to 2286 run after
/// it, and 2285 replaces the GetCertificateById body set here.
/// </summary>
[Migration(2281, "#1931: Documentation: cert expiration date")]
public class Migration2281 : Migration
{
    /// <summary>
    /// The column is added in its own batch before the procedures because each ALTER PROCEDURE must
    /// start a batch and its body refers to Expires.
    /// </summary>
    public override void Up()
    {
        // GetCertificatesPaged returns two result sets: the total count of matches, then one page.
        // @UserId 0 means any owner, and @ShowDeleted 1 keeps rows with DeletedAt set. A non-empty
        // @FilterValue is a LIKE pattern against the named column, or against Description when
        // @FilterColumn is empty. The TaggedItems join is added only when @TagType and @TagTypeId
        // are both above -1. Paging keeps rows @StartRow + 1 through @StartRow + @MaximumRows, so
        // 20 and 10 give rows 21 to 30.
        Execute.Sql("""


        IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND 
        	OBJS.name='Certificates' AND COLS.name='Expires')
        BEGIN
        	ALTER TABLE Certificates ADD [Expires] datetime NULL;
        END
        GO

        ALTER PROCEDURE [dbo].[GetCertificatesPaged]	
        (
        	@FilterColumn nvarchar(50) = '',
        	@FilterValue nvarchar(50) = '',
        	@SortColumn nvarchar(50),
        	@StartRow int,
        	@MaximumRows int,
        	@UserId int,
        	@TagType int,
        	@TagTypeId int,
            @ShowDeleted bit
        )
        AS
        BEGIN
        EXEC OpenCYNEDEXKey

        DECLARE @condition nvarchar(700)
        DECLARE @OrderSortColumn nvarchar(300)
        DECLARE @SortDirection nvarchar(5)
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

        SET @SortDirection = ''
        SET @SortColumn = LTRIM(RTRIM(@SortColumn))

        IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
        	SELECT @SortDirection = ' DESC', @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
        ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
        	SELECT @SortDirection = ' ASC', @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))

        SET @OrderSortColumn = QUOTENAME(ISNULL(PARSENAME(@SortColumn, 1), @SortColumn)) + @SortDirection

        DECLARE @fromSql nvarchar(700)
        SET @fromSql = '
        FROM Certificates N
        INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

        IF @TagType > -1 AND @TagTypeId > -1
        BEGIN
        	SET @condition = @condition + ' AND TagType = @TagType AND TagTypeId = @TagTypeId'
        	SET @fromSql = @fromSql + ' INNER JOIN TaggedItems AS ti ON N.ID = ti.LinkedItemId AND ti.LinkedItemType = 5 AND ti.TagType=@TagType ' 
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
        	N.CreatedDate,
        	N.IsPrivate,
        	N.UpdatedDate,
        	U.Username,
        	N.CreatedBy,
        	N.UpdatedBy,
            N.DeletedAt,
        	N.Expires
        ' +	@fromSql +'
        	JOIN @Items I ON I.ID = N.ID
        	ORDER BY N.' + @OrderSortColumn

        print @sql
        	
        exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @ShowDeleted bit, @FilterValue nvarchar(50)',
        @UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @ShowDeleted, @FilterValue

        EXEC CloseCYNEDEXKey
        END
        GO

        ALTER PROCEDURE [dbo].[GetCertificateById]	
        (
        	@Id int
        )
        AS
        BEGIN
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
        	 ISNULL(dbo.CYNEDEXDecryptString(ObjectName), ObjectName) as ObjectName,
        	 n.Expires
        	 FROM [dbo].[Certificates] n
        	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
        	 ON n.ID = ti.LinkedItemId
        	 INNER JOIN UsersDecrypted U 
        	 ON U.UserID = n.UserId
        	 WHERE n.ID = @Id
        	 exec dbo.CloseCYNEDEXKey;
        END
        GO


        IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION')
        BEGIN
        INSERT [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID]) VALUES (N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION', N'TalleRex.EnterpriseServer.ExpiringCertificatesNotificationTask, TalleRex.EnterpriseServer.Code', 1)
        END
        GO

        IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskViewConfiguration] WHERE [TaskID] = N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION')
        BEGIN
        INSERT [dbo].[ScheduleTaskViewConfiguration] ([TaskID], [ConfigurationID], [Environment], [Description]) VALUES (N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION', N'ASP_NET', N'ASP.NET', N'~/DesktopModules/TalleRex/ScheduleTaskControls/ExpiringCertificatesNotificationView.ascx')
        END
        GO

        IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION' AND [ParameterID]= N'DAYS_BEFORE' )
        BEGIN
        INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION', N'DAYS_BEFORE', N'Int', 30, 1)
        END
        GO


        """);
    }

    /// <summary>
    /// Down runs no statements, so a rollback past 2281 keeps the column, the procedure bodies and
    /// the task rows.
    /// </summary>
    public override void Down()
    {
    }
}
