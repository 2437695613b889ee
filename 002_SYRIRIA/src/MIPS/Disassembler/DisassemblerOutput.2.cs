using SYRIRIA.Elf;
using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.Disassembler
{
	/// <summary>
	/// Contains the disassembled opcode and operands of what the disassembler decodes.
	/// <remarks>
	/// This also contains database information about the instruction.
	/// </remarks>
	/// </summary>
	public class DisassemblerOutput
	{
		/// <summary>
		/// The text representation of the opcode.
		/// </summary>
		private string _opcode;
		/// <summary>
		/// The text representation of the operands.
		/// </summary>
		private string _operands;
		/// <summary>
		/// Gets or sets the disassembled opcode.
		/// </summary>
		public string Opcode
		{
			get { return _opcode; }
			set { _opcode = value; }
		}
		/// <summary>
		/// Gets or sets the disassembled operands.
		/// </summary>
		public string Operands
		{
			get { return _operands; }
			set { _operands = value; }
		}

		/// <summary>
		/// Constructs an new `DisassemblerOutput` instance.
		/// </summary>
		public DisassemblerOutput()
		{
			// Empty strings instead of null let callers concatenate or display the parts without
			// null checks.
			_opcode = "";
			_operands = "";
		}
		/// <summary>
		/// Constructs an new `DisassemblerOutput` instance.
		/// </summary>
		/// <param name="op">The disassembled opcode.</param>
		/// <param name="opr">The disassembled operands.</param>
		public DisassemblerOutput(string op,string opr)
		{
			// Values are stored as given, so null is kept if passed in.
			_opcode = op;
			_operands = opr;
		}
	}
}
