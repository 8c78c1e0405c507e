using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KNmMbeicBD.Tests
{
    /// <summary>
    /// Runs the application server stand-in in its own process on a free port of this machine,
    /// and keeps the lines it prints.
    /// </summary>
    public sealed class Servidor : IDisposable
    {
        public readonly string Puerto;
        public readonly List<string> Lineas = new List<string>();
        private Process proceso;

        public Servidor()
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            int antes = Veces("escuchando");
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe");
            proceso = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + Puerto) { UseShellExecute = false, RedirectStandardOutput = true } };
            proceso.OutputDataReceived += (s, e) => { lock (Lineas) { if (e.Data != null) Lineas.Add(e.Data); } };
            proceso.Start();
            proceso.BeginOutputReadLine();
            for (int i = 0; i < 200 && Veces("escuchando") == antes; i++)
            {
                Thread.Sleep(100);
            }
        }

        public int Veces(string texto)
        {
            lock (Lineas)
            {
                return Lineas.FindAll(l => l.Contains(texto)).Count;
            }
        }

        public void Detener()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        public KNmMbeic Conectar(string usuario = "ana", string clave = "secreto")
        {
            var kactus = new KNmMbeic();
            kactus.Set_Appserver("localhost", Puerto);
            object salida;
            string error;
            kactus.ProgramLogin(new object[] { usuario, clave }, out salida, out error);
            return kactus;
        }

        public void Dispose()
        {
            Detener();
        }
    }
}
