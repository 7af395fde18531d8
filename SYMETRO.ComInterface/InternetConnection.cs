using System;
using SYMETRO.WebServices;
using System.Runtime.InteropServices;


namespace SYMETRO.ComInterface
{
    /// <summary>
    /// Intenet Connection
    /// </summary>
    [Guid("FBC729B3-7D41-4bcd-A003-72C53043A98D"), ProgId("SIMSeProcurement.InternetConnection")]
    [ClassInterface(ClassInterfaceType.None)]
    public class InternetConnection : IInternetConnection
    {
        /// <summary>
        /// Every instance wraps the same process-wide object, so a change made through one wrapper
        /// is seen by all the others.
        /// </summary>
        private SYMETRO.WebServices.InternetConnection internetConnectionSingleton;
        /// <summary>
        /// Get an inter net connection Instance
        /// </summary>
        public InternetConnection()
        {
            internetConnectionSingleton = SYMETRO.WebServices.InternetConnection.Instance;
        }

        /// <summary>
        /// Should a default proxy server be used when attempting web requests
        /// </summary>
        public bool UseProxy
        {
            get { return (internetConnectionSingleton.UseProxy); }
            set { internetConnectionSingleton.UseProxy = value; }
        }

        /// <summary>
        /// Should the settings for the proxy server to use be grabbed from the user's settings and not the CustomProxyUri property.
        /// </summary>
        public bool UseDefaultProxy
        {
            get { return (internetConnectionSingleton.UseDefaultProxy); }
            set { internetConnectionSingleton.UseDefaultProxy = value; }
        }
        /// <summary>
        /// A url to the proxy web service to connect via if UseDefaultProxy is false and UseProxy is true
        /// </summary>
        public string CustomProxyUrl
        {
            get 
            {
                // With no custom proxy set the getter returns null, so COM clients receive a null
                // or empty string instead of an exception.
                if (internetConnectionSingleton.CustomProxyUri!=null)
                {
                    return(internetConnectionSingleton.CustomProxyUri.AbsoluteUri);
                }
                else
                {
                    return null;
                }
                
            }
            set 
            {
                try
                {
                    // A null or relative value fails here and the stored proxy stays as it was; a
                    // UriFormatException becomes InvalidUrl and a null value becomes Unknown.
                    Uri newProxy = new Uri(value);
                    internetConnectionSingleton.CustomProxyUri = newProxy;
                }
                catch (Exception ex)
                {
                    throw new EProcComException(ex);
                }
                
            }
        }

        /// <summary>
        /// Are we configured to use the users username and password
        /// </summary>
        public bool IsUsingDefaultCredentials
        {
            get 
            {
                try
                {
                    return (internetConnectionSingleton.IsUsingDefaultCredentials);
                }
                catch (Exception ex)
                {
                    throw new EProcComException(ex);
                }
            }
        }
        /// <summary>
        /// Set the network credentials to use for authentications
        /// </summary>
        /// <param name="userName">Your username</param>
        /// <param name="password">Your password</param>
        /// <param name="domain">The domain that you are connecting to</param>
        public void SetNetworkCredentials(string userName, string password, string domain)
        {
            try
            {
                // An empty domain counts the same as none and uses the two-argument overload, so
                // "" is never sent as a domain.
                if (string.IsNullOrEmpty(domain))
                {
                    internetConnectionSingleton.SetNetworkCredentials(userName, password);
                }
                else
                {
                    internetConnectionSingleton.SetNetworkCredentials(userName, password, domain);
                }
            }
            catch (Exception ex)
            {
                throw new EProcComException(ex);
            }
           
        }
        /// <summary>
        /// The EProc Web Service will use the credentials of the NetworkAccount to login to the website
        /// The EProce Wet Service must be running as a user who has a network account
        /// </summary>
        public void SetDefaultCredentials()
        {
            try
            {
                internetConnectionSingleton.SetDefaultCredentials();
            }
            catch (Exception ex)
            {
                throw new EProcComException(ex);
            }
        }

