/*
 * Helpers that keep alert templates in step with Azure and the database. They pick a template's
 * publishing type by matching its Azure rule id against rules already in Azure, and sort and
 * filter template lists for paging. They store saved searches: a query is reused by hash, edited
 * in place when a single template uses it, or added as a new row, and searches no template uses
 * are deleted. Before publishing, they check activity log fields, fill in a missing resource group
 * and log a warning when there is no search. Methods that take an EnterpriseServerContext save
 * their changes to it at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureAlertsController:IAzureAlertsController
    {
        /// <summary>
        /// Matches the template's AzureRuleId against each rule's ResourceId, ignoring case. A
        /// match yields ArmTemplate and no match yields OperationalInsightsWeb, but only when the
        /// type is NotAvailable or already that value. For example, a matched template typed
        /// OperationalInsightsWeb keeps that type.
        /// </summary>
        private static void CheckPublishingTypeById(AlertTemplate alertTemplate, AlertTemplate[] alertRules, bool onlyOneOrg)
        {
            var alert = alertRules.FirstOrDefault(ar => string.Equals(ar.ResourceId, alertTemplate.AzureRuleId, StringComparison.OrdinalIgnoreCase));
            if (alert != null)
            {
                if (onlyOneOrg)
                {
                    // Copies Azure's exact ResourceId only when a single organization is involved.
                    alertTemplate.ResourceId = alert.ResourceId;
                }

                if (alertTemplate.PublishingType == PublishingType.NotAvailable || alertTemplate.PublishingType == PublishingType.ArmTemplate)
                {
                    alertTemplate.PublishingType = PublishingType.ArmTemplate;
                }
            }
            else if (alertTemplate.PublishingType == PublishingType.NotAvailable || alertTemplate.PublishingType == PublishingType.OperationalInsightsWeb)
            {
                alertTemplate.PublishingType = PublishingType.OperationalInsightsWeb;
            }
        }

        /// <summary>
        /// Resolves the owner (user) id of the space that holds an organization
        /// </summary>
        private int GetOwnerIdForOrganization(int itemId)
        {
            // The owner is the UserId of the package (space) the organization belongs to, found in
            // two lookups.
            var org = _organizationController.Value.GetOrganization(itemId);
            return _packageController.Value.GetPackage(org.PackageId).UserId;
        }

        /// <summary>
        /// Expects a column name optionally followed by " DESC". The column name is matched
        /// ignoring case, but the suffix is not. So "resourceType DESC" sorts by ResourceType
        /// descending, while "name desc" matches no case and falls back to Name ascending.
        /// </summary>
        private IQueryable<AlertTemplate> SortAlertTemplated(IQueryable<AlertTemplate> templates, string sortColumnWithWay)
        {
            if (string.IsNullOrEmpty(sortColumnWithWay))
            {
                return templates.OrderBy(t => t.Name);
            }

            var sortColumn = sortColumnWithWay;
            var descending = sortColumn.EndsWith("DESC");
            if (descending)
            {
                // The pattern needs the leading space. With "NameDESC", descending is set but
                // nothing is stripped, so "namedesc" matches no case and ends in Name ascending.
                sortColumn = Regex.Replace(sortColumn, " DESC$", "");
            }
            switch (sortColumn.ToLower())
            {
                case "name":
                    return (!descending) ? templates.OrderBy(t => t.Name) : templates.OrderByDescending(t => t.Name);
                case "resourcetype":
                    return (!descending) ? templates.OrderBy(t => t.ResourceType) : templates.OrderByDescending(t => t.ResourceType);
                case "alerttype":
                    return (!descending) ? templates.OrderBy(t => t.AlertType) : templates.OrderByDescending(t => t.AlertType);
            }
            return templates.OrderBy(t => t.Name);
        }

        /// <summary>
        /// Runs in memory because the input is IEnumerable, so string Contains here is ordinal and
        /// case-sensitive.
        /// </summary>
        private IEnumerable<AlertTemplate> FilterAlertTemplated(IEnumerable<AlertTemplate> templates, string filterColumn, string filterValue)
        {
            if (string.IsNullOrEmpty(filterValue))
            {
                return templates;
            }

            if (string.IsNullOrEmpty(filterColumn))
            {
                // With no column, a row passes if the value occurs in Name or ResourceType, or
                // parses as an AlertType name or number equal to the row's type.
                return templates.Where(o => o.Name.Contains(filterValue) || o.ResourceType.Contains(filterValue) 
                || (Enum.TryParse(filterValue, out AlertType alertType) && o.AlertType == alertType));

            }
            switch (filterColumn.ToLower())
            {
                case "name":
                    return templates.Where(t => t.Name.Contains(filterValue));
                case "resourcetype":
                    return templates.Where(t => t.ResourceType.Contains(filterValue));
                case "alerttype":
                    // Enum.TryParse also accepts numeric text, so "1" filters by the member with
                    // that value.
                    if (Enum.TryParse(filterValue, out AlertType alertTypeFilter))
                    {
                        return templates.Where(t => t.AlertType == alertTypeFilter);
                    }
                    // A value that is not an AlertType leaves the list unfiltered, as does an
                    // unknown column.
                    break;
            }
            return templates;
        }

        /// <summary>
        /// Deletes saved searches that are no longer referenced by any activity log, metric or log alert template.
        /// </summary>
        private void DeleteOrphanedSavedSearches(EnterpriseServerContext db)
        {
            // Union drops duplicate ids. The list is materialized so the next query can test
            // membership against fixed values.
            var usedSearchIds = db.AlertsActivityLogAlertTemplates.Select(x => x.SavedSearchEntityId)
                .Union(db.AlertsMetricAlertTemplates.Select(x => x.SavedSearchEntityId))
                .Union(db.AlertsLogAlertActionTemplates.Select(x => x.SavedSearchEntityId))
                .ToList();
            var orphanedSavedSearches = db.AlertsSavedSearches.Where(g =>
                !usedSearchIds.Any(x => x == g.Id));
            // Deletes every search whose id is absent from the three template tables and commits
            // at once.
            db.AlertsSavedSearches.RemoveRange(orphanedSavedSearches);
            db.SaveChanges();
        }

        /// <summary>
        /// Returns the saved search to link to a template for this query. A fresh row with a new
        /// lowercase GUID id is prepared up front and stored only when no existing row can be
        /// reused or edited.
        /// </summary>
        private SavedSearchObject GetSavedSearchEntity(EnterpriseServerContext db, string query, string id)
        {
            var savedSearch = new SavedSearchObject
            {
                Query = query,
                Id = Guid.NewGuid().ToString().ToLower(),
            };
            AlertsSavedSearchesEntity newSavedSearch = savedSearch.ToAlertsSavedSearchesEntity();

            // without an id, reuse a search with the same query or create a new one
            if (string.IsNullOrEmpty(id))
            {
                // Reuse depends only on QueryHash equality, as produced by the entity mapping.
                AlertsSavedSearchesEntity equalItem = db.AlertsSavedSearches.FirstOrDefault(s => s.QueryHash == newSavedSearch.QueryHash);
                if (equalItem != null)
                {
                    return equalItem.ToSavedSearchObject();
                }
                db.AlertsSavedSearches.Add(newSavedSearch);
                db.SaveChanges();
                return newSavedSearch.ToSavedSearchObject();
            }

            // check id and query
            AlertsSavedSearchesEntity equalIdEntity = db.AlertsSavedSearches.SingleOrDefault(s => s.Id == id);
            // An existing search with this id and the same query (ignoring case) is returned
            // unchanged.
            if (equalIdEntity != null && equalIdEntity.Query.Equals(query, StringComparison.OrdinalIgnoreCase))
            {
                return equalIdEntity.ToSavedSearchObject();
            }

            // check if search is used
            var alertLogTemplates = db.AlertsLogAlertActionTemplates.Include(a => a.SavedSearchEntity).Where(a => a.SavedSearchEntity.Id == id).Count();
            var alertActivityTemplates = db.AlertsActivityLogAlertTemplates.Include(a => a.SavedSearchEntity).Where(a => a.SavedSearchEntity.Id == id).Count();
            var alertMetricTemplates = db.AlertsMetricAlertTemplates.Include(a => a.SavedSearchEntity).Where(a => a.SavedSearchEntity.Id == id).Count();
            var count = alertLogTemplates + alertActivityTemplates + alertMetricTemplates;

            // The query is edited in place only when exactly one template references the search. A
            // shared search gets a new row instead, so other templates keep their query. An
            // unknown id also ends with a new row under a new id.
            if (equalIdEntity != null && count == 1)
            {
                equalIdEntity.Query = query;
                db.SaveChanges();
                return equalIdEntity.ToSavedSearchObject();
            }

            // add new search
            db.AlertsSavedSearches.Add(newSavedSearch);
            // The search this replaces may now be unreferenced; DeleteOrphanedSavedSearches
            // removes such rows.
            db.SaveChanges();
            return newSavedSearch.ToSavedSearchObject();
        }

        /// <summary>
        /// Converts the template's category, levels and statuses into Azure enum values. It throws
        /// ApplicationException naming the template and the rejected value when any of them fails.
        /// </summary>
        private static void PrepareActivityLogForPublish(string templateName,
            ActivityLogAlertTemplate activityLogAlertTemplate,
            out AlertCategory category,
            out AlertEventLevel[] levels, out AlertStatus[] statuses)
        {
            // Parsing ignores case, and IsDefined rejects numeric text such as "42" that TryParse
            // accepts but no named member holds.
            if (!Enum.TryParse(activityLogAlertTemplate.Category, true, out category)
                || !Enum.IsDefined(typeof(AlertCategory), category))
            {
                throw new ApplicationException(
                    $"Alert template '{templateName}' has Azure category '{activityLogAlertTemplate.Category}', which the control panel cannot publish");
            }

            // Any rejected levels are joined with commas into the message.
            if (!ActivityLogAlertTemplate.TryParseLevels(activityLogAlertTemplate.Level, out levels, out var rejectedLevels))
            {
                throw new ApplicationException(
                    $"Alert template '{templateName}' has Azure event level " +
                    $"'{string.Join(", ", rejectedLevels)}', which the control panel cannot publish");
            }

            if (!ActivityLogAlertTemplate.TryParseStatuses(activityLogAlertTemplate.Status, out statuses, out var rejectedStatuses))
            {
                throw new ApplicationException(
                    $"Alert template '{templateName}' has Azure status " +
                    $"'{string.Join(", ", rejectedStatuses)}', which the control panel cannot publish");
            }
        }

        private static void PersistResourceGroup(EnterpriseServerContext db, AlertsTemplatesEntity entity, string resourceGroup)
        {
            // Fills the resource group only on a template entity that has none, and only with a
            // non-empty value. It never overwrites a stored group.
            if (entity == null || !string.IsNullOrEmpty(entity.ResourceGroup) || string.IsNullOrEmpty(resourceGroup))
            {
                return;
            }

            entity.ResourceGroup = resourceGroup;
            db.SaveChanges();
        }

        /// <summary>
        /// Warns in the task log when an alert template has no linked saved search.
        /// </summary>
        private void WarnIfSavedSearchMissing(bool hasSavedSearch, string templateName, string organizationName)
        {
            // Nothing is logged when the template has a saved search.
            if (hasSavedSearch)
            {
                return;
            }

            _taskManager.WriteWarning(
                $"Alert template '{templateName}' in organization '{organizationName}' has no saved " +
                $"search (a legacy row created before Migration4283), so it is being published " +
                $"without a search query");
        }
    }
}
