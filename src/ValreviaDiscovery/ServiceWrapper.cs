using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Creates the session channel to the application server at net.tcp://HOST:PORT/.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
