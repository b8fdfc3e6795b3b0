using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    // Crea el canal net.tcp hacia el servicio valueB publicado bajo la dirección base valueA
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            //El contrato pide sesión (SessionMode.Required): NetTcpBinding la da
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(), new EndpointAddress(new Uri(new Uri(valueA.TrimEnd('/') + "/"), valueB)));
            Channel = factory.CreateChannel();
        }
    }
}
