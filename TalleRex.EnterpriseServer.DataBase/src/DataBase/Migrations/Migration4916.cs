using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Because the table is rebuilt, any constraint, index or permission not restated in the new
    /// definition is lost.
    /// </summary>
    [Migration(4916, "#16444: ConnectWiseTickets.TicketId stores the ConnectWise ticket number - drop IDENTITY")]
    public class Migration4916 : Migration
    {
        /// <summary>
        /// The guard requires IsIdentity = 1, so once rebuilt the block is skipped and the data is
        /// never copied twice.
        /// </summary>
        public override void Up()
        {
            // TicketId holds the id ConnectWise returns for the ticket, so it must not be an IDENTITY.
            // The table is rebuilt without it: copy the rows out, drop, recreate, copy them back.
            Execute.Sql(@"
IF OBJECT_ID(N'dbo.ConnectWiseTickets', N'U') IS NOT NULL
   AND COLUMNPROPERTY(OBJECT_ID(N'dbo.ConnectWiseTickets'), 'TicketId', 'IsIdentity') = 1
BEGIN
    SET XACT_ABORT ON;
    BEGIN TRANSACTION;

    SELECT TicketId, DeviceId, Type, CreatedDate, Status, IsTicketClosed
    INTO #ConnectWiseTickets4916
    FROM dbo.ConnectWiseTickets;

    DROP TABLE dbo.ConnectWiseTickets;

    CREATE TABLE dbo.ConnectWiseTickets (
        TicketId       INT            NOT NULL CONSTRAINT PK_ConnectWiseTickets PRIMARY KEY,
        DeviceId       INT            NOT NULL,
        Type           INT            NOT NULL CONSTRAINT CK_ConnectWiseTickets_Type CHECK (Type BETWEEN 1 AND 3),
        CreatedDate    DATETIMEOFFSET NOT NULL CONSTRAINT DF_ConnectWiseTickets_CreatedDate DEFAULT SYSDATETIMEOFFSET(),
        Status         NVARCHAR(50)   NULL,
        IsTicketClosed BIT            NOT NULL CONSTRAINT DF_ConnectWiseTickets_IsTicketClosed DEFAULT 0
    );

    INSERT INTO dbo.ConnectWiseTickets (TicketId, DeviceId, Type, CreatedDate, Status, IsTicketClosed)
    SELECT TicketId, DeviceId, Type, CreatedDate, Status, IsTicketClosed
    FROM #ConnectWiseTickets4916;

    DROP TABLE #ConnectWiseTickets4916;

    COMMIT TRANSACTION;
END
");
        }

        /// <summary>
        /// Put back in Down, new rows would get generated ids again instead of the ticket numbers
        /// ConnectWise returns.
        /// </summary>
        public override void Down()
        {
            // Forward-only: IDENTITY is not put back.
        }
    }
}
