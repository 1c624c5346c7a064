/*
 * Parses a pipe-separated license action string and works out from its fields which kind of action
 * it is.
 */
namespace TalleRex.CoreEnterpriseServer.Base.o365
{
    public class ChangeLicenseAction
    {
        public int ItemId { get; set; }
        public int AccountId { get; set; }
        public string OldLicenseOfferId { get; set; }
        public string NewLicenseOfferId { get; set; }
        public bool Remove { get; set; }
        /// <summary>
        /// Remove takes precedence over everything else. Otherwise, having both offer ids gives
        /// Change, having only the new one gives Add, and any other case gives Undefined. For
        /// example, "5|7|A|B|False" is Change, "5|7||B|False" is Add, and "5|7|A||False" is
        /// Undefined.
        /// </summary>
        public ActionType ActionType
        {
            get
            {
                if (Remove)
                {
                    return ActionType.Remove;
                }
                if (!string.IsNullOrEmpty(OldLicenseOfferId) && !string.IsNullOrEmpty(NewLicenseOfferId))
                {
                    return ActionType.Change;
                }
                if (!string.IsNullOrEmpty(NewLicenseOfferId))
                {
                    return ActionType.Add;
                }
                return ActionType.Undefined;
            }
        }

        /// <summary>
        /// Expects at least five fields in this order: item id, account id, old offer, new offer,
        /// remove flag. Having fewer fields, or a number or boolean that fails to parse, throws.
        /// </summary>
        public ChangeLicenseAction(string actionData)
        {
            string[] parts = actionData.Split('|');
            ItemId = int.Parse(parts[0]);
            AccountId = int.Parse(parts[1]);
            OldLicenseOfferId = parts[2];
            NewLicenseOfferId = parts[3];
            Remove = bool.Parse(parts[4]);
        }
    }
}
