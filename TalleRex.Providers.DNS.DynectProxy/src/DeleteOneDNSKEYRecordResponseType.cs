/*
 * Holds the reply to a DeleteOneDNSKEYRecord call, read by XmlSerializer from unqualified job_id,
 * status, msgs and data elements in that Order. Every setter stores its value and then raises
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
	public class DeleteOneDNSKEYRecordResponseType : INotifyPropertyChanged
	{

		private string job_idField;

		private string statusField;

		/// <summary>
		/// Filled from repeated msgs elements with no wrapper element; a null array is written as
		/// no msgs elements.
		/// </summary>
		private messages[] msgsField;

		/// <summary>
		/// A string like the DeleteDNSKEYRecords reply, not a record object, so the data element is
		/// taken as text.
		/// </summary>
		private string dataField;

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
		public string data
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
			// The copy avoids a race between testing the event for null and invoking it.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null))
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
