/*
 * Caches the two CRC words at offsets 0x10 and 0x14 when built; each setter writes the word to the
 * ROM file before updating the cache.
 */
namespace SYRIRIA.N64
{
	public class RomHeader
	{
		private uint crc1;
		public uint CRC1 {
			get {
				return crc1;
			}
			set {
				parent.WriteWord(0x10, value);
				crc1 = value;
			}
		}
		
		private uint crc2;
		public uint CRC2 {
			get {
				return crc2;
			}
			set {
				parent.WriteWord(0x14, value);
				crc2 = value;
			}
		}
		
		private ROM parent;
		
		public RomHeader (ROM input)
		{
			parent = input;
			crc1 = input.ReadWord(0x10);
			crc2 = input.ReadWord(0x14);
		}
	}
}
