using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using AppServer;
using KGnLogfiBD;
using Xunit;

namespace KGnLogfiBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in server on its own loopback port and calls the proxy through
    /// its COM interfaces, as the desktop client does.
    /// </summary>
    public class KGnLogfiTests : IDisposable
    {
        readonly int port;
        AppServerHost server;
        readonly KGnLogfi proxy = new KGnLogfi();
        IKGnLogfi Client { get { return proxy; } }
        Midas.IAppServer Provider { get { return proxy; } }

        public KGnLogfiTests()
        {
            // Binding to port 0 makes the system pick a free port; the listener is stopped right
            // away so AppServerHost can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = new AppServerHost(port);
            Client.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            proxy.Dispose();
            server.Dispose();
        }

        /// <summary>
        /// Sends the user name and a fixed password as the login array.
        /// </summary>
        int Login(string user, out object data, out string error)
        {
            return Client.ProgramLogin(new object[] { user, "secret" }, out data, out error);
        }

        void Login()
        {
            object data;
            string error;
            Assert.Equal(0, Login("ana", out data, out error));
        }

        /// <summary>
        /// Asserts that the statement succeeded and returns its rows, each as one comma-separated
        /// string.
        /// </summary>
        object[] Sql(params object[] input)
        {
            object data;
            string error;
            Assert.Equal(0, Client.EjecutarSQL(input, out data, out error));
            return (object[])data;
        }

        /// <summary>
        /// Abort ends the hosted service and every server-side session, including the logged-in
        /// user, but not the static database.
        /// </summary>
        void RestartServer()
        {
            server.Dispose();
            server = new AppServerHost(port);
        }

        [Fact]
        public void ProgramLogin_AcceptsAUserAndRefusesAnEmptyOne()
        {
            object data;
            string error;
            Assert.Equal(0, Login("ana", out data, out error));
            Assert.Equal(new object[] { "ana" }, (object[])data);

            Assert.Equal(1, Login("", out data, out error));
            Assert.Contains("user name is empty", error);
        }

        [Fact]
        public void DataProviders_Read()
        {
            Login();
            Sql("CREATE TABLE readers (code TEXT, name TEXT)");
            Sql("INSERT INTO readers VALUES (@p1, @p2), (@p3, @p4)", "C1", "Ana", "C2", "Luis");

            int recsOut;
            object parameters = DBNull.Value, owner = null;
            Assert.Equal("C1,Ana", Provider.AS_GetRecords("readers", 1, out recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);

            Assert.Contains("readers", ((string)Provider.AS_GetProviderNames()).Split(','));
            Assert.Equal("code,name", Provider.AS_GetParams("readers", ref owner));
            Assert.Equal("C2,Luis", Provider.AS_RowRequest("readers", "C2", 0, ref owner));
            Assert.Equal("", Provider.AS_DataRequest("readers", DBNull.Value));
        }

        [Fact]
        public void DataProviders_Write()
        {
            Login();
            Sql("CREATE TABLE writers (code TEXT, name TEXT)");

            int errorCount;
            object owner = null;
            Assert.Equal(DBNull.Value, Provider.AS_ApplyUpdates("writers", "C1,Ana", 0, out errorCount, ref owner));
            Assert.Equal(0, errorCount);
            // One field for a two-column table makes the INSERT fail; the SQLite message is
            // returned as the result and errorCount becomes 1.
            Assert.Contains("values", (string)Provider.AS_ApplyUpdates("writers", "C2", 0, out errorCount, ref owner));
            Assert.Equal(1, errorCount);

            object parameters = "C1";
            Provider.AS_Execute("writers", "DELETE FROM writers WHERE code = @p1", ref parameters, ref owner);
            Assert.Equal(1, owner);
        }

        [Fact]
        public void EjecutarSQL_RunsStatementsAndReportsErrors()
        {
            Login();
            Sql("CREATE TABLE sql_rows (code TEXT, amount INTEGER)");
            Sql("INSERT INTO sql_rows VALUES (@p1, @p2)", "C1", 5);
            // The INTEGER column comes back as text, because each row is joined into one string,
            // so 5 reads as "C1,5".
            Assert.Equal(new object[] { "C1,5" }, Sql("SELECT * FROM sql_rows WHERE amount = @p1", 5));

            object data;
            string error;
            // A failing statement returns 1 with the SQLite message instead of throwing.
            Assert.Equal(1, Client.EjecutarSQL(new object[] { "SELECT * FROM missing_table" }, out data, out error));
            Assert.Contains("missing_table", error);
        }

        [Fact]
        public void BuscarFechaServidor_AnswersTheServerClock()
        {
            Assert.InRange(Client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void SessionServices_ReachTheServer()
        {
            Login();
            object data;
            Client.AsignaEmpresa(new object[] { "ACME" });
            // The result is the number of inputs, and the data is the company set by AsignaEmpresa
            // for this session, followed by the inputs.
            Assert.Equal(2, Client.Generic(new object[] { "a", "b" }, out data));
            Assert.Equal(new object[] { "ACME", "a", "b" }, (object[])data);

            Client.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-x", "A", "ana", out data);
            Assert.Equal(new object[] { "P1.exe -x", "P2.exe -x" }, (object[])data);
            Assert.Equal(3, Client.GenerarRMT(new object[] { 1, 2, 3 }));

            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Client.ActualizarSalidas("P01");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Programs exited by ana: P01", printed.ToString());
        }

        [Fact]
        public void ServerFault_RaisesCOMExceptionWithTheServerText()
        {
            COMException ex = Assert.Throws<COMException>(() => Client.GenerarRMT(new object[] { 1 }));
            Assert.Contains("not logged in", ex.Message);
        }

        [Fact]
        public void Reconnect_LogsInAgainAndRetries()
        {
            Login();
            Sql("CREATE TABLE reconnect (code TEXT)");
            Sql("INSERT INTO reconnect VALUES (@p1)", "C1");

            // After the restart the new server session has no user, so the SELECT succeeds only if
            // the proxy logs in again and retries; the row is still there because the database
            // survives.
            RestartServer();
            Assert.Equal(new object[] { "C1" }, Sql("SELECT * FROM reconnect"));

            RestartServer();
            int recsOut;
            object parameters = DBNull.Value, owner = null;
            // The same recovery through the data-provider interface, this time with an explicit
            // empty CommandText.
            Assert.Equal("C1", Provider.AS_GetRecords("reconnect", -1, out recsOut, 0, "", ref parameters, ref owner));

            object data;
            string error;
            // After the refused login with an empty name, the re-login on restart uses that name,
            // so the refusal text surfaces in the COMException.
            Assert.Equal(1, Login("", out data, out error));
            RestartServer();
            COMException ex = Assert.Throws<COMException>(() => Sql("SELECT * FROM reconnect"));
            Assert.Contains("user name is empty", ex.Message);
        }

        [Fact]
        public void Reconnect_NotRetriedForDataRequestAndLogin()
        {
            Login();
            // A login call after a restart is not retried, so it reports result 0 together with a
            // non-empty error text.
            RestartServer();
            object data;
            string error;
            Assert.Equal(0, Login("ana", out data, out error));
            Assert.NotEmpty(error);

            // Set_Appserver is called again to give the proxy a new channel before the next login.
            Client.Set_Appserver("localhost", port.ToString());
            Login();
            RestartServer();
            // AS_DataRequest is not retried after a restart, and the test expects the proxy's
            // message to contain this text.
            COMException ex = Assert.Throws<COMException>(() => Provider.AS_DataRequest("any", new object[] { "a" }));
            Assert.Contains("tiempo de inactividad", ex.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            // A second Set_Appserver must leave exactly one established connection whose remote
            // port is the server's; the server's own sockets are not counted, since their remote
            // port is the client's.
            Client.Set_Appserver("localhost", port.ToString());
            Assert.Equal(1, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established));
            Login();
            proxy.Dispose();
            // After Dispose, any call through the interfaces is expected to fail with a
            // COMException.
            Assert.Throws<COMException>(() => Client.GenerarRMT(new object[] { 1 }));
        }
    }
}
