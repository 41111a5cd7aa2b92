using System;
using System.ServiceModel;
using System.Xml;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF client channel to the application server at net.tcp://{host}:{port}/. The
    /// contract requires sessions, so the binding is NetTcpBinding without security. The size
    /// limits are lifted so that data packets over 64 KB pass.
    /// </summary>
    public class ServiceWrapper<T>
    {
        ChannelFactory<T> factory;

        public ServiceWrapper( string host, string port )
        {
            NetTcpBinding binding = new NetTcpBinding( SecurityMode.None );
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;

            factory = new ChannelFactory<T>( binding, new EndpointAddress( "net.tcp://" + host + ":" + port + "/" ) );
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
