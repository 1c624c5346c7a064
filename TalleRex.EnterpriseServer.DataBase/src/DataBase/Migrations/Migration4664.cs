/*
 * Creates a table that links a package and a domain to a type and an optional ticket, then adds
 * four Boolean parameters to the unprotected-domains report task. Each step first checks for its
 * table, key or row, so a rerun on a partly migrated database adds only what is missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4664, "[Email Routes] ConnectWise Ticketing Automation – Email Security Configuration Issues (Task 4)")]
    public class Migration4664 : Migration
    {
        public override void Up()
        {

            if (!Schema.Table("ConnectWiseDomainEmailSecurityConfiguration").Exists())
            {
                // TicketId is nullable, so a row can be stored before any ticket is linked. When
                // an insert leaves out IsTicketClosed or CreatedDate, IsTicketClosed starts at
                // false and CreatedDate is set by the server to the current UTC time.
                Create.Table("ConnectWiseDomainEmailSecurityConfiguration")
                    .WithColumn("Id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("PackageId").AsInt32().NotNullable()
                    .WithColumn("DomainId").AsInt32().NotNullable()
                    .WithColumn("TypeId").AsInt32().NotNullable()
                    .WithColumn("TicketId").AsInt32().Nullable()
                    .WithColumn("IsTicketClosed").AsBoolean().NotNullable().WithDefaultValue(false)
                    .WithColumn("CreatedDate").AsDateTime().NotNullable().WithDefault(SystemMethods.CurrentUTCDateTime);
            }

            // Each foreign key is checked by its name before it is created. Once created, every
            // row's PackageId must match an existing Packages.PackageID and its DomainId an
            // existing Domains.DomainID, so inserts that point at a missing package or domain are
            // rejected.
            if (!Schema.Table("ConnectWiseDomainEmailSecurityConfiguration").Constraint("FK_CW_DomainEmailSecurity_Packages").Exists())
            {
                Create.ForeignKey("FK_CW_DomainEmailSecurity_Packages")
                     .FromTable("ConnectWiseDomainEmailSecurityConfiguration").ForeignColumn("PackageId")
                     .ToTable("Packages").PrimaryColumn("PackageID");
            }

            if (!Schema.Table("ConnectWiseDomainEmailSecurityConfiguration").Constraint("FK_CW_DomainEmailSecurity_Domains").Exists())
            {
                Create.ForeignKey("FK_CW_DomainEmailSecurity_Domains")
                     .FromTable("ConnectWiseDomainEmailSecurityConfiguration").ForeignColumn("DomainId")
                     .ToTable("Domains").PrimaryColumn("DomainID");
            }

            // Each parameter is inserted only when its TaskID and ParameterID pair is missing, so
            // existing rows and their values are never overwritten. Each starts with the default
            // 'false', so the matching ticket creation stays off until a schedule sets it.
            // ParameterOrder values 4 to 7 fix where the four parameters sort among the task's
            // parameters.
            Execute.Sql(@"           

				IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT' and ParameterID = 'ENABLE_MX_RECORDS_MISMATCH_TICKET_CREATION')
					BEGIN
						INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
						VALUES ('SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT', 'ENABLE_MX_RECORDS_MISMATCH_TICKET_CREATION', 'Boolean', 'false', 4);
					END
                GO

                IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT' and ParameterID = 'ENABLE_REJECT_LIST_MISCONFIG_TICKET_CREATION')
					BEGIN
						INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
						VALUES ('SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT', 'ENABLE_REJECT_LIST_MISCONFIG_TICKET_CREATION', 'Boolean', 'false', 5);
					END
                GO

                IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT' and ParameterID = 'ENABLE_ENHANCED_FILTER_MISCONFIG_TICKET_CREATION')
					BEGIN
						INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
						VALUES ('SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT', 'ENABLE_ENHANCED_FILTER_MISCONFIG_TICKET_CREATION', 'Boolean', 'false', 6);
					END
                GO

                IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT' and ParameterID = 'ENABLE_NO_CONNECTOR_EXISTS_TICKET_CREATION')
					BEGIN
						INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
						VALUES ('SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT', 'ENABLE_NO_CONNECTOR_EXISTS_TICKET_CREATION', 'Boolean', 'false', 7);
					END
                GO
			");

        }

        public override void Down()
        {
        }
    }
}
