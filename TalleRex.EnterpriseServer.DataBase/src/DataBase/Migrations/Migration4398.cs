/*
 * Rewrites every usernameformat value in ServiceProperties as a code: 'Append OrgID' becomes '2',
 * and any other value, including NULL or a value already set to '2', becomes '1'.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4398, "#12805: [Organization > Active users] Issue with \"Username Format\" setting")]
    public class Migration4398 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
UPDATE ServiceProperties 
SET PropertyValue = (CASE 
                        WHEN PropertyValue = 'Append OrgID' THEN '2'
                        ELSE '1'
                    END)
WHERE PropertyName = 'usernameformat'
GO
");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
