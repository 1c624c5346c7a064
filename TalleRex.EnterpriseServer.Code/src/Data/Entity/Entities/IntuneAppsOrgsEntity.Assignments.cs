using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    [EntityTypeConfiguration(typeof(IntuneAppsOrgsEntityConfiguration))]
    public partial class IntuneAppsOrgsEntity
    {
        // The accounts the app is assigned to (TalleRex.EnterpriseServer.DataBase's IntuneAppsOrgsAccounts: IntuneAppsOrgsId, AccountId).
        public ICollection<ExchangeAccountsEntity> Account { get; set; } = new List<ExchangeAccountsEntity>();

        // The agent device settings the app is assigned to (TalleRex.EnterpriseServer.DataBase's IntuneAppsOrgsDeviceSettings: IntuneAppsOrgsId, SettingId).
        public ICollection<WinAgentSettingsEntity> DeviceSetting { get; set; } = new List<WinAgentSettingsEntity>();

        // The agentless device profiles the app is assigned to: no migration of TalleRex.EnterpriseServer.DataBase makes a table that links them, so
        // this stays out of the EF model and the sync service's profile queries fail until such a table exists.
        [NotMapped]
        public ICollection<IntuneAgentlessDeviceProfileEntity> Profile { get; set; } = new List<IntuneAgentlessDeviceProfileEntity>();
    }

    // The join tables of IntuneAppsOrgsEntity's many-to-many navigations.
    public class IntuneAppsOrgsEntityConfiguration : IEntityTypeConfiguration<IntuneAppsOrgsEntity>
    {
        public void Configure(EntityTypeBuilder<IntuneAppsOrgsEntity> builder)
        {
            builder.HasMany(a => a.Account).WithMany()
                .UsingEntity("IntuneAppsOrgsAccounts",
                    r => r.HasOne(typeof(ExchangeAccountsEntity)).WithMany().HasForeignKey("AccountId"),
                    l => l.HasOne(typeof(IntuneAppsOrgsEntity)).WithMany().HasForeignKey("IntuneAppsOrgsId"));
            builder.HasMany(a => a.DeviceSetting).WithMany()
                .UsingEntity("IntuneAppsOrgsDeviceSettings",
                    r => r.HasOne(typeof(WinAgentSettingsEntity)).WithMany().HasForeignKey("SettingId"),
                    l => l.HasOne(typeof(IntuneAppsOrgsEntity)).WithMany().HasForeignKey("IntuneAppsOrgsId"));
        }
    }
}
