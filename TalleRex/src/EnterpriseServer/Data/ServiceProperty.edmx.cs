namespace TalleRex.EnterpriseServer.Data {
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    using Newtonsoft.Json;

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class ServiceProperty
    {
        [DataMember(IsRequired = true, Order = 1), Required(), Key, Display(Name = @"Service ID")]
        public int ServiceId { get; set; }

        [DataMember(IsRequired = true, Order = 2), Required, MaxLength(50), StringLength(50), Key, Display(Name = @"Property name")]
        public string PropertyName { get; set; }

        [DataMember(IsRequired = false, Order = 3), Display(Name = @"Property value")]
        public string PropertyValue { get; set; }

        [JsonIgnore]
        public virtual Service Service { get; set; }
    }
}
