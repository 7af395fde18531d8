/*
 * Abstract SOAP client, subclassed by EProcWebService, for a service that lists, fetches and
 * updates documents, sends orders, changes the account password and resets state. Each call packs
 * its arguments into an object array for SoapHttpClientProtocol.Invoke and casts the first result
 * element to the declared return type. The header in AuthHeaderValue is added to every call except
 * ResetAll, which has no SoapHeader attribute. The Url and UseDefaultCredentials wrappers work
 * together so that moving off a localhost URL with a high port drops default Windows credentials
 * unless the caller set them explicitly.
 */
namespace SYMETRO.WebServices {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Web.Services.WebServiceBindingAttribute(Name="EProcurementServiceSoap", Namespace="http://www.dcsf.gov.uk/open/webservices/ots/")]
    public abstract class EProcWebServiceProxy : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private AuthHeader authHeaderValue;
        
        /// <summary>
        /// Set once the caller assigns UseDefaultCredentials; from then on the Url setter no longer
        /// turns default credentials off.
        /// </summary>
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <summary>
        /// The placeholder localhost address uses the default HTTP port, which is below 1024, so
        /// IsLocalFileSystemWebService treats it as not local.
        /// </summary>
        public EProcWebServiceProxy() {
            this.Url = "http://localhost/";
        }
        
        public AuthHeader AuthHeaderValue {
            get {
                return this.authHeaderValue;
            }
            set {
                this.authHeaderValue = value;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                // Example: moving from a localhost address on port 8080 to a remote host, when the
                // caller never set UseDefaultCredentials, turns default credentials off. Moving
                // the other way, or between two remote hosts, leaves them as they are.
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <summary>
        /// SoapHeaderAttribute makes the framework serialize AuthHeaderValue into the request
        /// envelope; the action URI and namespaces must match the service's description.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dcsf.gov.uk/open/webservices/ots/ChangePassword", RequestNamespace="http://www.dcsf.gov.uk/open/webservices/ots", ResponseNamespace="http://www.dcsf.gov.uk/open/webservices/ots", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ChangePassword() {
            // Invoke returns the SOAP return value first and then any out parameters. This method
            // takes no parameters, so it passes an empty array.
            object[] results = this.Invoke("ChangePassword", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dcsf.gov.uk/open/webservices/ots/FetchIndex", RequestNamespace="http://www.dcsf.gov.uk/open/webservices/ots", ResponseNamespace="http://www.dcsf.gov.uk/open/webservices/ots", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string FetchIndex() {
            object[] results = this.Invoke("FetchIndex", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dcsf.gov.uk/open/webservices/ots/FetchIndexFromDate", RequestNamespace="http://www.dcsf.gov.uk/open/webservices/ots", ResponseNamespace="http://www.dcsf.gov.uk/open/webservices/ots", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string FetchIndexFromDate(System.DateTime BeginDate) {
            object[] results = this.Invoke("FetchIndexFromDate", new object[] {
                        BeginDate});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dcsf.gov.uk/open/webservices/ots/UpdateDocumentStatus", RequestNamespace="http://www.dcsf.gov.uk/open/webservices/ots", ResponseNamespace="http://www.dcsf.gov.uk/open/webservices/ots", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateDocumentStatus(string DocID, bool Processed) {
            // Arguments go in the order the SOAP method declares them, and the parameter names
            // DocID and Processed become the element names.
            object[] results = this.Invoke("UpdateDocumentStatus", new object[] {
                        DocID,
                        Processed});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dcsf.gov.uk/open/webservices/ots/FetchDoc", RequestNamespace="http://www.dcsf.gov.uk/open/webservices/ots", ResponseNamespace="http://www.dcsf.gov.uk/open/webservices/ots", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string FetchDoc(string DocID) {
            object[] results = this.Invoke("FetchDoc", new object[] {
                        DocID});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dcsf.gov.uk/open/webservices/ots/SendOrder", RequestNamespace="http://www.dcsf.gov.uk/open/webservices/ots", ResponseNamespace="http://www.dcsf.gov.uk/open/webservices/ots", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SendOrder(string Document) {
            object[] results = this.Invoke("SendOrder", new object[] {
                        Document});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// This method has no SoapHeader attribute, so the call goes out without the AuthHeader.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dcsf.gov.uk/open/webservices/ots/ResetAll", RequestNamespace="http://www.dcsf.gov.uk/open/webservices/ots", ResponseNamespace="http://www.dcsf.gov.uk/open/webservices/ots", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ResetAll() {
            object[] results = this.Invoke("ResetAll", new object[0]);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Returns true only when the host equals localhost, ignoring case, and the port is 1024 or
        /// more; null or empty input gives false. Example: localhost:8080 gives true, localhost on
        /// port 80 gives false, and a numeric loopback address gives false because only the host
        /// name is compared.
        /// </summary>
        public bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            // Throws UriFormatException for a relative or malformed string, and nothing here
            // catches it.
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
