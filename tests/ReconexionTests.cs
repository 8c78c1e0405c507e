/*
 * Each test starts its own Servidor instead of the class fixture, because it kills the process and
 * starts it again on the same port, which loses every open session. The tests expect
 * AS_ApplyUpdates and AS_GetRecords to reconnect, repeat the login and retry the call. Generic,
 * AS_Execute and AS_GetProviderNames are expected to report the timeout text instead, and
 * ProgramLogin is expected to report it through its out values. A repeated login that the server
 * refuses should end as a COMException that carries the refusal text.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmMbeicBD.Tests
{
    /// <summary>
    /// The stand-in is stopped and started again on the same port, so each client's old channel
    /// is lost.
    /// </summary>
    public class ReconexionTests
    {
        /// <summary>
        /// Text expected right after the TimeoutException type name in the COMException message.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        [Fact]
        public void ReconectaRepiteElLoginYReintenta()
        {
            using (var servidor = new Servidor())
            {
                var kactus = servidor.Conectar("luis");
                object owner = null, parametros = DBNull.Value;
                int errores, cuantos;
                servidor.Detener();
                servidor.Iniciar();
                // The restarted process starts with no records, so the later read returns exactly
                // T1 and T2.
                Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("turnos", new object[] { "T1", "T2" }, 0, out errores, ref owner));
                Assert.Equal(new object[] { "T1", "T2" }, kactus.AS_GetRecords("turnos", -1, out cuantos, 0, "", ref parametros, ref owner));
                // Two login lines for luis are expected: one from Conectar and one from the
                // reconnection.
                Assert.Equal(2, servidor.Veces("ProgramLogin luis", 2));
            }
        }

        [Fact]
        public void LosQueNoReconectanInformanElError()
        {
            using (var servidor = new Servidor())
            {
                // There are four clients, so that each member under test meets a channel lost by
                // the restart on its first call.
                KNmMbeic generic = servidor.Conectar(), execute = servidor.Conectar(), nombres = servidor.Conectar(), login = servidor.Conectar();
                servidor.Detener();
                servidor.Iniciar();
                object salida, parametros = null, owner = null;
                string error;
                Assert.Equal("System.TimeoutException" + Inactividad, Assert.Throws<COMException>(() => generic.Generic(new object[] { 1 }, out salida)).Message);
                Assert.Equal("System.TimeoutException" + Inactividad, Assert.Throws<COMException>(() => execute.AS_Execute("p", "", ref parametros, ref owner)).Message);
                Assert.Equal("System.TimeoutException" + Inactividad, Assert.Throws<COMException>(() => nombres.AS_GetProviderNames()).Message);
                // A lost channel is expected to give 0 from ProgramLogin, with salida set to the
                // integer 0 and a non-empty error.
                Assert.Equal(0, login.ProgramLogin(new object[] { "ana", "secreto" }, out salida, out error));
                Assert.Equal(0, salida);
                Assert.NotEmpty(error);
                generic.Dispose();
            }
        }

        [Fact]
        public void UnLoginRepetidoQueElServidorRechazaTerminaEnCOMException()
        {
            using (var servidor = new Servidor())
            {
                var kactus = servidor.Conectar();
                object salida, owner = null, parametros = DBNull.Value;
                string error;
                int cuantos;
                // This login is refused, yet the later call after the restart still fails with the
                // same refusal text, so the client is expected to repeat the login with the
                // credentials it was given.
                Assert.Equal(1, kactus.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
                servidor.Detener();
                servidor.Iniciar();
                var x = Assert.Throws<COMException>(() => kactus.AS_GetRecords("turnos", -1, out cuantos, 0, "", ref parametros, ref owner));
                Assert.Equal("Usuario y contraseña son obligatorios", x.Message);
            }
        }
    }
}
