namespace TalleRex.EnterpriseServer.Data {
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    using Newtonsoft.Json;

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class StorageSpaceLevelResourceGroup
    {
        [DataMember(IsRequired = true, Order = 1), Required(), Key, Display(Name = @"Id")]
        public int Id { get; set; }

        [DataMember(IsRequired = true, Order = 2), Required(), Display(Name = @"Level ID")]
        public int LevelId { get; set; }

        [DataMember(IsRequired = true, Order = 3), Required(), Display(Name = @"Group ID")]
        public int GroupId { get; set; }

        [JsonIgnore]
        public virtual ResourceGroup ResourceGroup { get; set; }

        [JsonIgnore]
        public virtual StorageSpaceLevel StorageSpaceLevel { get; set; }
    }
}
