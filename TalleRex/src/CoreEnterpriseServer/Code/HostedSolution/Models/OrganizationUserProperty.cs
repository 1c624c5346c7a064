/*
 * Holds one custom property value for a user account, stored only as encrypted text. Typed
 * constructors or setters turn a string, int or DateTime into invariant text and encrypt it with a
 * system controller. Value, IntValue and DateValue decrypt and parse that text lazily on first
 * read and cache the result. An instance built with the parameterless constructor needs
 * SetSystemController before any of these are read.
 */
namespace TalleRex.CoreEnterpriseServer.Code.HostedSolution.Models
{
	using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
	using TalleRex.EnterpriseServer;
	using System;
	using System.Globalization;

	public class OrganizationUserProperty
	{
		/// <summary>
		/// The controller used for decryption. It stays null after the parameterless constructor
		/// until SetSystemController assigns it.
		/// </summary>
		private Lazy<TalleRex.EnterpriseServer.ISystemController> _systemController;

		public int Id { get; set; }

		public int AccountId { get; set; }
		
		public UserProperty Property { get; set; }

		public string ValueEncrypted { get; set; }
		
		/// <summary>
		/// A Lazy caches its first result, or its first exception in the default thread-safety
		/// mode. Once read, later SetValue or SetDateValue calls do not change what these three
		/// properties return.
		/// </summary>
		public Lazy<string> Value { get; }

		public Lazy<int> IntValue { get; }

		public Lazy<DateTime> DateValue { get; }

		/// <summary>
		/// Encrypts with the passed controller, not the stored one. Uses the same "u" text as the
		/// DateTime constructor.
		/// </summary>
		public void SetDateValue(DateTime value, Lazy<TalleRex.EnterpriseServer.ISystemController> systemController)
		{
			var stringValue = value.ToString("u");
			ValueEncrypted = CryptoUtils.Encrypt(stringValue, systemController);
		}

		public UserPropertyType Type { get; set; }

		/// <summary>
		/// Builds only the lazy readers; nothing is decrypted here. The caller fills ValueEncrypted
		/// and the controller before reading.
		/// </summary>
		public OrganizationUserProperty()
		{
			Value = new Lazy<string>(InitialValue);
			DateValue = new Lazy<DateTime>(InitialDateValue);
			IntValue = new Lazy<int>(InitialIntValue);
		}

		private string InitialValue()
		{
			return CryptoUtils.Decrypt(ValueEncrypted, _systemController);
		}

		private DateTime InitialDateValue()
		{
			// Needs text in the "u" pattern, such as that written by the DateTime constructor. Any
			// other text throws FormatException. That format has no fractional seconds, so
			// sub-second precision is lost in the round trip.
			return DateTime.ParseExact(Value.Value, "u", CultureInfo.InvariantCulture, DateTimeStyles.None);
		}

		private int InitialIntValue()
		{
			// Parses with the invariant culture to match the int constructor. For example, -42
			// becomes "-42" and reads back as -42. Nothing here checks Type, so a non-numeric
			// value throws when read.
			return int.Parse(Value.Value, CultureInfo.InvariantCulture);
		}

		public void SetSystemController(Lazy<TalleRex.EnterpriseServer.ISystemController> systemController)
		{
			_systemController = systemController;
		}

		/// <summary>
		/// The string constructor encrypts the value as given and marks the type as String.
		/// </summary>
		public OrganizationUserProperty(int accountId, UserProperty property, string value, Lazy<TalleRex.EnterpriseServer.ISystemController> systemController)
		{
			AccountId = accountId;
			Property = property;
			_systemController = systemController;
			ValueEncrypted = CryptoUtils.Encrypt(value, _systemController);
			Type = UserPropertyType.String;
			Value = new Lazy<string>(InitialValue);
			DateValue = new Lazy<DateTime>(InitialDateValue);
			IntValue = new Lazy<int>(InitialIntValue);
		}

		public OrganizationUserProperty(int accountId, UserProperty property, DateTime value, Lazy<TalleRex.EnterpriseServer.ISystemController> systemController)
		{
			AccountId = accountId;
			Property = property;
			_systemController = systemController;
			var stringValue = value.ToString("u");
			ValueEncrypted = CryptoUtils.Encrypt(stringValue, _systemController);
			Type = UserPropertyType.DateTime;
			Value = new Lazy<string>(InitialValue);
			DateValue = new Lazy<DateTime>(InitialDateValue);
			IntValue = new Lazy<int>(InitialIntValue);
		}

		public OrganizationUserProperty(int accountId, UserProperty property, int value, Lazy<TalleRex.EnterpriseServer.ISystemController> systemController)
		{
			AccountId = accountId;
			Property = property;
			_systemController = systemController;
			var stringValue = value.ToString(CultureInfo.InvariantCulture);
			ValueEncrypted = CryptoUtils.Encrypt(stringValue, _systemController);
			Type = UserPropertyType.Int;
			Value = new Lazy<string>(InitialValue);
			DateValue = new Lazy<DateTime>(InitialDateValue);
			IntValue = new Lazy<int>(InitialIntValue);
		}

		/// <summary>
		/// Replaces only the encrypted text with the passed controller's output, and leaves Type
		/// unchanged.
		/// </summary>
		public void SetValue(string value, Lazy<ISystemController> systemController)
		{
			ValueEncrypted = CryptoUtils.Encrypt(value, systemController);
		}
	}
}
