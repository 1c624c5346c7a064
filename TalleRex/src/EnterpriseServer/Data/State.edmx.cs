namespace TalleRex.EnterpriseServer.Data {
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    using Newtonsoft.Json;

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class State
    {
        [DataMember(IsRequired = true, Order = 1), Required(), Key, Display(Name = @"Id")]
        public int Id { get; set; }

        [DataMember(IsRequired = true, Order = 2), Required(), Display(Name = @"Country ID")]
        public int CountryId { get; set; }

        [DataMember(IsRequired = true, Order = 3), Required, MaxLength(255), StringLength(255), Display(Name = @"Name")]
        public string Name { get; set; }

        [DataMember(IsRequired = true, Order = 4), Required, MaxLength(255), StringLength(255), Display(Name = @"Code")]
        public string Code { get; set; }

        [JsonIgnore]
        public virtual Country Country { get; set; }
    }
}
