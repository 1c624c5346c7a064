/*
 * Holds one user property value that is stored only as encrypted text, tagged as a string, date or
 * integer. The typed constructors first turn the value into invariant text, "u" format for dates
 * and invariant digits for integers, then encrypt it through the system controller. Value decrypts
 * on first read, and DateValue and IntValue parse that decrypted text back. An instance built with
 * the parameterless constructor needs SetSystemController before Value is read.
 */
using System;
using System.Globalization;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.System;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.Models
{
    public class OrganizationUserProperty
    {
        /// <summary>
        /// Read only by InitialValue. It is set by the typed constructors or by
        /// SetSystemController.
        /// </summary>
        private Defer<ISystemController> _systemController;

        public OrganizationUserProperty()
        {
            Value = new Lazy<string>(InitialValue);
            DateValue = new Lazy<DateTime>(InitialDateValue);
            IntValue = new Lazy<int>(InitialIntValue);
        }

        public OrganizationUserProperty(int accountId, UserProperty property, string value, Defer<ISystemController> systemController)
        {
            this.AccountId = accountId;
            this.Property = property;
            _systemController = systemController;
            this.ValueEncrypted = CryptoUtils.Encrypt(value, _systemController.Value);
            Type = UserPropertyType.String;

            Value = new Lazy<string>(InitialValue);
            DateValue = new Lazy<DateTime>(InitialDateValue);
            IntValue = new Lazy<int>(InitialIntValue);
        }

        public OrganizationUserProperty(int accountId, UserProperty property, DateTime value, Defer<ISystemController> systemController)
        {
            this.AccountId = accountId;
            this.Property = property;
            _systemController = systemController;
            var dateValue = value.ToString("u");
            this.ValueEncrypted = CryptoUtils.Encrypt(dateValue, _systemController.Value);
            Type = UserPropertyType.DateTime;

            Value = new Lazy<string>(InitialValue);
            DateValue = new Lazy<DateTime>(InitialDateValue);
            IntValue = new Lazy<int>(InitialIntValue);
        }

        public OrganizationUserProperty(int accountId, UserProperty property, int value, Defer<ISystemController> systemController)
        {
            this.AccountId = accountId;
            this.Property = property;
            _systemController = systemController;
            var intValue = value.ToString(CultureInfo.InvariantCulture);
            this.ValueEncrypted = CryptoUtils.Encrypt(intValue, _systemController.Value);
            Type = UserPropertyType.Int;

            Value = new Lazy<string>(InitialValue);
            DateValue = new Lazy<DateTime>(InitialDateValue);
            IntValue = new Lazy<int>(InitialIntValue);
        }

        public int Id { get; set; }
        public int AccountId { get; set; }
        public UserProperty Property { get; set; }
        public string ValueEncrypted { get; set; }


        /// <summary>
        /// Each Lazy caches its first result, so a later SetValue or SetDateValue changes
        /// ValueEncrypted but not a Value, DateValue or IntValue already read.
        /// </summary>
        public Lazy<string> Value { get; }
        public Lazy<int> IntValue { get; }
        public Lazy<DateTime> DateValue { get; }

        public UserPropertyType Type { get; set; }


        /// <summary>
        /// Uses the same "u" format that InitialDateValue parses, and encrypts with the controller
        /// passed in, not the stored one.
        /// </summary>
        public void SetDateValue(DateTime value, Defer<ISystemController> systemController)
        {
            var strValue = value.ToString("u");
            ValueEncrypted = CryptoUtils.Encrypt(strValue, systemController.Value);
        }

        private string InitialValue()
        {
            return CryptoUtils.Decrypt(ValueEncrypted, _systemController.Value);
        }

        private DateTime InitialDateValue()
        {
            // Throws a FormatException when the decrypted text is not in "u" format.
            return DateTime.ParseExact(Value.Value, "u", CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        private int InitialIntValue()
        {
            // Throws on text that is not an integer or is outside the Int32 range.
            return Int32.Parse(Value.Value, CultureInfo.InvariantCulture);
        }


        public void SetSystemController(Defer<ISystemController> systemController)
        {
            _systemController = systemController;
        }

        /// <summary>
        /// Encrypts the text as given, using the controller passed in rather than the stored field.
        /// </summary>
        public void SetValue(string value, Defer<ISystemController> systemController)
        {
            ValueEncrypted = CryptoUtils.Encrypt(value, systemController.Value);
        }
    }
}
