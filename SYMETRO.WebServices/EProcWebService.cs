/*
 * Wraps the generated SOAP client so that each remote call first checks that the client was built
 * with a URL and credentials and that the shared InternetConnection reports being online;
 * otherwise it throws NotOnlineException. Every check also reloads the HTTP proxy from
 * InternetConnection, so proxy changes made elsewhere apply on the next call. The parameterless
 * constructor leaves the client inactive, so every guarded call on such an instance throws.
 */
namespace SYMETRO.WebServices {
    using System;
    using System.Xml;
    
    
    public class EProcWebService : SYMETRO.WebServices.EProcWebServiceProxy {

        /// <summary>
        /// Fixed at construction, either to the online state at that moment or to false for the
        /// parameterless constructor; nothing later sets it.
        /// </summary>
        private bool active;

        public EProcWebService(string wsUrl, string userName, string password) {
            this.Url = wsUrl;
            AuthHeader header = new AuthHeader();
            header.Username = userName;
            header.Password = password;
            this.AuthHeaderValue = header;
            this.Proxy = SYMETRO.WebServices.InternetConnection.Instance.GetWebProxy();
            this.active = SYMETRO.WebServices.InternetConnection.Instance.Online;
        }

        public EProcWebService() {
            this.active = false;
        }

        public bool Active {
            get {
                return this.active;
            }
        }

        /// <summary>
        /// Replaces the header but leaves active unchanged, so a client made with the parameterless
        /// constructor still cannot make guarded calls.
        /// </summary>
        public void SetWebServiceCredentials(string userName, string password) {
            AuthHeader header = new AuthHeader();
            header.Username = userName;
            header.Password = password;
            this.AuthHeaderValue = header;
        }

        public new string ChangePassword() {
            if (this.CheckStatus()) {
                string newPassword = base.ChangePassword();
                // Keeps the returned password in the header so later calls on this client
                // authenticate with it.
                this.AuthHeaderValue.Password = newPassword;
                return newPassword;
            }
            throw new NotOnlineException();
        }

        private string FetchIndex(bool overrideOnline) {
            // The non-short-circuit | still runs CheckStatus, and so still refreshes the proxy,
            // even when overrideOnline skips the status check.
            if ((this.CheckStatus() | overrideOnline)) {
                return base.FetchIndex();
            }
            throw new NotOnlineException();
        }

        public new string FetchIndex() {
            return this.FetchIndex(false);
        }

        public new string FetchIndexFromDate(System.DateTime beginDate) {
            if (this.CheckStatus()) {
                return base.FetchIndexFromDate(beginDate);
            }
            throw new NotOnlineException();
        }

        public new bool UpdateDocumentStatus(string docID, bool processed) {
            if (this.CheckStatus()) {
                return base.UpdateDocumentStatus(docID, processed);
            }
            throw new NotOnlineException();
        }

        public new string FetchDoc(string docID) {
            if (this.CheckStatus()) {
                return base.FetchDoc(docID);
            }
            throw new NotOnlineException();
        }

        public new bool SendOrder(string document) {
            if (this.CheckStatus()) {
                return base.SendOrder(document);
            }
            throw new NotOnlineException();
        }

        public new bool ResetAll() {
            if (this.CheckStatus()) {
                return base.ResetAll();
            }
            throw new NotOnlineException();
        }

        /// <summary>
        /// Returns true only if the index fetch succeeds and the reply parses as XML; any failure
        /// comes out as an exception.
        /// </summary>
        public bool Test() {
            string xml = this.FetchIndex(true);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return true;
        }

        private bool CheckStatus() {
            this.Proxy = SYMETRO.WebServices.InternetConnection.Instance.GetWebProxy();
            return (this.active && SYMETRO.WebServices.InternetConnection.Instance.Online);
        }
    }
}
