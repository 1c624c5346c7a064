/*
 * Holds the reply to an UpdateDNSKEYRecord call, read by XmlSerializer from unqualified job_id,
 * status, msgs and data elements in that Order. Every setter stores its field and then raises
 * PropertyChanged.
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
	public class UpdateDNSKEYRecordResponseType : INotifyPropertyChanged
	{

		private string job_idField;

		private string statusField;

		/// <summary>
		/// Filled from repeated msgs elements with no wrapper; a null array writes no msgs
		/// elements.
		/// </summary>
		private messages[] msgsField;

		/// <summary>
		/// A single DNSKEYRecordData, where the GetDNSKEYRecords reply carries an array of the same
		/// type; a null value is omitted when writing.
		/// </summary>
		private DNSKEYRecordData dataField;

		/// <remarks/>
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
		public string job_id
		{
			get
			{
				return this.job_idField;
			}
			set
			{
				this.job_idField = value;
				this.RaisePropertyChanged("job_id");
			}
		}

		/// <remarks/>
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
		public string status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
				this.RaisePropertyChanged("status");
			}
		}

		/// <remarks/>
		[XmlElement("msgs", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
		public messages[] msgs
		{
			get
			{
				return this.msgsField;
			}
			set
			{
				this.msgsField = value;
				this.RaisePropertyChanged("msgs");
			}
		}

		/// <remarks/>
		[XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)]
		public DNSKEYRecordData data
		{
			get
			{
				return this.dataField;
			}
			set
			{
				this.dataField = value;
				this.RaisePropertyChanged("data");
			}
		}

		/// <remarks/>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <remarks/>
		protected void RaisePropertyChanged(string propertyName)
		{
			// Reading the event into a local once avoids a race between the null test and the
			// invocation.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null))
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
