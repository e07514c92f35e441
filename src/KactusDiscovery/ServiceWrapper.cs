/*
 * Opens a net.tcp channel of contract T to "server/service" with transport security, and Channel
 * keeps the proxy that the constructor creates.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string pStServidor, string pStServicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + pStServidor + "/" + pStServicio));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
