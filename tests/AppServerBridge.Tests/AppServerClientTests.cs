using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServerBridge;
using AppServerBridge.ServiceReference;
using AppServer;
using Xunit;

namespace AppServerBridge.Tests
{
    // Cada prueba abre el stand-in del servidor en 127.0.0.1 y llega a él por el propio Set_Appserver del cliente
    public class AppServerClientTests : IDisposable
    {
        /// <summary>
        /// Ends in "/" so that the service name can be appended directly, as in the host address
        /// and in the call to Set_Appserver.
        /// </summary>
        private readonly string direccionBase;
        /// <summary>
        /// Reassigned whenever a test restarts or swaps the server, so Dispose always reaches the
        /// last host opened.
        /// </summary>
        private ServiceHost host;

        public AppServerClientTests()
        {
            // Port 0 makes the OS pick a free port, and the listener is stopped right away so the
            // ServiceHost can bind to that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            direccionBase = "net.tcp://127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port + "/";
            libre.Stop();
            host = AppServerStandIn.Abrir(direccionBase + "KAcHmafuWCF");
        }

        public void Dispose()
        {
            // Abort tears the host down without waiting for the sessions that tests leave open,
            // which Close could wait on.
            host.Abort();
        }

        private AppServerClient Cliente()
        {
            AppServerClient cliente = new AppServerClient();
            cliente.Set_Appserver(direccionBase, "KAcHmafuWCF");
            return cliente;
        }

