using System;
using System.Threading;
using System.Diagnostics;

using Shark;
using Shark.Common;
using Shark.Networking;
using Shark.Components;

using Coffee.Data;
using Coffee.Business;
using Coffee.Networking;

namespace Coffee.Common
{
	/// <summary>
	/// Shared clock built from an anchor plus a stopwatch, synchronised from the host and cached so
	/// it survives restarts.
	/// </summary>
	public class Time : SingleThreadedWorker, IAutomation
	{
		static private Stopwatch TimeCounter = null;
		static private object Locker = new object ();
		static private DateTime TimeAnchor = GlobalSettings.BeginOfTime;
		static private DateTime LastSynced = GlobalSettings.BeginOfTime;
		static private DateTime LastSaved = GlobalSettings.BeginOfTime;
		static private DateTime LastUtcNow = GlobalSettings.BeginOfTime;

		#region Fields

		/// <summary>
		/// The very first values allowed in the system's clock.
		/// </summary>
		static public DateTime BeginOfTime
		{
			get
			{
				return GlobalSettings.BeginOfTime;
			}
		}

		/// <summary>
		/// Universal, absolute, current date and time.
		/// </summary>
		static public DateTime UtcNow
		{
			get
			{
				DateTime r;

				lock (Locker)
				{
					// Before the first anchor the clock reads BeginOfTime.
					r = TimeCounter != null ? TimeAnchor + TimeCounter.Elapsed : BeginOfTime;

					// LastUtcNow only moves forward, so UtcNow never goes backwards even after the
					// anchor is reset.
					if (r > LastUtcNow)
						LastUtcNow = r;

					// Rounds down to 10 ms; e.g. a time ending .347 s reads as .340 s.
					r = LastUtcNow.AddMilliseconds (-LastUtcNow.Millisecond % 10);
				}

				return r;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the system time has been cached.
		/// </summary>
		/// <value><c>true</c> if this instance is cached; otherwise, <c>false</c>.</value>
		static public bool
		Cached
		{
			get
			{
				// True once a save has succeeded, or once Startup loaded a cached value.
				return LastSaved > BeginOfTime;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the system time is synchronized with the server.
		/// </summary>
		/// <value><c>true</c> if synchronized; otherwise, <c>false</c>.</value>
		static public bool Synchronized
		{
			get
			{
				// Each UtcNow read here takes the lock separately, so the two reads can differ
				// slightly.
				if (UtcNow == BeginOfTime)
					return false;

				// The sync is good for one minute of this clock.
				return (UtcNow - LastSynced).TotalMinutes <= 1;
			}
		}

		/// <summary>
		/// Local date and time.
		/// </summary>
		static public DateTime Now
		{
			get
			{
				// The configured offset is in hours, e.g. 2 turns 10:00 UTC into 12:00.
				return UtcNow.AddHours (Configuration.Data.TimeZoneOffset);
			}
		}

		#endregion

		#region SingleThreadedWorker

		protected override void WorkOnce ()
		{
			// Test if both service and clients are running. Wait for the next loop if not
			if (!Host.Started && !Client.Started)
			{
				Thread.Sleep(100);
				return;
			}

			if (!Synchronized)
			{
				// The host asks its server; a client asks the host address; BeginOfTime means no
				// answer.
				DateTime remote = Host.Started ? Server.Request<string, DateTime> ("Coffee.GetTime", null, BeginOfTime) : Communicator.Request<DateTime> (Client.HostAddress, "Host.GetTime", null, BeginOfTime);

				if (remote > BeginOfTime)
				{
					lock (Locker) {
						// First sync starts the clock at the remote time.
						if (TimeCounter == null)
						{
							LastUtcNow = TimeAnchor = remote;
							TimeCounter = new Stopwatch();
							TimeCounter.Start();
						}
					else if (remote > UtcNow)
						{
							LastUtcNow =
								TimeAnchor = remote;

							TimeCounter.Reset();
							TimeCounter.Start();
						}
					}

					// Set after any valid reply, even one that leaves the clock unchanged, so sync
					// is retried only once a minute.
					LastSynced = UtcNow;
				}
			}

			// Check time against clock stop/start quick skew
			// Whenever quick change is detected, reset last known point
			if (TimeCounter != null)
			{
				TimeSpan el = TimeCounter.Elapsed;

				// Keep time from jumping back on transition to hibernation
				if (el.TotalMilliseconds < 0)
				{
					lock (Locker)
					{
						TimeAnchor = LastUtcNow;
						TimeCounter.Reset ();
						TimeCounter.Start ();
					}
				}
			}

			if ((UtcNow - LastSaved).TotalSeconds >= 1)
			{
				// Saves at most about once per second, recording both this clock and the OS clock.
				TypedCache<DateTime>.Set<Time>(UtcNow);
				
				// See if system's time is legit
				Cache<String, DateTime>.Set("SysTime", System.DateTime.UtcNow);

				// LastSaved only advances on a successful save, so a failed save is retried on the
				// next loop.
				if (Cache<String, DateTime>.Save(false))
					LastSaved = UtcNow;

				Cache<String, DateTime>.Save(false);
			}

			Thread.Sleep (1000);
		}

		protected override void Startup ()
		{
			lock (Locker)
			{
				// The cached time also counts as saved, so Cached is true right after a restart
				// that found it.
				LastSaved =
					TimeAnchor = TypedCache<DateTime>.Get<Time>(BeginOfTime);

				// How far the OS clock moved since the last saved OS time, or zero when none is
				// stored.
				TimeSpan serviceCounterFault = System.DateTime.UtcNow - Cache<String, DateTime>.Get("SysTime", System.DateTime.UtcNow);

				if (TimeAnchor > BeginOfTime)
				{
					// System time may be back in the past, due to system's clock start-stop skew
					// Extract system's skew from time anchor
					if (serviceCounterFault.TotalMilliseconds > 0 && serviceCounterFault.TotalHours < 12)
						TimeAnchor += serviceCounterFault;

					// Turn clock ON
					LastUtcNow = TimeAnchor;

					// The clock only runs from the cache when one exists; otherwise it waits for
					// the first sync.
					TimeCounter = new Stopwatch();
					TimeCounter.Start();
				}
			}
		}

		protected override void Shutdown ()
		{
			lock (Locker)
			{
				if (TimeCounter != null)
				{
					// Stop clock and
					// Save current time to cache
					TimeCounter.Stop();
					TypedCache<DateTime>.Set<Time>(UtcNow);
					Cache<String, DateTime>.Save(false);
					
					// Save OS's time
					Cache<String, DateTime>.Set("SysTime", System.DateTime.UtcNow);
					Cache<String, DateTime>.Save(false);
				}
			}
		}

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

		#endregion
	}
}
