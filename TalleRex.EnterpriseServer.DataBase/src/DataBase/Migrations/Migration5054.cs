using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The organization account type of a device's local user (DeviceLocalUser.OrgAccountType: the ExchangeAccountType
    /// of the organization account the user matches, 0 when none), which WindowsAgentController (TalleRex.EnterpriseServer.Code) works out and
    /// hands AddDeviceLocalUser and UpdateDeviceLocalUser, and which the device's loaded users are read with. The column
    /// is added when missing; the two procedures are Migration4423's with the value written.
    /// </summary>
    [Migration(5054, "Device local users: organization account type")]
    public class Migration5054 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'OrgAccountType' AND Object_ID = Object_ID(N'dbo.DeviceLocalUser'))
BEGIN
	ALTER TABLE [dbo].[DeviceLocalUser] ADD OrgAccountType int NOT NULL DEFAULT (0);
END
GO

ALTER PROCEDURE [dbo].[AddDeviceLocalUser]
(
	@DeviceId int,
	@Name nvarchar(512),
	@AccountType int,
	@Caption nvarchar(512),
	@Description nvarchar(512),
	@Disabled bit,
	@Domain nvarchar(512),
	@FullName nvarchar(512),
	@InstallDate datetime,
	@Lockout bit,
	@PasswordChangeable bit,
	@PasswordExpires bit,
	@PasswordRequired bit,
	@PasswordExpired bit,
	@LastLogin datetime,
	@LastPasswordSet datetime,
	@SID nvarchar(512),
	@Status nvarchar(1024),
	@LastUpdate datetime,
	@LocalAccount bit,
	@Loaded bit,
	@OrgAccountType int
)
AS
BEGIN
	INSERT INTO [dbo].[DeviceLocalUser]
           ([DeviceId]
           ,[Name]
           ,[AccountType]
           ,[Caption]
           ,[Description]
           ,[Disabled]
           ,[Domain]
           ,[FullName]
           ,[InstallDate]
           ,[Lockout]
           ,[PasswordChangeable]
           ,[PasswordExpires]
           ,[PasswordRequired]
		   ,[PasswordExpired]
		   ,[LastLogin]
		   ,[LastPasswordSet]
           ,[SID]
           ,[Status]
           ,[LastUpdate]
		   ,[LocalAccount]
           ,[Loaded]
           ,[OrgAccountType])
     VALUES
           (@DeviceId,
			@Name,
			@AccountType,
			@Caption,
			@Description,
			@Disabled,
			@Domain,
			@FullName,
			@InstallDate,
			@Lockout,
			@PasswordChangeable,
			@PasswordExpires,
			@PasswordRequired,
			@PasswordExpired,
		    @LastLogin,
		    @LastPasswordSet,
			@SID,
			@Status,
			@LastUpdate,
			@LocalAccount,
            @Loaded,
            @OrgAccountType)
END
GO

ALTER PROCEDURE [dbo].[UpdateDeviceLocalUser]
(
	@Id uniqueidentifier,
	@Name nvarchar(512),
	@AccountType int,
	@Caption nvarchar(512),
	@Description nvarchar(512),
	@Disabled bit,
	@Domain nvarchar(512),
	@FullName nvarchar(512),
	@InstallDate datetime,
	@Lockout bit,
	@PasswordChangeable bit,
	@PasswordExpires bit,
	@PasswordRequired bit,
	@PasswordExpired bit,
	@LastLogin datetime,
	@LastPasswordSet datetime,
	@SID nvarchar(512),
	@Status nvarchar(1024),
	@LastUpdate datetime,
	@LocalAccount bit,
    @Loaded bit,
    @OrgAccountType int
)
AS
BEGIN
	UPDATE [dbo].[DeviceLocalUser]
	SET    [Name] = @Name
           ,[AccountType] = @AccountType
           ,[Caption] = @Caption
           ,[Description] = @Description
           ,[Disabled] = @Disabled
           ,[Domain] = @Domain
           ,[FullName] = @FullName
           ,[InstallDate] = @InstallDate
           ,[Lockout] = @Lockout
           ,[PasswordChangeable] = @PasswordChangeable
           ,[PasswordExpires] = @PasswordExpires
           ,[PasswordRequired] = @PasswordRequired
		   ,[PasswordExpired] = @PasswordExpired
		   ,[LastLogin] = @LastLogin
		   ,[LastPasswordSet] = @LastPasswordSet
           ,[SID] = @SID
           ,[Status] = @Status
           ,[LastUpdate] = @LastUpdate
		   ,[LocalAccount]=@LocalAccount
           ,[Loaded] = @Loaded
           ,[OrgAccountType] = @OrgAccountType
     WHERE [Id] = @Id
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
