using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KSlMreecBD;
using Xunit;

namespace KSlMreecBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in application server on a free loopback port and drives
    /// KSlMreec against it as a COM client would.
    /// </summary>
    public class KSlMreecTests : IDisposable
    {
        readonly int port = FreePort();
        readonly ServiceHost host;
        readonly KSlMreec server = new KSlMreec();

        public KSlMreecTests()
        {
            host = AppServer.AppServer.Open(port);
        }

        public void Dispose()
        {
            host.Abort();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        void Connect()
        {
            server.Set_Appserver("localhost", port.ToString());
        }

        [Fact]
        public void ProgramLogin_ReturnsServerResultDataAndRefusal()
        {
            Connect();
            object dataOut;
            string error;

            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);

            Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Login refused: no user given", error);
        }
    }
}
