/*
 * Links a tag type to an item of a given LinkedItemType for a user; TaggedItemModel pairs such a
 * link with a string value.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems
{
    public class TaggedItem
    {
        /// <summary>
        /// Int64, unlike the int Id of the class with the same name in the Tags namespace.
        /// </summary>
        public Int64 Id { get; set; }
        public int UserId { get; set; }
        public Tags.TagType TagType { get; set; }
        public int TagTypeId { get; set; }
        public LinkedItemType LinkedItemType { get; set; }
        public int LinkedItemId { get; set; }
        public DateTime CreatedDate { get; set; }

        public string TagTypeName { get; set; }
    }

    public class TaggedItemModel
    {
        public TaggedItem TaggedItem { get; set; }
        public string Value { get; set; }
    }
}
