/*
 * Thrown by EProcWebService calls made while the client is inactive or InternetConnection reports
 * offline.
 */
namespace SYMETRO.WebServices {
    using System;


    public class NotOnlineException : Exception {
        public NotOnlineException() : 
        base("The web service has not been initialised") {}
    }
}
