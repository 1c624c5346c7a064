/*
 * Decides whether an organization's copy of a user role still matches the template it came from.
 * It also builds an organization-specific form of a template by dropping security groups,
 * distribution lists, Microsoft 365 groups and shared folders that the organization lacks.
 * GetCopyState tries in-memory comparisons first. It falls back to directory and folder lookups
 * through ResolveForOrganization only when the differences could come from named items being left
 * out. Resolved templates can be kept in an optional memory cache.
 */
using System;
using System.Collections.Generic;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.Extensions.Caching.Memory;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    internal sealed class UserRoleTemplateResolver
    {
        private readonly ITaskManager _taskManager;
        private readonly Defer<ICynedexCloudFoldersController> _cloudFoldersController;
        private readonly UserRoleDirectoryReads _reads;
        private readonly IMemoryCache _memoryCache;

        public UserRoleTemplateResolver(
            ITaskManager taskManager,
            Defer<ICynedexCloudFoldersController> cloudFoldersController,
            UserRoleDirectoryReads reads,
            IMemoryCache memoryCache = null)
        {
            _taskManager = taskManager;
            _cloudFoldersController = cloudFoldersController;
            _reads = reads;
            _memoryCache = memoryCache;
        }

        /// <summary>
        /// Without a cache, every call resolves afresh. The key embeds the template's content hash,
        /// so an edited template gets a new key instead of a stale entry. The context is not part
        /// of the key, so a cached result reflects the context of whichever call created it.
        /// Messages about left-out items are discarded here.
        /// </summary>
        private UserRoleDefinition ResolveForOrganizationCached(UserRoleDefinition template, int itemId, ComplianceContext context = null)
        {
            if (_memoryCache == null)
            {
                return ResolveForOrganization(template, itemId, new List<string>(), context);
            }

            var key = $"UserRoles.ResolvedTemplate|{itemId}|{template.Id}|{UserRoleTemplateRules.ComputeTravelSafeHash(template)}";
            return _memoryCache.GetOrCreate(key, entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = UserRolesShared.ResolvedTemplateCacheTime;
                return ResolveForOrganization(template, itemId, new List<string>(), context);
            });
        }

        internal UserRoleDefinition ResolveForOrganization(
            UserRoleDefinition template,
            int itemId,
            List<string> messages,
            ComplianceContext context = null)
        {
            // Works on a travel-safe clone and assigns new arrays below, so the caller's template
            // object keeps its lists.
            var safe = UserRoleTemplateRules.ToTravelSafe(template);
            context ??= new ComplianceContext { ItemId = itemId };

            safe.SecurityGroups = Filter(safe.SecurityGroups, name => _reads.FindSecurityGroup(context, name) != null, "Security group");
            safe.DistributionLists = Filter(safe.DistributionLists, name => _reads.FindDistributionList(context, name) != null, "Distribution list");
            safe.Microsoft365Groups = Filter(safe.Microsoft365Groups, name => _reads.FindMicrosoft365Group(context, name) != null, "Microsoft 365 group");
            safe.SharedFolders = Filter(safe.SharedFolders, name => _cloudFoldersController.Value.GetFolder(itemId, name, false, false, false, false) != null, "Shared folder");
            // With no shared folder left, the permission is cleared so the result does not carry a
            // permission for folders it no longer lists.
            if (safe.SharedFolders.Length == 0)
            {
                safe.SharedFoldersPermission = null;
            }

            return safe;

            // Keeps existing names in their original order, duplicates included, and adds one
            // message per missing name, so messages must be non-null once any name is missing.
            // Example: ["Sales", "Ghost"] with only Sales found returns ["Sales"] and records
            // "Security group 'Ghost' does not exist in this organization - left out."
            string[] Filter(string[] names, Func<string, bool> exists, string kind)
            {
                var kept = new List<string>();
                foreach (var name in names ?? Array.Empty<string>())
                {
                    if (exists(name))
                    {
                        kept.Add(name);
                    }
                    else
                    {
                        messages.Add(kind + " '" + name + "' does not exist in this organization - left out.");
                    }
                }
                return kept.ToArray();
            }
        }

        internal UserRoleTemplateCopyState GetCopyState(UserRoleDefinition template, UserRoleDefinition copy, int itemId, ComplianceContext context = null, UserRoleDefinition resolved = null)
        {
            var safeTemplate = UserRoleTemplateRules.ToTravelSafe(template);
            var safeCopy = UserRoleTemplateRules.ToTravelSafe(copy);

            if (resolved != null)
            {
                return UserRoleTemplateRules.MatchesResolvedTemplate(resolved, copy)
                    ? UserRoleTemplateCopyState.UpToDate
                    : UserRoleTemplateCopyState.Modified;
            }

            // An exact match after normalization needs no lookups.
            if (UserRoleTemplateRules.TravelSafeEquals(safeTemplate, safeCopy))
            {
                return UserRoleTemplateCopyState.UpToDate;
            }

            // If the copy differs in anything other than dropping named items the template has,
            // resolution could not make them equal, so no lookup is made.
            if (!UserRoleTemplateRules.DifferenceMayBeMissingNamedItems(safeTemplate, safeCopy))
            {
                return UserRoleTemplateCopyState.Modified;
            }

            // Lookup failures are logged as warnings and reported as Unknown instead of
            // propagating to the caller.
            try
            {
                var resolvedForCopy = resolved ?? ResolveForOrganizationCached(template, itemId, context);
                return UserRoleTemplateRules.MatchesResolvedTemplate(resolvedForCopy, copy)
                    ? UserRoleTemplateCopyState.UpToDate
                    : UserRoleTemplateCopyState.Modified;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, $"Could not work out whether User Role {copy.Id} of organization {itemId} matches template {template.Id}");
                return UserRoleTemplateCopyState.Unknown;
            }
        }
    }
}
