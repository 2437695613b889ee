/*
 * Reg subclass whose Value hides the base one and reads it back truncated to 32 bits.
 */
using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.Tracer
{

	public class RegCOP0 : Reg
	{		
		public uint Value
		{
			get{ return (uint)base.Value; }
			set{ base.Value = value & 0xFFFFFFFF; }
		}

		public RegCOP0(string name,int num) : base(name,num){}
	}

}
