/*
 * A second TaggedItem shape with an int Id and otherwise the same fields, plus TagItemModel, which
 * gives a tag's text, type, owner name, target item id and group value.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Documentation.Tags
{
    public class TaggedItem
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public TagType TagType { get; set; }
        public int TagTypeId { get; set; }
        public TaggedItems.LinkedItemType LinkedItemType { get; set; }
        public int LinkedItemId { get; set; }
        public DateTime CreatedDate { get; set; }

        public string TagTypeName { get; set; }
    }

    public class TagItemModel
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public TagType TagType { get; set; }
        /// <summary>
        /// Holds the type as a plain int beside the TagType property, and nothing here keeps the
        /// two in step.
        /// </summary>
        public int TagTypeInt { get; set; }
        public string OwnerName { get; set; }
        public int ItemId { get; set; }
        public string GroupValue { get; set; }
    }
}
