/*
 * Runs one connectivity probe on a below-normal-priority thread that the constructor starts, so
 * the caller gets this object back at once and can poll it or wait on it. The probe reads the
 * whole response body. It stores success or failure locally and also writes it to the shared
 * InternetConnection state, and on failure it classifies the exception into a ProxyServerStatus.
 */
namespace SYMETRO.WebServices {
    using System.Net;
    using System.Threading;
    using System.IO;
    using System;
    
    
    public class HttpConnectionResult : SYMETRO.WebServices.IConnectionResult {

        private Thread thread;

        private WebRequest request;

        private bool result;

        private ProxyServerStatus proxyStatus;

        internal HttpConnectionResult(WebRequest request) {
            this.request = request;
            this.thread = new Thread(new ThreadStart(this.TestInternet));
            this.thread.Priority = ThreadPriority.BelowNormal;
            this.thread.Start();
        }

        private void TestInternet() {
            try {
                using (StreamReader sr = new StreamReader(this.request.GetResponse().GetResponseStream())) {
                    sr.ReadToEnd();
                }
                this.result = true;
                InternetConnection.Instance.InternetState = SYMETROInternetState.Online;
            }
            catch (System.Exception ex) {
                this.proxyStatus = SYMETRO.WebServices.InternetConnection.GetProxyServerStatus(ex);
                InternetConnection.Instance.InternetState = SYMETROInternetState.Offline;
                this.result = false;
            }
        }

        public bool Done {
            get {
                // Waits at most 100 ms, so polling Done never blocks for long.
                this.thread.Join(100);
                return (this.thread.ThreadState == ThreadState.Stopped);
            }
        }

        public bool Result {
            get {
                // Blocks until the probe thread finishes, however long the request takes.
                this.thread.Join();
                return this.result;
            }
        }

        public ProxyServerStatus ProxyStatus {
            get {
                this.thread.Join();
                return this.proxyStatus;
            }
        }
    }
}
