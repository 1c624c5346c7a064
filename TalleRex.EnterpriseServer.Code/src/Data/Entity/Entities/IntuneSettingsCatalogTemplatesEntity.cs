using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A settings-catalog template and the catalog settings it holds, in their order, as MicrosoftOnlineServicesController
    /// .22 builds an Intune profile payload from them. No TalleRex.EnterpriseServer.DataBase migration creates the tables: the columns and
    /// the join are the ones that line reads.
    /// </summary>
    [EntityTypeConfiguration(typeof(IntuneSettingsCatalogTemplatesEntityConfiguration))]
    public partial class IntuneSettingsCatalogTemplatesEntity
    {
        [Key] public int Id { get; set; }
        public int SettingTemplateId { get; set; }
        public bool Deleted { get; set; }
        public int Sort { get; set; }
        public List<IntuneSettingsCatalogEntity> IntuneSettingsCatalogSettings { get; set; } = new List<IntuneSettingsCatalogEntity>();
    }

    public class IntuneSettingsCatalogTemplatesEntityConfiguration : IEntityTypeConfiguration<IntuneSettingsCatalogTemplatesEntity>
    {
        public void Configure(EntityTypeBuilder<IntuneSettingsCatalogTemplatesEntity> builder)
        {
            builder.HasMany(t => t.IntuneSettingsCatalogSettings).WithMany()
                .UsingEntity("IntuneSettingsCatalogTemplateSettings",
                    r => r.HasOne(typeof(IntuneSettingsCatalogEntity)).WithMany().HasForeignKey("SettingId"),
                    l => l.HasOne(typeof(IntuneSettingsCatalogTemplatesEntity)).WithMany().HasForeignKey("TemplateId"));
        }
    }

    public partial class IntuneSettingsCatalogEntity
    {
        // A catalog setting's place in its template and its Graph type (.22); not columns of IntuneSettingsCatalog.
        [NotMapped] public int Sort { get; set; }
        [NotMapped] public string ODataType { get; set; }
    }
}
