using System.ServiceModel;
namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the application server at net.tcp://pStServidor:pStPuerto/
    /// with the contract's name without its leading I.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            string lDireccion = "net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name.Substring(1);
            ChannelFactory<T> lFactory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(lDireccion));
            Channel = lFactory.CreateChannel();
        }
    }
}
