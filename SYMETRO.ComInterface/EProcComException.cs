using System;
using System.Collections.Generic;

namespace SYMETRO.ComInterface
{
    /// <summary>
    /// Error Types
    /// </summary>
    public enum EProcErrorType
    {
        /// <summary>
        /// The proxy requires being logged in.
        /// </summary>
        ProxyAuthentication,         //ProxyAuthenticationError
        /// <summary>
        /// The proxy url that was set was incorrect.
        /// </summary>
        InvalidProxy,                //InvalidProxyError 
        /// <summary>
        /// The web service or url could not be found.
        /// </summary>
        Connection,                  //ConnectionError
        /// <summary>
        /// A response was received from the web service request but it did not contain valid XML.
        /// </summary>
        InvalidXml,                  //InvalidXmlError
        /// <summary>
        /// The client is not connected to the internet.
        /// </summary>
        NotOnline,                   //NotOnlineError
        /// <summary>
        /// An attempt was made to use a web service that has not been created.
        /// </summary>
        WebServiceNotExist,          //WebServiceNotExistError
        /// <summary>
        /// The url is formatted incorrectly.
        /// </summary>
        InvalidUrl,                  //InvalidUrlError
        /// <summary>
        /// The requested document does not exist.
        /// </summary>
        DocumentNotExist,            //DocumentNotExistError
        /// <summary>
        /// A User name and password is required, the server sent a 401 Error
        /// </summary>
        WebServiceAuthentication,    //WebServiceAuthenticationError
        /// <summary>
        /// An error occurred using the web service interface.
        /// </summary>
        WebService,                  //WebServiceError
        /// <summary>
        /// An unknown error occurred, no interpretation is available.
        /// </summary>
        Unknown                      //UnknownError

    };
    /// <summary>
    /// An exception that occurs on from the SIMSeProcurement COM object
    /// </summary>
    public class EProcComException : Exception
    {
        /// <summary>
        /// A Dictionary of the exception types and the text that define them
        /// </summary>
        private static Dictionary<EProcErrorType, string> exceptionTypes;

        /// <summary>
        /// The static constructor of the EProcComException class
        /// </summary>
        static EProcComException()
        {
            // Every EProcErrorType value needs an entry here, because GetMessageFromType indexes
            // the dictionary directly; a new enum member without a text would make every exception
            // of that type throw KeyNotFoundException while it is being built.
            exceptionTypes = new Dictionary<EProcErrorType, string>();
            exceptionTypes[EProcErrorType.InvalidProxy] = "InvalidProxyError";
            exceptionTypes[EProcErrorType.NotOnline] = "NotOnlineError";
            exceptionTypes[EProcErrorType.InvalidXml] = "InvalidXmlError";
            exceptionTypes[EProcErrorType.ProxyAuthentication] = "ProxyAuthenticationError";
            exceptionTypes[EProcErrorType.Connection] = "ConnectionError";
            exceptionTypes[EProcErrorType.Unknown] = "UnknownError";
            exceptionTypes[EProcErrorType.WebServiceNotExist] = "WebServiceNotExistError";
            exceptionTypes[EProcErrorType.InvalidUrl] = "InvalidUrlError";
            exceptionTypes[EProcErrorType.DocumentNotExist] = "DocumentNotExistError";
            exceptionTypes[EProcErrorType.WebService] = "WebServiceError";
            exceptionTypes[EProcErrorType.WebServiceAuthentication] = "WebServiceAuthenticationError";
        }

