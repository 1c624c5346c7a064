/*
 * Tells the migration runner to record applied migrations in a Versions table, with applied time
 * in BuildDate and description in DatabaseVersion.
 */
using FluentMigrator.Runner.VersionTableInfo;

namespace TalleRex.EnterpriseServer.Database
{
    [VersionTableMetaData]
    public class MigrationVersionTable : DefaultVersionTableMetaData
    {
        public override string AppliedOnColumnName => "BuildDate";

        public override string DescriptionColumnName => "DatabaseVersion";

        public override string TableName => "Versions";
    }
}
