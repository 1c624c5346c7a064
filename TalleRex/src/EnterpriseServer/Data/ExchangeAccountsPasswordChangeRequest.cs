#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    // Exchange_AccountsPasswordChangeRequests
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ExchangeAccountsPasswordChangeRequest
    {
        [System.Runtime.Serialization.DataMember(Order = 1 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Id")] 
        public int Id { get; set; } // Id (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 2 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Item ID")] 
        public int ItemId { get; set; } // ItemId (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 3 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Account ID")] 
        public int AccountId { get; set; } // AccountId (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 4 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.Password)]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Password")] 
        public string Password { get; set; } // Password (Primary key)

        #region Navigation Properties
        [Newtonsoft.Json.JsonIgnore]
        public virtual ExchangeAccount ExchangeAccount { get; set; }
        #endregion

        public ExchangeAccountsPasswordChangeRequest()
        {
        }
    }
}
#pragma warning restore 1591
