using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmMbeicBD.Tests
{
    /// <summary>
    /// Each job of KNmMbeic, called as a COM client calls it, against one stand-in process.
    /// </summary>
    public class KNmMbeicTests : IClassFixture<Servidor>
    {
        private readonly Servidor servidor;

        public KNmMbeicTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void ConectaIniciaSesionYLeeLoQueEscribio()
        {
            using (var kactus = new KNmMbeic())
            {
                kactus.Set_Appserver("localhost", servidor.Puerto);
                object salida, owner = null, parametros = DBNull.Value;
                string error;
                int errores, cuantos;
                Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "secreto" }, out salida, out error));
                Assert.Equal(new object[] { "ana" }, salida);
                Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("nomina", new object[] { "Ana", "Luis" }, 0, out errores, ref owner));
                Assert.Equal(0, errores);
                Assert.Equal(new object[] { "Ana" }, kactus.AS_GetRecords("nomina", 1, out cuantos, 0, null, ref parametros, ref owner));
                Assert.Equal(1, cuantos);
                Assert.Equal(new object[] { "Ana", "Luis" }, kactus.AS_GetRecords("nomina", -1, out cuantos, 0, "", ref parametros, ref owner));
                Assert.Equal(2, cuantos);
            }
        }

        [Fact]
        public void DataRequestEnviaDBNullComoVacioYRechazaLoQueNoEsArreglo()
        {
            using (var kactus = servidor.Conectar())
            {
                Assert.Equal(new object[] { "d", 4 }, kactus.AS_DataRequest("datos", new object[] { "d", 4 }));
                Assert.Equal(new object[] { "" }, kactus.AS_DataRequest("datos", DBNull.Value));
                var x = Assert.Throws<COMException>(() => kactus.AS_DataRequest("datos", 9));
                Assert.StartsWith("System.InvalidCastException", x.Message);
            }
        }
    }
}
