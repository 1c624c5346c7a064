using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetRawServicesByServerId
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetRawServicesByServerIdReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public List<ResultSetModel1> ResultSet1;

        [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel1
        {
            [DataMember(Order = 1, IsRequired = true)]
            public int GroupID { get; set; }
            [DataMember(Order = 2, IsRequired = true)]
            public string GroupName { get; set; }
        }

        [DataMember(Order = 2, IsRequired = true)]
        public List<ResultSetModel2> ResultSet2;

        [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel2
        {
            [DataMember(Order = 1, IsRequired = true)]
            public int ServiceID { get; set; }
            [DataMember(Order = 2, IsRequired = true)]
            public int ServerID { get; set; }
            [DataMember(Order = 3, IsRequired = true)]
            public string ServiceName { get; set; }
            [DataMember(Order = 4, IsRequired = true)]
            public string Comments { get; set; }
            [DataMember(Order = 5, IsRequired = true)]
            public int GroupID { get; set; }
            [DataMember(Order = 6, IsRequired = true)]
            public string ProviderName { get; set; }
        }
    }
}
