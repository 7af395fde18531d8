/*
 * Tests the service calls end to end against a Python stub server that xUnit starts once for the
 * test class and stops after its last test. The fixture finds the stubs folder by walking up from
 * the test binaries and copies the sample inbox into a fresh temporary folder. It backdates one
 * document and starts the stub with two accounts and proxy credentials. It waits for the stub's
 * first output line before any test runs. Each test builds its own factory, but all of them share
 * the stub's inbox and outbox.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using SYMETRO.ComInterface;
using Xunit;

namespace SYMETRO.Tests
{
    /// <summary>
    /// Runs stubs/eproc_service.py on a free loopback port, over a temporary copy of its sample inbox
    /// in which ORD-1001 was received in 2020, and an empty outbox.
    /// </summary>
    public class StubFixture : IDisposable
    {
        /// <summary>
        /// Address ends with a slash and also serves as the proxy address; Url adds the service
        /// path to it.
        /// </summary>
        public readonly string Root, Address, Url, Inbox, Outbox;
        private readonly string temp;
        private readonly Process process;

        public StubFixture()
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "stubs", "eproc_service.py")))
            {
                // BaseDirectory ends with a separator, and GetDirectoryName of a path with a
                // trailing separator returns that same directory; trimming first makes each step
                // go up one level, so /repo/bin/ becomes /repo.
                Root = Path.GetDirectoryName(Root.TrimEnd(Path.DirectorySeparatorChar));
            }
            // The N format gives 32 hex digits without hyphens, so each fixture gets its own
            // folder, which Dispose deletes as a whole.
            temp = Path.Combine(Path.GetTempPath(), "eproc-" + Guid.NewGuid().ToString("N"));
            Inbox = Path.Combine(temp, "inbox");
            Outbox = Path.Combine(temp, "outbox");
            Directory.CreateDirectory(Inbox);
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "stubs", "inbox")))
            {
                File.Copy(file, Path.Combine(Inbox, Path.GetFileName(file)));
            }
            // Backdated so that the date-filter test can expect ORD-1001 to drop out of an index
            // from 2024 while INV-2001 stays.
            File.SetLastWriteTimeUtc(Path.Combine(Inbox, "ORD-1001.xml"), new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));

            int port = ConnectionTests.FreePort();
            Address = "http://127.0.0.1:" + port + "/";
            Url = Address + "eproc";
            // Accounts are passed as user:password; bursar is used only by the password test, so
            // changing its password leaves school:secret working for the others.
            ProcessStartInfo start = new ProcessStartInfo("python3", string.Format(
                "\"{0}\" --port {1} --account school:secret --account bursar:old --proxy-user proxyuser:proxypass --inbox \"{2}\" --outbox \"{3}\"",
                Path.Combine(Root, "stubs", "eproc_service.py"), port, Inbox, Outbox));
            // Redirecting the streams requires UseShellExecute to be false.
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            process = Process.Start(start);
            // Standard error is read asynchronously and discarded, so a full pipe buffer cannot
            // block the stub.
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginErrorReadLine();
            // The stub prints its address once it listens.
            if (process.StandardOutput.ReadLine() == null)
            {
                // A null line means standard output closed before the stub printed anything.
                throw new InvalidOperationException("stubs/eproc_service.py did not start");
            }
        }

        public void Dispose()
        {
            // Waiting for exit lets the process release the temporary files before the folder is
            // deleted.
            process.Kill();
            process.WaitForExit();
            Directory.Delete(temp, true);
        }
    }

    public class StubServiceTests : ConnectionTests, IClassFixture<StubFixture>
    {
        private readonly StubFixture stub;

        public StubServiceTests(StubFixture stub)
        {
            this.stub = stub;
        }

        private static XmlNodeList Summaries(string index)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(index);
            // This absolute path takes only DocumentSummary elements directly under the Index
            // root.
            return doc.SelectNodes("/Index/DocumentSummary");
        }

        private static string[] Ids(string index)
        {
            // Sorted so the assertions do not depend on the order in which the stub lists
            // documents.
            return Summaries(index).Cast<XmlNode>().Select(s => s["DocumentID"].InnerText).OrderBy(id => id).ToArray();
        }

        private static string Processed(string index, string id)
        {
            // Single throws if the ID is missing or appears twice.
            return Summaries(index).Cast<XmlNode>().Single(s => s["DocumentID"].InnerText == id)["Processed"].InnerText;
        }

        [Fact]
        public void FetchIndexListsTheInbox()
        {
            using (EProcServiceFactory factory = new EProcServiceFactory())
            {
                EProcService service = factory.Add(stub.Url, "school", "secret");
                Assert.Equal(new[] { "INV-2001", "ORD-1001" }, Ids(service.FetchIndex()));
                Assert.Equal(new[] { "INV-2001" }, Ids(service.FetchIndexFromDate(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc))));
            }
        }

        [Fact]
        public void FetchDocReturnsTheDocument()
        {
            using (EProcServiceFactory factory = new EProcServiceFactory())
            {
                EProcService service = factory.Add(stub.Url, "school", "secret");
                Assert.Equal(File.ReadAllText(Path.Combine(stub.Inbox, "INV-2001.xml")), service.FetchDoc("INV-2001"));
                Assert.Equal("DocumentNotExistError", ErrorType(Assert.Throws<EProcComException>(() => service.FetchDoc("NONE-1"))));
            }
        }

        [Fact]
        public void UpdateDocumentStatusAndResetAll()
        {
            using (EProcServiceFactory factory = new EProcServiceFactory())
            {
                EProcService service = factory.Add(stub.Url, "school", "secret");
                Assert.True(service.UpdateDocumentStatus("ORD-1001", true));
                Assert.Equal("true", Processed(service.FetchIndex(), "ORD-1001"));
                // ResetAll clears the flag again, so the other tests that share this stub see
                // ORD-1001 as unprocessed.
                Assert.True(service.ResetAll());
                Assert.Equal("false", Processed(service.FetchIndex(), "ORD-1001"));
            }
        }

        [Fact]
        public void SendOrderReachesTheOutbox()
        {
            using (EProcServiceFactory factory = new EProcServiceFactory())
            {
                EProcService service = factory.Add(stub.Url, "school", "secret");
                string order = File.ReadAllText(Path.Combine(stub.Root, "stubs", "order.xml"));
                Assert.True(service.SendOrder(order));
                // Only this test sends an order, so the shared outbox is expected to hold exactly
                // one file, with text equal to the order sent.
                Assert.Equal(order, File.ReadAllText(Assert.Single(Directory.GetFiles(stub.Outbox))));
                Assert.Equal("InvalidXmlError", ErrorType(Assert.Throws<EProcComException>(() => service.SendOrder("<MC_Order_Confirm>"))));
            }
        }

        [Fact]
        public void ChangePasswordRetiresTheOldOne()
        {
            // A second factory is needed because a factory returns its existing service for a URL,
            // which would already hold the new password.
            using (EProcServiceFactory factory = new EProcServiceFactory())
            using (EProcServiceFactory other = new EProcServiceFactory())
            {
                EProcService service = factory.Add(stub.Url, "bursar", "old");
                Assert.NotEqual("old", service.ChangePassword());
                Assert.Equal(2, Ids(service.FetchIndex()).Length);
                EProcService stale = other.Add(stub.Url, "bursar", "old");
                Assert.Equal("WebServiceAuthenticationError", ErrorType(Assert.Throws<EProcComException>(() => stale.FetchIndex())));
                // After the password change, setting any other password on the live service also
                // fails to authenticate.
                service.SetWebServiceCredentials("bursar", "wrong");
                Assert.Equal("WebServiceAuthenticationError", ErrorType(Assert.Throws<EProcComException>(() => service.FetchIndex())));
            }
        }

        [Fact]
        public void ServiceTestPasses()
        {
            using (EProcServiceFactory factory = new EProcServiceFactory())
            {
                Assert.True(factory.Add(stub.Url, "school", "secret").Test());
            }
        }

        [Fact]
        public void ConnectionTestThroughAuthenticatingProxy()
        {
            // The stub's own address acts as a proxy that demands the credentials given with
            // --proxy-user; without them, the test fails with ProxyAuthenticationError.
            InternetConnection connection = new InternetConnection();
            connection.UseProxy = true;
            connection.UseDefaultProxy = false;
            connection.CustomProxyUrl = stub.Address;
            Assert.Equal("ProxyAuthenticationError", ErrorType(Assert.Throws<EProcComException>(() => connection.Test())));
            connection.SetNetworkCredentials("proxyuser", "proxypass", "");
            Assert.True(connection.Test());
        }
    }
}
