// Stand-in for the remote application server, a large business server that can't be had here.
// It implements the contract IAppServerService over NetTcpBinding so that AppServerProxy can run
// end to end. Every reply is computed from the request. For the life of the process it keeps each
// provider's data packets and a log of the calls, printed to the console and readable by tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior( IncludeExceptionDetailInFaults = true )]
    public class StandInAppServer : IAppServerService
    {
        static readonly object sync = new object();
        static readonly Dictionary<string, List<byte[]>> packets = new Dictionary<string, List<byte[]>>();
        static readonly Dictionary<string, string> commands = new Dictionary<string, string>();
        static readonly List<string> calls = new List<string>();
        static int logins;

        /// <summary>The calls received so far, oldest first: the operation's name and its main inputs.</summary>
        public static string[] Calls
        {
            get { lock (sync) { return calls.ToArray(); } }
        }

        /// <summary>Hosts the stand-in at net.tcp://localhost:{port}/ and returns the open host.</summary>
        public static ServiceHost Start( int port )
        {
            NetTcpBinding binding = new NetTcpBinding( SecurityMode.None );
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;

            ServiceHost host = new ServiceHost( typeof( StandInAppServer ), new Uri( "net.tcp://localhost:" + port + "/" ) );
            host.AddServiceEndpoint( typeof( IAppServerService ), binding, "" );
            host.Open();
            return host;
        }

        static void Main( string[] args )
        {
            int port = args.Length > 0 ? int.Parse( args[0] ) : 8523;
            Start( port );
            Console.WriteLine( "Stand-in application server listening on net.tcp://localhost:" + port + "/" );
            Thread.Sleep( Timeout.Infinite );
        }

        static void Log( string operation, params object[] inputs )
        {
            string line = operation + " " + string.Join( " ", inputs );
            lock (sync) { calls.Add( line ); }
            Console.WriteLine( line );
        }

        static string First( object[] items )
        {
            return items != null && items.Length > 0 ? items[0] as string : null;
        }

        static List<byte[]> PacketsOf( string provider )
        {
            List<byte[]> list;
            return packets.TryGetValue( provider, out list ) ? list : new List<byte[]>();
        }

        public int ProgramLogin( object[] pDataIN, out object[] pDataOUT, out string pStError )
        {
            string user = First( pDataIN );
            Log( "ProgramLogin", user );
            if (string.IsNullOrEmpty( user ))
            {
                pDataOUT = null;
                pStError = "No user given";
                return 1;
            }
            pDataOUT = new object[] { user, Interlocked.Increment( ref logins ) };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates( string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData )
        {
            byte[] delta = (byte[])Delta;
            Log( "AS_ApplyUpdates", ProviderName, delta.Length );
            lock (sync)
            {
                if (!packets.ContainsKey( ProviderName )) { packets[ProviderName] = new List<byte[]>(); }
                packets[ProviderName].Add( delta );
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords( string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData )
        {
            Log( "AS_GetRecords", ProviderName, Count, Params.Length );
            List<byte[]> found;
            lock (sync)
            {
                if (!packets.ContainsKey( ProviderName )) { throw new FaultException( "Unknown provider " + ProviderName ); }
                found = Count >= 0 ? packets[ProviderName].Take( Count ).ToList() : packets[ProviderName].ToList();
            }
            RecsOut = found.Count;
            return found.SelectMany( p => p ).ToArray();
        }

        public object AS_DataRequest( string ProviderName, object[] Data )
        {
            Log( "AS_DataRequest", new object[] { ProviderName }.Concat( Data ).ToArray() );
            return string.Join( ",", new object[] { ProviderName }.Concat( Data ) );
        }

        public object AS_GetProviderNames()
        {
            Log( "AS_GetProviderNames" );
            lock (sync) { return string.Join( ",", packets.Keys ); }
        }

        public object AS_GetParams( string ProviderName, ref object OwnerData )
        {
            Log( "AS_GetParams", ProviderName );
            string text;
            lock (sync) { return commands.TryGetValue( ProviderName, out text ) ? text : null; }
        }

        public object AS_RowRequest( string ProviderName, object Row, int RequestType, ref object OwnerData )
        {
            byte[] row = (byte[])Row;
            Log( "AS_RowRequest", ProviderName, RequestType );
            lock (sync)
            {
                return PacketsOf( ProviderName ).FirstOrDefault( p => p.Take( row.Length ).SequenceEqual( row ) );
            }
        }

        public void AS_Execute( string ProviderName, string CommandText, ref object Params, ref object OwnerData )
        {
            Log( "AS_Execute", ProviderName, CommandText );
            lock (sync) { commands[ProviderName] = CommandText; }
        }

        public int Generic( object[] pDataIN, out object[] pDataOUT )
        {
            Log( "Generic", pDataIN );
            pDataOUT = (object[])pDataIN.Clone();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log( "BuscarFechaServidor" );
            return DateTime.Now;
        }

        public void ActualizarSalidas( string pStCodProg )
        {
            Log( "ActualizarSalidas", pStCodProg );
        }

        public void BuscarPathProgramaArreglo( object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT )
        {
            Log( "BuscarPathProgramaArreglo", pArrPrograma );
            pDataOUT = pArrPrograma.Select( code => (object)( @"C:\Programas\" + code + ".exe" ) ).ToArray();
        }

        public int GenerarRMT( object[] pDataIN )
        {
            Log( "GenerarRMT", pDataIN );
            return pDataIN.Length;
        }

        public void AsignaEmpresa( object[] pDataIN )
        {
            Log( "AsignaEmpresa", pDataIN );
        }

        public int EjecutarSQL( object[] pDataIN, out object[] pDataOUT, out string pStError )
        {
            string statement = First( pDataIN );
            Log( "EjecutarSQL", statement );
            if (string.IsNullOrEmpty( statement ))
            {
                pDataOUT = null;
                pStError = "No statement given";
                return 1;
            }
            pDataOUT = new object[] { statement };
            pStError = "";
            return 0;
        }
    }
}
