using System.Runtime.InteropServices;
using AppServerBridge;
using Xunit;

namespace AppServerBridge.Tests
{
    public class AppServerProxyTests
    {
        [Fact]
        public void CallBeforeSetAppserverNamesNullReference()
        {
            AppServerProxy proxy = new AppServerProxy();

            COMException e = Assert.Throws<COMException>( () => proxy.BuscarFechaServidor() );
            Assert.Contains( "NullReferenceException", e.Message );
        }
    }
}
