DECLARE @init varchar(100);
IF OBJECT_ID(N'[dbo].[__EFMigrationsHistory]', 'U') IS NOT NULL
BEGIN
        DECLARE CursorDels CURSOR 
        FAST_FORWARD FOR 
        SELECT MigrationId FROM __EFMigrationsHistory
        ORDER BY MigrationId;
 
        OPEN CursorDels 
        FETCH NEXT FROM CursorDels INTO @init
        -- обработка возможных ошибок чтения
        WHILE @@FETCH_STATUS = 0 
        BEGIN 
                EXECUTE get_object_defaults '__EFMigrationsHistory', 'MigrationId', 'delete';
 
                -- чтение следующего значения
                FETCH NEXT FROM CursorDels INTO @init
        END 
 
        CLOSE CursorDels 
        DEALLOCATE CursorDels
END
GO
-- update_db reads the history table: it stays, empty, in a new database.
IF OBJECT_ID(N'[dbo].[__EFMigrationsHistory]', 'U') IS NULL
    CREATE TABLE [dbo].[__EFMigrationsHistory]
    (
        [MigrationId] NVARCHAR(150) NOT NULL,
        [ProductVersion] NVARCHAR(32) NOT NULL,
        CONSTRAINT [PK___EFMigrationsHistory] PRIMARY KEY ([MigrationId])
    );
GO
