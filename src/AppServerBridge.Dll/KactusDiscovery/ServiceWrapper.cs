using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    // Crea el canal net.tcp hacia el servicio publicado bajo la dirección base
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string direccion, string servicio)
        {
            //El contrato pide sesión (SessionMode.Required): NetTcpBinding la da
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(), new EndpointAddress(new Uri(new Uri(direccion.TrimEnd('/') + "/"), servicio)));
            Channel = factory.CreateChannel();
        }
    }
}
