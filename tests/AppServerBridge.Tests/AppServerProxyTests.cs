using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using AppServerBridge;
using Xunit;

namespace AppServerBridge.Tests
{
    public class AppServerProxyTests : IClassFixture<ServerFixture>, IDisposable
    {
        readonly ServerFixture server;
        readonly AppServerProxy proxy;
        /// <summary>
        /// One OwnerData value, passed by ref through every provider call in a test.
        /// </summary>
        object ownerData = null;

        public AppServerProxyTests( ServerFixture server )
        {
            this.server = server;
            proxy = server.Connect( "ana" );
        }

        // The stand-in serves a limited number of sessions at once: each test closes its own.
        public void Dispose()
        {
            proxy.Dispose();
        }

        static byte[] Bytes( string text )
        {
            return Encoding.ASCII.GetBytes( text );
        }

        void Apply( string provider, byte[] packet )
        {
            int errorCount;
            Assert.Equal( DBNull.Value, proxy.AS_ApplyUpdates( provider, packet, 0, out errorCount, ref ownerData ) );
            Assert.Equal( 0, errorCount );
        }

        [Fact]
        public void CallBeforeSetAppserverNamesNullReference()
        {
            // Without Set_Appserver there is no server to reach, and the failure surfaces as a
            // COMException whose message names the inner exception type.
            COMException e = Assert.Throws<COMException>( () => new AppServerProxy().BuscarFechaServidor() );
            Assert.Contains( "NullReferenceException", e.Message );
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            object dataOut;
            string error;

            Assert.Equal( 0, proxy.ProgramLogin( new object[] { "ana" }, out dataOut, out error ) );
            Assert.Equal( "ana", ((object[])dataOut)[0] );

            Assert.Equal( 1, proxy.ProgramLogin( new object[] { "" }, out dataOut, out error ) );
            Assert.Equal( "No user given", error );
        }

        [Fact]
        public void ApplyUpdatesThenGetRecordsReadsThePacketsBack()
        {
            // 70000 bytes is more than WCF's default 65536-byte message limit, so this packet
            // checks that the lifted limits work; (byte)i wraps every 256 values.
            byte[] big = Enumerable.Range( 0, 70000 ).Select( i => (byte)i ).ToArray();
            Apply( "Big", Bytes( "first|" ) );
            Apply( "Big", big );

            int recsOut;
            object parameters = new object[] { "a", "b" };
            object records = proxy.AS_GetRecords( "Big", -1, out recsOut, 0, null, ref parameters, ref ownerData );

            Assert.Equal( 2, recsOut );
            // Packets come back joined in the order they were applied.
            Assert.Equal( Bytes( "first|" ).Concat( big ), (byte[])records );
            Assert.Equal( "", parameters );
            // The log line holds the provider, the Count and the number of Params items: 2 here,
            // for { "a", "b" }.
            Assert.Contains( "AS_GetRecords Big -1 2", StandInAppServer.Calls );
        }

        [Fact]
        public void GetRecordsSendsDBNullParamsAsOneItemAndCarriesTheServersText()
        {
            int recsOut;
            object parameters = DBNull.Value;

            COMException e = Assert.Throws<COMException>( () => proxy.AS_GetRecords( "Nobody", -1, out recsOut, 0, "", ref parameters, ref ownerData ) );
            Assert.Contains( "Unknown provider Nobody", e.Message );
            // The trailing 1 shows that DBNull.Value went out as a one-item Params array.
            Assert.Contains( "AS_GetRecords Nobody -1 1", StandInAppServer.Calls );
        }

        [Fact]
        public void GetProviderNamesListsTheStoredProviders()
        {
            Apply( "Names", Bytes( "x" ) );

            // Contains, not equality, because providers stored by other tests are listed as well.
            Assert.Contains( "Names", ((string)proxy.AS_GetProviderNames()).Split( ',' ) );
        }

        [Fact]
        public void DataRequestSendsTheItemsOfData()
        {

            Assert.Equal( "Req,a,b", proxy.AS_DataRequest( "Req", new object[] { "a", "b" } ) );
            // DBNull.Value is expected to give "Req," with a trailing comma.
            Assert.Equal( "Req,", proxy.AS_DataRequest( "Req", DBNull.Value ) );
            // A plain string is expected to throw InvalidCastException directly, not wrapped in a
            // COMException.
            Assert.Throws<InvalidCastException>( () => proxy.AS_DataRequest( "Req", "a" ) );
        }

