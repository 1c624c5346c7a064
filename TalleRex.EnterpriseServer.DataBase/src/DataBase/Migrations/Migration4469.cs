/*
 * Creates a history table, only if it is missing, that stores one row per fetched rating summary:
 * the reporting period, an optional company name, when the figures were fetched, rated and total
 * review counts, a rated percentage and a score.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4469, "[#13238] Add SmileBackDataHistory table")]
    public class Migration4469 : Migration
    {
        public override void Up()
        {
            // The OBJECT_ID lookup with type 'U' matches only a user table of that name, so a
            // rerun skips creation. Id is an identity that starts at 1, steps by 1 and serves as
            // the clustered primary key.
            Execute.Sql(@"
            IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[SmileBackDataHistory]') AND type in (N'U'))
            BEGIN
            CREATE TABLE [dbo].[SmileBackDataHistory](
                [Id] [int] IDENTITY(1,1) NOT NULL,
                [StartDate] [datetimeoffset](7) NOT NULL,
                [EndDate] [datetimeoffset](7) NOT NULL,
                [CompanyName] [nvarchar](255) NULL,
                [FetchedDate] [datetimeoffset](7) NOT NULL,
                [RatedReviewsCount] [int] NOT NULL,
                [TotalReviewsCount] [int] NOT NULL,
                [RatedPercentage] [float] NOT NULL,
                [Score] [float] NOT NULL,
                CONSTRAINT [PK_SmileBackDataHistory] PRIMARY KEY CLUSTERED 
                (
                    [Id] ASC
                ) WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
            ) ON [PRIMARY]
            END
        ");
        }

        public override void Down()
        {
        }
    }
}
