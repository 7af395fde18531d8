/*
 * Carries the user name and password that the web service client sends as a SOAP header on
 * authenticated calls. The XML attributes fix the namespace it is serialized under, and deriving
 * from SoapHeader lets the framework attach it to requests.
 */
namespace SYMETRO.WebServices {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.dcsf.gov.uk/open/webservices/ots")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.dcsf.gov.uk/open/webservices/ots", IsNullable = false)]
    public class AuthHeader : SoapHeader {
        private string usernameField;
        private string passwordField;
        public string Username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
            }
        }
        public string Password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
    }
}
