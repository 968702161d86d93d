/*
 * Tests GetCAN, which looks up a customer account number by posting a SOAP GetLicenseInfo request
 * to the address taken from QBENV_InProdRegEnv. Serve starts a loopback HTTP listener, points that
 * variable at it and answers one request with an envelope that wraps the given result XML. The
 * assembly attribute turns off parallel test runs, because these tests share that process-wide
 * variable and the static request counter, and the other test classes share singletons.
 */
using InProductRegistration;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HomeBase.Tests
{
    public class RegisterProductTests
    {
        private static int requests;

        // Serves one SOAP GetLicenseInfo answer on loopback, where QBENV_InProdRegEnv points.
        private static HttpListener Serve(string inner)
        {
            // Binding to port 0 lets the system pick a free port, and the probe is stopped so
            // HttpListener can take that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Environment.SetEnvironmentVariable("QBENV_InProdRegEnv", url.TrimEnd('/'));
            // The result XML is escaped, so it travels as the text of GetLicenseInfoResult rather
            // than as child elements.
            string body = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<GetLicenseInfoResponse xmlns=\"http://registration.services.example/\"><GetLicenseInfoResult>"
                + SecurityElement.Escape(inner) + "</GetLicenseInfoResult></GetLicenseInfoResponse></soap:Body></soap:Envelope>";
            // Only one request is served. The task counts it and checks that the posted body
            // carries the license number with its dash removed, so "1234-5678" is sent as
            // 12345678.
            Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                requests++;
                Assert.Contains("<licenseNum>12345678</licenseNum>", new StreamReader(context.Request.InputStream).ReadToEnd());
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });
            return listener;
        }

        [Fact]
        public void GetCANReturnsTheCustomerAccountNumberOnCodeZero()
        {
            // Code 0 means success, so the CustomerAccountNum from the result is returned.
            using (Serve("<Result><Code>0</Code><Text>OK</Text><CustomerAccountNum>556677</CustomerAccountNum></Result>"))
            {
                Assert.Equal("556677", RegisterProduct.GetCAN("1234-5678", "111-222"));
            }
        }

        [Fact]
        public void GetCANReturnsEmptyOnANonZeroCode()
        {
            // A non-zero code gives an empty string, even though the result still holds an account
            // number.
            using (Serve("<Result><Code>3</Code><Text>Unknown license</Text><CustomerAccountNum>556677</CustomerAccountNum></Result>"))
            {
                Assert.Equal(string.Empty, RegisterProduct.GetCAN("1234-5678", "111-222"));
            }
        }

        [Fact]
        public void GetCANSendsNothingWithoutALicenseNumber()
        {
            // An empty license number returns null, and the unchanged counter shows that no
            // request reached the listener.
            using (Serve("<Result><Code>0</Code><CustomerAccountNum>556677</CustomerAccountNum></Result>"))
            {
                int before = requests;
                Assert.Null(RegisterProduct.GetCAN("", "111-222"));
                Assert.Equal(before, requests);
            }
        }
    }
}
