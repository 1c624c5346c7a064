using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureAlertsController
    {
        /// <summary>
        /// The action group whose receivers are exactly the given addresses (';' or ',' separated): an existing group with
        /// the same receivers, else the template's own group re-addressed when no other template shares it, else a new group.
        /// No addresses: no group.
        /// </summary>
        public ActionGroupObject GetActivityGroup(EnterpriseServerContext db, string emailAddresses, int existingTemplateId)
        {
            if (string.IsNullOrEmpty(emailAddresses))
            {
                return null;
            }

            var addresses = emailAddresses.Split(new[] { ";", "," }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => a.Trim()).ToArray();
            var addressesCount = addresses.Length;

            var existing = db.AlertsActionGroups.Include(g => g.AlertsEmailReceivers).FirstOrDefault(
                g => g.AlertsEmailReceivers.Count == addressesCount && g.AlertsEmailReceivers.All(r => addresses.Contains(r.EmailAddress)));
            if (existing != null)
            {
                return existing.ToActionGroupObject();
            }

            if (existingTemplateId != 0)
            {
                var template = db.AlertsTemplates.Include(t => t.ActionGroupEntity.AlertsEmailReceivers)
                    .SingleOrDefault(t => t.Id == existingTemplateId && t.ActionGroupEntity != null);
                if (template != null
                    && db.AlertsTemplates.Count(t => t.ActionGroupEntity != null && t.ActionGroupEntity.Id == template.ActionGroupEntity.Id) == 1)
                {
                    var group = template.ActionGroupEntity;
                    group.AlertsEmailReceivers.Clear();
                    foreach (var address in addresses)
                    {
                        group.AlertsEmailReceivers.Add(new AlertsEmailReceiversEntity { EmailAddress = address, ActionGroupEntityId = group.Id });
                    }
                    db.SaveChanges();
                    return group.ToActionGroupObject();
                }
            }

            var newGroup = new AlertsActionGroupsEntity();
            foreach (var address in addresses)
            {
                newGroup.AlertsEmailReceivers.Add(new AlertsEmailReceiversEntity { EmailAddress = address });
            }
            db.AlertsActionGroups.Add(newGroup);
            db.SaveChanges();

            return newGroup.ToActionGroupObject();
        }
    }
}
