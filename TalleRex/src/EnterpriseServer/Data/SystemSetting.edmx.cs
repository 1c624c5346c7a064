namespace TalleRex.EnterpriseServer.Data {
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    using Newtonsoft.Json;

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class SystemSetting
    {
        [DataMember(IsRequired = true, Order = 1), Required, MaxLength(50), StringLength(50), Key, Display(Name = @"Settings name")]
        public string SettingsName { get; set; }

        [DataMember(IsRequired = true, Order = 2), Required, MaxLength(50), StringLength(50), Key, Display(Name = @"Property name")]
        public string PropertyName { get; set; }

        [DataMember(IsRequired = false, Order = 3), MaxLength, Display(Name = @"Property value")]
        public string PropertyValue { get; set; }

        [DataMember(IsRequired = false, Order = 4), Display(Name = @"Property value int")]
        public int? PropertyValueInt { get; set; }
    }
}
