// Stand-ins of the game's servers, each runnable alone:
//   dotnet run --project stubs/Servers -- web [port]   the web API (votes, battle logs, whoami, ...)
//   dotnet run --project stubs/Servers -- sfs [port]   the SmartFox login and zone server
using System;

namespace Servers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string which = args.Length > 0 ? args[0] : "";
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            switch (which)
            {
                case "web":
                    using (var web = WebApiServer.Start(port))
                    {
                        Console.WriteLine("web API stand-in on " + web.BaseUrl);
                        Console.ReadLine();
                    }
                    return 0;
                case "sfs":
                    using (var sfs = SmartFoxServer.Start(port))
                    {
                        Console.WriteLine("SmartFox stand-in on 127.0.0.1:" + sfs.Port);
                        Console.ReadLine();
                    }
                    return 0;
                default:
                    Console.WriteLine("usage: Servers web|sfs [port]");
                    return 2;
            }
        }
    }
}
