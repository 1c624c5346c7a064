/*
 * Changes the default of DeviceLocalUser.Loaded from 1 to 0 and sets every existing row to 0. The
 * default of 1 is the one the column was given when it was added. If the column is absent, nothing
 * happens.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using System;

    using FluentMigrator;

    [Migration(4424, "#12387: Refactor Device Users and get it from OS functions")]
    public class Migration4424 : Migration
    {
        public override void Up()
        {
            // The default constraint was created without a name. Its generated name is therefore
            // looked up in sys.default_constraints, and the drop and re-add run as dynamic SQL
            // that keeps the same name.
            Execute.Sql(@"
IF EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'Loaded' AND Object_ID = Object_ID(N'dbo.DeviceLocalUser'))
BEGIN
    DECLARE @Command nvarchar(max), @ConstraintName nvarchar(256)
	SELECT @ConstraintName = name FROM sys.default_constraints
    WHERE parent_object_id = object_id('DeviceLocalUser') 
        AND parent_column_id = columnproperty(object_id('DeviceLocalUser'), 'Loaded', 'ColumnId')

    SELECT @Command = 'ALTER TABLE DeviceLocalUser DROP CONSTRAINT ' + @ConstraintName  
    EXECUTE sp_executeSQL @Command

    SELECT @Command = 'ALTER TABLE DeviceLocalUser ADD CONSTRAINT ' + @ConstraintName + ' DEFAULT 0 FOR Loaded'
    EXECUTE sp_executeSQL @Command

    UPDATE DeviceLocalUser SET Loaded = 0
END
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
