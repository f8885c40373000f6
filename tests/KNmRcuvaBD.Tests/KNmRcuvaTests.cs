/*
 * Tests drive KNmRcuva the way a COM caller would, against an in-process Server listening on
 * loopback. One static server serves most tests, and each test logs in through its own client.
 * Connect, Apply and GetRecords wrap the login, the writing of rows to a provider and the reading
 * of all its rows. The provider store belongs to the whole server, not to a session, so each test
 * writes under its own provider name to stay clear of the others. One test starts a private server
 * with a one-second idle limit to see how clients behave after their connections are dropped.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using KNmRcuvaBD;
using KNmRcuvaServer;
using Xunit;

namespace KNmRcuvaBD.Tests
{
    // Drives KNmRcuva as a COM client does, against the stand-in Kactus server started in-process.
    public class KNmRcuvaTests
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Server.Port reads back. Being static,
        /// this one server and its provider store are shared by every test in the class, and the
        /// 600-second receive timeout keeps connections alive through the run.
        /// </summary>
        static readonly Server server = Server.Start(0, 600);

        /// <summary>
        /// The login result is ignored, so a refused login (empty user) still yields the client.
        /// The lost-session test relies on this to hold a client whose last login failed.
        /// </summary>
        static KNmRcuva Connect(Server target, string user = "ana")
        {
            KNmRcuva kactus = new KNmRcuva();
            kactus.Set_Appserver("localhost", target.Port.ToString());
            object dataOut;
            string error;
            kactus.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
            return kactus;
        }

        static void Apply(KNmRcuva kactus, string provider, params object[] rows)
        {
            int errorCount;
            object ownerData = null;
            kactus.AS_ApplyUpdates(provider, rows, 0, out errorCount, ref ownerData);
        }

        /// <summary>
        /// A Count of -1 asks for every row. The assert checks that RecsOut matches the rows
        /// actually returned. parameters is ref because the client may rewrite it, and the tests
        /// below expect an empty string back.
        /// </summary>
        static object[] GetRecords(KNmRcuva kactus, string provider, ref object parameters)
        {
            int recsOut;
            object ownerData = null;
            object[] rows = (object[])kactus.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(rows.Length, recsOut);
            return rows;
        }

        [Fact]
        public void ProgramLogin_ReturnsTheUserOrTheServersError()
        {
            KNmRcuva kactus = new KNmRcuva();
            kactus.Set_Appserver("localhost", server.Port.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            // A second login on the same client with an empty user gives result 1 and the server's
            // message in error, not an exception.
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Equal("Usuario no valido", error);
        }

        [Fact]
        public void Generic_SendsTheArrayAndDBNullAsAnEmptyString()
        {
            KNmRcuva kactus = Connect(server);
            object dataOut;
            Assert.Equal(2, kactus.Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { "a", 7 }, (object[])dataOut);
            // DBNull.Value must reach the server as a one-element array holding an empty string,
            // since Generic echoes its input and returns its length, 1.
            Assert.Equal(1, kactus.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersClock()
        {
            // The server's clock is DateTime.Now on this same machine, so a minute either way
            // easily covers the round trip.
            Assert.InRange(Connect(server).BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_ReachTheServer()
        {
            KNmRcuva kactus = Connect(server);
            // The in-process server writes these two calls to Console. Swapping Console.Out
            // captures them, and the finally puts the real writer back even if a call throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                kactus.ActualizarSalidas("NM001");
                kactus.AsignaEmpresa(new object[] { "EMP7" });
            }
            finally { Console.SetOut(console); }
            Assert.Contains("ActualizarSalidas NM001", output.ToString());
            Assert.Contains("AsignaEmpresa EMP7", output.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsTheProgramsThenTheStrings()
        {
            object dataOut;
            Connect(server).BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p", "t", "u", out dataOut);
            Assert.Equal(new object[] { "NM001", "NM002", "p", "t", "u" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheCount()
        {
            Assert.Equal(3, Connect(server).GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheDataOrTheServersError()
        {
            KNmRcuva kactus = Connect(server);
            object dataOut;
            string error;
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia vacia", error);
        }

        [Fact]
        public void DiasTrabajados_CountsTheDays()
        {
            object dataOut;
            // The server returns (end - start).Days + 1. January 1 to January 31 is 30 days apart,
            // giving 31 with both ends counted.
            object[] dates = { new DateTime(2026, 1, 1), new DateTime(2026, 1, 31) };
            Assert.Equal(31, Connect(server).DiasTrabajados(dates, out dataOut));
            Assert.Equal(dates, (object[])dataOut);
        }

        [Fact]
        public void AS_ApplyUpdates_ReturnsDBNullForTheServersNull()
        {
            int errorCount;
            object ownerData = null;
            object[] rows = { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
            Assert.Same(DBNull.Value, Connect(server).AS_ApplyUpdates("dspAplicar", rows, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void AS_GetRecords_ReturnsTheRowsForScalarAndDBNullParams()
        {
            KNmRcuva kactus = Connect(server);
            Apply(kactus, "dspLeer", new object[] { 1, "Ana" }, new object[] { 2, "Luis" });
            // A scalar and DBNull.Value both come back in parameters as an empty string, while the
            // rows come back the same either way.
            object parameters = 5;
            Assert.Equal(new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, GetRecords(kactus, "dspLeer", ref parameters));
            Assert.Equal("", parameters);
            parameters = DBNull.Value;
            Assert.Equal(2, GetRecords(kactus, "dspLeer", ref parameters).Length);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_GetProviderNames_ListsTheProviders()
        {
            KNmRcuva kactus = Connect(server);
            // Contains rather than equality, because other tests add their own providers to the
            // shared server.
            Apply(kactus, "dspNombres", "fila");
            Assert.Contains("dspNombres", ((string)kactus.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetParams_ReturnsTheProvidersRowCount()
        {
            KNmRcuva kactus = Connect(server);
            Apply(kactus, "dspParams", "a", "b");
            object ownerData = null;
            Assert.Equal(2, kactus.AS_GetParams("dspParams", ref ownerData));
        }

        [Fact]
        public void AS_DataRequest_ReturnsTheDataAndDBNullAsAnEmptyString()
        {
            KNmRcuva kactus = Connect(server);
            Assert.Equal(new object[] { "x", 1 }, (object[])kactus.AS_DataRequest("dspDatos", new object[] { "x", 1 }));
            Assert.Equal(new object[] { "" }, (object[])kactus.AS_DataRequest("dspDatos", DBNull.Value));
        }

        [Fact]
        public void AS_RowRequest_ReturnsTheRow()
        {
            object ownerData = null;
            Assert.Equal("fila", Connect(server).AS_RowRequest("dspFila", "fila", 0, ref ownerData));
        }

        [Fact]
        public void AS_Execute_ReturnsTheParams()
        {
            object parameters = null, ownerData = null;
            Connect(server).AS_Execute("dspEjecutar", "update t", ref parameters, ref ownerData);
            Assert.Equal("update t", parameters);
        }

        [Fact]
        public void Faults_BecomeCOMExceptionsWithTheServersText()
        {
            object parameters = DBNull.Value;
            // An unknown provider makes the server throw. Dispatch turns that into a fault, and
            // the client must raise it as a COMException carrying the server's text.
            Assert.Equal("Proveedor dspNinguno no existe",
                Assert.Throws<COMException>(() => GetRecords(Connect(server), "dspNinguno", ref parameters)).Message);
            // This client never calls ProgramLogin, so its session is not logged in and any other
            // call faults.
            KNmRcuva kactus = new KNmRcuva();
            kactus.Set_Appserver("localhost", server.Port.ToString());
            Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => kactus.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void LostSession_IsOpenedAgainWithTheLastLogin()
        {
            // A private server with a one-second idle limit, so the four connections can be
            // dropped during the sleep below without disturbing the shared server.
            Server idle = Server.Start(0, 1);
            KNmRcuva records = Connect(idle), sql = Connect(idle), generic = Connect(idle), failed = Connect(idle);
            Apply(records, "dspInactivo", "fila");
            object dataOut;
            string error;
            // The last login of failed is now a refused one, with an empty user.
            failed.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error);
            // 2.5 seconds is past the one-second receive timeout, so the server has closed each of
            // these four connections.
            Thread.Sleep(2500);

            object parameters = DBNull.Value;
            // A new connection gets a new Service that is not logged in. This call succeeding
            // means the client logged in again. The row is still there because rows live in the
            // server-wide store.
            Assert.Equal(new object[] { "fila" }, GetRecords(records, "dspInactivo", ref parameters));
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            // Unlike the two calls above, Generic is expected to surface the idle-time message as
            // a COMException rather than succeed after reconnecting.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => generic.Generic(new object[] { 1 }, out dataOut)).Message);
            // The session is reopened with the refused login, so the server's login error is
            // raised in place of the read.
            Assert.Equal("Usuario no valido", Assert.Throws<COMException>(() => GetRecords(failed, "dspInactivo", ref parameters)).Message);
        }

        [Fact]
        public void Dispose_EndsTheSession()
        {
            KNmRcuva kactus = Connect(server);
            kactus.Dispose();
            // After Dispose a call no longer gets an answer and throws a COMException instead.
            Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
        }
    }
}
