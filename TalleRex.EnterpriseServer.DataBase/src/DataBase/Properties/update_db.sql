IF NOT EXISTS(SELECT *
               FROM information_schema.tables
               WHERE table_schema = 'dbo'
               AND table_name = 'ServiceItems')
BEGIN
SELECT '1'
RETURN;
END

IF NOT EXISTS (SELECT TOP 1 * FROM __EFMigrationsHistory WITH(NOLOCK)) AND EXISTS (SELECT TOP 1 * FROM ServiceItems WITH(NOLOCK)) 
BEGIN	
  IF NOT EXISTS(SELECT
	   *
	 FROM INFORMATION_SCHEMA.COLUMNS C
 WHERE TABLE_NAME = 'ServiceItems'
   AND COLUMN_NAME = 'ExecutableFile')
	  ALTER TABLE ServiceItems ADD ExecutableFile NVARCHAR(MAX) NULL;

  EXEC('UPDATE ServiceItems SET ExecutableFile=p.Data
  FROM ServiceItems
  INNER JOIN (SELECT ItemID, PropertyValue AS Data FROM ServiceItemProperties WHERE PropertyName = ''ExecutableFile'') p ON p.ItemID = ServiceItems.ItemID');
END
GO
