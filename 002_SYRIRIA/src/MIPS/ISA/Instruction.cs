using System;

namespace SYRIRIA.MIPS.ISA
{
    /// <summary>
    /// One MIPS instruction word and the fields it is decoded into.
    /// </summary>
    public class Instruction
    {
        private uint _word;

        public Instruction(uint word)
        {
            _word = word;
        }

        /// <summary>
        /// Reads four bytes at offset, the first the most significant.
        /// </summary>
        public Instruction(byte[] data, int offset)
        {
            _word = (uint)((data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3]);
        }

        public uint Word { get { return _word; } set { _word = value; } }

        public uint Opcode { get { return _word >> 26; } }
        public uint RS { get { return (_word >> 21) & 31; } }
        /// <summary>
        /// The base register of a load or store: the same field as RS.
        /// </summary>
        public uint Base { get { return RS; } }
        public uint RT { get { return (_word >> 16) & 31; } }
        public uint RD { get { return (_word >> 11) & 31; } }
        public uint ShAmt { get { return (_word >> 6) & 31; } }
        public uint Func { get { return _word & 63; } }
        /// <summary>
        /// The low 16 bits, not sign-extended.
        /// </summary>
        public uint Immediate { get { return _word & 0xFFFF; } }

        /// <summary>
        /// The jump target's low 28 bits; the caller ORs in the segment.
        /// </summary>
        public uint Target { get { return (_word & 0x03FFFFFF) << 2; } }

        /// <summary>
        /// Replaces the 26-bit target field.
        /// </summary>
        public uint TargetRaw { set { _word = (_word & 0xFC000000) | (value & 0x03FFFFFF); } }

        /// <summary>
        /// The signed distance in bytes from the branch to its target.
        /// </summary>
        public int BranchOffset { get { return ((short)Immediate << 2) + 4; } }

        public static explicit operator uint(Instruction insn)
        {
            return insn._word;
        }

        public static bool operator ==(Instruction a, Instruction b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            return a._word == b._word;
        }

        public static bool operator !=(Instruction a, Instruction b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == (obj as Instruction);
        }

        public override int GetHashCode()
        {
            return _word.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("0x{0:X8}", _word);
        }
    }
}
