using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the session channel of contract T to the application server: valueA is its host
    /// name, valueB its TCP port, and the endpoint is net.tcp://valueA:valueB/T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly T channel;

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