        [Fact]
        public void ExecuteThenGetParamsReturnsTheCommand()
        {
            object parameters = "";

            proxy.AS_Execute( "Exec", "SELECT 1", ref parameters, ref ownerData );

            Assert.Equal( "SELECT 1", proxy.AS_GetParams( "Exec", ref ownerData ) );
        }

        [Fact]
        public void RowRequestFindsThePacketThatBeginsWithRow()
        {
            Apply( "Rows", Bytes( "K1;a" ) );
            Apply( "Rows", Bytes( "K2;b" ) );

            // "K2" is a prefix of the second packet only, so that packet is the one returned.
            Assert.Equal( Bytes( "K2;b" ), proxy.AS_RowRequest( "Rows", Bytes( "K2" ), 0, ref ownerData ) );
        }

        [Fact]
        public void GenericReturnsTheServersOutput()
        {
            object dataOut;

            Assert.Equal( 2, proxy.Generic( new object[] { "uno", 2 }, out dataOut ) );
            Assert.Equal( new object[] { "uno", 2 }, (object[])dataOut );
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersClock()
        {

            Assert.InRange( proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes( -1 ), DateTime.Now.AddMinutes( 1 ) );
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            proxy.ActualizarSalidas( "NM9" );

            Assert.Contains( "ActualizarSalidas NM9", StandInAppServer.Calls );
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsAPathEachProgram()
        {
            object paths;

            proxy.BuscarPathProgramaArreglo( new object[] { "A1", "B2" }, "", "U", "ana", out paths );
            Assert.Equal( new object[] { @"C:\Programas\A1.exe", @"C:\Programas\B2.exe" }, (object[])paths );

            // Here a string in place of the array fails inside the proxy and comes back as a
            // COMException naming InvalidCastException, unlike AS_DataRequest above.
            COMException e = Assert.Throws<COMException>( () => proxy.BuscarPathProgramaArreglo( "A1", "", "U", "ana", out paths ) );
            Assert.Contains( "InvalidCastException", e.Message );
        }

        [Fact]
        public void GenerarRMTReturnsTheServersCount()
        {
            Assert.Equal( 3, proxy.GenerarRMT( new object[] { "2026", "12", "NM1" } ) );
        }

        [Fact]
        public void AsignaEmpresaReachesTheServer()
        {
            proxy.AsignaEmpresa( new object[] { 42 } );

            Assert.Contains( "AsignaEmpresa 42", StandInAppServer.Calls );
        }

        [Fact]
        public void EjecutarSQLReturnsTheServersAnswer()
        {
            object dataOut;
            string error;

            Assert.Equal( 0, proxy.EjecutarSQL( new object[] { "UPDATE T SET A = 1" }, out dataOut, out error ) );
            Assert.Equal( new object[] { "UPDATE T SET A = 1" }, (object[])dataOut );
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {

            // The class's Dispose calls Dispose a second time after this test.
            proxy.Dispose();

            Assert.Throws<COMException>( () => proxy.GenerarRMT( new object[] { "x" } ) );
        }

        [Fact]
        public void GetRecordsLogsInAgainAfterTheServerRestarts()
        {
            Apply( "Again", Bytes( "kept" ) );
            // Counts the logins already logged, so that the test can check for exactly one more
            // after the restart.
            int logins = StandInAppServer.Calls.Count( c => c == "ProgramLogin ana" );
            // Reads the private channel field by reflection, to check later that the relogin
            // closed it.
            IClientChannel previous = (IClientChannel)typeof( AppServerProxy ).GetField( "channel", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( proxy );

            server.Restart();
            int recsOut;
            object parameters = DBNull.Value;
            object records = proxy.AS_GetRecords( "Again", -1, out recsOut, 0, "", ref parameters, ref ownerData );

            Assert.Equal( Bytes( "kept" ), records );
            Assert.Equal( logins + 1, StandInAppServer.Calls.Count( c => c == "ProgramLogin ana" ) );
            // The channel that the relogin replaced is released, not left open.
            Assert.Equal( CommunicationState.Closed, previous.State );
        }
    }
}
