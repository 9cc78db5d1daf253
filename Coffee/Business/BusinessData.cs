/*
 * Base for business objects that hold only an ID and fetch everything else through
 * Services.Process by service name, D being the concrete subclass and T its data record. Instances
 * come from new D() plus an ID. Available and Data look the record up through "Data.Get" on every
 * read, and Data falls back to DefaultData. All turns the IDs from "Data.All" into D objects, and
 * Search filters them using a static cache kept per D.
 */
using System;
using Shark;
using System.Collections.Generic;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;
using ProtoBuf;

namespace Coffee.Business
{
    using Services = Shark.Services;
	[ProtoContract]
	public abstract class BusinessData<D, T>: IIndexedData, ITimeBasedData
		where D : BusinessData<D, T>, new()
		where T : IIndexedData, ITimeBasedData
	{
		[ProtoMember(1)]
		public abstract ulong ID { get; protected set; }

		protected abstract T DefaultData { get; }

		/// <summary>
		/// Sealed so that Search always matches against this service-rendered text, or against "ID
		/// full-type-name" when the service gives its fallback.
		/// </summary>
		public sealed override string ToString()
		{
			return Services.Process<T, string>("Data.ToString", new ServiceRequestInfo<T>(Data), ID + " " + typeof(D).FullName);
		}

		protected static R Call<R>(string name, D data, R onFail = default(R))
		{
			return Services.Process<D, R>(name, new ServiceRequestInfo<D>(data), onFail);
		}

		protected R Call<R>(string name, R onFail = default(R))
		{
			return Call<R>(name, (D) this, onFail);
		}

		public static DateTime LastDataUpdate
		{
			get { return Services.Process<D, DateTime>("Data.LastUpdate", new ServiceRequestInfo<D>(default(D)), GlobalSettings.BeginOfTime); }
		}

		public static bool IsDataUpdated
		{
			get { return Services.Process<D, bool>("Data.IsUpdated", new ServiceRequestInfo<D>(default(D)), false); }
		}

		public DateTime CreationTime
		{
			get { return Data.CreationTime; }
		}

		public DateTime LastUpdate
		{
			get { return Data.LastUpdate; }
		}

		public bool Available
		{
			get
			{
				// Passing default(T) as the fallback makes a missing record read as unavailable
				// instead of as DefaultData.
				var data = Services.Process<D, T>("Data.Get", new ServiceRequestInfo<D>((D) this), default(T));
				if (data == null) return false;

				return Services.Process<T, bool>("Data.Available", new ServiceRequestInfo<T>(data), true);
			}
		}

		protected T Data
		{
			get
			{
				var data = Services.Process<D, T>("Data.Get", new ServiceRequestInfo<D>((D) this), DefaultData);
				if (data != null) return data;

				return DefaultData;
			}
		}

		private static string LastSearchQuery = null;
		private static D[] LastSearchResults = new D[0];

		public static D[] Search(string query, bool useLastResults=true)
		{
			// A null query returns every object and leaves the cache untouched.
			if (query == null)
				return All;

			query = query.ToLower();
			D[] all;
			// A query that extends the last one, e.g. "caf" after "ca", can only match a subset of
			// the earlier results, so it filters the cached results instead of All.
			if (useLastResults && LastSearchQuery != null && query.IndexOf(LastSearchQuery) == 0)
			{
				all = LastSearchResults;
			}
			else
			{
				all = All;
			}

			var tmp = new List<D>();
			for (var i = 0; i < all.Length; i++)
			{
				if (all[i].ToString().ToLower().IndexOf(query) >= 0)
					tmp.Add(all[i]);
			}

			LastSearchResults = tmp.ToArray();
			LastSearchQuery = query;

			return LastSearchResults;
		}

		public static D[] All
		{
			get
			{
				var all = Call<ulong[]>("Data.All", default(D), new ulong[0]);

				var res = new List<D>();
				for (var i = 0; i < all.Length; i++)
				{
					var obj = new D();
					obj.ID = all[i];

					res.Add(obj);
				}

				return res.ToArray();
			}
		}

		public static D Get(ulong id)
		{
			var d = new D();
			d.ID = id;

			// Returns null when the ID has no available record.
			if (!d.Available)
				return default(D);

			return d;
		}

		internal BusinessData()
		{
			ID = 0;
		}
	}
}
