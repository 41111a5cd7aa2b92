using System;
using System.ServiceModel;
using System.Xml;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF client channel to the application server. valueA is the server's host and
    /// valueB its port; the endpoint is net.tcp://{valueA}:{valueB}/. The contract requires
    /// sessions, so the binding is NetTcpBinding without security. The size limits are lifted so
    /// that data packets over 64 KB pass.
    /// </summary>
    public class ServiceWrapper<T>
    {
        ChannelFactory<T> factory;

        public ServiceWrapper( string valueA, string valueB )
        {
            NetTcpBinding binding = new NetTcpBinding( SecurityMode.None );
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;

            factory = new ChannelFactory<T>( binding, new EndpointAddress( "net.tcp://" + valueA + ":" + valueB + "/" ) );
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
