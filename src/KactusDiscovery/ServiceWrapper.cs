using System.ServiceModel;

namespace KactusDiscovery
{
    // Opens a net.tcp channel of contract T to the application server valueA (host) on port valueB,
    // at the service named as T without its leading "I".
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            string service = typeof(T).Name.Substring(1);
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + service));
            Channel = factory.CreateChannel();
        }
    }
}
