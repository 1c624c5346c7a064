/*
 * Parses a pipe-separated action string into license-change fields and works out the kind of
 * action from them.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.o365
{
    public class ChangeLicenseAction
    {
		public ChangeLicenseAction(string actionData)
        {
			// Fields come in the order item|account|old|new|remove, e.g. "5|12|A|B|false"; fewer
			// than five fields, or numbers or booleans that cannot be parsed, make the constructor
			// throw.
			string[] actionData_Items = actionData.Split('|');

			ItemId = Int32.Parse(actionData_Items[0]);
			AccountId = Int32.Parse(actionData_Items[1]);
			OldLicenseOfferId = actionData_Items[2];
			NewLicenseOfferId = actionData_Items[3];
			Remove = Boolean.Parse(actionData_Items[4]);
		}


		public int ItemId { get; set; }
		public int AccountId { get; set; }
		public string OldLicenseOfferId { get; set; }
		public string NewLicenseOfferId { get; set; }
		public bool Remove { get; set; }

		public ActionType ActionType
        {
			get
			{
				// Remove takes precedence; otherwise both ids give Change, only a new id gives
				// Add, and anything else gives Undefined.
				if (Remove) return ActionType.Remove;
				if (!string.IsNullOrEmpty(OldLicenseOfferId) && !string.IsNullOrEmpty(NewLicenseOfferId)) return ActionType.Change;
				if (!string.IsNullOrEmpty(NewLicenseOfferId)) return ActionType.Add;

				return ActionType.Undefined;
			}
        }
	}
}
