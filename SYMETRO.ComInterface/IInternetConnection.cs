using System;
using System.Runtime.InteropServices;

namespace SYMETRO.ComInterface
{
    /// <summary>
    /// The interface to the Internet connection object
    /// </summary>
    [Guid("C58672E5-0C26-4d3e-9C41-09EB05C81D39"),InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IInternetConnection
    {
        /// <summary>
        /// Should a default proxy server be used when attempting web requests
        /// </summary>
        [DispId(1)]
        bool UseProxy { get; set; }
        /// <summary>
        /// Should the settings for the proxy server to use be grabbed from the user's settings and not the CustomProxyUri property.
        /// </summary>
        [DispId(2)]
        bool UseDefaultProxy { get; set; }
        /// <summary>
        /// A url to the proxy web service to connect via if UseDefaultProxy is false and UseProxy is true
        /// </summary>
        [DispId(3)]
        string CustomProxyUrl { get; set; }
        /// <summary>
        /// Are we configured to use the users username and password
        /// </summary>
        [DispId(4)]
        bool IsUsingDefaultCredentials { get; }
        /// <summary>
        /// Set the network credentials to use for authentications
        /// </summary>
        /// <param name="userName">Your username</param>
        /// <param name="password">Your password</param>
        /// <param name="domain">The domain that you are connecting to</param>
        [DispId(5)]
        void SetNetworkCredentials(string userName, string password, string domain);
        /// <summary>
        /// The EProc Web Service will use the credentials of the NetworkAccount to login to the website
        /// The EProce Wet Service must be running as a user who has a network account
        /// </summary>
        [DispId(6)]
        void SetDefaultCredentials();
        /// <summary>
        /// Should assume the machine is on line and able to perform webservice operations
        /// </summary>
        [DispId(7)]
        bool Online { get; set; }
        /// <summary>
        /// Test if the current internet connection be used to connect to the EProcurement Web Services, based 
        /// on an Eproc Interface Version request.
        /// </summary>
        /// <returns>True if connection to the EProc website can be made</returns>
        [DispId(8)]
        bool Test();
        
        /// <summary>
        /// Test if the current internet connection be used to connect to the specified Url, based 
        /// on an Eproc Interface Version request to that Url.
        /// </summary>
        /// <returns>True if connection to the EProc website can be made</returns>
        [DispId(9)]
        bool TestWithUrl(string testUrl);
    }
}
