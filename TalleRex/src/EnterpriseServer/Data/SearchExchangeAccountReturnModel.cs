using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
  	public class SearchExchangeAccountReturnModel
    {
        [DataMember(Order=1, IsRequired=true)]
        public int AccountID { get; set; }
        
        [DataMember(Order=2, IsRequired=true)]
        public int ItemID { get; set; }
        
        [DataMember(Order=3, IsRequired=false)]
        public int? PackageID { get; set; }
        
        [DataMember(Order=4, IsRequired=true)]
        public int AccountType { get; set; }
        
        [DataMember(Order=5, IsRequired=true)]
        public string AccountName { get; set; }
        
        [DataMember(Order=6, IsRequired=true)]
        public string DisplayName { get; set; }
        
        [DataMember(Order=7, IsRequired=true)]
        public string PrimaryEmailAddress { get; set; }
        
        [DataMember(Order=8, IsRequired=false)]
        public bool? MailEnabledPublicFolder { get; set; }
        
        [DataMember(Order=9, IsRequired=true)]
        public string MailboxManagerActions { get; set; }
        
        [DataMember(Order=10, IsRequired=true)]
        public string SamAccountName { get; set; }
        
        [DataMember(Order=11, IsRequired=true)]
        public string SubscriberNumber { get; set; }
        
        [DataMember(Order=12, IsRequired=true)]
        public string UserPrincipalName { get; set; }
    }
}
