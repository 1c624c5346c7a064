namespace TalleRex.EnterpriseServer.Base.CustomFields
{
    /// <summary>
    /// A custom field of an organization (handed through by the web API).
    /// </summary>
    public class CustomField
    {
        // The columns of the CustomFields table (Migration 3374), which EsMapper.ToCustomField maps.
        public int Id { get; set; }
        public int CustomFieldId { get; set; }
        public string DisplayName { get; set; }
        public int? ItemId { get; set; }
    }
}
