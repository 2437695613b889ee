/*
 * Declares a disassembler subclass whose constructor only passes through to the base Disassembler.
 */
using SYRIRIA.MIPS.ISA;
using SYRIRIA.Elf;
using SYRIRIA.MIPS.Registers;

namespace SYRIRIA.MIPS.Disassembler
{
	class HtmlDisassembler : SYRIRIA.MIPS.Disassembler.Disassembler
    {
		public HtmlDisassembler()
			: base()
		{
		}



    }
}
