/*
 * Maps ActivityLogAlertTemplate to the AlertsActivityLogAlertTemplates table with Id as the
 * primary key; the other properties follow EF Core conventions.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics.CodeAnalysis;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    [ExcludeFromCodeCoverage]
    public class ActivityLogAlertTemplateConfiguration : IEntityTypeConfiguration<ActivityLogAlertTemplate>
    {
        public void Configure(EntityTypeBuilder<ActivityLogAlertTemplate> builder)
        {
            builder.ToTable("AlertsActivityLogAlertTemplates");

            // Set explicitly, though convention would also pick Id.
            builder.HasKey(u => u.Id);
        }
    }
}
