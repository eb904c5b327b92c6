// Process-wide setup of the test run, done once before any test: HOME (the app's Personal data folder,
// where Setting.json and the databases go) is a fresh temp folder and TALSARO_SERVER points every server
// address at a free port on 127.0.0.1, where StartPortal() starts the portal stand-in (stubs/Portal) in
// this process the first time a test needs it; it stops when the test run ends.
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace TalsaRo.Tests
{
    static class TestEnvironment
    {
        public static int Port { get; private set; }
        static readonly Lazy<bool> Portal = new Lazy<bool>(Start);

        [ModuleInitializer]
        internal static void Init()
        {
            var home = Directory.CreateTempSubdirectory("talsaro-tests-").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Environment.SetEnvironmentVariable("TALSARO_SERVER", "127.0.0.1:" + Port);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(home, true); } catch (IOException) { } };
        }

        public static void StartPortal() => _ = Portal.Value;

        static bool Start()
        {
            var main = typeof(PortalStub.PortalData).Assembly.EntryPoint;
            new Thread(() => main.Invoke(null, new object[] { new[] { Port.ToString() } })) { IsBackground = true }.Start();
            for (var i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return true; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("The portal stand-in did not start on port " + Port);
        }
    }
}
