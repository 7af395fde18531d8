/*
 * Builds a request for the test address with the shared proxy and hands it to
 * HttpConnectionResult, which runs it on a background thread and records the shared online state.
 */
namespace SYMETRO.WebServices {
    using System.Net;
    using System;


    public class HttpConnectionTest : IConnectionTest {
        public SYMETRO.WebServices.IConnectionResult TestInternetConnection(Uri testUri) {
            // GetWebProxy can throw InvalidProxySettingsException here, before any thread is
            // started.
            WebRequest request = WebRequest.Create(testUri);
            request.Proxy = SYMETRO.WebServices.InternetConnection.Instance.GetWebProxy();
            // Returns at once; callers poll Done or block on Result.
            return new HttpConnectionResult(request);
        }
    }
}
