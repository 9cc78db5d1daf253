/*
 * Stores a short note text with a usage count. The text is normalized on creation, and notes are
 * compared by text alone. Create cleans the input, and the equality operators, Equals and
 * GetHashCode all rest on the cleaned Text. A raw string therefore equals a note once it cleans to
 * the same text.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [DataContract]
    [ProtoContract]
    public class NoteData : IIndexedData, ITimeBasedData, ICloneable<NoteData>
    {
        #region Constructors
        [DataMember] [ProtoMember( 1 )] public ulong    ID         { get; private set; }
        [DataMember] [ProtoMember( 2 )] public string   Text       { get; private set; }
        [DataMember] [ProtoMember( 3 )] public uint     HitCount   { get; set; }
        [DataMember] [ProtoMember( 4 )] public DateTime LastUpdate { get; set; }

        private NoteData( ) { }
        #endregion /Constructors

        #region ITimeBasedData Members
        /// <summary>
        /// There is no separate creation time; the ITimeBasedData member reports LastUpdate.
        /// </summary>
        public DateTime CreationTime => LastUpdate;
        #endregion /ITimeBasedData Members

        #region Static Functions
        /// <summary>
        /// Null, empty or whitespace-only text yields null. Otherwise runs of spaces collapse to
        /// one and each word is title-cased with the current culture, so "  hot   milk " becomes
        /// "Hot Milk". Only the space character is split on, so tabs inside the text stay.
        /// </summary>
        public static NoteData Create( ulong id, string text, uint hitCount, DateTime lastUpdate )
        {
            if ( text == null )
                return null;

            text = text.Trim( );

            if ( text == string.Empty )
                return null;

            return new NoteData
            {
                ID       = id,
                Text     = CultureInfo.CurrentCulture.TextInfo.ToTitleCase( string.Join( " ", text.Split( new[] { " " }, StringSplitOptions.RemoveEmptyEntries ) ) ),
                HitCount = hitCount,
                LastUpdate = lastUpdate
            };
        }

        public static NoteData Create( ulong id, string text, DateTime lastUpdate )
        {
            return Create( id, text, 0, lastUpdate );
        }
        #endregion

        #region Operators
        /// <summary>
        /// Ignores ID, HitCount and LastUpdate. Two nulls are equal, and a single null is unequal
        /// to any note.
        /// </summary>
        public static bool operator ==( NoteData note1, NoteData note2 )
        {
            if ( (object)note1 == null && (object)note2 == null ) return true;
            if ( (object)note1 == null || (object)note2 == null ) return false;

            return note1.Text == note2.Text;
        }

        public static bool operator !=( NoteData note1, NoteData note2 )
        {
            if ( (object)note1 == null && (object)note2 == null ) return false;
            if ( (object)note1 == null || (object)note2 == null ) return true;

            return note1.Text != note2.Text;
        }

        /// <summary>
        /// Cleans the string through Create before comparing. A null or blank string becomes null
        /// and so matches only a null note. DateTime.Now only fills the temporary object.
        /// </summary>
        public static bool operator ==( NoteData note, string text )
        {
            return note == Create( 0, text, DateTime.Now );
        }

        public static bool operator !=( NoteData note, string text )
        {
            return note != Create( 0, text, DateTime.Now );
        }

        public static bool operator ==( string text, NoteData note )
        {
            return note == text;
        }

        public static bool operator !=( string text, NoteData note )
        {
            return note != text;
        }

        public override bool Equals( object obj )
        {
            if ( obj is NoteData )
                return this == (NoteData)obj;

            if ( obj is string )
                return this == (string)obj;

            return base.Equals( obj );
        }

        public NoteData Clone( )
        {
            return Create( ID, Text, HitCount, LastUpdate );
        }

        /// <summary>
        /// Hashes Text alone, to agree with the text-only equality.
        /// </summary>
        public override int GetHashCode()
        {
            return Text.GetHashCode( );
        }
        #endregion /Operators
    }
}
