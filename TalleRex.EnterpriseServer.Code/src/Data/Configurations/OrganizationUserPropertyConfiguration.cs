/*
 * Maps OrganizationUserProperty to the OrganizationUserProperties table with Id as primary key.
 * Value and DateValue are left out, so neither is persisted or filled when rows are read.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.EnterpriseServer.Code.HostedSolution.Models;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations
{
    public class OrganizationUserPropertyConfiguration : IEntityTypeConfiguration<OrganizationUserProperty>
    {
        public void Configure(EntityTypeBuilder<OrganizationUserProperty> builder)
        {
            builder.ToTable("OrganizationUserProperties")
                .Ignore(property => property.Value)
                .Ignore(property => property.DateValue)
                .HasKey(property => property.Id);
        }
    }
}
