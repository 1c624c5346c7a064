namespace TalleRex.EnterpriseServer.Base.RegionalData
{
    /// <summary>
    /// Country entry whose flags say which address parts must be filled in.
    /// </summary>
    public class Country
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsStateRequired { get; set; }

        public bool IsPostalCodeRequired { get; set; }

        public string PostalCodePattern { get; set; }
    }
}
