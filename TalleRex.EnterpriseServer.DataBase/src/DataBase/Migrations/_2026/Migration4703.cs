/*
 * Drops the nine stored procedures named in Up, each in its own script. A procedure that is
 * already missing is skipped. Down throws.
 */
using System;
using System.Collections.Generic;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    /// <summary>
    /// Database cleanup. Removes leftover Lync stored procedures.
    /// </summary>
    [Migration(4703, "#14091 Database cleanup: remove leftover Lync stored procedures")]
    public class Migration4703 : Migration
    {
        public override void Up()
        {
            // The names come only from this fixed list, so interpolating them into the SQL below
            // adds no outside input.
            IEnumerable<string> procedures = new[]
            {
                "AddLyncUser",
                "CheckLyncUserExists",
                "DeleteLyncUser",
                "GetLyncUserPlanByAccountId",
                "GetLyncUserPlans",
                "LyncUserExists",
                "SetLyncUserLyncUserPlan",
                "SetOrganizationDefaultLyncUserPlan",
                "UpdateLyncUser"
            };

            foreach (string procedure in procedures)
            {
                // The IF EXISTS check turns each drop into a no-op when that procedure is absent,
                // so databases that lack some of these procedures still migrate without errors.
                Execute.Sql($@"
                IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = '{procedure}')
                    DROP PROCEDURE [dbo].[{procedure}]
                GO
                ");
            }
        }

        /// <summary>
        /// Up leaves no procedure definitions to restore them from, so rollback throws.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
