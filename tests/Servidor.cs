using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Mono's net.tcp channels are not safe with sessions of several servers open at once in one process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmMbeicBD.Tests
{
    /// <summary>
    /// Runs the application server stand-in in its own process on a free port of this machine,
    /// and keeps the lines it prints.
    /// </summary>
    public sealed class Servidor : IDisposable
    {
        public readonly string Puerto;
        private readonly List<string> Lineas = new List<string>();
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
            Veces("escuchando", antes + 1);
            Thread.Sleep(250);
        }

        /// <summary>
        /// How many lines hold the text, once at least the expected number have come or 20 s have passed.
        /// </summary>
        public int Veces(string texto, int esperadas = 0)
        {
            for (int i = 0; ; i++)
            {
                int veces;
                lock (Lineas)
                {
                    veces = Lineas.FindAll(l => l.Contains(texto)).Count;
                }
                if (veces >= esperadas || i == 200)
                {
                    return veces;
                }
                Thread.Sleep(100);
            }
        }

        public void Detener()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        /// <summary>
        /// Mono's net.tcp listener now and then loses a connection that comes about 100 ms after
        /// the one before, and that client waits forever; so each new channel waits a little first.
        /// </summary>
        public void Abrir(KNmMbeic kactus)
        {
            Thread.Sleep(250);
            kactus.Set_Appserver("localhost", Puerto);
        }

        public KNmMbeic Canal()
        {
            var kactus = new KNmMbeic();
            Abrir(kactus);
            return kactus;
        }

        public KNmMbeic Conectar(string usuario = "ana", string clave = "secreto")
        {
            var kactus = Canal();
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
