/*
 * Schema migration that makes three foreign keys cascade on delete: the link from the check-in
 * customer rows to users, from those rows to check-in history, and from the check-in ticket rows
 * to check-in history. Each step looks up the key's current name in the SQL Server catalog. It
 * does nothing when the key already cascades; otherwise it drops the key and adds a fixed-name
 * replacement with ON DELETE CASCADE. Because of that lookup, running the migration again has no
 * effect. Afterwards, deleting a user or a check-in history row also deletes its dependent rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

// ReSharper disable once IdentifierTypo
[Migration(4370, "#12577. Add casacade delete for CheckInHistoryCustomers and CheckInHistoryTickets tables")]
public class Migration4370 : Migration
{
    public override void Up()
    {
        #region CheckInHistoryCustomers
        // Drop FK CheckInHistoryCustomers -> Users if not CASCADE, then recreate with ON DELETE CASCADE
        Execute.Sql(@"
                DECLARE @fk_name NVARCHAR(128);

                SELECT @fk_name = fk.name
                FROM sys.foreign_keys fk
                JOIN sys.foreign_key_columns fkc ON fk.object_id = fkc.constraint_object_id
                WHERE fk.parent_object_id = OBJECT_ID('CheckInHistoryCustomers')
                  AND fk.referenced_object_id = OBJECT_ID('Users')
                  AND fk.delete_referential_action_desc != 'CASCADE';

                IF @fk_name IS NOT NULL
                BEGIN
                    EXEC('ALTER TABLE CheckInHistoryCustomers DROP CONSTRAINT [' + @fk_name + ']');

                    ALTER TABLE CheckInHistoryCustomers
                    ADD CONSTRAINT FK_CheckInHistoryCustomers_Users
                    FOREIGN KEY (CustomerId) REFERENCES Users(UserID) ON DELETE CASCADE;
                END
            ");

        // Drop FK CheckInHistoryCustomers -> CheckInHistory if not CASCADE, then recreate with ON DELETE CASCADE
        Execute.Sql(@"
                DECLARE @fk_name NVARCHAR(128);

                SELECT @fk_name = fk.name
                FROM sys.foreign_keys fk
                JOIN sys.foreign_key_columns fkc ON fk.object_id = fkc.constraint_object_id
                WHERE fk.parent_object_id = OBJECT_ID('CheckInHistoryCustomers')
                    AND fk.referenced_object_id = OBJECT_ID('CheckInHistory')
                    AND fk.delete_referential_action_desc != 'CASCADE';

                IF @fk_name IS NOT NULL
                BEGIN
                    EXEC('ALTER TABLE CheckInHistoryCustomers DROP CONSTRAINT [' + @fk_name + ']');

                    ALTER TABLE CheckInHistoryCustomers
                    ADD CONSTRAINT FK_CheckInHistoryCustomers_CheckInHistory
                    FOREIGN KEY (CheckInHistoryId) REFERENCES CheckInHistory(Id) ON DELETE CASCADE;
                END
            ");
        #endregion


        #region CheckInHistoryTickets
        // Drop FK CheckInHistoryTickets -> CheckInHistory if not CASCADE, then recreate with ON DELETE CASCADE
        Execute.Sql(@"
                DECLARE @fk_name NVARCHAR(128);

                SELECT @fk_name = fk.name
                FROM sys.foreign_keys fk
                JOIN sys.foreign_key_columns fkc ON fk.object_id = fkc.constraint_object_id
                WHERE fk.parent_object_id = OBJECT_ID('CheckInHistoryTickets')
                    AND fk.referenced_object_id = OBJECT_ID('CheckInHistory')
                    AND fk.delete_referential_action_desc != 'CASCADE';

                IF @fk_name IS NOT NULL
                BEGIN
                    EXEC('ALTER TABLE CheckInHistoryTickets DROP CONSTRAINT [' + @fk_name + ']');

                    ALTER TABLE CheckInHistoryTickets
                    ADD CONSTRAINT FK_CheckInHistoryTickets_CheckInHistory
                    FOREIGN KEY (CheckInHistoryId) REFERENCES CheckInHistory(Id) ON DELETE CASCADE;
                END
            ");
        #endregion

    }

    public override void Down()
    {
    }
}
