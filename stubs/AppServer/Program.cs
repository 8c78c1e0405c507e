// Stand-in for the WCF application server behind KNmMbeicBD.ServiceReference.IKNmMbeicWCF: a
// console program that hosts the contract on net.tcp://localhost:<port>/IKNmMbeicWCF, one
// instance per session, and prints one line for each call and one when a session ends. It
// keeps the providers' records in memory and computes every answer from what it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmMbeicBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKNmMbeicWCF, IDisposable
    {
        private static readonly Dictionary<string, List<object>> registros = new Dictionary<string, List<object>>();
        private static readonly Dictionary<string, object[]> parametros = new Dictionary<string, object[]>();
        private readonly List<string> salidas = new List<string>();
        private string usuario;
        private object empresa;

        private static string Texto(object valor)
        {
            var arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{ " + string.Join(", ", arreglo.Select(Texto)) + " }";
        }

        private void Registrar(string miembro, params object[] argumentos)
        {
            Console.WriteLine(miembro + " " + string.Join(" ", argumentos.Select(Texto)));
            if (usuario == null && miembro != "ProgramLogin")
            {
                throw new FaultException("Debe iniciar sesión antes de llamar " + miembro);
            }
        }

        private static List<object> Proveedor(string nombre)
        {
            if (!registros.ContainsKey(nombre))
            {
                registros[nombre] = new List<object>();
            }
            return registros[nombre];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN == null ? null : pDataIN.FirstOrDefault());
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "Usuario y contraseña son obligatorios";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta);
            lock (registros)
            {
                Proveedor(ProviderName).AddRange(Delta as object[] ?? new[] { Delta });
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Params);
            lock (registros)
            {
                var lista = Proveedor(ProviderName);
                parametros[ProviderName] = Params;
                var recs = (Count == -1 ? lista : lista.Take(Count)).ToArray();
                RecsOut = recs.Length;
                return recs;
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            lock (registros)
            {
                return parametros.ContainsKey(ProviderName) ? parametros[ProviderName] : new object[0];
            }
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (registros)
            {
                return string.Join(",", registros.Keys);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
            salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            var carpeta = AppDomain.CurrentDomain.BaseDirectory;
            pDataOUT = pArrPrograma.Select(p => (object)Path.Combine(carpeta, p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", (object)pDataIN);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", (object)pDataIN);
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "El texto SQL está vacío";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public void Dispose()
        {
            Console.WriteLine("Fin de sesión " + usuario);
        }

        public static void Main(string[] args)
        {
            var host = new ServiceHost(typeof(ServidorAplicacion));
            var punto = host.AddServiceEndpoint(typeof(IKNmMbeicWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + args[0] + "/" + typeof(IKNmMbeicWCF).Name);
            TiposConocidos.Aplicar(punto.Contract);
            host.Open();
            Console.WriteLine("Servidor de aplicaciones escuchando en " + punto.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
