using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServer;

namespace AppServerBridge.Tests
{
    /// <summary>Runs the stand-in application server in-process on a free loopback port.</summary>
    public class ServerFixture : IDisposable
    {
        ServiceHost host;

        public ServerFixture()
        {
            TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = StandInAppServer.Start( Port );
        }

        public int Port { get; private set; }

        /// <summary>Creates a proxy as the COM client does: Set_Appserver, then ProgramLogin.</summary>
        public AppServerProxy Connect( string user )
        {
            AppServerProxy proxy = new AppServerProxy();
            proxy.Set_Appserver( "localhost", Port.ToString() );
            object dataOut;
            string error;
            // The login result is not checked here; tests that care call ProgramLogin themselves.
            proxy.ProgramLogin( new object[] { user }, out dataOut, out error );
            return proxy;
        }

        public void Restart()
        {
            // Abort drops the open sessions at once, which forces proxies to reconnect on their
            // next call.
            host.Abort();
            host = StandInAppServer.Start( Port );
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
