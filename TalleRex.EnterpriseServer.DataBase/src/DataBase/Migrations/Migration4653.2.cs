/*
 * Adds migration 4653, which creates the ExchangeTransportRule table with its primary key, a
 * unique key, a start-date default and a foreign key to ExchangeOrganizations, all in one raw SQL
 * Server script.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4653)]
    public class Migration4653 : Migration
    {
        public override void Up()
        {
	        // StartDate gets sysdatetime() when an insert omits it, but EndDate has no default, so
	        // callers must supply it. The unique key on ItemID plus ActualName allows each name
	        // once per organization. The foreign key rejects any ItemID that is missing from
	        // ExchangeOrganizations.
	        base.Execute.Sql(@"
CREATE TABLE [dbo].[ExchangeTransportRule](
	[ID] [int] IDENTITY(1,1) NOT NULL,
	[ItemID] [int] NOT NULL,
	[ActualName] [nvarchar](128) NOT NULL,
	[StartDate] [datetime2](7) NOT NULL,
	[EndDate] [datetime2](7) NOT NULL,
	[ConfigText] [nvarchar](max) NOT NULL,
	[IsO365] [bit] NOT NULL,
 CONSTRAINT [PK_ExchangeTransportRule] PRIMARY KEY CLUSTERED 
(
	[ID] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY],
 CONSTRAINT [IX_ExchangeTransportRule] UNIQUE NONCLUSTERED 
(
	[ItemID] ASC,
	[ActualName] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

ALTER TABLE [ExchangeTransportRule] ADD  CONSTRAINT [DF_ExchangeTransportRule_StartDate]  DEFAULT (sysdatetime()) FOR [StartDate]

ALTER TABLE [ExchangeTransportRule] WITH CHECK ADD  CONSTRAINT [FK_ExchangeTransportRule_ExchangeOrganizations] FOREIGN KEY([ItemID])
REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])

ALTER TABLE [ExchangeTransportRule] CHECK CONSTRAINT [FK_ExchangeTransportRule_ExchangeOrganizations]

");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
