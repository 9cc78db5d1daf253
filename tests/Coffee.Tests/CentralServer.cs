/*
 * Runs CoffeeServer.exe under mono as a child process, passing its free port, its new folder in
 * quotes and the shop's port. Start must run before Dispose, which closes the process's input and
 * then waits for it to end.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Coffee.Tests
{
    /// <summary>
    /// The central server stand-in, in a process of its own on 127.0.0.1.
    /// </summary>
    public class CentralServer : IDisposable
    {
        public readonly int Port = TestDevice.FreePort();
        public readonly string Folder = TestDevice.NewFolder("server");
        Process process;

        public void Start(int shopPort)
        {
            process = Process.Start(new ProcessStartInfo("mono", string.Join(" ", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CoffeeServer.exe"),
                Port, "\"" + Folder + "\"", shopPort))
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // Blocks until the server writes its first line, so Start returns only once the
            // process has begun talking.
            process.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            // WaitForExit has no timeout here, so a server that ignores its closed input keeps
            // Dispose waiting.
            process.WaitForExit();
        }
    }
}
