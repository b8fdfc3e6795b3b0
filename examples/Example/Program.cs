// Hace la parte del programa cliente COM: Example.exe DIRECCION_BASE SERVICIO USUARIO
using System;
using AppServerBridge;

class Program
{
    static void Main(string[] args)
    {
        AppServerClient cliente = new AppServerClient();
        // Base address and service name, combined the way ServiceWrapper joins them.
        cliente.Set_Appserver(args[0], args[1]);
        object datos;
        string error;
        // A nonzero result means the login was refused, with the reason in error. The other calls
        // need this logged-in session.
        if (cliente.ProgramLogin(new object[] { args[2] }, out datos, out error) != 0)
            Console.WriteLine("Ingreso rechazado: " + error);
        else
        {
            Console.WriteLine("Ingreso: " + string.Join(",", (object[])datos));
            Console.WriteLine("Proveedores: " + cliente.AS_GetProviderNames());
            int recsOut;
            object parametros = "1";
            object ownerData = null;
            // Count -1 with a single string parameter, as in the tests.
            Console.WriteLine("Registros: " + cliente.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "SELECT * FROM EMPLEADOS", ref parametros, ref ownerData));
            Console.WriteLine("Fecha del servidor: " + cliente.BuscarFechaServidor());
        }
        // Reached on both paths, so the channel is released even after a refused login.
        cliente.Dispose();
    }
}
