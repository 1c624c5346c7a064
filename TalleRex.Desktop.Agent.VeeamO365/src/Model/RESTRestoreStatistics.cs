using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// RESTRestoreStatistics
    /// </summary>
    [DataContract]
    public class RESTRestoreStatistics : IEquatable<RESTRestoreStatistics>, IValidatableObject
    {
        /// <summary>
        /// Gets Total SharePoint items count.
        /// </summary>
        /// <value>Total SharePoint items count.</value>
        [DataMember(Name = "totalItemsCount", EmitDefaultValue = false)]
        public int? TotalItemsCount { get; private set; }

        /// <summary>
        /// Gets Successfully restored SharePoint items count.
        /// </summary>
        /// <value>Successfully restored SharePoint items count.</value>
        [DataMember(Name = "restoredItemsCount", EmitDefaultValue = false)]
        public int? RestoredItemsCount { get; private set; }

        /// <summary>
        /// Gets Failed SharePoint items count.
        /// </summary>
        /// <value>Failed SharePoint items count.</value>
        [DataMember(Name = "failedItemsCount", EmitDefaultValue = false)]
        public int? FailedItemsCount { get; private set; }

        /// <summary>
        /// Gets Skipped SharePoint items count.
        /// </summary>
        /// <value>Skipped SharePoint items count.</value>
        [DataMember(Name = "skippedItemsCount", EmitDefaultValue = false)]
        public int? SkippedItemsCount { get; private set; }

        /// <summary>
        /// Gets or Sets RestoreIssues
        /// </summary>
        [DataMember(Name = "restoreIssues", EmitDefaultValue = false)]
        public List<RESTSummaryItem> RestoreIssues { get; private set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // A null count appends nothing; RestoreIssues is printed through the list's own
            // ToString, not item by item.
            var sb = new StringBuilder();
            sb.Append("class RESTRestoreStatistics {\n");
            sb.Append("  TotalItemsCount: ").Append(TotalItemsCount).Append("\n");
            sb.Append("  RestoredItemsCount: ").Append(RestoredItemsCount).Append("\n");
            sb.Append("  FailedItemsCount: ").Append(FailedItemsCount).Append("\n");
            sb.Append("  SkippedItemsCount: ").Append(SkippedItemsCount).Append("\n");
            sb.Append("  RestoreIssues: ").Append(RestoreIssues).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Counts that are null are left out of the JSON because of EmitDefaultValue set to
            // false; a count of 0 is still written, since only null is the default for int?.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // A null argument or a non-RESTRestoreStatistics object becomes null and compares
            // unequal.
            return this.Equals(input as RESTRestoreStatistics);
        }

        /// <summary>
        /// Returns true if RESTRestoreStatistics instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTRestoreStatistics to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTRestoreStatistics input)
        {
            if (input == null)
                return false;

            // The counts compare by value, with null equal only to null.
            return
                (
                    this.TotalItemsCount == input.TotalItemsCount ||
                    (this.TotalItemsCount != null &&
                    this.TotalItemsCount.Equals(input.TotalItemsCount))
                ) &&
                (
                    this.RestoredItemsCount == input.RestoredItemsCount ||
                    (this.RestoredItemsCount != null &&
                    this.RestoredItemsCount.Equals(input.RestoredItemsCount))
                ) &&
                (
                    this.FailedItemsCount == input.FailedItemsCount ||
                    (this.FailedItemsCount != null &&
                    this.FailedItemsCount.Equals(input.FailedItemsCount))
                ) &&
                (
                    this.SkippedItemsCount == input.SkippedItemsCount ||
                    (this.SkippedItemsCount != null &&
                    this.SkippedItemsCount.Equals(input.SkippedItemsCount))
                ) &&
                (
                    this.RestoreIssues == input.RestoreIssues ||
                    this.RestoreIssues != null &&
                    input.RestoreIssues != null &&
                    this.RestoreIssues.SequenceEqual(input.RestoreIssues)
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Unchecked so the repeated multiplication wraps instead of throwing on overflow.
            unchecked // Overflow is fine, just wrap
            {
                // Same scheme as the other models: 41, then times 59 plus each non-null property's
                // hash, in declaration order. RestoreIssues contributes the list object's own hash
                // code.
                int hashCode = 41;
                if (this.TotalItemsCount != null)
                    hashCode = (hashCode * 59) + this.TotalItemsCount.GetHashCode();
                if (this.RestoredItemsCount != null)
                    hashCode = (hashCode * 59) + this.RestoredItemsCount.GetHashCode();
                if (this.FailedItemsCount != null)
                    hashCode = (hashCode * 59) + this.FailedItemsCount.GetHashCode();
                if (this.SkippedItemsCount != null)
                    hashCode = (hashCode * 59) + this.SkippedItemsCount.GetHashCode();
                if (this.RestoreIssues != null)
                    hashCode = (hashCode * 59) + this.RestoreIssues.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // No rules are checked; the setters are private, so values come only from
            // deserialization.
            yield break;
        }
    }
}
