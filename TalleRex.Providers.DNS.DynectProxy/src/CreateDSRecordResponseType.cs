/*
 * Carries the reply to a DS record create call, filled by XmlSerializer from unqualified elements
 * read in the Order sequence job_id, status, msgs, data. Every setter stores its field and then
 * raises PropertyChanged with the property's name.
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
	public class CreateDSRecordResponseType : INotifyPropertyChanged
	{

		private string job_idField;

		private string statusField;

		/// <summary>
		/// Bound with XmlElement rather than XmlArray, so each entry is its own msgs element with
		/// no wrapper around them; a null array writes no msgs elements.
		/// </summary>
		private messages[] msgsField;

		/// <summary>
		/// A single DSRecordData object, the same type that GetOneDSRecordResponseType carries; a
		/// null value is left out when writing.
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
			// The local copy keeps the null test and the invocation on the same delegate list.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null))
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
