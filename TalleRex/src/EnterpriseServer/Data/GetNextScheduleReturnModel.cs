#region Using Directives

using System;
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
    public class GetNextScheduleReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public List<ResultSetModel1> ResultSet1;

        [DataMember(Order = 2, IsRequired = true)]
        public List<ResultSetModel2> ResultSet2;

        [DataMember(Order = 3, IsRequired = true)]
        public List<ResultSetModel3> ResultSet3;

        [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel1
        {
            #region Primitive Properties

            [DataMember(Order = 1, IsRequired = true)]
            public int ScheduleID
                { get; set; }

            [DataMember(Order = 2, IsRequired = true)]
            public string TaskID
                { get; set; }

            [DataMember(Order = 3, IsRequired = false)]
            public int? PackageID
                { get; set; }

            [DataMember(Order = 4, IsRequired = true)]
            public string ScheduleName
                { get; set; }

            [DataMember(Order = 5, IsRequired = true)]
            public string ScheduleTypeID
                { get; set; }

            [DataMember(Order = 6, IsRequired = false)]
            public int? Interval
                { get; set; }

            [DataMember(Order = 7, IsRequired = false)]
            public DateTime? FromTime
                { get; set; }

            [DataMember(Order = 8, IsRequired = false)]
            public DateTime? ToTime
                { get; set; }

            [DataMember(Order = 9, IsRequired = false)]
            public DateTime? StartTime
                { get; set; }

            [DataMember(Order = 10, IsRequired = false)]
            public DateTime? LastRun
                { get; set; }

            [DataMember(Order = 11, IsRequired = false)]
            public DateTime? NextRun
                { get; set; }

            [DataMember(Order = 12, IsRequired = true)]
            public bool Enabled
                { get; set; }

            [DataMember(Order = 13, IsRequired = false)]
            public int? HistoriesNumber
                { get; set; }

            [DataMember(Order = 14, IsRequired = true)]
            public string PriorityID
                { get; set; }

            [DataMember(Order = 15, IsRequired = false)]
            public int? MaxExecutionTime
                { get; set; }

            [DataMember(Order = 16, IsRequired = false)]
            public int? WeekMonthDay
                { get; set; }

            [DataMember(Order = 17, IsRequired = false)]
            public int? StatusID
                { get; set; }

            #endregion
        }

        [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel2
        {
            #region Primitive Properties

            [DataMember(Order = 1, IsRequired = true)]
            public string TaskID
                { get; set; }

            [DataMember(Order = 2, IsRequired = true)]
            public string TaskType
                { get; set; }

            [DataMember(Order = 3, IsRequired = true)]
            public int RoleID
                { get; set; }

            #endregion
        }

        [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel3
        {
            #region Primitive Properties

            [DataMember(Order = 1, IsRequired = true)]
            public int ScheduleID
                { get; set; }

            [DataMember(Order = 2, IsRequired = true)]
            public string ParameterID
                { get; set; }

            [DataMember(Order = 3, IsRequired = true)]
            public string DataTypeID
                { get; set; }

            [DataMember(Order = 4, IsRequired = true)]
            public string ParameterValue
                { get; set; }

            #endregion
        }
    }
}
