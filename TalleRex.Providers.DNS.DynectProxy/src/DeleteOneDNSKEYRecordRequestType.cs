/*
 * Defines the request aimed at one DNSKEY record, written by XmlSerializer as unqualified elements
 * in the Order token, fault_incompat, zone, fqdn, record_id, rdata. Zone precedes fqdn here, the
 * reverse of DeleteDNSKEYRecordsRequestType, so the Order values, not the field names shared
 * between classes, decide where each element lands. The int and long members each pair with a
 * Specified flag, and every setter stores its field before raising PropertyChanged.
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
	public class DeleteOneDNSKEYRecordRequestType : INotifyPropertyChanged
	{

		private string tokenField;

		private int fault_incompatField;

		/// <summary>
		/// Only when this is true is fault_incompat written; it is not set by assigning
		/// fault_incompat.
		/// </summary>
		private bool fault_incompatFieldSpecified;

		private string zoneField;

		private string fqdnField;

		/// <summary>
		/// A long, so an id such as 3000000000 that exceeds the int range still fits.
		/// </summary>
		private long record_idField;

		/// <summary>
		/// Defaults to false, so a request built with record_id = 42 but without record_idSpecified
		/// = true sends no record_id element; reading XML that contains one sets this flag to true.
		/// </summary>
		private bool record_idFieldSpecified;

		/// <summary>
		/// A null rdata is omitted from the XML entirely.
		/// </summary>
		private RDataDNSKEY rdataField;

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
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)]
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
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 4)]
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
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 5)]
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
		public event PropertyChangedEventHandler PropertyChanged;

		/// <remarks/>
		protected void RaisePropertyChanged(string propertyName)
		{
			// Takes the handler list once so a concurrent unsubscribe cannot null it between the
			// check and the call.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null))
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
