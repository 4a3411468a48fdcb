using System.ServiceModel;

namespace KactusDiscovery
{
    // Opens the WCF session to the Kactus application server: valueA is its host, valueB its TCP port.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            string address = "net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name.Substring(1);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), address).CreateChannel();
        }
    }
}
