/*
 * Maps OrganizationUserProperty to the OrganizationUserProperties table keyed by Id. Value and
 * DateValue are ignored, so they have no columns and are neither saved nor loaded.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.CoreEnterpriseServer.Code.HostedSolution.Models;


namespace TalleRex.CoreEnterpriseServer.Code.Data.Configurations
{
    public class OrganizationUserPropertyConfiguration : IEntityTypeConfiguration<OrganizationUserProperty>
    {
        public void Configure(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<OrganizationUserProperty> builder)
        {
            builder.ToTable("OrganizationUserProperties").Ignore(property => property.Value).Ignore(property => property.DateValue).HasKey(property => property.Id);
        }
    }
}
