// Stand-in for the shop's serial scale (9600 8N1, sending its weight as lines like "=  0.250B"):
// plays it on a pseudo-terminal that is linked where the shop looks for serial ports, until its
// standard input ends.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Scale
{
    public static class Program
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] data, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern int symlink(string target, string link);

        const int ReadWrite = 2, NoControllingTerminal = 0x100;

        /// <summary>
        /// Scale.exe portPath weight: e.g. Scale.exe /dev/ttyUSB7 0.250
        /// </summary>
        public static int Main(string[] args)
        {
            int master = posix_openpt(ReadWrite | NoControllingTerminal);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                Console.Error.WriteLine("no pseudo-terminal: " + Marshal.GetLastWin32Error());
                return 1;
            }
            File.Delete(args[0]);
            if (symlink(Marshal.PtrToStringAnsi(ptsname(master)), args[0]) != 0)
            {
                Console.Error.WriteLine("cannot link " + args[0] + ": " + Marshal.GetLastWin32Error());
                return 1;
            }
            var reading = Encoding.ASCII.GetBytes("=" + decimal.Parse(args[1]).ToString("0.000").PadLeft(7) + "B\r\n");
            var playing = new Thread(() =>
            {
                // The stub repeats one fixed reading every 200 ms for the whole run, whatever is
                // written to the port, whereas a real scale's reading follows the load placed on
                // it.
                while (true)
                {
                    write(master, reading, (IntPtr)reading.Length);
                    Thread.Sleep(200);
                }
            }) { IsBackground = true };
            playing.Start();
            Console.WriteLine("Scale on " + args[0]);
            while (Console.In.ReadLine() != null) { }
            File.Delete(args[0]);
            return 0;
        }
    }
}
