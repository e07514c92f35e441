// Does the Delphi host's part: loads KNmImctm as its application server and calls it.
// Usage: mono Cliente.exe HOST:PORT USER
using System;
using KNmImctmBD;

namespace Cliente
{
    public class Cliente
    {
        public static int Main(string[] args)
        {
            KNmImctm servidor = new KNmImctm();
            object datos;
            string error;

            // args[0] is HOST:PORT and "KNmImctmWCF" is the service name the server listens under;
            // ProgramLogin then opens the session that the later calls need.
            servidor.Set_Appserver(args[0], "KNmImctmWCF");
            // ProgramLogin returns 1 when the login fails, with the reason left in error.
            if (servidor.ProgramLogin(new object[] { args[1] }, out datos, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("Sesión iniciada: " + ((object[])datos)[0]);
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());

            // The same object also serves as Midas.IAppServer, and these calls share the session
            // opened above.
            Midas.IAppServer appServer = servidor;
            int errores, registros;
            object ownerData = null;
            object parametros = DBNull.Value;
            // The delta stored under "Empleados" is the packet that AS_GetRecords returns next.
            appServer.AS_ApplyUpdates("Empleados", "1;Ana;Nómina", 0, out errores, ref ownerData);
            Console.WriteLine("Paquete leído: " + appServer.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref ownerData));

            servidor.Dispose();
            return 0;
        }
    }
}
