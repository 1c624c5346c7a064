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
    /// Represents identifiers of Veeam Backup for Microsoft 365 sessions that process restore operation(s).
    /// </summary>
    [DataContract]
    public class RESTOperatorRestoreResponse : IEquatable<RESTOperatorRestoreResponse>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTOperatorRestoreResponse" /> class.
        /// </summary>
        /// <param name="sessionId">An identifier of a Veeam Backup for Microsoft 365 session that processes restore operation(s) (required).</param>
        public RESTOperatorRestoreResponse(Guid? sessionId = default(Guid?))
        {
            // to ensure "sessionId" is required (not null)
            if (sessionId == null)
            {
                // A null id is rejected here so every instance built through this constructor
                // carries one; the setter below still accepts null afterwards.
                throw new InvalidDataException("sessionId is a required property for RESTOperatorRestoreResponse and cannot be null");
            }
            else
            {
                // The Guid value is stored as given; an empty Guid passes this check because only
                // null is tested.
                this.SessionId = sessionId;
            }
        }

        /// <summary>
        /// An identifier of a Veeam Backup for Microsoft 365 session that processes restore operation(s)
        /// </summary>
        /// <value>An identifier of a Veeam Backup for Microsoft 365 session that processes restore operation(s)</value>
        [DataMember(Name = "sessionId", EmitDefaultValue = false)]
        public Guid? SessionId { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class RESTOperatorRestoreResponse {\n");
            // A null SessionId appends nothing, so the line ends right after the label.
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
            // Serializes the whole object with indentation; with EmitDefaultValue set to false a
            // null SessionId is left out of the JSON.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // Any object of another type becomes null through the cast and so compares unequal.
            return this.Equals(input as RESTOperatorRestoreResponse);
        }

        /// <summary>
        /// Returns true if RESTOperatorRestoreResponse instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTOperatorRestoreResponse to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTOperatorRestoreResponse input)
        {
            // Comparing against null is false rather than an exception, as object equality
            // expects.
            if (input == null)
                return false;

            // The == test covers both sides being null; the second test runs only when this side
            // has a value, so a null here against a value there is unequal.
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
            // Multiplying and adding can exceed int range; unchecked keeps the wrapped result
            // instead of throwing under a checked build.
            unchecked // Overflow is fine, just wrap
            {
                // Seed 41 with multiplier 59: for a set SessionId the hash is 41 * 59 + id hash,
                // that is 2419 + id hash; with no id it stays 41.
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
            // No rules are checked here, so validation through this interface always succeeds.
            yield break;
        }
    }
}
