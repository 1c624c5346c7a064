#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    // Exchange_DeletedAccounts
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ExchangeDeletedAccount
    {
        [System.Runtime.Serialization.DataMember(Order = 1 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Id")] 
        public int Id { get; set; } // Id (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 2 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Account ID")] 
        public int AccountId { get; set; } // AccountId

        [System.Runtime.Serialization.DataMember(Order = 3 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Origin at")] 
        public int OriginAt { get; set; } // OriginAt

        [System.Runtime.Serialization.DataMember(Order = 4 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Deleted on")] 
        public System.DateTime? DeletedOn { get; set; } // DeletedOn

        [System.Runtime.Serialization.DataMember(Order = 5 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Deleted by")] 
        public int? DeletedBy { get; set; } // DeletedBy

        public ExchangeDeletedAccount()
        {
        }
    }
}
#pragma warning restore 1591
