// Stand-in host, not part of the product: starts the stand-in named by the first argument,
// a class in namespace StandIns.Devices with a static Run(string[] args), and passes it the rest.
using System;
using System.Linq;

namespace StandIns.Devices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var type = args.Length == 0 ? null : typeof(Program).Assembly.GetType("StandIns.Devices." + args[0], false, true);
            var run = type?.GetMethod("Run", new[] { typeof(string[]) });
            if (run == null)
            {
                Console.Error.WriteLine("usage: StandIns.Devices.exe NAME [args]; NAME is one of: " +
                    string.Join(", ", typeof(Program).Assembly.GetTypes().Where(t => t.GetMethod("Run", new[] { typeof(string[]) }) != null && t != typeof(Program)).Select(t => t.Name)));
                return 2;
            }
            var result = run.Invoke(null, new object[] { args.Skip(1).ToArray() });
            return result is int code ? code : 0;
        }
    }
}
