/*
 * Computes the standard reflected CRC-32 (polynomial 0xEDB88320) and the two-word N64 ROM
 * checksum. CalcN64Crc gets the boot-chip variant from BootCode.GetFromRom, which itself uses
 * Calculate. It then picks that variant's seed, folds big-endian words from 0x1000 onward into six
 * accumulators and combines them according to the variant.
 */
using System;

namespace SYRIRIA.N64.CRC
{
	public class CrcCalculator
	{
		private uint[] crc_table = new uint[256];

		public UInt32 Calculate(byte[] data)

		{
			UInt32 crc = 0XFFFFFFFF;
		   
			for (int j=0;j<data.Length;j++)
			{
				crc = (crc >> 8) ^ crc_table[(crc ^ data[j]) & 0xff];
			}

			return ~crc;
		}

		public CrcCalculator ()
		{
		    UInt32 c;
		    
		    uint POLYNOMIAL = 0xEDB88320;
		    
		    for (int n = 0; n < 256; n++) {
		        c = (UInt32) n;
		        
		        for (int k = 8; k > 0; k--) {
		            if ((c & 1) > 0) {
		                c = (UInt32) ((POLYNOMIAL) ^ (c >> 1));
		            }
		            else {
		                c >>= 1;
		            }
		        }
		        
		        crc_table[n] = c;
		    }
		}
		
		private static UInt32 ROL(UInt32 i,int b)
		{
			// C# masks uint shift counts to five bits, so b = 0 gives i | i = i rather than a
			// broken shift.
			return (UInt32)(((i) << (b)) | ((i) >> (32 - (b))));
		}

		private static UInt32 GetWord(byte[] d,int i)
		{
			// Big-endian: bytes 12 34 56 78 give 0x12345678.
			UInt32 word = 
			((UInt32)d[i+0]<<24) |
			((UInt32)d[i+1]<<16) |
			((UInt32)d[i+2]<<8) |
			d[i+3];

			return word;

		}
		
		public uint[] CalcN64Crc(ROM input)
		{
			int i, bootcode;
			UInt32 seed;
			uint CKBIT;
			UInt32 t1,t2,t3,t4,t5,t6;
			UInt32 C100;
			uint[] crc = new uint[2];
			
			
			byte[] data;

			// GetFromRom returns 6105 for an unrecognised boot code CRC, so such ROMs take the
			// 6105 path; 6101 shares the 6102 seed.
			switch (bootcode = BootCode.GetFromRom(input))
			{
				case 6101:
				case 6102: seed = BootCode.CIC6102;
				break;
					
				case 6103: seed = BootCode.CIC6103;
				break;
					
				case 6105: seed = BootCode.CIC6105;
				break;
					
				case 6106: seed = BootCode.CIC6106;
				break;
				
				default: throw new Exception(String.Format("Unknown bootcode {0}",bootcode));
			}

			t1 = seed;
			t2 = seed;
			t3 = seed;
			t4 = seed;
			t5 = seed;
			t6 = seed;
			
			  //Open the ROM passed in by the argument and store it in memory
			data = input.ReadBytes(0x1000,1048576);
			  
			// Calculate the 64 bit binary sum of the ROM's contents starting
			// with 0x00001000

			for (i = 0; i < data.Length; i += 4) 
			{
			    C100 = GetWord(data,i);
			    
			    // Detects a carry out of t1: 0xFFFFFFF0 + 0x20 wraps to 0x10, which is below t1,
			    // so t2 counts it.
			    if (t1 + C100 < t1) 
			    {
			    	t2++;
			    }
			    
			    t1 += C100;
			    t3 ^= C100;
			    CKBIT = ROL(C100,((int)C100 & 0x1F));
			    t4 += CKBIT;
			    
			    if (t5 > C100) 
			    {
			    	t5 ^= CKBIT;
			    }
			    else
			    {
			    	t5 ^= (t1 ^ C100);
			    }

			    // For 6105, i & 0xFF cycles over the words at 0x750 to 0x84C, repeating every 256
			    // bytes of data.
			    if (bootcode == 6105)
			    	t6 += input.ReadWord(0x750 + (i & 0x0FF)) ^  C100;
				else 
					t6 += t4 ^ C100;
			    	
			}
			     
			switch (bootcode)
			{
				case 6103: 
			    	crc[0] = (uint)(t1 ^ t2) + t3;
			    	crc[1] = (uint)(t4 ^ t5) + t6;
				break;
					
				case 6106: 
					crc[0] = (uint)((t1*t2)+t3);
					crc[1] = (uint)((t4*t5)+t6);
				break;
					
				default: 
					crc[0] = t1 ^ t2 ^ t3;
					crc[1] = t4 ^ t5 ^ t6;
				break;
			}
			
			return crc;
		}
	}
}
