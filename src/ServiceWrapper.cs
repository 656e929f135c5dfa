using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// This builds the channel of contract T to the application server at net.tcp://HOST:PORT/
    /// followed by the contract's name, on a sessionful binding with no security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
