/*
 * Thrown by InternetConnection.GetWebProxy when the proxy settings cannot be turned into a usable
 * proxy.
 */
namespace SYMETRO.WebServices {
    using System;
    
    
    public class InvalidProxySettingsException : Exception {
        public InvalidProxySettingsException(string message) :
        base(message) { }
    }
}
