/*
 * Builds the list of organizations linked to one Azure application by reading its tenant-link
 * rows, resolving each organization's display name through the organization controller, and
 * returning the results sorted by name. Each link row yields one result, so an organization linked
 * more than once appears more than once.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using System.Text.Json;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Common;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
public partial class AzureApplicationsController : IAzureApplicationsController
{
public async Task<AzureApplicationCustomerInfo[]> GetAvailableOrganizationsForApplicationAsync(int applicationId)
        {
            await using var context = _dbContextFactory.Create();
            // Only the item id, status and consent flag are projected, and no change tracking is
            // needed because nothing is written back.
            var linked = await context.AzureApplicationTenantLink
                .AsNoTracking()
                .Where(l => l.ApplicationId == applicationId)
                .Select(l => new
                {
                    l.ItemId,
                    l.Status,
                    l.AdminConsented
                })
                .ToListAsync();

            var customerNamesByItemId = new Dictionary<int, string>();
            var customers = new List<AzureApplicationCustomerInfo>();
            foreach (var row in linked)
            {
                // Names are cached per item id, so repeated links to the same organization trigger
                // one lookup; an unknown organization gets an empty name.
                if (!customerNamesByItemId.TryGetValue(row.ItemId, out var customerName))
                {
                    customerName = _organizationController.Value.GetOrganization(row.ItemId)?.Name ?? string.Empty;
                    customerNamesByItemId[row.ItemId] = customerName;
                }

                customers.Add(new AzureApplicationCustomerInfo
                {
                    ItemId = row.ItemId,
                    CustomerName = customerName,
                    Status = (int)row.Status,
                    AdminConsented = row.AdminConsented
                });
            }

            // Empty names sort first, and equal names keep the order rows were read.
            return customers
                .OrderBy(r => r.CustomerName)
                .ToArray();
        }
}
}
