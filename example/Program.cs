/*
 * Drives each AppServerProxy call once against the application server named by the first two
 * arguments and prints every result to the console. Set_Appserver has to come first: the tests
 * show that a call made before it fails with a COMException naming NullReferenceException. The
 * same ownerData is passed by ref into every provider call, and Dispose ends the run.
 */
using System;
using System.Text;
using AppServerBridge;

namespace Example
{
    /// <summary>
    /// Does the COM client's part: creates AppServerProxy, points it at the application server,
    /// logs in, makes each call once with small made-up input and prints the results.
    /// Arguments: host and port (default localhost 8523).
    /// </summary>
    class Program
    {
        static void Main( string[] args )
        {
            string host = args.Length > 0 ? args[0] : "localhost";
            // The port stays a string because Set_Appserver takes it as one.
            string port = args.Length > 1 ? args[1] : "8523";

            AppServerProxy proxy = new AppServerProxy();
            proxy.Set_Appserver( host, port );

            object loginOut;
            string error;
            int login = proxy.ProgramLogin( new object[] { "demo", "secret" }, out loginOut, out error );
            Console.WriteLine( "ProgramLogin: " + login + " " + Show( loginOut ) + " " + error );

            object ownerData = null;
            int errorCount;
            // The tests expect a DBNull.Value reply here, so this prints "DBNull"; a null reply
            // would make GetType throw.
            object applied = proxy.AS_ApplyUpdates( "Clientes", Encoding.ASCII.GetBytes( "ID=1;Ana|" ), 0, out errorCount, ref ownerData );
            proxy.AS_ApplyUpdates( "Clientes", Encoding.ASCII.GetBytes( "ID=2;Luis|" ), 0, out errorCount, ref ownerData );
            Console.WriteLine( "AS_ApplyUpdates: " + applied.GetType().Name + ", errors " + errorCount );

            int recsOut;
            object parameters = DBNull.Value;
            // A Count of -1 asks for every packet, and the cast below assumes a byte array comes
            // back.
            object records = proxy.AS_GetRecords( "Clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData );
            Console.WriteLine( "AS_GetRecords: " + recsOut + " packets, " + Encoding.ASCII.GetString( (byte[])records ) );

            Console.WriteLine( "AS_GetProviderNames: " + proxy.AS_GetProviderNames() );
            Console.WriteLine( "AS_DataRequest: " + proxy.AS_DataRequest( "Clientes", new object[] { "ciudad", "Bogota" } ) );

            object executeParams = "";
            proxy.AS_Execute( "Clientes", "SELECT * FROM CLIENTES", ref executeParams, ref ownerData );
            // AS_Execute stores the command text for the provider, and AS_GetParams reads it back.
            Console.WriteLine( "AS_Execute, then AS_GetParams: " + proxy.AS_GetParams( "Clientes", ref ownerData ) );

            // Matches the packet that begins with the bytes "ID=2", so it prints "ID=2;Luis|".
            object row = proxy.AS_RowRequest( "Clientes", Encoding.ASCII.GetBytes( "ID=2" ), 0, ref ownerData );
            Console.WriteLine( "AS_RowRequest: " + Encoding.ASCII.GetString( (byte[])row ) );

            object genericOut;
            int generic = proxy.Generic( new object[] { "uno", 2 }, out genericOut );
            Console.WriteLine( "Generic: " + generic + " " + Show( genericOut ) );

            Console.WriteLine( "BuscarFechaServidor: " + proxy.BuscarFechaServidor() );

            proxy.ActualizarSalidas( "NM001" );
            Console.WriteLine( "ActualizarSalidas: done" );

            object paths;
            proxy.BuscarPathProgramaArreglo( new object[] { "NM001", "NM002" }, "", "U", "demo", out paths );
            Console.WriteLine( "BuscarPathProgramaArreglo: " + Show( paths ) );

            Console.WriteLine( "GenerarRMT: " + proxy.GenerarRMT( new object[] { "2026", "12", "NM001" } ) );

            proxy.AsignaEmpresa( new object[] { 7 } );
            Console.WriteLine( "AsignaEmpresa: done" );

            object sqlOut;
            int sql = proxy.EjecutarSQL( new object[] { "UPDATE CLIENTES SET ACTIVO = 1" }, out sqlOut, out error );
            Console.WriteLine( "EjecutarSQL: " + sql + " " + Show( sqlOut ) + " " + error );

            proxy.Dispose();
            Console.WriteLine( "Dispose: done" );
        }

        /// <summary>
        /// Prints an object[] as "{ uno, 2 }"; any other value goes through Convert.ToString, which
        /// turns null into "".
        /// </summary>
        static string Show( object value )
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString( value ) : "{ " + string.Join( ", ", items ) + " }";
        }
    }
}
