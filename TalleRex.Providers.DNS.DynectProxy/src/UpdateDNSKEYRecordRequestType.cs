/*
 * Shapes the request that changes one DNSKEY record, written by XmlSerializer as unqualified
 * elements in the Order token, fault_incompat, record_id, rdata, zone, fqdn, ttl. It carries three
 * value-type members, fault_incompat, record_id and ttl, and each is sent only when its own
 * Specified flag is true. Every setter stores the value and then raises PropertyChanged, and no
 * setter changes a Specified flag, so callers set each pair together.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;
namespace TalleRex.Providers.DNS.DynectProxy
{
	/// <remarks/>
	[Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "https://api2.dynect.net/wsdl/3.7.11/Dynect/"), GeneratedCode("System.Xml", "4.7.3056.0")]
	public class UpdateDNSKEYRecordRequestType : INotifyPropertyChanged
	{

		private string tokenField;

		private int fault_incompatField;

		/// <summary>
		/// False unless set, so fault_incompat is omitted by default; a read that finds the element
		/// sets it to true.
		/// </summary>
		private bool fault_incompatFieldSpecified;

		/// <summary>
		/// A long id, emitted only when record_idSpecified is true.
		/// </summary>
		private long record_idField;

		/// <summary>
		/// Setting record_id = 42 without this flag sends no record_id element at all.
		/// </summary>
		private bool record_idFieldSpecified;

		/// <summary>
		/// Uses RDataDNSKEY, the same type as DeleteOneDNSKEYRecordRequestType; a null rdata is
		/// omitted.
		/// </summary>
		private RDataDNSKEY rdataField;

		private string zoneField;

		private string fqdnField;

		/// <summary>
		/// ttl has Order 6, so it is the last element of the request, after fqdn.
		/// </summary>
		private int ttlField;

		/// <summary>
		/// Assigning ttl = 300 while this stays false writes no ttl element; both must be set for
		/// the value to be sent.
		/// </summary>
		private bool ttlFieldSpecified;

		/// <remarks/>
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
		public string token
		{
			get
			{
				return this.tokenField;
			}
			set
			{
				this.tokenField = value;
				this.RaisePropertyChanged("token");
			}
		}

		/// <remarks/>
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
		public int fault_incompat
		{
			get
			{
				return this.fault_incompatField;
			}
			set
			{
				this.fault_incompatField = value;
				this.RaisePropertyChanged("fault_incompat");
			}
		}

		/// <remarks/>
		[XmlIgnore]
		public bool fault_incompatSpecified
		{
			get
			{
				return this.fault_incompatFieldSpecified;
			}
			set
			{
				this.fault_incompatFieldSpecified = value;
				this.RaisePropertyChanged("fault_incompatSpecified");
			}
		}

		/// <remarks/>
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
		public long record_id
		{
			get
			{
				return this.record_idField;
			}
			set
			{
				this.record_idField = value;
				this.RaisePropertyChanged("record_id");
			}
		}

		/// <remarks/>
		[XmlIgnore]
		public bool record_idSpecified
		{
			get
			{
				return this.record_idFieldSpecified;
			}
			set
			{
				this.record_idFieldSpecified = value;
				this.RaisePropertyChanged("record_idSpecified");
			}
		}

		/// <remarks/>
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)]
		public RDataDNSKEY rdata
		{
			get
			{
				return this.rdataField;
			}
			set
			{
				this.rdataField = value;
				this.RaisePropertyChanged("rdata");
			}
		}

		/// <remarks/>
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 4)]
		public string zone
		{
			get
			{
				return this.zoneField;
			}
			set
			{
				this.zoneField = value;
				this.RaisePropertyChanged("zone");
			}
		}

		/// <remarks/>
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 5)]
		public string fqdn
		{
			get
			{
				return this.fqdnField;
			}
			set
			{
				this.fqdnField = value;
				this.RaisePropertyChanged("fqdn");
			}
		}

		/// <remarks/>
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 6)]
		public int ttl
		{
			get
			{
				return this.ttlField;
			}
			set
			{
				this.ttlField = value;
				this.RaisePropertyChanged("ttl");
			}
		}

		/// <remarks/>
		[XmlIgnore]
		public bool ttlSpecified
		{
			get
			{
				return this.ttlFieldSpecified;
			}
			set
			{
				this.ttlFieldSpecified = value;
				this.RaisePropertyChanged("ttlSpecified");
			}
		}

		/// <remarks/>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <remarks/>
		protected void RaisePropertyChanged(string propertyName)
		{
			// The local copy makes the null check and the call agree when subscriptions change
			// concurrently.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null))
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
