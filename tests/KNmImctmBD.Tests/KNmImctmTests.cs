/*
 * Tests KNmImctm against the server process that ServidorFixture keeps for this class, so all
 * tests here share one server. Provider packets stored by one test stay visible to the others, and
 * a Reiniciar drops the connection and session of every client. Most tests log in through Conectar
 * and compare what the server computes from the arguments it received. The others read the
 * server's output, expect server faults to arrive as COMException with the fault text, and check
 * what a client does after a restart or after Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xunit;

namespace KNmImctmBD.Tests
{
    public class KNmImctmTests : IClassFixture<ServidorFixture>
    {
        private readonly ServidorFixture servidor;

        public KNmImctmTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Logs in as "ana" and ignores ProgramLogin's result, so a failed login only shows up as a
        /// "Sesión no iniciada" fault on this client's first later call.
        /// </summary>
        private KNmImctm Conectar()
        {
            KNmImctm cliente = new KNmImctm();
            object datos;
            string error;

            cliente.Set_Appserver(servidor.Direccion, "KNmImctmWCF");
            cliente.ProgramLogin(new object[] { "ana" }, out datos, out error);
            return cliente;
        }

        /// <summary>
        /// Reads the next line the server writes, since the fixture has already read the startup
        /// line; the ten-second wait makes the test fail instead of hang when no line comes.
        /// </summary>
        private string LineaDelServidor()
        {
            Task<string> linea = servidor.Proceso.StandardOutput.ReadLineAsync();
            Assert.True(linea.Wait(10000));
            return linea.Result;
        }

        [Fact]
        public void SetAppserverYProgramLogin()
        {
            KNmImctm cliente = new KNmImctm();
            object datos;
            string error;

            cliente.Set_Appserver(servidor.Direccion, "KNmImctmWCF");
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario no válido", error);
            // Reiniciar replaces the server process, so this client's connection is gone, and the
            // test expects ProgramLogin to report 1 instead of reconnecting.
            servidor.Reiniciar();
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
        }

        [Fact]
        public void LlamadasDelProveedorMidas()
        {
            Midas.IAppServer cliente = Conectar();
            int errores, registros;
            object ownerData = null;
            object parametros = new object[] { "p" };

            // The server returns null here and the caller is expected to see DBNull.Value; the
            // delta stays stored under "Empleados" for AS_GetRecords to return.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Empleados", "1;Ana", 0, out errores, ref ownerData));
            Assert.Equal("1;Ana", cliente.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref ownerData));
            Assert.Equal(1, registros);
            // Names arrive joined by commas, and other tests such as the "Nulos" one may already
            // have added providers to the shared server, hence Contains instead of Equal.
            Assert.Contains("Empleados", ((string)cliente.AS_GetProviderNames()).Split(','));
            Assert.Equal("Empleados", cliente.AS_GetParams("Empleados", ref ownerData));
            Assert.Equal("fila", cliente.AS_RowRequest("Empleados", "fila", 0, ref ownerData));
            Assert.Equal("a,b", cliente.AS_DataRequest("Empleados", new object[] { "a", "b" }));
            // The server overwrites Params with CommandText, so parametros comes back as "UPDATE".
            cliente.AS_Execute("Empleados", "UPDATE", ref parametros, ref ownerData);
            Assert.Equal("UPDATE", parametros);
        }

        [Fact]
        public void DBNullYNullSeEnvianVacios()
        {
            KNmImctm cliente = Conectar();
            int errores, registros;
            object ownerData = null;
            object parametros = DBNull.Value;
            object salida;

            cliente.AS_ApplyUpdates("Nulos", "x", 0, out errores, ref ownerData);
            // A null CommandText and DBNull Params go out, and parametros is expected back as an
            // empty string.
            Assert.Equal("x", cliente.AS_GetRecords("Nulos", -1, out registros, 0, null, ref parametros, ref ownerData));
            Assert.Equal("", parametros);
            // DBNull sent in place of an array is expected to arrive as { "" }: the server joins
            // it to "", and Generic returns its length 1 and echoes it.
            Assert.Equal("", cliente.AS_DataRequest("Nulos", DBNull.Value));
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void Generic()
        {
            object salida;

            Assert.Equal(2, Conectar().Generic(new object[] { "a", 7 }, out salida));
            Assert.Equal(new object[] { "a", 7 }, salida);
        }

        [Fact]
        public void GenerarRMT()
        {
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { "2026", "11", "RMT" }));
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            object salida;

            // The server appends a space and pStParams to each program name, so "NmNomina" becomes
            // "NmNomina -e"; the user arguments play no part.
            Conectar().BuscarPathProgramaArreglo(new object[] { "NmNomina", "NmLiquida" }, "-e", "A", "ana", out salida);
            Assert.Equal(new object[] { "NmNomina -e", "NmLiquida -e" }, salida);
        }

        [Fact]
        public void EjecutarSQL()
        {
            KNmImctm cliente = Conectar();
            object salida;
            string error;

            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, salida);
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("Sentencia vacía", error);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            // Server and test run on one machine, so a one-minute window around the local clock is
            // enough.
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresaYActualizarSalidas()
        {
            KNmImctm cliente = Conectar();

            // The server prints "empresa", then the session user and the first item; "ana" comes
            // from Conectar.
            cliente.AsignaEmpresa(new object[] { "E01" });
            Assert.Equal("empresa ana E01", LineaDelServidor());
            cliente.ActualizarSalidas("NmNomina");
            Assert.Equal("salida ana NmNomina", LineaDelServidor());
        }

        [Fact]
        public void FallasDelServidorLleganComoCOMException()
        {
            KNmImctm sinSesion = new KNmImctm();
            int registros;
            object parametros = "";
            object ownerData = null;

            // Set_Appserver without ProgramLogin leaves the server session with no user, so this
            // call faults.
            sinSesion.Set_Appserver(servidor.Direccion, "KNmImctmWCF");
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => sinSesion.BuscarFechaServidor()).Message);
            // A provider that was never stored gives a fault, which is expected as a COMException
            // with the same message.
            COMException ex = Assert.Throws<COMException>(() => Conectar().AS_GetRecords("NoExiste", -1, out registros, 0, "", ref parametros, ref ownerData));
            Assert.Equal("Proveedor no existe: NoExiste", ex.Message);
        }

        [Fact]
        public void ReconectaEIniciaSesionTrasPerderLaConexion()
        {
            KNmImctm sql = Conectar();
            KNmImctm proveedor = Conectar();
            KNmImctm execute = Conectar();
            int errores;
            object parametros = "";
            object ownerData = null;
            object salida;
            string error;

            // The new process has no sessions, yet the test expects EjecutarSQL and
            // AS_ApplyUpdates to reconnect and log in again on their own, while AS_Execute raises
            // COMException.
            servidor.Reiniciar();
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(DBNull.Value, proveedor.AS_ApplyUpdates("Empleados", "1;Ana", 0, out errores, ref ownerData));
            Assert.Throws<COMException>(() => execute.AS_Execute("Empleados", "UPDATE", ref parametros, ref ownerData));
        }

        [Fact]
        public void DisposeCierraLaConexion()
        {
            KNmImctm cliente = Conectar();

            // Unlike after a restart, a call after Dispose is expected to fail instead of
            // reconnecting.
            cliente.Dispose();
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }
    }
}
