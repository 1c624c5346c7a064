using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class GetCommentsReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int CommentID { get; set; } // CommentID
        [DataMember(Order = 2, IsRequired = true)]
        public string ItemTypeID { get; set; } // ItemTypeID (length: 128)
        [DataMember(Order = 3, IsRequired = true)]
        public int ItemID { get; set; } // ItemID
        [DataMember(Order = 4, IsRequired = true)]
        public int UserID { get; set; } // UserID
        [DataMember(Order = 5, IsRequired = true)]
        public System.DateTime CreatedDate { get; set; } // CreatedDate
        [DataMember(Order = 6, IsRequired = true)]
        public string CommentText { get; set; } // CommentText
        [DataMember(Order = 7, IsRequired = false)]
        public int? SeverityID { get; set; } // SeverityID
        [DataMember(Order = 8, IsRequired = true)]
        public string Username { get; set; } // Username (length: 128)
        [DataMember(Order = 9, IsRequired = true)]
        public string FirstName { get; set; } // FirstName (length: 128)
        [DataMember(Order = 10, IsRequired = true)]
        public string LastName { get; set; } // LastName (length: 128)
        [DataMember(Order = 11, IsRequired = true)]
        public string FullName { get; set; } // FullName (length: 257)
        [DataMember(Order = 12, IsRequired = true)]
        public int RoleID { get; set; } // RoleID
        [DataMember(Order = 13, IsRequired = true)]
        public string Email { get; set; } // Email (length: 128)
    }
}
