using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SYMETRO.ComInterface
{
    /// <summary>
    /// The factory used for retrieving EProcService objects
    /// </summary>
    [Guid("1A999EB2-1C0F-4c8b-9A77-75C708A78281"), ProgId("SIMSeProcurement.EProcServiceFactory")]
    [ClassInterface(ClassInterfaceType.None)]
    public class EProcServiceFactory : IEProcServiceFactory, IDisposable
    {
        /// <summary>
        /// A set of EProcService objects keyed by their webservice urls
        /// </summary>
        private Dictionary<string, EProcService> services;
        /// <summary>
        /// Create a new Instance of the EProcService Factory
        /// </summary>
        public EProcServiceFactory()
        {
            // Keys compare with the default string comparer, so URLs that differ only in case or a
            // trailing slash give separate services.
            services = new Dictionary<string, EProcService>();
            // The wrapper reads a shared SYMETRO.WebServices.InternetConnection.Instance, so proxy
            // and credential settings made through Connection apply to every service in this
            // factory.
            connection = new SYMETRO.ComInterface.InternetConnection();
        }
        /// <summary>
        /// Return the EProcService object matching a given url
        /// </summary>
        /// <param name="wsUrl">The url of the desired EProcService</param>
        /// <returns>An EProcService object</returns>
        public EProcService Item(string wsUrl)
        {
            // A null wsUrl makes ContainsKey throw ArgumentNullException, which is not wrapped in
            // EProcComException.
            if (services.ContainsKey(wsUrl))
            { // if the dictionary has the entry...
                return services[wsUrl]; // ...return it...
            }
            else
            { // ...otherwise...
                throw new EProcComException("The web service url " + wsUrl + " has not yet been created",EProcErrorType.WebServiceNotExist); // ...	throw an exception
            }
        }
        /// <summary>
        /// Create and return an EProcService object with the specified url, username and password
        /// </summary>
        /// <param name="wsUrl">The url of the web service interface</param>
        /// <param name="userName">The username required to login to the interface</param>
        /// <param name="password">The password required to login to the interface</param>
        /// <returns>The created or existing EProcService object</returns>
        public EProcService Add(string wsUrl, string userName, string password)
        {
            // Adding a URL that already exists does not build a second service; it only replaces
            // the credentials on the existing one and hands that same object back.
            if (services.ContainsKey(wsUrl))
            { // if the url already exists in the dictionary...
                services[wsUrl].SetWebServiceCredentials(userName, password); // ...change the credentials and return the object...
                return services[wsUrl];
            }
            else
            { // ...otherwise...
                try
                {
                    // The EProcService constructor already wraps its own failures, so ex here is
                    // normally an EProcComException; it is wrapped again, and that outer error is
                    // typed Unknown.
                    EProcService eService =new EProcService(wsUrl,userName,password); // ...create a new object...
                    services.Add(wsUrl, eService); 
                    return eService; // ...and return it
                }
                catch (Exception ex)
                {
                    // The URL is left out of the message only when all three arguments are
                    // non-null; if any is null the URL is written into the text.
                    if ((wsUrl != null) && (userName != null) && (password != null))
                    {
                        throw new EProcComException("Unable to create web service", ex);
                    }
                    else 
                    {
                        throw new EProcComException("Unable to create web service with wsUrl " + wsUrl, ex); 
                    }
                }
            }
        }
        /// <summary>
        /// The number of objects in the set
        /// </summary>
        public int Count
        {
            get { return services.Count; }
        }
        /// <summary>
        /// Remove all EProcService objects in the set
        /// </summary>
        public void Clear()
        {
            // Each service is disposed before the dictionary is emptied, so COM clients still
            // holding an EProcService from this factory end up holding a disposed object.
            foreach (EProcService serv in services.Values)
            {
                serv.Dispose();
            }

            services.Clear();
        }

        private InternetConnection connection; // the Internet Connection object
        /// <summary>
        /// The InternetConnection object related to all EProcService objects in the set
        /// </summary>
        public InternetConnection Connection
        {
            get { return connection; }
        }
        /// <summary>
        /// Dispose the EProcServiceFactory
        /// </summary>
        public void Dispose()
        {
            // Disposing only clears the services; the shared connection settings are kept.
            Clear();
        }
    }
}
