/*
 * Data types for Azure Monitor alert templates and the objects attached to them. AlertTemplate
 * holds the settings shared by every kind of alert. LogAlertActionTemplate and MetricAlertTemplate
 * each point back to one AlertTemplate, and MetricCriteriaEntity points to its MetricAlertTemplate
 * both by id and by object. Some values are derived on each read rather than stored: the joined
 * email list, a saved search's query hash when none was assigned, and a criterion's name.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor
{
    public class AlertTemplate
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ResourceType { get; set; }

        public string ResourceId { get; set; }

        public string ResourceGroup { get; set; }

        public bool Enabled { get; set; }

        public bool DisablingOnCustomerLevel { get; set; }

        public ActionGroupEntity ActionGroupEntity { get; set; }

        //Empty List "Email addresses" if ActionGroup for this template is null or has no Email Receivers.
        public string EmailAddresses
        {
            get
            {
                // Receivers are sorted by address before joining, so the result does not depend on
                // list order; e.g. receivers "b" and "a" give "a;b". TrimEnd drops the separator
                // that Aggregate leaves after the last address. The final ?? covers a null action
                // group or receiver list.
                return ActionGroupEntity?.EmailReceivers?.OrderBy(r => r.EmailAddress).Aggregate("",
                    (s, receiver) =>
                        s + receiver.EmailAddress + ";").TrimEnd(';') ?? "";
            }
        }

        public AlertType AlertType { get; set; }

        public PublishingType PublishingType { get; set; }

        public AlertTemplate()
        {
            // A new template reads as Undefined until a publishing type is assigned.
            PublishingType = PublishingType.Undefined;
        }
    }
    
    public class PublishingResult
    {
        public PublishingType PublishingType { get; set; }

        public string ResourceGroup { get; set; }

    }

    public class ActivityLogOperation
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class LocalizableString
    {
        public string LocalizedValue { get; set; }

        public string Value { get; set; }
    }

    public class LogAlertActionTemplate
    {
        public int Id { get; set; }

        public AlertTemplate AlertTemplate { get; set; }

        public SavedSearchEntity SavedSearchEntity { get; set; }

        public int Interval { get; set; }
        
        public int QueryTimeSpan { get; set; }
        
        public string ThresholdOperator { get; set; }
        
        public int ThresholdValue { get; set; }
        
        public string Severity { get; set; }
        
        public string CustomEmailSubject { get; set; }
        
        public string MetricsTriggerCondition { get; set; }
        
        public string MetricsTriggerOperator { get; set; }
        
        public int MetricsTriggerValue { get; set; }
    }
    
    public class SavedSearchEntity
    {
        /// <summary>
        /// Backing field for QueryHash; while it is null, the hash is computed from Query.
        /// </summary>
        private string _queryHash;

        public string Id { get; set; }
        
        public string Query { get; set; }
        
        public string QueryHash
        {
            // An assigned hash wins. Otherwise the MD5 of Query is recomputed on every read and
            // not cached, so a change to Query shows at once. In that case Query must be non-null,
            // since Encoding.UTF8.GetBytes throws on null.
            get { return _queryHash ?? GetHashString(Query); }
            set { _queryHash = value; }
        }

        /// <summary>
        /// returns the MD5 hash bytes of the string
        /// </summary>
        public static byte[] GetHash(string inputString)
        {
            // Hashes the UTF-8 bytes, so the same text always gives the same 16-byte MD5 digest.
            return System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(inputString));
        }

        /// <summary>
        /// generates a string using GetHash(string inputString)
        /// </summary>
        public static string GetHashString(string inputString)
        {
            var sb = new System.Text.StringBuilder();

            foreach (byte b in GetHash(inputString))
            {
                // X2 writes each byte as two uppercase hex digits, e.g. 10 becomes "0A", so a
                // 16-byte digest yields a 32-character string.
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }
    }

    public class MetricAlertTemplate
    {
        public int Id { get; set; }

        public AlertTemplate AlertTemplate { get; set; }
        
        public int Severity { get; set; }
        
        public string EvaluationFrequency { get; set; }

        public string WindowSize { get; set; }
        
        /// <summary>
        /// Not initialized here, so it stays null until assigned.
        /// </summary>
        public List<MetricCriteriaEntity> Criterias { get; set; }
    }

    public class MetricCriteriaEntity
    {
        public int MetricAlertTemplateId { get; set; }

        /// <summary>
        /// Keeps XmlSerializer from following the link back to the parent template;
        /// MetricAlertTemplateId still records the relation.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public MetricAlertTemplate MetricAlertTemplate { get; set; }

        public int Id { get; set; }
        
        /// <summary>
        /// Derived from Id on each read, e.g. Id 7 gives "Metric7"; it has no setter, so it always
        /// follows Id.
        /// </summary>
        public string Name => $"Metric{Id}";

        public string MetricName { get; set; }
        
        public string MetricNameSpace { get; set; }
        
        public string Operator { get; set; }
        
        public string Aggregation { get; set; }
        
        public decimal Threshold { get; set; }
    }

    /// <summary>
    /// One alert rule of the subscription with its conditions: the kind, and the template of that kind.
    /// </summary>
    public class AzureAlertRuleDetails
    {
        public AlertType AlertType { get; set; }

        public ActivityLogAlertTemplate ActivityLogAlert { get; set; }

        public MetricAlertTemplate MetricAlert { get; set; }

        /// <summary>
        /// AlertType tells which of the three template properties applies; nothing here stops more
        /// than one from being set.
        /// </summary>
        public LogAlertActionTemplate LogAlert { get; set; }
    }
}
