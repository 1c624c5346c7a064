/*
 * Redefines the AddPassword procedure so it accepts a @NotifyOnAccess flag and stores it on the
 * new Passwords row, alongside the existing tag-linking step.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4271, "#11407: [Documentation -> Passwords] Implement \"Notify on Access\" Feature for Password Manager")]
    public class Migration4271 : Migration
    {
        public override void Up()
        {
            // The description is stored as the dbo.CYNEDEXEncryptString result, or as given when
            // that returns NULL. SCOPE_IDENTITY captures the new password id. The OPENXML step
            // writes that id as LinkedItemId on one TaggedItems row per TagItemModel element in
            // @LinkedTypesXml. The final SELECT returns the id to the caller as a one-row result.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[AddPassword]	
(
	@Description nvarchar(max),	
	@IsPrivate bit,
	@UserId int,	
	@LinkedTypesXml ntext,
	@LinkedItemType int,
	@CreatedDate datetime,
	@UpdatedDate datetime,
	@CreatedBy int,
	@UpdatedBy int,
	@NotifyOnAccess bit
)
AS
BEGIN
 	DECLARE @Passwordid int
	DECLARE @idoc int
	INSERT INTO [dbo].[Passwords]
           ([UserId],[Description],[CreatedDate],[IsPrivate],[UpdatedDate],[CreatedBy],[UpdatedBy], [NotifyOnAccess])
    VALUES
           (@UserId,ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description),@CreatedDate,@IsPrivate,@UpdatedDate,@CreatedBy,@UpdatedBy,@NotifyOnAccess)

	SELECT @Passwordid = SCOPE_IDENTITY()
	EXEC sp_xml_preparedocument @idoc OUTPUT, @LinkedTypesXml
	
	INSERT INTO [dbo].[TaggedItems]
           ([UserId]
           ,[TagType]
           ,[TagTypeId]
           ,[LinkedItemType]
           ,[LinkedItemId]
           ,[CreatedDate]
		   ,[TagTypeName])    
	 SELECT  @UserId,
	 tim.TagTypeInt,
	 tim.TagTypeId,
	 @LinkedItemType,
	 @Passwordid,
	 @CreatedDate,
	 tim.Text
	 FROM OPENXML(@idoc, '/ArrayOfTagItemModel/TagItemModel',1) WITH
	(
		TagTypeId int 'Id',
		TagTypeInt int 'TagTypeInt',
		[Text] nvarchar(100) 'Text'
	) as tim

	SELECT @Passwordid
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
