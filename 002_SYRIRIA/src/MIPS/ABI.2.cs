/*
 * Nests MIPS ELF relocation type numbers as constants; instances hold no state.
 */
namespace SYRIRIA.MIPS
{
	public class ABI
	{
		public class Relocations
		{
			public const uint R_MIPS_32 = 2;
			public const uint R_MIPS_26 = 4;
			public const uint R_MIPS_HI16 = 5;
			public const uint R_MIPS_LO16 = 6;
		}
		
		public ABI ()
		{
		}
	}
}
