/*
 * Adds substring search filters to Entity Framework queries over installed applications and Intune
 * apps, matching either one named column or all searchable columns joined by OR. Also defines a
 * projection class for application summary rows.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;

internal static class ApplicationExtensions
{
    public static IQueryable<ApplicationsEntity> ApplySearchFilter(
        this IQueryable<ApplicationsEntity> query,
        string? searchColumn,
        string searchInput)
    {
        // A null or empty search string leaves the query unchanged, so callers can apply the
        // filter without checking first.
        if (string.IsNullOrEmpty(searchInput))
        {
            return query;
        }

        // Column names are matched exactly, case included; null or any unlisted name falls to the
        // default, which searches every column.
        switch (searchColumn)
        {
            case "Name":
                // The column is uppercased in SQL but searchInput is used as given, and the
                // surrounding % makes this a contains match: "OFF" matches "Microsoft Office",
                // while "off" would not.
                return query.Where(a =>
                    EF.Functions.Like(a.Name.ToUpper(), $@"%{searchInput}%"));
            case "Version":
                return query.Where(a =>
                    EF.Functions.Like(a.Version.ToUpper(), $@"%{searchInput}%"));
            case "Vendor":
                return query.Where(a =>
                    EF.Functions.Like(a.Vendor.ToUpper(), $@"%{searchInput}%"));
            default:
                return query.Where(a =>
                    EF.Functions.Like(a.Name.ToUpper(), $@"%{searchInput}%") ||
                    EF.Functions.Like(a.Version.ToUpper(), $@"%{searchInput}%") ||
                    EF.Functions.Like(a.Vendor.ToUpper(), $@"%{searchInput}%")
                );
        }
    }

    public static IQueryable<IntuneAppsEntity> ApplySearchFilter(
        this IQueryable<IntuneAppsEntity> query,
        string? searchColumn,
        string searchInput)
    {
        if (string.IsNullOrEmpty(searchInput))
        {
            return query;
        }

        switch (searchColumn)
        {
            case "Name":
                return query.Where(a => EF.Functions.Like(a.Name.ToUpper(), $@"%{searchInput}%"));
            // For Intune apps, "Vendor" searches the Publisher column. There is no "Version" case
            // here, so "Version" falls to the default and searches Name and Publisher.
            case "Vendor":
                return query.Where(a => EF.Functions.Like(a.Publisher.ToUpper(), $@"%{searchInput}%"));
            default:
				return query.Where(a =>
					EF.Functions.Like(a.Name.ToUpper(), $@"%{searchInput}%") ||
					EF.Functions.Like(a.Publisher.ToUpper(), $@"%{searchInput}%")
				);
        }
    }
}

/// <summary>
/// Shape of one application summary row: per-application aggregates such as DeviceCount, the
/// version and device-name lists, and nullable Intune ids.
/// </summary>
internal class ApplicationInfoProjection
{
    public int Id { get; set; }
    public string Name { get; set; }

    public string Vendor { get; set; }

    public int DeviceCount { get; set; }

    public List<string> VersionList { get; set; }
    public string SortVersion { get; set; }

    public List<string> DeviceNamesList { get; set; }

    public int? IntuneAppId { get; set; }

    public int? IntuneOrgItemId { get; set; }

    public string OwnerOrgName { get; set; }

    public string LogoUrl { get; set; }
}
