/*
 * Merges device setting values held in WinAgentSettings rows of type 99 into the other settings
 * rows, then removes item-level values that a global setting already covers. Up sends one SQL
 * script whose GO-separated batches run in order. First, item-level type-99 values are copied and
 * their rows deleted. Next, global (null ItemId) settings fill in a missing AllowUserControl and
 * any missing keys. Last, a cursor prunes the item-level rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(2180, "#1490 DeviceSettings: error")]
public class Migration2180 : Migration
{
    /// <summary>
    /// Each copy inserts a key only when the target setting has no value for it. For example, a
    /// non-99 setting with ItemId 5 that lacks KeyId 3 gets the type-99 value for ItemId 5 and
    /// KeyId 3, while keys it already has keep their values.
    /// </summary>
    public override void Up()
    {
        // The cursor deletes an item-level value in two cases: its parent global setting holds the
        // same KeyId with an equal decrypted Value, or that setting has AllowUserControl 0. A row
        // with no parent is compared against a type-99 global setting instead. The decrypt calls
        // run between OpenCYNEDEXKey and CloseCYNEDEXKey.
        Execute.Sql(@"
insert into WinAgentSettingsValues(SettingId, KeyId, Value)
select Id as SettingId, t.KeyId, t.Value
from WinAgentSettings s
JOIN (select WinAgentSettingsValues.Value, WinAgentSettingsValues.KeyId, WinAgentSettings.ItemId
from WinAgentSettings 
join WinAgentSettingsValues on WinAgentSettingsValues.SettingId = WinAgentSettings.Id
where type=99 and itemid is not null) t on t.itemid=s.itemid
where 
	s.type <> 99 
	and s.itemid is not null
	and not exists(select * from WinAgentSettingsValues where SettingId=s.Id and KeyId=t.KeyId)
GO
delete from WinAgentSettings where type=99 and itemid is not null;
GO

update v
SET v.allowusercontrol=(
	SELECT TOP 1 v1.allowusercontrol 
	from WinAgentSettingsValues v1 
	JOIN WinAgentSettings s1 ON s1.Id=v1.SettingId
	WHERE s1.Type=99 AND s1.ItemId is null and v1.KeyId=v.KeyId
	)
FROM WinAgentSettingsValues v
JOIN WinAgentSettings s ON s.Id=v.SettingId
WHERE s.type <> 99 
	and s.itemid is null 
	and v.allowusercontrol is null
	and exists (SELECT * 
	from WinAgentSettingsValues v1 
	JOIN WinAgentSettings s1 ON s1.Id=v1.SettingId
	WHERE s1.Type=99 AND s1.ItemId is null and v1.KeyId=v.KeyId and v1.AllowUserControl is not null)
GO

insert into WinAgentSettingsValues(SettingId, KeyId, Value, AllowUserControl)
select Id as SettingId, t.KeyId, t.Value, t.AllowUserControl
from WinAgentSettings s
JOIN (select WinAgentSettingsValues.Value, WinAgentSettingsValues.KeyId, WinAgentSettings.ItemId, WinAgentSettingsValues.AllowUserControl
from WinAgentSettings 
join WinAgentSettingsValues on WinAgentSettingsValues.SettingId = WinAgentSettings.Id
where type=99 and itemid is null) t on 1=1
where 
	s.type <> 99 
	and s.itemid is null
	and not exists(select * from WinAgentSettingsValues where SettingId=s.Id and KeyId=t.KeyId)
GO

exec dbo.OpenCYNEDEXKey;
declare @settingId int; 
DECLARE cur CURSOR FOR  SELECt Id from WinAgentSettings where itemid is null
  
OPEN cur  
  
FETCH NEXT FROM cur   
INTO @settingId  
  
WHILE @@FETCH_STATUS = 0  
BEGIN  
	DELETE v
	from WinAgentSettingsValues v
	join WinAgentSettings s on s.Id=v.SettingId 
	join WinAgentSettings p ON p.Id=@settingId
	where 
		s.ItemId is not null 
		and (s.ParentId IS NOT NULL AND s.ParentId=@settingId OR s.ParentId IS NULL AND p.Type=99)
		and exists(select * from WinAgentSettingsValues where KeyId=v.KeyId  AND (dbo.CYNEDEXDecryptBigString(Value)=dbo.CYNEDEXDecryptBigString(v.Value) OR AllowUserControl IS NOT NULL AND AllowUserControl=0) AND SettingId=@settingId);
	FETCH NEXT FROM cur   
	INTO @settingId  
END   
CLOSE cur;  
DEALLOCATE cur;  
exec dbo.CloseCYNEDEXKey;
GO
");
    }

    /// <summary>
    /// Down runs nothing, so moving below version 2180 leaves the merged and deleted rows as they
    /// are.
    /// </summary>
    public override void Down()
    {
    }
}
