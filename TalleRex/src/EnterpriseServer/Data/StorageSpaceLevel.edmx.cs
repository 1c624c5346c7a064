namespace TalleRex.EnterpriseServer.Data {
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    using Newtonsoft.Json;

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class StorageSpaceLevel
    {
        [DataMember(IsRequired = true, Order = 1), Required(), Key, Display(Name = @"Id")]
        public int Id { get; set; }

        [DataMember(IsRequired = true, Order = 2), Required, MaxLength(300), StringLength(300), Display(Name = @"Name")]
        public string Name { get; set; }

        [DataMember(IsRequired = true, Order = 3), Required, Display(Name = @"Description")]
        public string Description { get; set; }

        // Reverse navigation
        [JsonIgnore]
        public virtual ICollection<StorageSpaceLevelResourceGroup> StorageSpaceLevelResourceGroups { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public StorageSpaceLevel()
        {
            StorageSpaceLevelResourceGroups = new List<StorageSpaceLevelResourceGroup>();
        }
    }
}
