using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using OpenAPIDateConverter = TalleRex.Desktop.Agent.VeeamO365.Client.OpenAPIDateConverter;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// Represents identifiers of Veeam Backup for Microsoft 365 restore sessions.
    /// </summary>
    [DataContract]
    public class RESTOperatorRestoreSessionResponse : IEquatable<RESTOperatorRestoreSessionResponse>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTOperatorRestoreSessionResponse" /> class.
        /// </summary>
        /// <param name="sessionId">An identifier of a restore session. (required).</param>
        public RESTOperatorRestoreSessionResponse(Guid? sessionId = default(Guid?))
        {
            // to ensure "sessionId" is required (not null)
            if (sessionId == null)
            {
                // A null id is rejected so instances built here always start with one; the public
                // setter can still clear it later.
                throw new InvalidDataException("sessionId is a required property for RESTOperatorRestoreSessionResponse and cannot be null");
            }
            else
            {
                // Only null is rejected, so an empty Guid is accepted.
                this.SessionId = sessionId;
            }
        }

        /// <summary>
        /// An identifier of a restore session.
        /// </summary>
        /// <value>An identifier of a restore session.</value>
        [DataMember(Name = "sessionId", EmitDefaultValue = false)]
        public Guid? SessionId { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class RESTOperatorRestoreSessionResponse {\n");
            // StringBuilder appends nothing for a null value, leaving just the label on this line.
            sb.Append("  SessionId: ").Append(SessionId).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Indented JSON of the object; a null SessionId is omitted because EmitDefaultValue is
            // false.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // A non-matching type casts to null and so yields false.
            return this.Equals(input as RESTOperatorRestoreSessionResponse);
        }

        /// <summary>
        /// Returns true if RESTOperatorRestoreSessionResponse instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTOperatorRestoreSessionResponse to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTOperatorRestoreSessionResponse input)
        {
            if (input == null)
                return false;

            // Two null ids count as equal through ==; otherwise the value comparison decides.
            return
                (
                    this.SessionId == input.SessionId ||
                    (this.SessionId != null &&
                    this.SessionId.Equals(input.SessionId))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // Same 41/59 scheme as the other models: one id gives 2419 + its hash, none gives
                // 41.
                int hashCode = 41;
                if (this.SessionId != null)
                    hashCode = (hashCode * 59) + this.SessionId.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Validation always reports no errors.
            yield break;
        }
    }
}
