using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace IXVEVO.SCCM.Tests
{
    /// <summary>
    /// Starts the stand-in server in-process on a free port of 127.0.0.1, trusts its certificate
    /// alone, and keeps the client's saved settings in a folder of its own.
    /// </summary>
    public class ServerFixture : IAsyncLifetime
    {
        public const string User = "admin";
        public const string Password = "test-password";

        public WebApplication Server { get; private set; }
        public string HostAndPort { get; private set; }

        public async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME",
                Path.Combine(Path.GetTempPath(), "hpsm-tests-" + Guid.NewGuid().ToString("N")));
            HostAndPort = "127.0.0.1:" + FreePort();
            Server = HpsmStub.Build(new[] { "--urls", "https://" + HostAndPort, "--Hpsm:User", User, "--Hpsm:Password", Password });
            string thumbprint = Server.Services.GetRequiredService<X509Certificate2>().Thumbprint;
            ServicePointManager.ServerCertificateValidationCallback =
                (sender, certificate, chain, errors) => certificate != null && new X509Certificate2(certificate).Thumbprint == thumbprint;
            await Server.StartAsync();
        }

        public Task DisposeAsync()
        {
            return Server.StopAsync();
        }

        /// <summary>
        /// A port that nothing listens on once this returns.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
