#region Using Directives

using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

#endregion

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetNestedPackagesSummaryReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public List<ResultSetModel1> ResultSet1;

        [DataMember(Order = 2, IsRequired = true)]
        public List<ResultSetModel2> ResultSet2;

        [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel1
        {
            #region Primitive Properties

            [DataMember(Order = 1, IsRequired = false)]
            public int? PackagesNumber
                { get; set; }

            #endregion
        }

        [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel2
        {
            #region Primitive Properties

            [DataMember(Order = 1, IsRequired = true)]
            public int StatusID
                { get; set; }

            [DataMember(Order = 2, IsRequired = false)]
            public int? PackagesNumber
                { get; set; }

            #endregion
        }
    }
}
