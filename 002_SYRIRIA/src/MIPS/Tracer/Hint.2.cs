/*
 * Pairs an address with a HintType tag describing the kind of value there; Hinttab stores hints
 * keyed by Address, so adding a second hint for the same address replaces the first.
 */
using System;

namespace SYRIRIA.MIPS.Tracer{

	/// <summary>
	/// An address hinter for labeling tools.
	/// </summary>
	public class Hint
	{
		private HintType _type;
		public HintType Type
		{
			get{ return _type; }
			set{ _type = value; }
		}
		
		private uint _address;
		public uint Address
		{
			get{ return _address; }
			set{ _address = value; }
		}
		
		public Hint(uint address, HintType type)
		{
			Type = type;
			Address = address;
		}

		
		
		public enum HintType
		{
			Word,
			UWord,
			Half,
			UHalf,
			Byte,
			UByte,
			Float,
			Double
		}
	}
}
