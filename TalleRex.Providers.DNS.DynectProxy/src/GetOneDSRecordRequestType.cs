/*
 * Shapes the request for one DS record, written by XmlSerializer as unqualified elements in the
 * Order token, fault_incompat, record_id, rdata, zone, fqdn. This sequence differs from
 * CreateDSRecordRequestType, which puts fqdn and zone before rdata and has ttl instead of
 * record_id, so elements follow each class's own Order values. The int and long members each pair
 * with a Specified flag, and every setter stores its field before raising PropertyChanged.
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
	public class GetOneDSRecordRequestType : INotifyPropertyChanged
	{

		private string tokenField;

		private int fault_incompatField;

		/// <summary>
		/// False by default, so fault_incompat is not sent unless this is set to true.
		/// </summary>
		private bool fault_incompatFieldSpecified;

		/// <summary>
		/// A long id, emitted only when record_idSpecified is true; a bare record_id = 0 looks the
		/// same as no id.
		/// </summary>
		private long record_idField;

		/// <summary>
		/// The record_id setter leaves this flag alone, so callers must set both; reading XML that
		/// includes record_id sets this flag to true.
		/// </summary>
		private bool record_idFieldSpecified;

		/// <summary>
		/// Reuses the RDataDS type that the create request carries; a null value writes no rdata
		/// element.
		/// </summary>
		private RDataDS rdataField;

		private string zoneField;

		private string fqdnField;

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
		public RDataDS rdata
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
		public event PropertyChangedEventHandler PropertyChanged;

		/// <remarks/>
		protected void RaisePropertyChanged(string propertyName)
		{
			// Copying first prevents a NullReferenceException if the last handler is removed
			// between the check and the call.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null))
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
