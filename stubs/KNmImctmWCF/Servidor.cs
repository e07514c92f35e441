// Stand-in for the Kactus application server, which is not here: it hosts the contract
// ServiceReference.IKNmImctmWCF that KNmImctm calls and computes its answers from what it is sent.
// Usage: mono KNmImctmWCF.exe PORT   (net.tcp://localhost:PORT/KNmImctmWCF, runs until ended)
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmImctmBD.ServiceReference;

namespace KNmImctmWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKNmImctmWCF
    {
        private static readonly Dictionary<string, object> paquetes = new Dictionary<string, object>();
        private string usuario;

        public static void Main(string[] args)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IKNmImctmWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + args[0] + "/KNmImctmWCF");
            host.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceThrottlingBehavior { MaxConcurrentSessions = 1000 });
            host.Open();
            Console.WriteLine("KNmImctmWCF escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void ValidarSesion()
        {
            if (usuario == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";

            if (user == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario no válido";
                return 1;
            }

            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarSesion();
            lock (paquetes)
            {
                paquetes[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            object paquete;
            lock (paquetes)
            {
                if (!paquetes.TryGetValue(ProviderName, out paquete))
                {
                    throw new FaultException("Proveedor no existe: " + ProviderName);
                }
            }
            RecsOut = 1;
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            lock (paquetes)
            {
                return string.Join(",", paquetes.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            Console.WriteLine("salida " + usuario + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            Console.WriteLine("empresa " + usuario + " " + pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();

            if (Convert.ToString(pDataIN[0]) == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia vacía";
                return 1;
            }

            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
