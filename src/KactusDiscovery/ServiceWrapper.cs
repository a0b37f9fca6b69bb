using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the service contract T that the application server publishes
    /// at net.tcp://host:port/{name of T}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name)));
            Channel = factory.CreateChannel();
        }
    }
}
