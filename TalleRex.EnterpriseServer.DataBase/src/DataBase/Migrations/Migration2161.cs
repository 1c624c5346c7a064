/*
 * Redefines dbo.UpdatePassword so its CYNEDEXEncryptString call on @Description runs between
 * dbo.OpenCYNEDEXKey and dbo.CloseCYNEDEXKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2161, "#1409 Description fix")]
    public class Migration2161 : Migration
    {
        public override void Up()
        {
            // ALTER PROCEDURE has to be the first statement of its batch, and the closing GO ends
            // that batch.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[UpdatePassword]	
(
	@Id int,
	@IsPrivate bit,
	@UserId int,	
	@Description nvarchar(max),
	@CreatedDate datetime,
	@UpdatedDate datetime,
	@UpdatedBy int
)
AS
BEGIN
    exec dbo.OpenCYNEDEXKey;
	UPDATE [dbo].[Passwords]
	   SET [UserId] = @UserId
		  ,[Description] = ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description)
		  ,[CreatedDate] = @CreatedDate
		  ,[UpdatedDate] = @UpdatedDate
		  ,[IsPrivate] = @IsPrivate
		  ,[UpdatedBy] = @UpdatedBy
	 WHERE ID = @Id;
    exec dbo.CloseCYNEDEXKey;
END
GO");
        }

        /// <summary>
        /// Down makes no change, so a rollback leaves this UpdatePassword definition in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
