/*
 * xUnit tests that call each KNmMbeic member the way a COM client does, all against one AppServer
 * process that the class shares through IClassFixture<Servidor>. Canal only sets the server
 * address, while Conectar also logs in as ana. Server failures are expected to surface as a
 * COMException whose message is the fault text or begins with the .NET exception type name. The
 * process and its in-memory providers live for the whole class, so records and printed lines from
 * one test stay visible to later ones. For that reason, line counts taken with Veces rely on codes
 * and users that are unique across the tests.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmMbeicBD.Tests
{
    /// <summary>
    /// The members of KNmMbeic, called as a COM client calls them, against one stand-in process.
    /// </summary>
    public class KNmMbeicTests : IClassFixture<Servidor>
    {
        /// <summary>
        /// One server process, started once by the fixture and shared by every test in this class.
        /// </summary>
        private readonly Servidor servidor;

        public KNmMbeicTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void ConectaIniciaSesionYLeeLoQueEscribio()
        {
            using (var kactus = servidor.Canal())
            {
                object salida, owner = null, parametros = DBNull.Value;
                string error;
                int errores, cuantos;
                Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "secreto" }, out salida, out error));
                Assert.Equal(new object[] { "ana" }, salida);
                // The server returns null here, and the test expects the client to hand it back as
                // DBNull.Value.
                Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("nomina", new object[] { "Ana", "Luis" }, 0, out errores, ref owner));
                Assert.Equal(0, errores);
                // A Count of 1 takes only the first record written, so the result is { "Ana" }
                // with cuantos set to 1. A null CommandText is accepted.
                Assert.Equal(new object[] { "Ana" }, kactus.AS_GetRecords("nomina", 1, out cuantos, 0, null, ref parametros, ref owner));
                Assert.Equal(1, cuantos);
                Assert.Equal(new object[] { "Ana", "Luis" }, kactus.AS_GetRecords("nomina", -1, out cuantos, 0, "", ref parametros, ref owner));
                Assert.Equal(2, cuantos);
                // A new channel ends the session of the one it replaces.
                Assert.Equal(0, kactus.ProgramLogin(new object[] { "marta", "secreto" }, out salida, out error));
                // Logging in as marta first is what makes the closing session print "Fin de sesión
                // marta". Veces then waits up to 20 s for that line, because the other process
                // prints it asynchronously.
                servidor.Abrir(kactus);
                Assert.Equal(1, servidor.Veces("Fin de sesión marta", 1));
            }
        }

        [Fact]
        public void UnLoginRechazadoDevuelveUnoConElTextoDelServidor()
        {
            using (var kactus = servidor.Canal())
            {
                object salida;
                string error;
                // An empty password gives 1, and the server's own text comes back in error.
                Assert.Equal(1, kactus.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
                Assert.Equal("Usuario y contraseña son obligatorios", error);
            }
        }

        [Fact]
        public void LosParamsDeGetRecordsLleganComoDiceElCodigoYVuelvenVacios()
        {
            using (var kactus = servidor.Conectar())
            {
                object owner = null;
                int cuantos;
                // Each case pairs what is sent as Params with what AS_GetParams should return
                // afterwards. DBNull.Value is stored as { "" }, 5 is stored as { 5 }, and an array
                // is stored unchanged.
                foreach (var caso in new[] { Tuple.Create((object)DBNull.Value, new object[] { "" }), Tuple.Create((object)5, new object[] { 5 }), Tuple.Create((object)new object[] { "a", 2 }, new object[] { "a", 2 }) })
                {
                    var parametros = caso.Item1;
                    kactus.AS_GetRecords("params", -1, out cuantos, 0, "", ref parametros, ref owner);
                    // Whatever is sent, the ref Params is expected to come back as an empty
                    // string.
                    Assert.Equal("", parametros);
                    Assert.Equal(caso.Item2, kactus.AS_GetParams("params", ref owner));
                }
            }
        }

        [Fact]
        public void NombresDeProveedoresYFila()
        {
            using (var kactus = servidor.Conectar())
            {
                object owner = null;
                int errores;
                kactus.AS_ApplyUpdates("cargos", new object[] { "Jefe" }, 0, out errores, ref owner);
                // Provider names come back as one comma-joined string. Contains is used rather
                // than an exact match because other tests in the same process add providers such
                // as nomina and params.
                Assert.Contains("cargos", ((string)kactus.AS_GetProviderNames()).Split(','));
                // AS_RowRequest echoes the row it was sent.
                Assert.Equal(new object[] { "Jefe", 3 }, kactus.AS_RowRequest("cargos", new object[] { "Jefe", 3 }, 1, ref owner));
            }
        }

        [Fact]
        public void ExecuteDevuelveParamsYOwnerData()
        {
            using (var kactus = servidor.Conectar())
            {
                object parametros = new object[] { "x", 1 }, owner = "dueño";
                // Both ref arguments are expected back unchanged, including a plain string as
                // OwnerData.
                kactus.AS_Execute("cargos", "BORRAR", ref parametros, ref owner);
                Assert.Equal(new object[] { "x", 1 }, parametros);
                Assert.Equal("dueño", owner);
            }
        }

        [Fact]
        public void DataRequestEnviaDBNullComoVacioYRechazaLoQueNoEsArreglo()
        {
            using (var kactus = servidor.Conectar())
            {
                Assert.Equal(new object[] { "d", 4 }, kactus.AS_DataRequest("datos", new object[] { "d", 4 }));
                // DBNull.Value sent as Data arrives at the server as { "" }.
                Assert.Equal(new object[] { "" }, kactus.AS_DataRequest("datos", DBNull.Value));
                // A value that is not an array, such as 9, is expected to fail with a COMException
                // whose message starts with the InvalidCastException type name.
                var x = Assert.Throws<COMException>(() => kactus.AS_DataRequest("datos", 9));
                Assert.StartsWith("System.InvalidCastException", x.Message);
            }
        }

        [Fact]
        public void GenericDevuelveLosDatosYSuLongitud()
        {
            using (var kactus = servidor.Conectar())
            {
                object salida;
                // Generic returns the array's length and echoes the array in pDataOUT.
                Assert.Equal(3, kactus.Generic(new object[] { "a", 1, "c" }, out salida));
                Assert.Equal(new object[] { "a", 1, "c" }, salida);
            }
        }

        [Fact]
        public void BuscaLaFechaDelServidor()
        {
            using (var kactus = servidor.Conectar())
            {
                // The server process runs on this machine, so its clock should match the local one
                // within a minute.
                Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizaSalidasYAsignaEmpresa()
        {
            using (var kactus = servidor.Conectar())
            {
                kactus.ActualizarSalidas("KNM042");
                kactus.AsignaEmpresa(new object[] { "EMP42" });
                // Both members return nothing, so their effect is checked through the lines the
                // server prints. The server formats the array as "{ EMP42 }".
                Assert.Equal(1, servidor.Veces("ActualizarSalidas KNM042", 1));
                Assert.Equal(1, servidor.Veces("AsignaEmpresa { EMP42 }", 1));
            }
        }

        [Fact]
        public void BuscaLasRutasDeLosProgramas()
        {
            using (var kactus = servidor.Conectar())
            {
                object salida;
                kactus.BuscarPathProgramaArreglo(new object[] { "KNM001", "KNM002" }, "", "A", "ana", out salida);
                // Only file names are compared, because the server puts its own base directory in
                // front of each one.
                Assert.Equal(new[] { "KNM001.exe", "KNM002.exe" }, Array.ConvertAll((object[])salida, p => Path.GetFileName((string)p)));
            }
        }

        [Fact]
        public void GeneraRMT()
        {
            using (var kactus = servidor.Conectar())
            {
                Assert.Equal(2, kactus.GenerarRMT(new object[] { "r1", "r2" }));
            }
        }

        [Fact]
        public void EjecutaSQLYRechazaElTextoVacio()
        {
            using (var kactus = servidor.Conectar())
            {
                object salida;
                string error;
                Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
                Assert.Equal(new object[] { "SELECT 1" }, salida);
                // Empty SQL text gives 1 and the server's message in error.
                Assert.Equal(1, kactus.EjecutarSQL(new object[] { "" }, out salida, out error));
                Assert.Equal("El texto SQL está vacío", error);
            }
        }

        [Fact]
        public void UnFalloDelServidorLlegaComoCOMException()
        {
            using (var kactus = servidor.Canal())
            {
                // A channel that never logged in gets the server's fault text as the exact
                // COMException message.
                var x = Assert.Throws<COMException>(() => kactus.AS_GetProviderNames());
                Assert.Equal("Debe iniciar sesión antes de llamar AS_GetProviderNames", x.Message);
            }
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            // No using block here, since Dispose itself is what the test checks. A later call
            // should fail with ObjectDisposedException as the start of the message.
            var kactus = servidor.Conectar();
            kactus.Dispose();
            var x = Assert.Throws<COMException>(() => kactus.GenerarRMT(new object[] { "r" }));
            Assert.StartsWith("System.ObjectDisposedException", x.Message);
        }
    }
}
