/*
 * Imports the directory entries of one organization that are not yet imported, at a given
 * location. It looks up the organization by its string id, lists and logs the candidate entries,
 * and then imports them all in one call. A negative result code is logged as an error.
 */
using System;
using TalleRex.Providers.HostedSolution;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
	public class ImportFromAdTask : SchedulerTask
	{
		private static readonly string ORGANIZATION_ID = "ORGANIZATION_ID";
		private static readonly string LOCATION_ID = "LOCATION_ID";

		public override void DoWork()
		{
			try
			{
				TaskManager.Write("Start ImportFromAdTask");

				var topTask = TaskManager.TopTask;
				string organizationId = topTask.GetParamValue(ORGANIZATION_ID).ToString();
				int locationId = Utils.ParseInt(topTask.GetParamValue(LOCATION_ID).ToString(), 0);

				TaskManager.WriteParameter("organizationId", organizationId);
				TaskManager.WriteParameter("locationId", locationId);

				Organization organization = OrganizationController.GetOrganizationById(organizationId);

				TaskManager.Write("Getting entries for import...");
				TaskManager.WriteParameter("organizationIdInt", organization.Id);

				// Entries are fetched with the AllUnimported filter, so entries already imported
				// are not offered again.
				DirectoryEntryForImport[] entriesForImport =
					OrganizationController.GetOrgDirectoryEntriesForImport(
						organization.Id,
						locationId,
						DirectoryEntryForImportFilter.AllUnimported);

				// With nothing to import the method returns early; finally still logs the end
				// line.
				if (!entriesForImport.Any())
				{
					TaskManager.Write("No new items were found.");
					return;
				}

				TaskManager.Write("New items were found:");

				foreach (var entry in entriesForImport)
				{
					TaskManager.Write(string.Format("{0} - {1} ({2})", entry.DisplayName, entry.UserPrincipalName, entry.Type));
				}

				TaskManager.Write("Importing entries...");

				int errorCode = OrganizationController.ImportDirectoryEntries(organization.Id, entriesForImport.ToList(), locationId, 0);

				// The import reports failure through a negative code rather than an exception, so
				// it is logged here instead of in the catch.
				if (errorCode < 0)
				{
					TaskManager.WriteError(string.Format("Error occurs during the import. Error code: {0}. Please check Business Error Codes.", errorCode));
				}
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.Write("End ImportFromAdTask");
			}
		}
	}
}
