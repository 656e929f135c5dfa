// Stand-in for the remote application server: `AppServer.exe PORT` listens until it is killed.
using System;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (new AppServerHost(int.Parse(args[0])))
            {
                Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/IKGnLogfiWCF");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