        /// <summary>
        /// Create a new EProcComException with an Unknown error type
        /// </summary>
        /// <param name="message">The error message</param>
        public EProcComException(string message)
            : base(GetMessageFromType(message,EProcErrorType.Unknown))
        {}
        /// <summary>
        /// Create a new EProcComException with the specified error type
        /// </summary>
        /// <param name="message">The error message</param>
        /// <param name="errorType">The type of error that occurred</param>
        public EProcComException(string message, EProcErrorType errorType)
            : base(GetMessageFromType(message, errorType))
        {}
        /// <summary>
        /// Create a new EProcComException with the specified error type and inner exception
        /// </summary>
        /// <param name="message">The error message</param>
        /// <param name="errorType">The type of error that occurred</param>
        /// <param name="innerException">The exception that caused the exception to be thrown</param>
        public EProcComException(string message,EProcErrorType errorType,Exception innerException) 
            : base(GetMessageFromType(message,errorType),innerException)
        {}
        /// <summary>
        /// Create a new EProcComException from another exception, the error type is interpreted 
        /// and assigned based on the type of the sourceException Exception.
        /// </summary>
        /// <param name="message">The error message</param>
        /// <param name="sourceException">The exception that caused the exception to be thrown</param>
        public EProcComException(string message, Exception sourceException)
            : this(message, GetETypeFromException(sourceException), sourceException)
        {}
        /// <summary>
        /// Create a new EProcComException from another exception, the error type is interpreted 
        /// and assigned based on the type of the sourceException Exception.  The message is derived from
        /// the sourceException.
        /// </summary>
        /// <param name="sourceException">The exception that caused the exception to be thrown</param>
        public EProcComException(Exception sourceException)
            : this(sourceException.Message, GetETypeFromException(sourceException), sourceException)
        { }
        /// <summary>
        /// Determine the EProcErrorType based on the Exception object
        /// </summary>
        /// <param name="sourceException">The Exception object check</param>
        /// <returns>The EProcErrorType that is inferred from the Exception object</returns>
        private static EProcErrorType GetETypeFromException(Exception sourceException)
        {
            // The checks run in order and the first match wins, so a subclass must be tested
            // before any base class it derives from; a SoapException that also matched an earlier
            // check would never reach the message parsing below.
            if (sourceException is SYMETRO.WebServices.NotOnlineException)
            { // if not online...
                return EProcErrorType.NotOnline;
            }
            if (sourceException is SYMETRO.WebServices.InvalidProxySettingsException)
            { // if there's a problem with the proxy settings...
                return EProcErrorType.InvalidProxy;
            }
            if (sourceException is System.Xml.XmlException)
            { // if the XML was invalid...
                return EProcErrorType.InvalidXml;
            }
            // A WebException is only taken as a connection failure here because the NotOnline and
            // proxy cases above have already been ruled out; a proxy's 407 asks for its login.
            if (sourceException is System.Net.WebException)
            { // if the web page couldn't be accessed and the internet was online...
                if (SYMETRO.WebServices.InternetConnection.GetProxyServerStatus(sourceException) == SYMETRO.WebServices.ProxyServerStatus.AuthenticationError)
                    return EProcErrorType.ProxyAuthentication;
                return EProcErrorType.Connection;
            }
            if (sourceException is System.UriFormatException)
            { // if the Url was invalid...
                return EProcErrorType.InvalidUrl;
            }
            if (sourceException is System.Web.Services.Protocols.SoapException)
            { // if there was a web service exception...
                // SOAP faults are told apart only by their message text, lowered first so the
                // match ignores case; if the server rewords its fault text, the error falls
                // through to the generic WebService type.
                if (sourceException.Message.ToLower().Contains("document does not exist") || sourceException.Message.ToLower().Contains("documentnotexistexception"))
                    return EProcErrorType.DocumentNotExist;
                // Both the British spelling "unauthorised" and the exception class name are
                // matched, so either form of fault text maps to an authentication error.
                if (sourceException.Message.ToLower().Contains("unauthorised") || sourceException.Message.ToLower().Contains("authenticationexception"))
                    return EProcErrorType.WebServiceAuthentication;
                if (sourceException.Message.ToLower().Contains("invalidorderxml") || sourceException.Message.ToLower().Contains("invalidxmlexception"))
                    return EProcErrorType.InvalidXml;
                return EProcErrorType.WebService;
            }
            // Anything not recognised above, including exceptions that are already
            // EProcComException, maps to Unknown.
            return EProcErrorType.Unknown; // unknown exception type, default
        }
        /// <summary>
        /// Determine what the error code is based on the IEProcService Method
        /// </summary>
        /// <param name="message">the message to use</param>
        /// <param name="eType">the EProcErrorType</param>
        /// <returns>The appended exception type and message</returns>
        private static string GetMessageFromType(string message,EProcErrorType eType)
        {
            // The result is the type text, a CRLF, then the caller's message, for example
            // "ConnectionError\r\nUnable to create web service", so COM clients can read the error
            // type from the first line.
            return exceptionTypes[eType] + "\r\n" + message;
        }


    }
}
