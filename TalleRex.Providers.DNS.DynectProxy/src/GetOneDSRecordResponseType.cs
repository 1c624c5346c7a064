/*
 * Holds the reply to a GetOneDSRecord call, read by XmlSerializer from unqualified job_id, status,
 * msgs and data elements in that Order. Every setter stores its field and then raises
 * PropertyChanged with the property's name.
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
	public class GetOneDSRecordResponseType : INotifyPropertyChanged
	{

		private string job_idField;

		private string statusField;

		/// <summary>
		/// Each message is a separate msgs element with no wrapper; none present leaves nothing to
		/// collect.
		/// </summary>
		private messages[] msgsField;

		/// <summary>
		/// The same single DSRecordData type as in CreateDSRecordResponseType; a null value writes
		/// no data element.
		/// </summary>
		private DSRecordData dataField;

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
		public DSRecordData data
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
			// Reading the event once keeps the test and the call on the same handler list.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null))
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
