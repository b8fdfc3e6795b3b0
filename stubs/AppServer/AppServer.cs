// Stand-in: hace las veces del servidor de aplicaciones Kactus (contrato IKAcHmafuWCF), que no existe aquí.
// Responde con lo que recibe y con el usuario y la empresa de la sesión; donde el contrato dice object, solo valores simples.
using System;
using System.Linq;
using System.ServiceModel;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerStandIn : IAppServerService
    {
        private string usuario;
        private string empresa;
        private string salida;

        public static ServiceHost Abrir(string direccion)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerStandIn));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(), direccion);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(args[0]);
            Console.WriteLine("Escuchando en " + args[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        private string Sesion()
        {
            if (usuario == null)
                throw new FaultException("La sesión no ha ingresado: llame primero a ProgramLogin");
            return usuario + "@" + empresa;
        }

        private static string Texto(object[] datos)
        {
            return datos == null ? "" : string.Join(",", datos);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIn = pDataIN == null || pDataIN.Length == 0 ? null : pDataIN[0] as string;
            pDataOUT = null;
            if (string.IsNullOrEmpty(usuarioIn))
            {
                pStError = "Usuario no informado";
                return 1;
            }
            usuario = usuarioIn;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string sesion = Sesion();
            RecsOut = Count;
            OwnerData = Params.Length;
            return ProviderName + "|" + CommandText + "|" + Texto(Params) + "|" + sesion;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            ErrorCount = 0;
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return ProviderName + "|" + Texto(Data) + "|" + Sesion();
        }

        public object AS_GetProviderNames()
        {
            return "Proveedores de " + Sesion();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            OwnerData = ProviderName + "|" + OwnerData;
            return "Parámetros de " + ProviderName + "|" + Sesion();
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            OwnerData = RequestType;
            return ProviderName + "|" + Row + "|" + Sesion();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = ProviderName + "|" + CommandText + "|" + Params + "|" + Sesion();
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Sesion(), Texto(pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            salida = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(p => (object)(p + "?" + pStParams)).Concat(new object[] { pStTipUsua + pStCodUsua, salida }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return Convert.ToInt32(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { Texto(pDataIN), Sesion() };
            pStError = "";
            return pDataIN.Length;
        }
    }
}
