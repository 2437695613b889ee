using System;

namespace SYRIRIA.N64.CRC
{
	/// <summary>
	/// A class to store bootcodes and calculate the bootcode for a ROM.
	/// </summary>	
	public static class BootCode
	{

		/// <summary>
		/// These values are the same seeds CalcN64Crc picks for each boot-chip type.
		/// </summary>
		public const UInt32 CIC6102 = 0xF8CA4DDC;
		public const UInt32 CIC6103 = 0xA3886759;
		public const UInt32 CIC6105 = 0xDF26F436;
		public const UInt32 CIC6106 = 0x1FEA617A;
		
		/// <summary>
		/// A static function to get a string with useful bootcode data
		/// from an integer bootcode.
		/// </summary>
		/// <param name="bc">The bootcode as an integer</param>
		/// <returns>A string showing the bootcode version</returns>
		private static string ToString(uint bc)
		{
			switch(bc)
			{
				case CIC6102: return "6102";
				case CIC6103: return "6103";
				case CIC6105: return "6105";
				case CIC6106: return "6106";
				default: return "Unknown";
			}
		}
		
		private static CrcCalculator calculator = new CrcCalculator();
		
		/// <summary>
		/// A function that retrieves the CIC Type from the ROM
		/// </summary>
		/// <param name="rom">An open ROM</param>
		/// <returns>An integer called the CIC Type</returns>
		public static int GetFromRom(ROM rom)
		{
			// The CRC covers the boot code bytes 0x40 through 0xFFF of the ROM; the switch maps
			// that CRC to a boot-chip number.
			uint BOOTCODE_CRC = calculator.Calculate(rom.ReadBytes(0x40,0xFC0));

			switch (BOOTCODE_CRC)
			{
				case 0x6170A4A1: return 6101;
				case 0x90BB6CB5: return 6102;
				case 0x0B050EE0: return 6103;
				case 0x98BC2C86: return 6105;
				case 0xACC8580A: return 6106;
			}
			
			// Any unrecognised boot code falls back to 6105, so this method never returns an
			// unknown type.
			return 6105;
		}

	}
}
