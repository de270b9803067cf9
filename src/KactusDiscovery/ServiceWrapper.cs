using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the session channel of contract T to the application server at
    /// net.tcp://host:port/T, where host is its host name and port its TCP port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly T channel;

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
