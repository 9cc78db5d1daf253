/*
 * Wraps a NoteData record holding a note's text and hit count, and hides the base search so
 * results come back ordered by hit count.
 */
using System;

namespace Coffee.Business
{
	using Shark;
	using System.Linq;
	using System.Runtime.Serialization;
	using ProtoBuf;
	using Coffee.Common;
	using Coffee.Data;

	[ProtoContract, DataContract]
	public class Note : BusinessData<Note, NoteData>
	{
		[ProtoMember(1), DataMember]
		public override ulong ID
		{
			get;
			protected set;
		}
		
		public string Text
		{
			get { return Data.Text; }
		}

		public uint HitCount
		{
			get { return Data.HitCount; }
		}
		
		protected override NoteData DefaultData
		{
			get { return NoteData.Create(0, "0", GlobalSettings.BeginOfTime); }
		}
		
		public static new Note[] Search(string query, bool useLastResults = true)
		{
			// Sorting by the parallel hit-count array then reversing puts the most used first:
			// counts 2, 7, 5 end as 7, 5, 2. The sort is unstable, so equal counts keep no fixed
			// order.
			var noteArray = BusinessData<Note, NoteData>.Search(query, useLastResults);
			var countArray = noteArray.Select(n => n.HitCount).ToArray();
			Array.Sort(countArray, noteArray);
			Array.Reverse(noteArray);
			return noteArray;
		}
	}
}
