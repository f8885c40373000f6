using System.ServiceModel;

namespace KactusDiscovery
{
    // Opens a net.tcp channel of contract T to the application server at host:port,
    // at the service named as T without its leading "I".
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            string service = typeof(T).Name.Substring(1);
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + service));
            Channel = factory.CreateChannel();
        }
    }
}
