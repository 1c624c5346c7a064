/*
 * Adds a Boolean parameter, defaulting to false, to the domain expiration scheduled task. It also
 * creates ConnectWiseDomainIncorrectDnsServers, which links a ConnectWise ticket id to a domain
 * and a package and carries a closed flag. Each step is skipped when its row or table already
 * exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4308, "#12237. Scheduled Tasks. Check domain expiration date. Add new parameter")]
    public class Migration4308 : Migration
    {
        public override void Up()
        {
            // The INSERT lists no columns, so its five values depend on the column order of
            // ScheduleTaskParameters. CreatedDate defaults to the current server time. Deleting a
            // domain cascades to its rows here, while the package key has no cascade, so a package
            // that still has rows cannot be deleted. WITH CHECK validates existing rows when each
            // key is added, and CHECK CONSTRAINT leaves the key enabled.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_DOMAIN_EXPIRATION' AND ParameterID = 'ENABLE_CW_TICKETS_FOR_DOMAINS_WITH_WRONG_NAMESRVRS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_DOMAIN_EXPIRATION', 'ENABLE_CW_TICKETS_FOR_DOMAINS_WITH_WRONG_NAMESRVRS', 'Boolean', 'false', 9)
END
GO

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseDomainIncorrectDnsServers')
BEGIN
	CREATE TABLE [dbo].[ConnectWiseDomainIncorrectDnsServers](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[PackageId] [int] NOT NULL,
		[TicketId] [int] NOT NULL,
		[DomainId] [int] NOT NULL,
		[IsTicketClosed] [bit] NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_ConnectWiseDomainIncorrectDnsServers] PRIMARY KEY CLUSTERED 
	( 
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[ConnectWiseDomainIncorrectDnsServers] ADD  CONSTRAINT [DF_ConnectWiseDomainIncorrectDnsServers_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]

	ALTER TABLE [dbo].[ConnectWiseDomainIncorrectDnsServers]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseDomainIncorrectDnsServers_Domains] FOREIGN KEY([DomainId])
	REFERENCES [dbo].[Domains] ([DomainID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ConnectWiseDomainIncorrectDnsServers] CHECK CONSTRAINT [FK_ConnectWiseDomainIncorrectDnsServers_Domains]

	ALTER TABLE [dbo].[ConnectWiseDomainIncorrectDnsServers]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseDomainIncorrectDnsServers_Packages] FOREIGN KEY([PackageId])
	REFERENCES [dbo].[Packages] ([PackageID])

	ALTER TABLE [dbo].[ConnectWiseDomainIncorrectDnsServers] CHECK CONSTRAINT [FK_ConnectWiseDomainIncorrectDnsServers_Packages]
END
GO");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
