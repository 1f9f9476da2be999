using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AppServer;
using Brironix.DMT.Lib;
using Brironix.DMT.UI;
using Xunit;

namespace DMT.Tests
{
    /// <summary>
    /// The application-server stand-in started in-process on a free loopback port, the test handing
    /// user "manager" one DMT licence in company EPIC06 (none when not licensed), and the client folder's
    /// Config\default.sysconfig pointing at it.
    /// </summary>
    internal sealed class DMTServer : IDisposable
    {
        public const string Binding = "HttpsOffloadBinaryUserNameChannel";
        public const string LicenseID = "4b2f6c1e-9a3d-4e57-8c21-0d6f3a9b7e15";

        public static readonly string ClientDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');

        public DMTServer(int recordLimit = 0, bool licensed = true)
        {
            var license = new ServerLicense { LicenseTypeID = new Guid(LicenseID), RecordLimit = recordLimit };
            license.Companies.Add("EPIC06");
            var user = new ServerUser { UserID = "manager", Name = "Manager", Password = "manager", LanguageID = "enu" };
            if (licensed)
            {
                user.Licenses.Add(license.LicenseTypeID);
            }

            user.Companies.Add(new ServerCompany { CompanyID = "EPIC06", Name = "Epic Demo Company", PlantID = "MfgSys", PlantName = "Main Site" });
            this.State = new ServerState(new[] { license }, new[] { user });

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string url = "http://127.0.0.1:" + port + "/ERP/";

            this.Host = new AppServerHost(url, Binding, this.State);
            this.Host.Open();

            string config = Path.Combine(ClientDirectory, "Config");
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "default.sysconfig"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n  <appSettings>\r\n" +
                "    <AppServerURL value=\"" + url + "\" />\r\n" +
                "    <EndpointBinding value=\"" + Binding + "\" />\r\n" +
                "  </appSettings>\r\n</configuration>\r\n");
        }

        public ServerState State { get; }

        public AppServerHost Host { get; }

        public DMTData Data
        {
            get { return DMTSvc.GetData(this.State); }
        }

        /// <summary>
        /// A new session of the program, as the bootstrapper builds it.
        /// </summary>
        public static DMTSession NewSession()
        {
            return new DMTSession { BrironixClientDirectory = ClientDirectory, ProductName = "Brironix DMT", DMTVersion = "1.0.0", HotFix = 0 };
        }

        /// <summary>
        /// Runs the program's no-UI path (NoUiImporter.Run, as the bootstrapper does) with the
        /// given command line and waits for it to complete.
        /// </summary>
        public static NoUiImporter RunNoUI(params string[] args)
        {
            return RunNoUI(new DMTAppPropertiesDocument(), args);
        }

        public static NoUiImporter RunNoUI(DMTAppPropertiesDocument properties, params string[] args)
        {
            var arguments = new Arguments(args);
            var importer = new NoUiImporter(arguments, properties, NewSession());
            using (var done = new ManualResetEventSlim())
            {
                importer.ImportComplete += (s, e) => done.Set();

                // As in a console run, progress reports go to the thread pool.
                var context = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(null);
                try
                {
                    importer.Run();
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(context);
                }

                Assert.True(done.Wait(TimeSpan.FromSeconds(120)), "The no-UI run did not complete.");
            }

            return importer;
        }

        /// <summary>
        /// A new empty work folder.
        /// </summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dmt-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public void Dispose()
        {
            this.Host.Dispose();
        }
    }
}