        /// <summary>
        /// Should assume the machine is on line and able to perform webservice operations
        /// </summary>
        public bool Online
        {
            get { return (internetConnectionSingleton.Online); }
            set { internetConnectionSingleton.Online = value; }
        }
        /// <summary>
        /// Test the connection with a url, but don't modify the internal state
        /// </summary>
        /// <param name="testUrl">The url to test</param>
        /// <returns>True if the connection was sucessful</returns>
        private bool testWithUrl(string testUrl)
        {
            // Failures raised inside this method are rethrown as they are, while any other
            // exception is wrapped and given a type.
            try
            {
                // Create a Uri from the test url
                Uri sourceUri = new Uri(testUrl);

                // create a new IconnectionResult based on the source Uri
                IConnectionResult cr = internetConnectionSingleton.Test(sourceUri);

                // wait for the connection attempt to complete
                while (cr.Done == false) ;

                // If the result is true we have successully connected to the test url.
                if (cr.Result == true)
                {
                    return true;
                }
                else
                { // If the connection attempt failed then there are number of reasons why
                    EProcErrorType eType=EProcErrorType.Unknown;
                    string message ="Failed to connect to the internet";
                    // A ProxyServerStatus not listed here keeps the defaults, "Failed to connect
                    // to the internet" with type Unknown.
                    switch (cr.ProxyStatus) // check the result of the proxy connection attempt
                    {
                        case ProxyServerStatus.Unknown:
                            message = "Failed to connect to " + sourceUri.AbsoluteUri;
                            eType = EProcErrorType.Unknown;
                            break;
                        case ProxyServerStatus.AddressError:
                            // The message is picked in order of precedence: no proxy at all, then
                            // the default system proxy, then a custom URI; if a proxy exists but
                            // none of these is set, the proxy URL is reported as invalid.
                            if (internetConnectionSingleton.GetWebProxy() == null)
                            { // No proxy was configured
                                message = "Failed to connect to " + sourceUri.AbsoluteUri;
                            }
                            else if (internetConnectionSingleton.UseDefaultProxy)
                            {
                                message = "Error connecting to the default proxy server";
                            }
                            else if (internetConnectionSingleton.CustomProxyUri != null)
                            {
                                message = "Error connecting to the proxy server address " + internetConnectionSingleton.CustomProxyUri.AbsoluteUri;
                            }
                            else
                            {
                                message = "Invalid proxy url";
                            }
                            eType=EProcErrorType.Connection;
                            break;
                        case ProxyServerStatus.AuthenticationError:
                            message = "Error authenticating against the proxy server";
                            eType = EProcErrorType.ProxyAuthentication;
                            break;
                    }
                    
                    // A failed test never returns false; it always throws with a typed error, so
                    // callers only ever see true or an exception.
                    throw new EProcComException(message, eType);
                }
            }
            catch (EProcComException eex)
            {
                // Rethrowing with "throw eex" resets the stack trace to this point.
                throw eex;
            }
            catch (Exception ex)
            {
                throw new EProcComException(ex);
            }
            
        }
        /// <summary>
        /// Test if the current internet connection be used to connect to the EProcurement Web Services, based 
        /// on an Eproc Interface Version request.
        /// </summary>
        /// <returns>True if connection to the EProc website can be made</returns>
        public bool Test()
        {
            // Any exception from the test still propagates; result is only returned when the test
            // succeeds.
            bool result = false;
            try
            {
                result = testWithUrl("http://www.education.gov.uk/");
            }
            finally
            {
                // The state is forced back to Online whether the test passed or threw, so a failed
                // probe does not leave the connection marked offline for the calls that follow.
                internetConnectionSingleton.InternetState = SYMETROInternetState.Online;
            }
            
            return result;
        }
        /// <summary>
        /// Test if the current internet connection be used to connect to the specified Url, based 
        /// on an Eproc Interface Version request to that Url.
        /// </summary>
        /// <returns>True if connection to the EProc website can be made</returns>
        public bool TestWithUrl(string testUrl)
        {
            bool result = false;
            try
            {
                result = testWithUrl(testUrl);
            }
            finally
            {
                // As in Test, the Online state is restored even when the probe throws.
                internetConnectionSingleton.InternetState = SYMETROInternetState.Online;
            }
            return result;
        }
    }
}
