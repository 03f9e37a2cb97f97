// Starts the panel stand-in (see Panel.cs): dotnet run --project stubs/PanelStandIn -- MODEL VERSION USER PASSWORD FOLDER
using System;
using System.IO;

namespace PanelStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.Error.WriteLine("usage: PanelStandIn MODEL VERSION USER PASSWORD FOLDER");
                return 1;
            }
            Directory.CreateDirectory(args[4]);
            using (Panel panel = new Panel(args[0], args[1], args[2], args[3], args[4]))
            {
                Console.WriteLine("Panel stand-in {0} {1} on 127.0.0.1 port 69, files to {2}", args[0], args[1], args[4]);
                panel.Run();
            }
            return 0;
        }
    }
}
