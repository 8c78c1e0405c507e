// The COM client's part: creates KNmMbeicBD.KNmMbeic, connects, logs in and calls each member once.
// Arguments: host port user password.
using System;
using System.Linq;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Renders any result for printing: DBNull prints as the word DBNull, object arrays are
        /// printed recursively inside braces, and everything else goes through Convert.ToString.
        /// For example, { "Ana", { 1, DBNull.Value } } prints as "{ Ana, { 1, DBNull } }".
        /// </summary>
        private static string Texto(object valor)
        {
            var arreglo = valor as object[];
            if (valor is DBNull)
            {
                return "DBNull";
            }
            return arreglo == null ? Convert.ToString(valor) : "{ " + string.Join(", ", arreglo.Select(Texto)) + " }";
        }

        /// <summary>
        /// Expects four arguments: host, port, user and password. With fewer than four, indexing
        /// args throws before any call is made. ProgramLogin comes first because the AppServer
        /// process answers every other member with a fault until a login has succeeded.
        /// </summary>
        public static void Main(string[] args)
        {
            var kactus = new KNmMbeicBD.KNmMbeic();
            kactus.Set_Appserver(args[0], args[1]);
            // The same owner object is passed by ref to every AS_ call. parametros starts as
            // DBNull.Value, which the tests expect the server to store as { "" }.
            object salida, owner = null, parametros = DBNull.Value;
            string error;
            int errores, cuantos;
            Console.WriteLine("ProgramLogin: " + kactus.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error) + " " + Texto(salida) + " " + error);
            Console.WriteLine("AS_ApplyUpdates: " + Texto(kactus.AS_ApplyUpdates("empleados", new object[] { "Ana", "Luis" }, 0, out errores, ref owner)) + " errores " + errores);
            // A Count of -1 asks for every record of the provider, not for a fixed number of them.
            Console.WriteLine("AS_GetRecords: " + Texto(kactus.AS_GetRecords("empleados", -1, out cuantos, 0, "", ref parametros, ref owner)) + " registros " + cuantos);
            Console.WriteLine("AS_GetParams: " + Texto(kactus.AS_GetParams("empleados", ref owner)));
            Console.WriteLine("AS_GetProviderNames: " + Texto(kactus.AS_GetProviderNames()));
            Console.WriteLine("AS_RowRequest: " + Texto(kactus.AS_RowRequest("empleados", new object[] { "Ana" }, 1, ref owner)));
            Console.WriteLine("AS_DataRequest: " + Texto(kactus.AS_DataRequest("empleados", new object[] { "dato", 7 })));
            // parametros is replaced with an array because it goes to AS_Execute by ref and is
            // printed afterwards to show what came back.
            parametros = new object[] { 1 };
            kactus.AS_Execute("empleados", "ACTUALIZAR", ref parametros, ref owner);
            Console.WriteLine("AS_Execute: " + Texto(parametros));
            Console.WriteLine("Generic: " + kactus.Generic(new object[] { "a", "b" }, out salida) + " " + Texto(salida));
            Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
            kactus.ActualizarSalidas("KNM001");
            Console.WriteLine("ActualizarSalidas: KNM001");
            kactus.BuscarPathProgramaArreglo(new object[] { "KNM001", "KNM002" }, "", "A", args[2], out salida);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
            Console.WriteLine("GenerarRMT: " + kactus.GenerarRMT(new object[] { "r1", "r2", "r3" }));
            kactus.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: EMP01");
            Console.WriteLine("EjecutarSQL: " + kactus.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error) + " " + Texto(salida) + " " + error);
            // After Dispose the channel is closed, and any further call fails with a COMException.
            kactus.Dispose();
        }
    }
}
