/*
 * Shapes the GetDNSKEYRecords request, serialized by XmlSerializer as unqualified token,
 * fault_incompat, fqdn and zone elements in that Order, the same layout as
 * DeleteDNSKEYRecordsRequestType. No record id is carried, so fqdn and zone alone select what is
 * returned. Each setter stores its value and then raises PropertyChanged.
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
	public class GetDNSKEYRecordsRequestType : INotifyPropertyChanged
	{

		private string tokenField;

		private int fault_incompatField;

		/// <summary>
		/// Must be set to true alongside fault_incompat, or the int is dropped from the request; a
		/// read that finds the element sets it to true.
		/// </summary>
		private bool fault_incompatFieldSpecified;

		/// <summary>
		/// Left null, fqdn produces no element, because the string element is not marked nullable;
		/// the same holds for zone.
		/// </summary>
		private string fqdnField;

		private string zoneField;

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
		public event PropertyChangedEventHandler PropertyChanged;

		/// <remarks/>
		protected void RaisePropertyChanged(string propertyName)
		{
			// Using a local copy keeps the check and the call consistent when handlers are added
			// or removed on another thread.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null))
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