        private AppServerClient Ingresado()
        {
            AppServerClient cliente = Cliente();
            object datos;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "juan" }, out datos, out error));
            return cliente;
        }

        /// <summary>
        /// The new host has none of the old PerSession instances, so the client's channel and the
        /// login stored as usuario are both gone.
        /// </summary>
        private void Reiniciar()
        {
            host.Close();
            host = AppServerStandIn.Abrir(direccionBase + "KAcHmafuWCF");
        }

        // Hace la escritura y tarda en responder la primera de ellas, más que el plazo del cliente
        public class ServidorLento : AppServerStandIn, IAppServerService
        {
            /// <summary>
            /// Static, so it counts the writes from every session and instance, and it keeps its
            /// value between tests until IngresadoEnServidorLento resets it.
            /// </summary>
            public static int escrituras;

            public new object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                // The write completes before the delay, so a resent call would show up as a second
                // count.
                object aux = base.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                Tardar();
                return aux;
            }

            public new int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
                int retorno = base.EjecutarSQL(pDataIN, out pDataOUT, out pStError);
                Tardar();
                return retorno;
            }

            private static void Tardar()
            {
                // Only the call that raises the count to 1 sleeps, for 3000 ms, three times the 1
                // s timeout set below. A second call would return at once.
                if (Interlocked.Increment(ref escrituras) == 1)
                    Thread.Sleep(3000);
            }
        }

        private AppServerClient IngresadoEnServidorLento()
        {
            host.Close();
            host = new ServiceHost(typeof(ServidorLento));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(), direccionBase + "KAcHmafuWCF");
            host.Open();
            ServidorLento.escrituras = 0;
            AppServerClient cliente = Ingresado();
            // Reads AppServerClient's private field "com" by reflection and uses it as an
            // IContextChannel to shorten its timeout, so the test depends on that field's name and
            // type.
            object canal = typeof(AppServerClient).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cliente);
            ((IContextChannel)canal).OperationTimeout = TimeSpan.FromSeconds(1);
            return cliente;
        }

        [Fact]
        public void ProgramLogin_DevuelveDatosOError()
        {
            object datos;
            string error;
            Assert.Equal(0, Cliente().ProgramLogin(new object[] { "juan" }, out datos, out error));
            Assert.Equal(new object[] { "juan" }, (object[])datos);
            Assert.Equal(1, Cliente().ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario no informado", error);

            //Dirección base con un segmento de ruta sin barra final
            host.Close();
            // Without a trailing slash, standard Uri joining would replace the last segment
            // ("…/Kactus" + "KAcHmafuWCF" gives "…/KAcHmafuWCF"). The host therefore listens under
            // the full path, and login succeeds only if the client keeps "Kactus".
            host = AppServerStandIn.Abrir(direccionBase + "Kactus/KAcHmafuWCF");
            AppServerClient cliente = new AppServerClient();
            cliente.Set_Appserver(direccionBase + "Kactus", "KAcHmafuWCF");
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "juan" }, out datos, out error));
            Assert.Equal(new object[] { "juan" }, (object[])datos);
        }

        [Fact]
        public void AS_GetRecords_EnviaParametrosYDevuelveRespuesta()
        {
            AppServerClient cliente = Ingresado();
            int recsOut;
            object parametros = "7";
            object ownerData = null;
            Assert.Equal("dsp|SELECT 1|7|juan@", cliente.AS_GetRecords("dsp", 5, out recsOut, 0, "SELECT 1", ref parametros, ref ownerData));
            Assert.Equal(5, recsOut);
            Assert.Equal(1, ownerData);
            Assert.Equal("", parametros);

            parametros = new object[] { "a", "b" };
            // The array arrives with its 2 elements, and the null CommandText shows up as an empty
            // field.
            Assert.Equal("dsp||a,b|juan@", cliente.AS_GetRecords("dsp", -1, out recsOut, 0, null, ref parametros, ref ownerData));
            Assert.Equal(2, ownerData);

            parametros = DBNull.Value;
            // DBNull still arrives as one element that prints as empty, so ownerData is 1.
            Assert.Equal("dsp|||juan@", cliente.AS_GetRecords("dsp", -1, out recsOut, 0, "", ref parametros, ref ownerData));
            Assert.Equal(1, ownerData);
        }

        [Fact]
        public void AS_ApplyUpdates_DevuelveDBNullYErrores()
        {
            int errores = -1;
            object ownerData = null;
            Assert.Equal(DBNull.Value, Ingresado().AS_ApplyUpdates("dsp", "delta", 0, out errores, ref ownerData));
            Assert.Equal(0, errores);

            //Sin respuesta a tiempo no se reenvía el delta
            AppServerClient cliente = IngresadoEnServidorLento();
            Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("dsp", "delta", 0, out errores, ref ownerData));
            // A count of 1 after the COMException means the client did not repeat the delta.
            Assert.Equal(1, ServidorLento.escrituras);
        }

        [Fact]
        public void PeticionesAlProveedor()
        {
            AppServerClient cliente = Ingresado();
            Assert.Equal("Proveedores de juan@", cliente.AS_GetProviderNames());
            object ownerData = "od";
            Assert.Equal("Parámetros de dsp|juan@", cliente.AS_GetParams("dsp", ref ownerData));
            Assert.Equal("dsp|od", ownerData);
            Assert.Equal("dsp|fila|juan@", cliente.AS_RowRequest("dsp", "fila", 3, ref ownerData));
            Assert.Equal(3, ownerData);
            object parametros = "p";
            cliente.AS_Execute("dsp", "UPDATE", ref parametros, ref ownerData);
            Assert.Equal("dsp|UPDATE|p|juan@", ownerData);
            Assert.Equal("dsp|x|juan@", cliente.AS_DataRequest("dsp", new object[] { "x" }));
            // DBNull for Data reaches the server as something that joins to an empty field.
            Assert.Equal("dsp||juan@", cliente.AS_DataRequest("dsp", DBNull.Value));
        }

        [Fact]
        public void Generic_DevuelveSalidaYRetorno()
        {
            AppServerClient cliente = Ingresado();
            object salida;
            Assert.Equal(2, cliente.Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "juan@", "a,b" }, (object[])salida);
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "juan@", "" }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_DaLaHoraDelServidor()
        {
            // Client and server share a clock here, so a one-minute margin is enough.
            Assert.InRange(Ingresado().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Programas_SalidasYPath()
        {
            AppServerClient cliente = Ingresado();
            // "P01" is stored in the session's salida and comes back as the last output element,
            // so both calls must use the same session.
            cliente.ActualizarSalidas("P01");
            object salida;
            cliente.BuscarPathProgramaArreglo(new object[] { "a", "b" }, "q", "T", "U", out salida);
            // Each program gets "?" plus the parameters, then the type and code concatenated, then
            // the stored exit.
            Assert.Equal(new object[] { "a?q", "b?q", "TU", "P01" }, (object[])salida);
        }

        [Fact]
        public void GenerarRMT_DevuelveElNumero()
        {
            Assert.Equal(42, Ingresado().GenerarRMT(new object[] { 42 }));
        }

        [Fact]
        public void AsignaEmpresa_SeVeEnLaSesion()
        {
            AppServerClient cliente = Ingresado();
            cliente.AsignaEmpresa(new object[] { "E1" });
            // The company is added after "@" in every later session label.
            Assert.Equal("Proveedores de juan@E1", cliente.AS_GetProviderNames());
        }

        [Fact]
        public void EjecutarSQL_DevuelveSalidaYRetorno()
        {
            object salida;
            string error;
            Assert.Equal(2, Ingresado().EjecutarSQL(new object[] { "a", "b" }, out salida, out error));
            Assert.Equal(new object[] { "a,b", "juan@" }, (object[])salida);
            Assert.Equal("", error);

            //Sin respuesta a tiempo no se ejecuta de nuevo
            AppServerClient cliente = IngresadoEnServidorLento();
            Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "a" }, out salida, out error));
            // Same check as for AS_ApplyUpdates: after the timeout the SQL must not run a second
            // time.
            Assert.Equal(1, ServidorLento.escrituras);
        }

        [Fact]
        public void Reconexion_IngresaDeNuevoYReintenta()
        {
            AppServerClient cliente = Ingresado();
            Reiniciar();
            int recsOut;
            object parametros = "7";
            object ownerData = null;
            // Success after a restart, with the session still reading "juan@", is what shows that
            // the client logged in again with the same user and repeated the call.
            Assert.Equal("dsp||7|juan@", cliente.AS_GetRecords("dsp", 1, out recsOut, 0, "", ref parametros, ref ownerData));
            Reiniciar();
            object salida;
            string error;
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "a" }, out salida, out error));
            Assert.Equal(new object[] { "a", "juan@" }, (object[])salida);
        }

        [Fact]
        public void ProgramLogin_SinServidorDevuelveElError()
        {
            AppServerClient cliente = Ingresado();
            host.Abort();
            object datos;
            string error;
            // With the host aborted, the test expects a return of 0 with a non-empty error rather
            // than an exception.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "juan" }, out datos, out error));
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void FallaDelServidor_EsCOMException()
        {
            // The server's FaultException text reaches the caller inside a COMException.
            COMException e = Assert.Throws<COMException>(() => Cliente().AS_GetProviderNames());
            Assert.Contains("llame primero a ProgramLogin", e.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            AppServerClient cliente = Ingresado();
            cliente.Dispose();
            // Dispose on a client that never connected must not throw.
            Assert.Throws<COMException>(() => cliente.AS_GetProviderNames());
            new AppServerClient().Dispose();
        }
    }
}
