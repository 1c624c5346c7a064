/*
 * Adds an int ValueType column to EcSubscriptionOverriddenPrice, NOT NULL with default 0, so
 * existing rows get 0.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2070, "Subscriptions: override setup fee/ privacy fees")]
    public class Migration2070 : Migration
    {
        public override void Up()
        {
            // The guard looks the column up in sys.columns joined to user tables (type 'U') in
            // sys.objects, so a rerun skips the ALTER.
            this.Execute.Sql(@"
IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND 
	OBJS.name='EcSubscriptionOverriddenPrice' AND COLS.name='ValueType')
BEGIN
	ALTER TABLE EcSubscriptionOverriddenPrice ADD [ValueType] int NOT NULL DEFAULT 0;
END
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
