using System;
using System.Collections.Generic;

namespace TalleRex.Templates.Attributes
{
    /// <summary>
    /// Represents the statement attribute
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class StatementAttribute : Attribute
    {
        #region properties

        /// <summary>
        /// Gets or sets the property name of the model that relates to the type
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "name")]
        public string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets the property display name
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "title")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the property type
        /// </summary>
        public Type PropertyType { get; set; }

        /// <summary>
        /// Gets or sets the brirezo type for the given property name
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the array of items that will be used when explicitly defining the type of an array
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "items")]
        public IList<StatementAttribute> Items { get; set; }

        /// <summary>
        /// Gets or sets the statement property value, used for serializing
        /// </summary>
        public object PropertyValue { get; set; }

        /// <summary>
        /// Gets or sets a list of logics
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "logics")]
        public IList<StatementLogicAttribute> Logics { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// Starts both lists empty rather than null, so code that walks Items or Logics can add to
        /// or loop over them without a null check. Setting either property to null later undoes
        /// this.
        /// </summary>
        public StatementAttribute()
        {
            // Child statements used when an array's item type is given explicitly; serialized as
            // "items".
            Items = new List<StatementAttribute>();
            // Holds the attached logic, such as foreach statements. Only the base
            // StatementLogicAttribute type is visible to the data contract serializer here.
            Logics = new List<StatementLogicAttribute>();
        }

        #endregion
    }
}
