/*
 * Checks service-model helpers outside the table code: authentication mode lookup from names,
 * remote configuration fetched over HTTP, licence module mapping, encryption, hashing and masking,
 * the data tracer, the trace manager and assembly retrievers. The HTTP test runs a local listener
 * on a free loopback port and answers fixed XML bodies chosen by request path. The tracer test
 * redirects the UI trace location into a fresh temp folder and restores it in a finally block. The
 * other tests work only on their own values.
 */
namespace Brironix.ServiceModel.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Brironix.Hashing;
    using Brironix.Hashing.Algorithms;
    using Brironix.Security.Cryptography;
    using Brironix.Security.Cryptography.SHA;
    using Brironix.Security.DataMasking;
    using Brironix.ServiceModel.Hosting.Configuration;
    using Brironix.ServiceModel.Trace;
    using Brironix.ServiceModel.Trace.ClientTracing;
    using Ice.Diagnostics;
    using Ice.Lib.Deployment;
    using Ice.Security;
    using Xunit;

    public class ServicesTests
    {
        [Fact]
        public void Authentication_modes_come_from_the_binding_name()
        {
            // The mode is read from a binding or mode name alone; the last two asserts fix that a
            // username channel and a null name both give Basic.
            Assert.True(Authentication.IsWindows("Windows"));
            Assert.True(Authentication.IsAzureAD("HttpsBinaryAzureChannel"));
            Assert.True(Authentication.IsIdentityProvider("HttpsBinaryIdpChannel"));
            Assert.Equal(AuthenticationMode.Basic, Authentication.GetMode("UsernameSslChannel"));
            Assert.Equal(AuthenticationMode.Basic, Authentication.GetMode(null));
        }

        [Fact]
        public void Idp_and_azure_ad_config_is_fetched_from_the_server()
        {
            var port = GetFreePort();
            var prefix = "http://127.0.0.1:" + port + "/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Serves exactly three requests, one for each Loader call below; any path other
                // than the two configured ones gets a 404 whose body is the text the client must
                // report.
                var serving = Task.Run(() =>
                {
                    for (var i = 0; i < 3; i++)
                    {
                        var context = listener.GetContext();
                        var path = context.Request.Url.PathAndQuery;
                        string body;
                        // The identity-provider request has no query string, while the Azure AD
                        // request adds the tenant as TenantID, so T1 matches here and T2 falls
                        // through to the 404 branch.
                        if (path == "/api/.configuration")
                            body = "<Configuration><IdentityProvider><Enabled>True</Enabled><Endpoint>https://idp.local/</Endpoint><ApiScope>api</ApiScope></IdentityProvider></Configuration>";
                        else if (path == "/api/.configuration?TenantID=T1")
                            body = "<Configuration><AzureADSettings><DirectoryID>dir-1</DirectoryID><WebAppID>web-1</WebAppID></AzureADSettings></Configuration>";
                        else
                            body = null;

                        context.Response.StatusCode = body == null ? 404 : 200;
                        // The failure response also gets a body, because the test asserts that
                        // this body becomes the exception message.
                        var bytes = Encoding.UTF8.GetBytes(body ?? "no such tenant");
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });

                using (var http = new HttpClient())
                {
                    var idp = Loader.GetIdentityProviderConfig(http, prefix);
                    Assert.True(idp.Enabled);
                    Assert.Equal("https://idp.local/", idp.Endpoint);
                    // The served XML has no native client app id, so the loader is expected to
                    // default it to an empty string rather than null.
                    Assert.Equal("", idp.NativeClientAppID);

                    var azure = Loader.GetAzureADConfig(http, prefix, "T1");
                    Assert.Equal("dir-1", azure.DirectoryID);
                    Assert.Equal("web-1", azure.WebAppID);

                    var failure = Assert.Throws<HttpRequestException>(() => Loader.GetAzureADConfig(http, prefix, "T2"));
                    Assert.Equal("no such tenant", failure.Message);
                }

                // Waits up to five seconds for the server loop to finish its third response before
                // the listener is disposed.
                serving.Wait(5000);
            }
        }

        /// <summary>
        /// Binding to port zero lets the operating system choose an unused port; the socket is
        /// stopped so the HTTP listener can take that port.
        /// </summary>
        private static int GetFreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        [Fact]
        public void Licence_ids_and_names()
        {
            // Module codes resolve to licence ids and names come from the module registry; the EB
            // and BP codes share one licence, an unknown code throws, and an unknown id is named
            // by its Guid text.
            var ap = LicenseMapping.GetIceLicense(LicenseMapping.Module.AP);
            Assert.Equal(Erp.License.ErpLicensableModules.AccountsPayable, ap);
            Assert.Equal("AccountsPayable", Ice.License.Module.Instance.GetName(ap));
            Assert.Equal("MultiTenant", Ice.License.Module.Instance.GetName(LicenseMapping.GetIceLicense("IC")));
            Assert.Equal(LicenseMapping.GetIceLicense(LicenseMapping.Module.EB), LicenseMapping.GetIceLicense(LicenseMapping.Module.BP));
            Assert.Throws<Exception>(() => LicenseMapping.GetIceLicense("NOPE"));
            var unknown = Guid.NewGuid();
            Assert.Equal(unknown.ToString(), Ice.License.Module.Instance.GetName(unknown));
        }

        [Fact]
        public void Crypto_hashing_and_masking()
        {
            // Symmetric round trip: the ciphertext must differ from the input and decrypt back to
            // it.
            var cipher = Encryptor.EncryptToBase64String("secret text");
            Assert.NotEqual("secret text", cipher);
            Assert.Equal("secret text", Encryptor.DecryptToString(cipher));

            using (var rsa = new RSACryptoServiceProvider(1024))
            using (var provider = new AsymmetricProvider())
            {
                // Encrypts with the public-key XML only and decrypts with the XML that includes
                // the private key.
                var encrypted = provider.EncryptToBase64String("for the server", rsa.ToXmlString(false));
                Assert.Equal("for the server", provider.Decrypt(encrypted, rsa.ToXmlString(true)));
            }

            // Verification is case-sensitive: the same hash rejects a password that differs only
            // in capitalisation.
            var hash = Hasher.ComputeHash("password");
            Assert.True(Hasher.VerifyHash("password", hash));
            Assert.False(Hasher.VerifyHash("Password", hash));

            var key = Encoding.UTF8.GetBytes("key");
            using (var ours = HmacSha256.Create(key))
            using (var framework = new HMACSHA256(key))
            {
                // The library HMAC must match the framework HMACSHA256 byte for byte for the same
                // key and data.
                Assert.Equal(framework.ComputeHash(Encoding.UTF8.GetBytes("data")), ours.ComputeHash(Encoding.UTF8.GetBytes("data")));
            }

            var a = new MurmurHash3Writer();
            a.BufferWriter.Write("CallState");
            var b = new MurmurHash3Writer();
            b.BufferWriter.Write("CallState");
            // The same input gives the same 64-bit hash from separate writers, and a one-word
            // change gives a different hash.
            Assert.Equal(a.ComputeInt64(), b.ComputeInt64());
            var c = new MurmurHash3Writer();
            c.BufferWriter.Write("CallStack");
            Assert.NotEqual(a.ComputeInt64(), c.ComputeInt64());

            // With these arguments a ten-character value keeps two leading and two trailing
            // characters and its middle becomes four asterisks, so 1234567890 becomes 12****90; a
            // three-character value, too short to keep both ends, comes out as four asterisks
            // only.
            var mask = new CharDataMask(2, 2, '*', 4);
            Assert.Equal("12****90", mask.Apply("1234567890"));
            Assert.Equal("****", mask.Apply("123"));
            Assert.True(mask.IsApplied("12****90"));
        }

        [Fact]
        public void Data_tracer_writes_exports_and_clears_its_xml_trace_file()
        {
            // A unique temp folder keeps each run's trace files apart; the saved location is put
            // back in the finally block.
            var dir = Path.Combine(Path.GetTempPath(), "datatracer-" + Guid.NewGuid().ToString("N"));
            var saved = UserTracer.UITraceFileLocation;
            UserTracer.UITraceFileLocation = Path.Combine(dir, "trace.log");
            try
            {
                // Verbose tracing is on for the mark, the first exception and the packet, and off
                // for the second exception, which must then be missing from the XML.
                DataTracer.TraceVerbose = true;
                DataTracer.WriteMark("first call");
                DataTracer.WriteException(new InvalidOperationException("it failed"));
                DataTracer.WritePacket(new TracePacket("Erp.Proxy.BO.PartImpl", "GetByID", DateTime.Now, 12, new System.Collections.Generic.List<TracePacketElement>(), "System.Void"));
                DataTracer.TraceVerbose = false;
                DataTracer.WriteException(new InvalidOperationException("not written"));

                var xmlFile = Path.Combine(dir, "trace.xml");
                DataTracer.CreateXMLFile(xmlFile);
                var doc = XDocument.Load(xmlFile);
                // The mark opens a named trace group nested inside the root group, and the
                // packet's method name sits directly under the root group.
                Assert.Equal("first call", doc.Root.Element("tracegroup").Element("tracegroup").Attribute("name").Value);
                Assert.Contains("it failed", doc.Root.ToString());
                Assert.DoesNotContain("not written", doc.Root.ToString());
                Assert.Equal("GetByID", doc.Root.Element("tracegroup").Element("tracePacket").Element("methodName").Value);
                var xsl = new System.Xml.Xsl.XslCompiledTransform();
                // The stylesheet is loaded from the same folder as the exported XML, so the export
                // is expected to write it there; the transform must keep the method name in the
                // HTML.
                xsl.Load(Path.Combine(dir, "TracePacket_Default.xsl"));
                var html = new StringWriter();
                xsl.Transform(xmlFile, null, html);
                Assert.Contains("GetByID", html.ToString());

                DataTracer.ClearLog();
                DataTracer.CloseLog();
                // After clearing and closing, the log file on disk must be empty.
                Assert.Equal(0, new FileInfo(DataTracer.LogFileName).Length);
            }
            finally
            {
                // Closes the log again so it is released even when an assertion failed, before the
                // folder is deleted.
                DataTracer.CloseLog();
                UserTracer.UITraceFileLocation = saved;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Trace_manager_writes_to_a_stream_enlisted_after_a_reset()
        {
            var trace = TraceManager.Current;
            var second = new MemoryStream();
            // The sequence runs on a pool thread, and the five-second wait makes the test fail
            // instead of hang if any step blocks.
            var run = Task.Run(() =>
            {
                trace.Flush();
                // A stream is already enlisted when the reset happens; the assertion then shows
                // that a stream enlisted after the reset still receives writes.
                trace.EnlistStream(new MemoryStream());
                trace.ClearAndReset();
                trace.EnlistStream(second);
                trace.Write(new XmlTraceContributor(new XElement("mark", "after reset")));
                // The stream is discharged inside the task, before the test reads its bytes.
                trace.DischargeStream(second);
            });
            Assert.True(run.Wait(5000));
            Assert.Contains("after reset", Encoding.UTF8.GetString(second.ToArray()));
        }

        [Fact]
        public void Assembly_retrievers_find_files_in_order()
        {
            // The folder of the assembly that defines IceRow, taken from its file URI.
            var dir = Path.GetDirectoryName(new Uri(typeof(Ice.IceRow).Assembly.CodeBase).LocalPath);
            var local = new LocalDirectoryAssemblyRetriever(dir);
            // Lookup is by simple name within the folder, and an assembly already loaded comes
            // back as the same instance; a missing name gives null.
            Assert.Same(typeof(Ice.IceRow).Assembly, local.RetrieveAssembly("Brironix.ServiceModel"));
            Assert.Null(local.RetrieveAssembly("NoSuchAssembly"));

            var empty = new LocalDirectoryAssemblyRetriever(Path.GetTempPath());
            // With two retrievers the builder returns a composite, and the Newtonsoft.Json lookup
            // must succeed through it even though the first retriever searches the temp folder.
            var composite = CompositeAssemblyRetriever.BuildSimpleOrCompositeAssemblyRetriever(new IAssemblyRetriever[] { empty, local });
            Assert.IsType<CompositeAssemblyRetriever>(composite);
            Assert.Equal("Newtonsoft.Json", composite.RetrieveAssembly("Newtonsoft.Json").GetName().Name);

            var byFile = new FileNameBasedAssemblyRetriever();
            // This retriever takes a full path without extension, and unlike the directory
            // retriever it throws for a missing file instead of returning null.
            Assert.Same(typeof(Ice.IceRow).Assembly, byFile.RetrieveAssembly(Path.Combine(dir, "Brironix.ServiceModel")));
            Assert.Throws<FileNotFoundException>(() => byFile.RetrieveAssembly(Path.Combine(dir, "NoSuchAssembly")));
        }
    }
}
