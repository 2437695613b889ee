/*
 * Disassembler subclass whose only own member is an empty constructor.
 */
using SYRIRIA.N64;

namespace SYRIRIA.MIPS.Disassembler
{
	class HtmlDisassembler : Disassembler 
	{
		public HtmlDisassembler()
		{
		}
	}
}
