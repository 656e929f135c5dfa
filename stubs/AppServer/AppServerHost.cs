// Stand-in for the remote application server: opens the service on a port of the caller's choosing.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using KGnLogfiBD.ServiceReference;

namespace AppServer
{
    public class AppServerHost : IDisposable
    {
        readonly ServiceHost host = new ServiceHost(typeof(AppServerService));

        public AppServerHost(int port)
        {
            host.AddServiceEndpoint(typeof(IKGnLogfiWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKGnLogfiWCF");
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
