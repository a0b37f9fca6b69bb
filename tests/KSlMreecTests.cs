/*
 * xUnit makes a new instance for each test, so each test gets its own KSlMreec client and an
 * AppServer host on a loopback port that FreePort found free; Dispose aborts that host. Connect
 * points the client at the host, Login also signs in as "ana", and Restart replaces the host so
 * the login is lost while the static Calls log and stored packets remain. The tests check results,
 * out and ref values, how faults surface, and which calls the client repeats after a lost session.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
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
        ServiceHost host;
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
            // Port 0 lets the operating system pick an unused port; stopping the listener frees it
            // for the host.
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

        void Login()
        {
            Connect();
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        }

        /// <summary>Closes the host and opens it again on the same port: the client's session is lost.</summary>
        void Restart()
        {
            // AppServer keeps the logged-in user per session, so the new host faults every call
            // but ProgramLogin until the client signs in again.
            host.Close();
            host = AppServer.AppServer.Open(port);
        }

        static bool Recorded(string line)
        {
            // Calls is static and outlives each host, so it also holds lines from earlier tests;
            // the lock matches the one AppServer takes when adding.
            lock (AppServer.AppServer.Calls)
                return AppServer.AppServer.Calls.Contains(line);
        }

        [Fact]
        public void ProgramLogin_ReturnsServerResultDataAndRefusal()
        {
            Connect();
            object dataOut;
            string error;

            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);

            // An empty name is refused with 1, and AppServer's refusal text comes back in error.
            Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Login refused: no user given", error);
        }

        [Fact]
        public void Calls_BeforeSetAppserverAndAfterDispose_GiveComException()
        {
            // With no address set there is no channel yet; the client reports that as
            // COMException, as it does once disposed.
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());

            Login();
            server.Dispose();
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }

        [Fact]
        public void ApplyUpdates_ThenGetRecords_ReadsThePacketBack()
        {
            Login();
            int errorCount, recsOut;
            object ownerData = "";
            var packet = new byte[] { 1, 2, 3 };

            // AppServer returns null, which reaches the caller as DBNull.Value.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Clientes", packet, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            object parameters = new object[] { 10, "x" };
            // The stored packet comes back; recsOut is the length of the params array AppServer
            // received (two here), ownerData takes CommandText, and parameters returns as "".
            Assert.Equal(packet, server.AS_GetRecords("Clientes", -1, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("SELECT", ownerData);
            Assert.Equal("", parameters);

            parameters = DBNull.Value;
            // DBNull parameters reach AppServer as a one-element array, hence recsOut 1, and a
            // null CommandText comes back as "" in ownerData.
            server.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(1, recsOut);
            Assert.Equal("", ownerData);
        }

        [Fact]
        public void ProviderCalls_ExecuteNamesParamsAndRequests()
        {
            Login();
            int errorCount;
            object ownerData = "", parameters = "";
            server.AS_ApplyUpdates("Ventas", new byte[] { 4 }, -1, out errorCount, ref ownerData);

            server.AS_Execute("Ventas", "UPDATE", ref parameters, ref ownerData);
            Assert.Equal("UPDATE", ownerData);
            // Packets is static, so providers stored by other tests may be listed too; only
            // membership is checked.
            Assert.Contains("Ventas", ((string)server.AS_GetProviderNames()).Split(','));
            Assert.Equal("Ventas", server.AS_GetParams("Ventas", ref ownerData));

            Assert.Equal("a,b", server.AS_DataRequest("Ventas", new object[] { "a", "b" }));
            // DBNull is sent as the one-element array { "" }, which AppServer joins to "".
            Assert.Equal("", server.AS_DataRequest("Ventas", DBNull.Value));
            // A string that is not an array throws InvalidCastException itself, not COMException.
            Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("Ventas", "a"));

            Assert.Equal("fila", server.AS_RowRequest("Ventas", "fila", 3, ref ownerData));
            Assert.Equal(3, ownerData);
        }

        [Fact]
        public void ProgramCalls_ReachTheServerAndReturnItsAnswers()
        {
            Login();
            object dataOut;
            string error;

            // DBNull is sent as { "" }, so Generic echoes that array and returns its length, 1.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);

            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            server.ActualizarSalidas("PROG1");
            Assert.True(Recorded("ana ActualizarSalidas PROG1"));
            server.AsignaEmpresa(new object[] { "EMP1" });
            Assert.True(Recorded("ana AsignaEmpresa [EMP1]"));

            server.BuscarPathProgramaArreglo(new object[] { "p1", "p2" }, "q", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "A/ana/p1?q", "A/ana/p2?q" }, (object[])dataOut);
            // Unlike AS_DataRequest, a non-array argument here gives a COMException whose message
            // names InvalidCastException.
            Assert.Contains("InvalidCastException",
                Assert.Throws<COMException>(() => server.BuscarPathProgramaArreglo("p1", "q", "A", "ana", out dataOut)).Message);

            Assert.Equal(2, server.GenerarRMT(new object[] { "r1", "r2" }));

            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("No SQL statement given", error);
        }

        [Fact]
        public void ServerFault_ReachesTheCallerWithItsText()
        {
            Connect();
            // With no login AppServer throws a FaultException; its text becomes the COMException
            // message unchanged.
            var fault = Assert.Throws<COMException>(() => server.AS_GetProviderNames());
            Assert.Equal("No login in this session: AS_GetProviderNames refused", fault.Message);
        }

        [Fact]
        public void LostSession_ReconnectsAndLogsInAgainWhereTheCodeRetries()
        {
            Login();
            object parameters = "", ownerData = "", dataOut;
            string error;
            int recsOut;

            Restart();
            // This read still succeeds after the restart and ownerData shows CommandText, so the
            // client reconnected, logged in again and repeated the call.
            server.AS_GetRecords("Compras", -1, out recsOut, 0, "SELECT", ref parameters, ref ownerData);
            Assert.Equal("SELECT", ownerData);

            // A timed-out update or statement may already have run: the session is rebuilt, but
            // neither is sent again.
            Restart();
            int errorCount;
            Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(
                () => server.AS_ApplyUpdates("Pagos", new byte[] { 5 }, -1, out errorCount, ref ownerData)).Message);
            // The update was not resent: nothing was stored under "Pagos", while the rebuilt
            // session answers AS_GetProviderNames.
            Assert.DoesNotContain("Pagos", ((string)server.AS_GetProviderNames()).Split(','));

            Restart();
            Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(
                () => server.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error)).Message);
            Assert.False(Recorded("ana EjecutarSQL [SELECT 2]"));

            Restart();
            // The login itself returns 0, while error still carries TimeoutException's default
            // message.
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new TimeoutException().Message, error);

            Login();
            Restart();
            // Generic is not repeated either once its session is lost.
            Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(() => server.Generic(DBNull.Value, out dataOut)).Message);
        }
    }
}
