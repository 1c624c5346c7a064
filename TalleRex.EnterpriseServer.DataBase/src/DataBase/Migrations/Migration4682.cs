using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add AttestationId column to CloudAgreementAcceptances table for enhanced MCA attestation.
    /// </summary>
    [Migration(4682, "Add AttestationId column to CloudAgreementAcceptances for enhanced MCA attestation")]
    public class Migration4682 : Migration
    {
        /// <summary>
        /// Unlike the other column additions, this ALTER has no existence check, so it fails if
        /// AttestationId already exists.
        /// </summary>
        public override void Up()
        {
            // The trailing GO is a batch separator understood by SQL tools, not by T-SQL itself.
            Execute.Sql(@"
ALTER TABLE [dbo].[CloudAgreementAcceptances]
ADD [AttestationId] UNIQUEIDENTIFIER NULL
GO
");
        }

        public override void Down()
        {
            // No rollback needed - we don't want to lose attestation data
        }
    }
}
