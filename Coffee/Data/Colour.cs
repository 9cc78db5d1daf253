/*
 * Packs an RGBA colour into four bytes that can be serialized or converted to and from a single
 * int.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [ProtoContract]
    [DataContract]
    public class Colour
    {
        #region Constructors
        [DataMember] [ProtoMember( 1 )] public byte Red   { get; private set; }
        [DataMember] [ProtoMember( 2 )] public byte Green { get; private set; }
        [DataMember] [ProtoMember( 3 )] public byte Blue  { get; private set; }
        [DataMember] [ProtoMember( 4 )] public byte Alpha { get; private set; }

        private Colour( )
        {
        }

        public Colour( byte red, byte green, byte blue, byte alpha )
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }

        /// <summary>
        /// Red takes the top byte and Alpha the lowest, so 0x11223344 gives Red 0x11, Green 0x22,
        /// Blue 0x33 and Alpha 0x44.
        /// </summary>
        public Colour( int index )
        {
            Red   = (byte)( ( index >> 24 ) & 0xFF );
            Green = (byte)( ( index >> 16 ) & 0xFF );
            Blue  = (byte)( ( index >> 8 ) & 0xFF );
            Alpha = (byte)( ( index ) & 0xFF );
        }
        #endregion /Constructors

        #region Type Casting
        /// <summary>
        /// Reverses the int constructor. The shifted bytes never overlap, so the sum acts as a
        /// bitwise OR and 0x11223344 round-trips unchanged.
        /// </summary>
        public static explicit operator int( Colour color )
        {
            return ( color.Red << 24 ) + ( color.Green << 16 ) + ( color.Blue << 8 ) + ( color.Alpha );
        }
        #endregion
    }
}
