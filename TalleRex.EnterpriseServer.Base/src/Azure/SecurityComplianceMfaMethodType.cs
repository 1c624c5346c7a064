/*
 * Pairs a numeric Id and Name with the AzureValue string it corresponds to.
 */
namespace TalleRex.EnterpriseServer.Base.Azure
{
    public class SecurityComplianceMfaMethodType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string AzureValue { get; set; }
    }
}
