/*
 * Checks the COM-facing factory, service, connection and error types without a real server.
 * Services are pointed at loopback ports where nothing listens, or where a listener accepts but
 * never answers. Each test checks the error type in the first line of the thrown
 * EProcComException's message. Parallel runs are off because these tests change shared connection
 * settings, and the base class resets them after each test.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Web.Services.Protocols;
using System.Xml;
using SYMETRO.ComInterface;
using Xunit;

// SYMETRO.WebServices.InternetConnection is one process-wide instance.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYMETRO.Tests
{
    /// <summary>
    /// Puts the process-wide connection back as it was after each test.
    /// </summary>
    public abstract class ConnectionTests : IDisposable
    {
        /// <summary>
        /// xUnit builds and disposes a test class instance per test, so this runs after every
        /// derived test; without it, a test that went offline or set a proxy would change the
        /// conditions of the tests after it.
        /// </summary>
        public void Dispose()
        {
            SYMETRO.WebServices.InternetConnection connection = SYMETRO.WebServices.InternetConnection.Instance;
            connection.Online = true;
            connection.UseProxy = true;
            connection.UseDefaultProxy = true;
            connection.CustomProxyUri = null;
            connection.SetDefaultCredentials();
        }

        /// <summary>
        /// The error type, the first line of an EProcComException's message.
        /// </summary>
        protected static string ErrorType(EProcComException ex)
        {
            // Returns the text before the first CRLF, or the whole message when there is none; a
            // message of ConnectionError, CRLF, then Failed to connect to X gives ConnectionError.
            return ex.Message.Split(new[] { "\r\n" }, StringSplitOptions.None)[0];
        }

        /// <summary>
        /// A loopback port where nothing listens.
        /// </summary>
        internal static int FreePort()
        {
            // Port 0 lets the operating system pick an unused port; stopping the listener after
            // reading the port leaves it closed, so connections to it are refused.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    public class ComInterfaceTests : ConnectionTests
    {
        [Fact]
        public void ServiceBuiltOfflineStaysNotOnline()
        {
            using (EProcServiceFactory factory = new EProcServiceFactory())
            {
                // The service is added while offline; the second assertion expects it to stay
                // offline after the factory's connection goes back online.
                factory.Connection.Online = false;
                EProcService service = factory.Add("http://127.0.0.1:" + FreePort() + "/eproc", "school", "secret");
                Assert.Equal("NotOnlineError", ErrorType(Assert.Throws<EProcComException>(() => service.FetchIndex())));
                factory.Connection.Online = true;
                Assert.Equal("NotOnlineError", ErrorType(Assert.Throws<EProcComException>(() => service.FetchIndex())));
            }
        }

        [Fact]
        public void FactoryKeepsOneServicePerUrl()
        {
            using (EProcServiceFactory factory = new EProcServiceFactory())
            {
                string url = "http://127.0.0.1:" + FreePort() + "/eproc";
                EProcService service = factory.Add(url, "school", "secret");
                // A second Add with the same URL but another password returns the first instance
                // and keeps the count at 1, while looking up a URL that was never added throws
                // WebServiceNotExistError.
                Assert.Same(service, factory.Add(url, "school", "other"));
                Assert.Equal(1, factory.Count);
                Assert.Equal("WebServiceNotExistError", ErrorType(Assert.Throws<EProcComException>(() => factory.Item(url + "/other"))));
                factory.Clear();
                Assert.Equal(0, factory.Count);
            }
        }

        [Fact]
        public void ConnectionSettings()
        {
            InternetConnection connection = new InternetConnection();
            connection.CustomProxyUrl = "http://127.0.0.1:3128/";
            // A relative URL is rejected and the earlier proxy URL is kept.
            Assert.Equal("InvalidUrlError", ErrorType(Assert.Throws<EProcComException>(() => connection.CustomProxyUrl = "relative/proxy")));
            Assert.Equal("http://127.0.0.1:3128/", connection.CustomProxyUrl);

            Assert.True(connection.IsUsingDefaultCredentials);
            connection.SetNetworkCredentials("proxyuser", "proxypass", "");
            Assert.False(connection.IsUsingDefaultCredentials);
            connection.SetDefaultCredentials();
            Assert.True(connection.IsUsingDefaultCredentials);
        }

        [Fact]
        public void ConnectionTestNamesWhatFailed()
        {
            InternetConnection connection = new InternetConnection();
            string url = "http://127.0.0.1:" + FreePort() + "/";
            // With no proxy, the message names the target URL, and a failed test does not set
            // Online to false.
            connection.UseProxy = false;
            EProcComException ex = Assert.Throws<EProcComException>(() => connection.TestWithUrl(url));
            Assert.Equal("ConnectionError\r\nFailed to connect to " + url, ex.Message);
            Assert.True(connection.Online);

            // With a custom proxy at a closed port, the message names the proxy address rather
            // than the target.
            connection.UseProxy = true;
            connection.UseDefaultProxy = false;
            connection.CustomProxyUrl = url;
            ex = Assert.Throws<EProcComException>(() => connection.TestWithUrl("http://eproc.test/"));
            Assert.Equal("ConnectionError\r\nError connecting to the proxy server address " + url, ex.Message);
        }

        [Fact]
        public void TimeoutEndsASilentCall()
        {
            // Nothing ever calls Accept, so connections complete in the listener's backlog but
            // never get a reply; only the service's timeout can end the call.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                using (EProcServiceFactory factory = new EProcServiceFactory())
                {
                    EProcService service = factory.Add("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/eproc", "school", "secret");
                    service.Timeout = 500;
                    Stopwatch watch = Stopwatch.StartNew();
                    Assert.Equal("ConnectionError", ErrorType(Assert.Throws<EProcComException>(() => service.FetchIndex())));
                    // The five-second bound checks that the call ended through the timeout rather
                    // than hanging on the silent listener.
                    Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5));
                }
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void ErrorTypeFollowsTheSourceException()
        {
            // The SOAP fault text picks the error type, an XmlException maps to InvalidXmlError,
            // and any other exception maps to UnknownError.
            Assert.Equal("DocumentNotExistError", ErrorType(new EProcComException(new SoapException("Document does not exist: X", SoapException.ServerFaultCode))));
            Assert.Equal("WebServiceAuthenticationError", ErrorType(new EProcComException(new SoapException("Unauthorised", SoapException.ServerFaultCode))));
            Assert.Equal("InvalidXmlError", ErrorType(new EProcComException(new SoapException("InvalidOrderXml", SoapException.ServerFaultCode))));
            Assert.Equal("InvalidXmlError", ErrorType(new EProcComException(new XmlException("not XML"))));
            Assert.Equal("UnknownError", ErrorType(new EProcComException(new InvalidOperationException("other"))));
        }
    }
}
