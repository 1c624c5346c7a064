namespace TalleRex.Portal.Documentation.Certificates.App_LocalResources
{
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Certificates_ascx
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Certificates_ascx() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TalleRex.Portal.Documentation.Certificates.App_LocalResources.Certificates.ascx", typeof(Certificates_ascx).Assembly);
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// btnAddCertificate.Text resource.
        /// </summary>
        /// <remarks>
        /// Generated field.
        /// To change generated code, modify "Certificates.ascx.resx".
        /// </remarks>
        public static string btnAddCertificate_Text {
            get {
                return ResourceManager.GetString("btnAddCertificate.Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// btnFilterCertificates.Text resource.
        /// </summary>
        /// <remarks>
        /// Generated field.
        /// To change generated code, modify "Certificates.ascx.resx".
        /// </remarks>
        public static string btnFilterCertificates_Text {
            get {
                return ResourceManager.GetString("btnFilterCertificates.Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// ddlSearchColumnText.text resource.
        /// </summary>
        /// <remarks>
        /// Generated field.
        /// To change generated code, modify "Certificates.ascx.resx".
        /// </remarks>
        public static string ddlSearchColumnText_text {
            get {
                return ResourceManager.GetString("ddlSearchColumnText.text", resourceCulture);
            }
        }
        
        /// <summary>
        /// gvCertificatesActions.Text resource.
        /// </summary>
        /// <remarks>
        /// Generated field.
        /// To change generated code, modify "Certificates.ascx.resx".
        /// </remarks>
        public static string gvCertificatesActions_Text {
            get {
                return ResourceManager.GetString("gvCertificatesActions.Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// gvCertificatesCreatedDate.Text resource.
        /// </summary>
        /// <remarks>
        /// Generated field.
        /// To change generated code, modify "Certificates.ascx.resx".
        /// </remarks>
        public static string gvCertificatesCreatedDate_Text {
            get {
                return ResourceManager.GetString("gvCertificatesCreatedDate.Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// gvCertificatesIsPrivate.Text resource.
        /// </summary>
        /// <remarks>
        /// Generated field.
        /// To change generated code, modify "Certificates.ascx.resx".
        /// </remarks>
        public static string gvCertificatesIsPrivate_Text {
            get {
                return ResourceManager.GetString("gvCertificatesIsPrivate.Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// gvCertificatesCertificate.Text resource.
        /// </summary>
        /// <remarks>
        /// Generated field.
        /// To change generated code, modify "Certificates.ascx.resx".
        /// </remarks>
        public static string gvCertificatesCertificate_Text {
            get {
                return ResourceManager.GetString("gvCertificatesCertificate.Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// gvCertificatesTags.Text resource.
        /// </summary>
        /// <remarks>
        /// Generated field.
        /// To change generated code, modify "Certificates.ascx.resx".
        /// </remarks>
        public static string gvCertificatesTags_Text {
            get {
                return ResourceManager.GetString("gvCertificatesTags.Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// gvCertificatesUpdatedDate.Text resource.
        /// </summary>
        /// <remarks>
        /// Generated field.
        /// To change generated code, modify "Certificates.ascx.resx".
        /// </remarks>
        public static string gvCertificatesUpdatedDate_Text {
            get {
                return ResourceManager.GetString("gvCertificatesUpdatedDate.Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// gvCertificatesUserName.Text resource.
        /// </summary>
        /// <remarks>
        /// Generated field.
        /// To change generated code, modify "Certificates.ascx.resx".
        /// </remarks>
        public static string gvCertificatesUserName_Text {
            get {
                return ResourceManager.GetString("gvCertificatesUserName.Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// locTitle.Text resource.
        /// </summary>
        /// <remarks>
        /// Generated field.
        /// To change generated code, modify "Certificates.ascx.resx".
        /// </remarks>
        public static string locTitle_Text {
            get {
                return ResourceManager.GetString("locTitle.Text", resourceCulture);
            }
        }
    }
}
