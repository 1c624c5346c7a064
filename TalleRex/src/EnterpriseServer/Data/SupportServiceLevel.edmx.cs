namespace TalleRex.EnterpriseServer.Data {
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    using Newtonsoft.Json;

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class SupportServiceLevel
    {
        [DataMember(IsRequired = true, Order = 1), Required(), Key, Display(Name = @"Level ID")]
        public int LevelId { get; set; }

        [DataMember(IsRequired = true, Order = 2), Required, MaxLength(100), StringLength(100), Display(Name = @"Level name")]
        public string LevelName { get; set; }

        [DataMember(IsRequired = false, Order = 3), MaxLength(1000), StringLength(1000), Display(Name = @"Level description")]
        public string LevelDescription { get; set; }

        [DataMember(IsRequired = true, Order = 4), Required, MaxLength(6), StringLength(6), Display(Name = @"Color")]
        public string Color { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SupportServiceLevel()
        {
            Color = "FFFFFF";
        }
    }
}
