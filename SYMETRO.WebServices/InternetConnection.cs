namespace SYMETRO.WebServices {
    using System.Net;
    using System;


    /// <summary>
    /// Process-wide singleton holding the connection state and proxy settings. GetWebProxy rebuilds
    /// the proxy only after a setting has changed.
    /// </summary>
    public class InternetConnection {
        // Static Fields
        static InternetConnection instance;

        // Private Fields
        SYMETROInternetState internetState;

        bool useProxy;

        bool proxyHasChanged;

        bool useDefaultProxy;

        ICredentials proxyCredentials;

        Uri customProxyUri;

        IWebProxy webProxy;

        // Construction
        static InternetConnection() {
            instance = new InternetConnection();
        }

        private InternetConnection() {
            this.internetState = SYMETROInternetState.Online;
            this.useProxy = true;
            this.useDefaultProxy = true;
            this.customProxyUri = null;
            this.proxyCredentials = CredentialCache.DefaultCredentials;
            this.webProxy = null;
            // True so that the first GetWebProxy call builds a proxy. The defaults are the system
            // proxy with the current Windows credentials.
            this.proxyHasChanged = true;
        }

        // Properties
        public static InternetConnection Instance {
            get {
                return instance;
            }
        }

        public SYMETROInternetState InternetState {
            get {
                return this.internetState;
            }
            set {
                this.internetState = value;
            }
        }

        public bool ProxyHasChanged {
            get {
                return this.proxyHasChanged;
            }
            set {
                this.proxyHasChanged = value;
            }
        }
        public bool UseProxy {
            get {
                return this.useProxy;
            }
            set {
                if (this.useProxy != value) {
                    this.proxyHasChanged = true;
                    this.useProxy = value;
                }
            }
        }
        public bool UseDefaultProxy {
            get {
                return this.useDefaultProxy;
            }
            set {
                if (this.useDefaultProxy != value) {
                    this.proxyHasChanged = true;
                    this.useDefaultProxy = value;
                }
            }
        }
        public ICredentials ProxyCredentials {
            get {
                return this.proxyCredentials;
            }
            set {
                // Reference comparison: a new NetworkCredential with the same values still counts
                // as a change, and SetNoCredentials always does.
                if ((this.proxyCredentials != value)) {
                    this.proxyHasChanged = true;
                    this.proxyCredentials = value;
                }
            }
        }
        public Uri CustomProxyUri {
            get {
                return this.customProxyUri;
            }
            set {
                if (this.customProxyUri != value) {
                    this.proxyHasChanged = true;
                    this.customProxyUri = value;
                }
            }
        }
        public bool IsUsingDefaultCredentials {
            get {
                // Reference comparison with the cached default credential object.
                return (CredentialCache.DefaultCredentials == this.ProxyCredentials);
            }
        }

        // Methods
        /// <summary>
        /// Method: SetDefaultCredentials
        /// Permits the use of default windows network credentials for authenticating
        /// against an external proxy server
        /// </summary>
        public void SetDefaultCredentials() {
            this.ProxyCredentials = CredentialCache.DefaultCredentials;
        }

        /// <summary>
        /// Method: SetNoCredentials
        /// Turns off authentication for the custom proxy server
        /// </summary>
        public void SetNoCredentials() {
            this.ProxyCredentials = new NetworkCredential();
        }

        /// <summary>
        /// Method: SetNetworkCredentials
        /// Set the credentials for the user to authenticate against a proxy server
        /// </summary>
        public void SetNetworkCredentials(string userName, string password, string domain) {
            this.ProxyCredentials = new NetworkCredential(userName, password, domain);
        }

        /// <summary>
        /// Method: SetNetworkCredentials
        /// Set the credentials for the user to authenticate against a proxy server
        /// </summary>
        public void SetNetworkCredentials(string userName, string password) {
            this.ProxyCredentials = new NetworkCredential(userName, password);
        }

        /// <summary>
        /// Method: GetWebProxy
        /// Returns a web proxy based on the users chosen settings
        /// Uses the default ie proxy settings when Instance.UseDefaultProxy is true
        /// i.e. if the proxy settings have changed then returns a
        /// new web proxy based on the users new settings
        /// </summary>
        public IWebProxy GetWebProxy() {
            //we need this for for internet servers that are TLS 1.1 or TLS 1.2
            ServicePointManager.Expect100Continue = true;
            // Set on every call, before the cache check, and applies to every connection in the
            // process. The assignment replaces the enabled protocol list, so only TLS 1.1 and 1.2
            // are offered.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11
                | SecurityProtocolType.Tls12;

            // Returns the cached proxy, which is null if UseProxy was off at the last rebuild.
            if (!this.proxyHasChanged) {
                return this.webProxy;
            }

            if (UseProxy) {
                if (UseDefaultProxy) {
                    try {
                        this.webProxy = WebRequest.DefaultWebProxy;
                    }
                    catch (ArgumentNullException ex) {
                        throw new InvalidProxySettingsException("Error retrieving IE proxy server settings:" + ex.Message);
                    }
                }
                else {
                    try {
                        this.webProxy = new WebProxy(this.CustomProxyUri);
                    }
                    catch (Exception) {
                        throw new InvalidProxySettingsException("Invalid proxy server uri");
                    }
                }

                try {
                    webProxy.Credentials = this.ProxyCredentials;
                }
                catch (InvalidOperationException ex) {
                    throw new InvalidProxySettingsException("Error setting credentials on web proxy object:" + ex.Message);
                }
            }
            else {
                this.webProxy = null;
            }
            // Reached only when nothing above threw, so after a failure the next call tries the
            // rebuild again.
            this.proxyHasChanged = false;
            return this.webProxy;
        }

        /// <summary>
        /// Method: Test()
        /// Returns an IConnectionResult which, after determining whether we can connect
        /// to our site, indicates success or failure.
        /// </summary>
        public IConnectionResult Test(Uri testUri) {
            return new HttpConnectionTest().TestInternetConnection(testUri);
        }

        /// <summary>
        /// Walks the exception and its inner exceptions. The first WebException with a
        /// name-resolution or connect failure gives AddressError. The first one carrying an HTTP
        /// response ends the walk: 305 gives AddressError, 407 gives AuthenticationError, and any
        /// other status gives Unknown. For example, a 407 wrapped in another exception still yields
        /// AuthenticationError.
        /// </summary>
        public static ProxyServerStatus GetProxyServerStatus(Exception ex) {
            ProxyServerStatus status = ProxyServerStatus.Unknown;

            while (ex != null) {
                WebException webException = ex as WebException;
                if (webException != null) {
                    // Error in resolving address. Unsure whether proxy server requires authentication.
                    if ((webException.Status == WebExceptionStatus.ProxyNameResolutionFailure)
                        || (webException.Status == WebExceptionStatus.ConnectFailure)) {
                        status = ProxyServerStatus.AddressError;
                        break;
                    }
                    // Either proxy server address incorrect or proxy bypass setting incorrect.
                    else {
                        HttpWebResponse response = webException.Response as HttpWebResponse;
                        if (response != null) {
                            switch (response.StatusCode) {
                                case HttpStatusCode.UseProxy: status = ProxyServerStatus.AddressError; break;
                                case HttpStatusCode.ProxyAuthenticationRequired: status = ProxyServerStatus.AuthenticationError; break;
                            }
                            break;
                        }
                    }
                }
                ex = ex.InnerException;
            }
            return status;
        }

        public bool Online {
            get {
                // Overridden counts as online; Offline and Disabled do not.
                return (this.InternetState == SYMETROInternetState.Online || this.InternetState == SYMETROInternetState.Overridden);
            }
            // Sets only Online or Offline, never Overridden or Disabled.
            set {
                if (value) {
                    Instance.InternetState = SYMETROInternetState.Online;
                    return;
                }
                Instance.InternetState = SYMETROInternetState.Offline;
            }
        }
    }
}
