/*
 * Identifies an N64 ROM's byte order from its first word and picks a swap function that turns
 * words in that order into big-endian. Instances compare equal by identifier, also against a plain
 * uint, and hash by it.
 */
using System;

namespace SYRIRIA.N64
{
	public class RomEndian
	{
		/// <summary>
		/// Each value is the first word, read as big-endian, of a ROM stored in that order; the
		/// matching swap turns it into the BigEndian value.
		/// </summary>
		public static uint BigEndian = 0x80371240;
		public static uint LittleEndian = 0x40123780;
		public static uint V64Endian = 0x37804012;
		private uint _identifer;
		public uint Identifier {
			get {
				return _identifer;
			}
		}
		
		public override string ToString()
		{
			return _name;
		}
		
		public override bool Equals(object obj)
		{
			RomEndian second = (RomEndian)obj;
			
			if (this == second)
				return true;
			else
				return false;
		}
		
		public override int GetHashCode()
		{
			return _identifer.GetHashCode ();
		}
		
		public static bool operator==(RomEndian a, RomEndian b)
		{
			if (a.Identifier != b.Identifier)
				return false;
			return true;
		}
		
		public static bool operator!=(RomEndian a, RomEndian b)
		{
			if (a.Identifier == b.Identifier)
				return false;
			return true;
		}
		
		public static bool operator==(RomEndian a, uint b)
		{
			if (a.Identifier != b)
				return false;
			return true;
		}
		
		public static bool operator!=(RomEndian a, uint b)
		{
			if (a.Identifier == b)
				return false;
			return true;
		}
		
		private delegate uint Swapper(uint word);
		
		private uint FromBig(uint w)
		{
			return w;
		}
		
		private uint FromLittle(uint w)
		{
			// Reverses all four bytes: 0x40123780 becomes 0x80371240.
			return ((w & 0xFF000000) >> 24) | ((w & 0x00FF0000) >> 0x08) | ((w & 0x0000FF00) << 0x08) | ((w & 0x000000FF) << 24);
		}
		
		private uint FromV64(uint w)
		{
			// Swaps the two bytes inside each 16-bit half: 0x37804012 becomes 0x80371240.
			return ((w & 0xFF000000) >> 0x08) | ((w & 0x00FF0000) << 0x08) | ((w & 0x0000FF00) >> 0x08) | ((w & 0x000000FF) << 0x08);
		}
		
		private string _name = "";
		private RomEndian.Swapper _swap_func;
		
		public RomEndian(uint ident)
		{
			_identifer = ident;
			switch (Identifier)
			{
			case 0x40123780:
				_name = "Little endian";
				_swap_func = new Swapper(this.FromLittle);
				break;
			case 0x37804012:
				_name = "V64 endian";
				_swap_func = new Swapper(this.FromV64);
				break;
			case 0x80371240:
				_name = "Big endian";
				_swap_func = new Swapper(this.FromBig);
				break;
			default:
				// Any other first word rejects the file.
				throw new Exception("Not an N64 ROM.");
			}
		}
		
		public uint SwapWord(uint word)
		{
			return _swap_func(word);
		}
		
		public void SwapBytes(byte[] bytes, int offset)
		{
			// BitConverter reads and writes in host order on both sides, so the net effect on the
			// four bytes is the same on any host: little reverses them, V64 swaps each pair, and
			// big leaves them.
			uint swapped = SwapWord(BitConverter.ToUInt32(bytes, offset));
			byte[] repl = BitConverter.GetBytes(swapped);
			bytes[offset+0] = repl[0];
			bytes[offset+1] = repl[1];
			bytes[offset+2] = repl[2];
			bytes[offset+3] = repl[3];
		}
	}
}
