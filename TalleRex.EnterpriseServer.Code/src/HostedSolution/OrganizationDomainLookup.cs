using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// Finds the organization a domain belongs to.
    ///
    /// A domain lives in a hosting space, so this works through the space: resolve the space from the
    /// domain, list its organizations, and then look for the domain in each organization's own
    /// Domains list.
    ///
    /// Kept free of the database and of the web request so that it can be tested.
    /// </summary>
    public static class OrganizationDomainLookup
    {
        /// <summary>
        /// Matches lowercase names only: at least two labels, each 1 to 63 characters of letters,
        /// digits or hyphens, not starting or ending with a hyphen. Input is lowercased before the
        /// match.
        /// </summary>
        private static readonly Regex DomainPattern = new Regex(
            @"^([a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?\.)+[a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?$",
            RegexOptions.CultureInvariant | RegexOptions.Compiled);

        /// <summary>
        /// Looks up the organization for a domain name or an email address.
        /// </summary>
        /// <param name="getDomain">
        /// Returns the domain, with its hosting space, for a domain name, or null when the platform does not
        /// serve that domain.
        /// </param>
        /// <param name="organizationsOf">Lists a hosting space's organizations as (item id, name, package id, domains).</param>
        public static OrganizationByDomainResult Find(
            string domainOrAddress,
            Func<string, DomainInfo> getDomain,
            Func<int, List<(int ItemId, string Name, int PackageId, IReadOnlyCollection<string> Domains)>> organizationsOf)
        {
            // Null becomes an empty string, which fails the pattern and returns a note. A trailing
            // root dot is dropped, so "example.com." is looked up as "example.com".
            var domain = (domainOrAddress ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();

            // Given an address, look for the domain after its LAST @ only.
            var at = domain.LastIndexOf('@');
            if (at >= 0) domain = domain.Substring(at + 1);

            var result = new OrganizationByDomainResult { Domain = domain };
            if (!DomainPattern.IsMatch(domain))
            {
                result.Notes.Add("Give a domain name such as example.com or an email address.");
                return result;
            }

            // Drop the leftmost label until the platform knows the domain, stopping at a name with
            // at most one dot.
            DomainInfo domainInfo = null;
            var candidate = domain;
            // "a.b.example.com" tries "a.b.example.com", then "b.example.com", then "example.com",
            // and stops there even when unknown.
            while (true)
            {
                domainInfo = getDomain(candidate);
                if (domainInfo != null) break;
                if (candidate.Count(c => c == '.') <= 1) break;
                candidate = candidate.Substring(candidate.IndexOf('.') + 1);
            }

            if (domainInfo == null)
            {
                result.Notes.Add($"'{domain}' is not a domain of any hosting space you can see. It may be an outside sender's domain, or the customer has not added it to the platform.");
                return result;
            }
            // The candidate differs only when a parent matched, so the note tells the caller the
            // match is not exact.
            if (candidate != domain)
            {
                result.Notes.Add($"'{domain}' is not a domain of the platform itself; its parent '{candidate}' is.");
            }

            // From here on the matched parent, not the input, is the domain used for matching and
            // reported back.
            result.Domain = candidate;
            result.Found = true;
            result.PackageId = domainInfo.PackageId;
            result.GatewayProtected = SpamExpertsGateway.IsProtected(domainInfo);

            var organizations = organizationsOf(domainInfo.PackageId)
                .Select(o => new OrganizationByDomainMatch
                {
                    ItemId = o.ItemId,
                    Name = o.Name,
                    PackageId = o.PackageId,
                    Domains = o.Domains.OrderBy(d => d).ToList()
                })
                .ToList();

            // Exact, case-sensitive match against each organization's domains; the candidate is
            // already lowercase.
            result.Organizations = organizations.Where(o => o.Domains.Contains(candidate)).ToList();

            // The space holds this domain, but none of its organizations claim it as their own. List the
            // organizations of the same space instead.
            if (result.Organizations.Count == 0)
            {
                // Only set when no organization claims the domain; otherwise it stays at whatever
                // the result type defaults to.
                result.OrganizationsInHostingSpace = organizations;
                result.Notes.Add(organizations.Count == 0
                    ? "The hosting space that holds the domain has no organization."
                    : "No organization lists the domain among its own domains; these are the organizations of the hosting space that holds it.");
            }

            return result;
        }
    }
}
