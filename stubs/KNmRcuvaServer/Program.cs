// Stand-in for the Kactus application server: started as
// dotnet run --project stubs/KNmRcuvaServer -- PORT [IDLE_SECONDS]
using System;
using System.Threading;

namespace KNmRcuvaServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Server server = Server.Start(int.Parse(args[0]), args.Length > 1 ? int.Parse(args[1]) : 600);
            Console.WriteLine("KNmRcuvaServer listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
