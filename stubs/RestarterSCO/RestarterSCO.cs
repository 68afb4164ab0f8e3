// Stand-in for RestarterSCO.exe, not part of the product: the self-checkout till
// (027 SCO.ApplicationManager.RestartApp) starts it with its own process id and then kills itself.
// It waits for that process to end and starts Albeno.Pos.exe from its own folder again.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace StandIns.RestarterSCO
{
    public static class RestarterSCO
    {
        public static int Main(string[] args)
        {
            int id;
            if (args.Length < 1 || !int.TryParse(args[0], out id))
            {
                Console.Error.WriteLine("usage: RestarterSCO.exe PROCESS_ID");
                return 2;
            }
            // Mono cannot wait on a process it did not start, so the id is polled until it is gone.
            while (true)
            {
                try
                {
                    Process.GetProcessById(id).Dispose();
                }
                catch (ArgumentException)
                {
                    break;
                }
                Thread.Sleep(200);
            }
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Process.Start(new ProcessStartInfo
            {
                FileName = Path.Combine(folder, "Albeno.Pos.exe"),
                WorkingDirectory = folder,
                UseShellExecute = false
            });
            return 0;
        }
    }
}
