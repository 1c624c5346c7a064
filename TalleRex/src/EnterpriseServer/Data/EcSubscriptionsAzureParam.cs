using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    //ec_subscriptions_azure_param
    public partial class EcSubscriptionsAzureParam
    {
        public EcSubscriptionsAzureParam()
        {
            PostInitialize();
        }

        [Key]
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name="Subscription ID")]
        public int SubscriptionId { get; set; } // subscription_id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name="Organization item ID")]
        public int OrganizationItemId { get; set; } // organization_item_id

        partial void PostInitialize();
    }
}
