/*
 * Stores a developer-supplied hint that pairs an address with the data type expected there;
 * HintType numbers the types from 0 in declaration order, Word through Double.
 */
using System;

namespace SYRIRIA.MIPS.Tracer
{
    // storage class for hints provided by the developer
    public class Hint
    {
        // internal 
        private HintType _type;
        private uint _address;

        // represents a type of hinted symbol
        public enum HintType
        {
            /// <summary>
            /// Each integer size comes in signed and unsigned forms (Word/UWord, Half/UHalf,
            /// Byte/UByte), followed by the two floating-point types.
            /// </summary>
            Word = 0,
            UWord,
            Half,
            UHalf,
            Byte,
            UByte,
            Float,
            Double
        }

        public HintType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        public uint Address
        {
            get { return _address; }
            set { _address = value; }
        }

        /// <summary>
        /// Creates a new instance of the class
        /// </summary>
        public Hint(uint address, HintType type)
        {
            this.Type = type;
            this.Address = address;
        }
    }
}
