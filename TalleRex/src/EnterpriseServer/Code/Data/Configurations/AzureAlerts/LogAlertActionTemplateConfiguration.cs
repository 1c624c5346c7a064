/*
 * Maps LogAlertActionTemplate to the AlertsLogAlertActionTemplates table with Id as the primary
 * key; the other properties follow EF Core conventions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using System.Diagnostics.CodeAnalysis;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    [ExcludeFromCodeCoverage]
    public class LogAlertActionTemplateConfiguration : IEntityTypeConfiguration<LogAlertActionTemplate>
    {
        public void Configure(EntityTypeBuilder<LogAlertActionTemplate> builder)
        {
            builder.ToTable("AlertsLogAlertActionTemplates");

            // Set explicitly, though convention would also pick Id.
            builder.HasKey(u => u.Id);
        }
    }
}
