/*
 * Regional lookup data for a country: its name and code, whether state and postal code are
 * required, and a postal code pattern.
 */
namespace TalleRex.EnterpriseServer.Base.RegionalData
{
    public class Country
    {
        /// <summary>The country's row id (the id GetStatesByCountryId takes).</summary>
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsStateRequired { get; set; }

        public bool IsPostalCodeRequired { get; set; }

        /// <summary>
        /// Stored as a plain string; nothing here checks postal codes against it.
        /// </summary>
        public string PostalCodePattern { get; set; }
    }
}
