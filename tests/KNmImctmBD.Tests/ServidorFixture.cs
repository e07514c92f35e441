/*
 * Keeps one server process per test class on a loopback port chosen once in the constructor, so
 * Reiniciar can kill it and start another at the same address that clients already hold.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KNmImctmBD.Tests
{
    // Starts the stand-in application server (stubs/KNmImctmWCF) as its own process on a free port.
    public class ServidorFixture : IDisposable
    {
        private readonly int puerto;

        public Process Proceso { get; private set; }

        public string Direccion
        {
            get { return "localhost:" + puerto; }
        }

        public ServidorFixture()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped so that the
            // server can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Iniciar();
        }

        private void Iniciar()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KNmImctmWCF.exe");
            Proceso = Process.Start(new ProcessStartInfo("mono", exe + " " + puerto) { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the server's first output line, which it writes after its host opens,
            // so no test connects too early.
            Proceso.StandardOutput.ReadLine();
        }

        public void Reiniciar()
        {
            Dispose();
            Iniciar();
        }

        public void Dispose()
        {
            Proceso.Kill();
            Proceso.WaitForExit();
        }
    }
}
