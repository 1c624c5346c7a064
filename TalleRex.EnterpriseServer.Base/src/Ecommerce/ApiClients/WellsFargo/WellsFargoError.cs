namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    /// <summary>One entry of the "errors" list of a Wells Fargo gateway error reply (TalleRex.EnterpriseServer.Code's WellsFargoRestApiCaller reads it).</summary>
    public class WellsFargoError
    {
        public string ErrorCode { get; set; }
        public string Description { get; set; }
        public string FieldName { get; set; }
        public string FieldValue { get; set; }
        public string ApiSpecificationUrl { get; set; }
    }
}
