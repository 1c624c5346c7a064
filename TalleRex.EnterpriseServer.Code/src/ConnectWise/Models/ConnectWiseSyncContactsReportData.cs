/*
 * Holds the results of a contacts sync as a list of report items, each naming the item type and
 * identifier, the action taken, the source and destination applications, and any error, issue or
 * contact-match text.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models;

public class ConnectWiseSyncContactsReportData
{
	public List<ConnectWiseSyncContactsReportDataItem> Items { get; set; }

	public ConnectWiseSyncContactsReportData()
	{
		// Starting with an empty list lets callers add items without a null check.
		Items = new List<ConnectWiseSyncContactsReportDataItem>();
	}
}

/// <summary>
///     Do not change names of property because this is used on serialization/deserialization 
/// </summary>
public class ConnectWiseSyncContactsReportDataItem
{
	public ConnectWiseSyncContactsReportDataItemType Type { get; set; }
	public string Identifier { get; set; }

	public ConnectWiseSyncContactsReportDataItemAction Action { get; set; }
	public ConnectWiseSyncContactsReportDataItemApplication SourceApplication { get; set; }
	public ConnectWiseSyncContactsReportDataItemApplication DestinationApplication { get; set; }
	public string ErrorMessage { get; set; }

	public string Issue { get; set; }

	public string ContactsFound { get; set; }

	public string ContactUsed { get; set; }
}
