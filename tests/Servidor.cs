using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using KNmPnfedBD;

namespace KNmPnfedBD.Tests
{
    /// <summary>Runs the stand-in application server (stubs/AppServer) as its own process.</summary>
    public class Servidor : IDisposable
    {
        public readonly string Puerto;
        private Process proceso;

        public Servidor()
        {
            // Port 0 lets the system choose a free port. The listener is stopped so that the
            // server process can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe");
            proceso = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Puerto) { UseShellExecute = false, RedirectStandardOutput = true });
            // Waits for the server's first output line, which it prints after the host has opened,
            // so no client connects too early.
            proceso.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        /// <summary>What the client does first: Set_Appserver, then ProgramLogin.</summary>
        public KNmPnfed Conectar()
        {
            KNmPnfed server = new KNmPnfed();
            server.Set_Appserver("localhost", Puerto);
            object dataOut;
            string error;
            // The login result is not checked here.
            server.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error);
            return server;
        }
    }
}
