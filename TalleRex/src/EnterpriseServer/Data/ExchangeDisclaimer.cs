#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    // Exchange_Disclaimers
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ExchangeDisclaimer
    {
        [System.Runtime.Serialization.DataMember(Order = 1 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Exchange disclaimer ID")] 
        public int ExchangeDisclaimerId { get; set; } // ExchangeDisclaimerId (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 2 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Item ID")] 
        public int ItemId { get; set; } // ItemId

        /// <summary>
        /// (max length = 300)
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 3 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(300)]
        [System.ComponentModel.DataAnnotations.StringLengthAttribute(300)]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Disclaimer name")] 
        public string DisclaimerName { get; set; } // DisclaimerName (length: 300)

        /// <summary>
        /// (max length = 1024)
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 4 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1024)]
        [System.ComponentModel.DataAnnotations.StringLengthAttribute(1024)]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Disclaimer text")] 
        public string DisclaimerText { get; set; } // DisclaimerText (length: 1024)

        public ExchangeDisclaimer()
        {
        }
    }
}
#pragma warning restore 1591
