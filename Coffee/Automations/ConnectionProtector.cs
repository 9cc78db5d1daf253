/*
 * Background worker that checks whether the local listener still accepts a TCP connection on
 * loopback, and restarts networking when it does not. Each WorkOnce pass waits 100 ms while
 * Communicator is stopped. Otherwise it connects to Communicator.Port on loopback. If the
 * connection fails, it logs out the current staff, stops Communicator and Client, and then starts
 * them again. If it succeeds, it sends a short ping, drains any reply, closes and sleeps one
 * second. The IAutomation members forward to the worker's own Start, Stop and IsRunning.
 */
using System;
using System.IO;
using System.Threading;
using System.Net.Sockets;

using Shark;
using Shark.Common;
using Shark.Networking;
using Shark.Components;

using Coffee.Data;
using Coffee.Common;
using Coffee.Business;

namespace Coffee.Automations
{
	public class ConnectionProtector : SingleThreadedWorker,
		IAutomation
	{
		void
		IAutomation.
		Start ()
		{
			Start ();
		}

		void
		IAutomation.
		Stop ()
		{
			Stop ();
		}

		bool
		IAutomation.
		IsRunning
		{
			get
			{
				return IsRunning;
			}
		}
			
		protected override void WorkOnce ()
		{
			// Test if service is running. Wait for the next loop if not
			if (!Communicator.IsRunning)
			{
				Thread.Sleep(100);
				return;
			}

			TcpClient connection = new TcpClient();

			try
			{
				try
				{
					connection.Connect(System.Net.IPAddress.Loopback, Communicator.Port);
				}
				catch (Exception e)
				{
					// Thread aborts are rethrown so that stopping the worker is not mistaken for a
					// dead listener.
					if (e is ThreadAbortException)
						throw e;

					Log<ConnectionProtector>.Information("Dead TCP/UDP listeners detected");

					Staff current = Staff.CurrentStaff;

					if (current != null)
						current.Logout();

					Communicator.Stop();
					Coffee.Networking.Client.Stop();

					Log<ConnectionProtector>.Information("Restarting TCP/UDP listeners");

					Communicator.Start();
					Coffee.Networking.Client.Start();

					return;
				}

				NetworkStream stream = connection.GetStream();
				BinaryWriter writer = new BinaryWriter(stream);

				try
				{
					// Send service request ping to refresh last activity time
					writer.Write(1);
					writer.Write((byte)1);
					writer.Write(-1L);

					stream.Flush();

					// Wait for someone's answer, if any
					int waitCount = 0;
					byte[] buffer = new byte[1024];

					// Waits at most about 300 ms for a reply, in three 100 ms sleeps (waitCount 0,
					// 1 and 2 pass the test; 3 does not); whatever arrives is read and discarded.
					while (!stream.DataAvailable && waitCount++ < 3)
						Thread.Sleep(100);

					while (stream.DataAvailable)
						stream.Read(buffer, 0, 1024);

					stream.Close();
					connection.Close();
				}
				catch (Exception e)
				{
					stream.Close();

					if (e is ThreadAbortException)
						throw e;
				}
			}
			catch (Exception e)
			{
				connection.Close();

				if (e is ThreadAbortException)
					throw e;
			}

			Thread.Sleep(1000);
		}
	}
}
