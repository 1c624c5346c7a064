/*
 * Holds the request for creating a DS record as a plain object graph that XmlSerializer writes as
 * unqualified elements in the class's schema namespace, in the sequence set by each Order value:
 * token, fault_incompat, fqdn, zone, ttl, rdata. Each property wraps one private field, and its
 * setter stores the value and then calls RaisePropertyChanged. The int members fault_incompat and
 * ttl each pair with a bool Specified flag that decides whether the serializer emits that element
 * at all.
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
	public class CreateDSRecordRequestType : INotifyPropertyChanged
	{

		private string tokenField;

		private int fault_incompatField;

		/// <summary>
		/// Starts false, so fault_incompat is left out of the XML until a caller sets
		/// fault_incompatSpecified to true; when XmlSerializer reads XML that contains the element,
		/// it sets this flag to true.
		/// </summary>
		private bool fault_incompatFieldSpecified;

		private string fqdnField;

		private string zoneField;

		private int ttlField;

		/// <summary>
		/// The ttl setter never touches this flag, so assigning ttl = 3600 alone sends no ttl
		/// element; ttlSpecified must also be set to true.
		/// </summary>
		private bool ttlFieldSpecified;

		private RDataDS rdataField;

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
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)]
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
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 4)]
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
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 5)]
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
		public event PropertyChangedEventHandler PropertyChanged;

		/// <remarks/>
		protected void RaisePropertyChanged(string propertyName)
		{
			// Copying the delegate to a local first means a handler removed on another thread
			// between the null test and the call cannot cause a NullReferenceException.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null))
			{
				// Runs after the field is stored and on every set, even when the value is
				// unchanged, so handlers always read the new value but may be called repeatedly.
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
