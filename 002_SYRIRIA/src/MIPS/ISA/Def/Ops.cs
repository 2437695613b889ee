using System;
using System.Linq;

namespace SYRIRIA.MIPS.ISA.Def
{
	/// <summary>
	/// Internal constants for MIPSII instruction opcodes.
    /// <remarks>
    /// Note: This class is just a container for other enum definitions and is not actually a C# class.</remarks>
    /// </summary>
    public class Ops
    {
		/// <summary>
		/// Branching instruction identifiers for `Cop1` instruction bitfields.
		/// </summary>
		public enum BC : int
		{
			/// <summary>
			/// The low bit of these values selects branching on a true condition flag. The next bit
			/// selects the likely form, which nullifies the delay slot when the branch is not
			/// taken.
			/// </summary>
			BC1F = 0x00,
			BC1T = 0x01,
			BC1FL = 0x02,
			BC1TL = 0x03,
		}
		/// <summary>
		/// Cop0 instruction bitfield identifiers. Use for `RS` field.
		/// </summary>
		public enum Cop0 : int
		{
			/// <summary>
			/// Move to General-purpose (GPR). (Copy CPR0 to GPR).
			/// </summary>
			MFC0 = 0x00,
			/// <summary>
			/// Move from General-purpose (GPR). (Copy GPR to CPR0).
			/// </summary>
			MTC0 = 0x04,
			/// <summary>
			/// TLB instuction.
			/// </summary>
			TLB = 0x10,
		}
		/// <summary>
		/// Cop1 instruction bitfield identifiers. Use for `RS` field.
		/// </summary>
		public enum Cop1 : int
		{
			/// <summary>
			/// Move word from Floating point. (Copy CPR1 to GPR).
			/// </summary>
			MFC1 = 0x00,
			/// <summary>
			/// Move doubleword from Floating point. (Copy CPR1 to GPR).
			/// </summary>
			DMFC1 = 0x01,
			/// <summary>
			/// Move control word from Floating point.
			/// </summary>
			CFC1 = 0x02,
			/// <summary>
			/// Move word to floating point. (Copy GPR to CPR1).
			/// </summary>
			MTC1 = 0x04,
			/// <summary>
			/// Move doubleword to floating point. (Copy GPR to CPR1).
			/// </summary>
			DMTC1 = 0x05,
			/// <summary>
			/// Move control word to floating point.
			/// </summary>
			CTC1 = 0x06,
			/// <summary>
			/// Branching instruction catagory.
			/// </summary>
			BC = 0x08,
		}
		/// <summary>
		/// Cop1 double instruction bitfield opcodes.
		/// </summary>
		public enum Cop1_D : int
		{
			/// <summary>
			/// These values are the function field (bits 5:0) when the Cop1 format is double. They
			/// must not be mixed with Cop1_S: the numbers overlap, and only the format field tells
			/// them apart.
			/// </summary>
			ADD_D = 0x00,
			SUB_D = 0x01,
			MUL_D = 0x02,
			DIV_D = 0x03,
			SQRT_D = 0x04,
			ABS_D = 0x05,
			MOV_D = 0x06,
			NEG_D = 0x07,
			/// <summary>
			/// 0x08-0x0B convert to a 64-bit integer and 0x0C-0x0F to a 32-bit integer. Each has
			/// its own fixed rounding mode instead of the one in the control register.
			/// </summary>
			ROUND_L_D = 0x08,
			TRUNC_L_D = 0x09,
			CEIL_L_D = 0x0A,
			FLOOR_L_D = 0x0B,
			ROUND_W_D = 0x0C,
			TRUNC_W_D = 0x0D,
			CEIL_W_D = 0x0E,
			FLOOR_W_D = 0x0F,
			/// <summary>
			/// There is no CVT_D_D at 0x21 because a format never converts to itself. Cop1_S leaves
			/// out 0x20 for the same reason.
			/// </summary>
			CVT_S_D = 0x20,
			CVT_W_D = 0x24,
			CVT_L_D = 0x25,
			/// <summary>
			/// 0x30-0x3F are compares. They only set the condition flag, which the BC branches then
			/// test. They write no floating-point register.
			/// </summary>
			C_F_D = 0x30,
			C_UN_D = 0x31,
			C_EQ_D = 0x32,
			C_UEQ_D = 0x33,
			C_OLT_D = 0x34,
			C_ULT_D = 0x35,
			C_OLE_D = 0x36,
			C_ULE_D = 0x37,
			/// <summary>
			/// 0x38-0x3F repeat the conditions of 0x30-0x37, but they also signal an exception when
			/// an operand is unordered (NaN).
			/// </summary>
			C_SF_D = 0x38,
			C_NGLE_D = 0x39,
			C_SEQ_D = 0x3A,
			C_NGL_D = 0x3B,
			C_LT_D = 0x3C,
			C_NGE_D = 0x3D,
			C_LE_D = 0x3E,
			C_NGT_D = 0x3F
		}
		/// <summary>
		/// Cop1 long instruction bitfield opcodes.
		/// </summary>
		public enum Cop1_L : int
		{
			/// <summary>
			/// Long and word sources only support conversion to single or double. Every other
			/// function value is undefined for these formats.
			/// </summary>
			CVT_S_L = 0x20,
			CVT_D_L = 0x21,
		}
		/// <summary>
		/// Cop1 single instruction bitfield opcodes.
		/// </summary>
		public enum Cop1_S : int
		{
			/// <summary>
			/// These are single-format function values with the same layout as Cop1_D. They differ
			/// only in the conversion group at 0x20-0x25.
			/// </summary>
			ADD_S = 0x00,
			SUB_S = 0x01,
			MUL_S = 0x02,
			DIV_S = 0x03,
			SQRT_S = 0x04,
			ABS_S = 0x05,
			MOV_S = 0x06,
			NEG_S = 0x07,
			ROUND_L_S = 0x08,
			TRUNC_L_S = 0x09,
			CEIL_L_S = 0x0A,
			FLOOR_L_S = 0x0B,
			ROUND_W_S = 0x0C,
			TRUNC_W_S = 0x0D,
			CEIL_W_S = 0x0E,
			FLOOR_W_S = 0x0F,
			CVT_D_S = 0x21,
			CVT_W_S = 0x24,
			CVT_L_S = 0x25,
			/// <summary>
			/// These are single compares. They have the same condition encoding as the double
			/// compares at 0x30-0x3F.
			/// </summary>
			C_F_S = 0x30,
			C_UN_S = 0x31,
			C_EQ_S = 0x32,
			C_UEQ_S = 0x33,
			C_OLT_S = 0x34,
			C_ULT_S = 0x35,
			C_OLE_S = 0x36,
			C_ULE_S = 0x37,
			C_SF_S = 0x38,
			C_NGLE_S = 0x39,
			C_SEQ_S = 0x3A,
			C_NGL_S = 0x3B,
			C_LT_S = 0x3C,
			C_NGE_S = 0x3D,
			C_LE_S = 0x3E,
			C_NGT_S = 0x3F
        }
		/// <summary>
		/// Cop1 word instruction bitfield opcodes.
		/// </summary>
		public enum Cop1_W : int
		{
			/// <summary>
			/// These are word-format conversions. They share the values 0x20 and 0x21 with Cop1_L,
			/// so the format field must decide which enum applies.
			/// </summary>
			CVT_S_W = 0x20,
			CVT_D_W = 0x21,
		}
        /// <summary>
		/// Main instruction bitfield opcodes. Use for the first 6 bits (31:26).
		/// </summary>
		public enum Main : int
		{
			/// <summary>
			/// Special instruction. The rest of the opcode can be found in `Special`.
			/// </summary>
			_SPECIAL = 0x00,
			/// <summary>
			/// Coprocessor 1 instruction. The rest of the opcode can be found in `Cop1`.
			/// </summary>
			_COP1 = 0x11,
			/// <summary>
			/// Jump.
			/// </summary>
			J = 0x02,
			/// <summary>
			/// Jump and Link.
			/// </summary>
			JAL = 0x03,
			/// <summary>
			/// Branch on Equal.
			/// </summary>
            BEQ = 0x04,
            /// <summary>
			/// Branch on Not Equal.
			/// </summary>
			BNE = 0x05,
			/// <summary>
			/// Branch on Less than or Equal to zero.
			/// </summary>
			BLEZ = 0x06,
			/// <summary>
			/// Branch on Greater Than Zero.
			/// </summary>
			BGTZ = 0x07,
			/// <summary>
			/// Add Immediate (with overflow interrupt).
			/// </summary>
			ADDI = 0x08,
			/// <summary>
			/// Add Immediate Unsigned (with overflow interrupt).
			/// </summary>
			ADDIU = 0x09,
			/// <summary>
			/// Set on Less Than Immediate.
			/// </summary>
			SLTI = 0x0A,
			/// <summary>
			/// Set on Less Than Immediate Unsigned.
			/// </summary>
			SLTIU = 0x0B,
			/// <summary>
			/// AND Immediate with GPR.
			/// </summary>
			ANDI = 0x0C,
			/// <summary>
			/// OR Immediate with GPR.
			/// </summary>
			ORI = 0x0D,
			/// <summary>
			/// XOR Immediate with GPR.
			/// </summary>
			XORI = 0x0E,
			/// <summary>
			/// Load Upper Immediate.
			/// </summary>
			LUI = 0x0F,

			/// <summary>
			/// Branch on Equal. If the branch is not taken, this instruction nullifies the instruction in the delay slot.
			/// </summary>
			BEQL = 0x14,
			/// <summary>
			/// Branch on Not Equal. If the branch is not taken, this instruction nullifies the instruction in the delay slot.
			/// </summary>
			BNEL = 0x15,
			/// <summary>
			/// Branch on Less than or Equal to zero.  If the branch is not taken, this instruction nullifies the instruction in the delay slot.
			/// </summary>
			BLEZL = 0x16,
			/// <summary>
			/// Branch on Greater Than Zero.  If the branch is not taken, this instruction nullifies the instruction in the delay slot.
			/// </summary>
			BGTZL = 0x17,
			/// <summary>
			/// Doubleword Add Immediate (with overflow interrupt)
			/// </summary>
			DADDI = 0x18,
			/// <summary>
			/// Doubleword Add Immediate Unsigned (with overflow interrupt)
			/// </summary>
			DADDIU = 0x19,
			/// <summary>
			/// Load Doubleword Left
			/// </summary>
			LDL = 0x1A,
			/// <summary>
			/// Load Doubleword Right
			/// </summary>
			LDR = 0x1B,
			/// <summary>
			/// Load Byte.
			/// </summary>
			LB = 0x20,
			/// <summary>
			/// Load Halfword.
			/// </summary>
			LH = 0x21,
			/// <summary>
			/// Load Word Left.
			/// </summary>
			LWL = 0x22,
			/// <summary>
			/// Load Word.
			/// </summary>
			LW = 0x23,
			/// <summary>
			/// Load Byte Unisgned.
			/// </summary>
			LBU = 0x24,
			/// <summary>
			/// Load Halfword Unsigned.
			/// </summary>
			LHU = 0x25,
			/// <summary>
			/// Load Word Right.
			/// </summary>
			LWR = 0x26,
			/// <summary>
			/// Load Word Unsigned.
			/// </summary>
			LWU = 0x27,
			/// <summary>
			/// Store Byte.
			/// </summary>
			SB = 0x28,
			/// <summary>
			/// Store Halfword.
			/// </summary>
			SH = 0x29,
			/// <summary>
			/// Store Word Left.
			/// </summary>
			SWL = 0x2A,
			/// <summary>
			/// Store Word.
			/// </summary>
			SW = 0x2B,
			/// <summary>
			/// Store Doubleword Left.
			/// </summary>
			SDL = 0x2C,
			/// <summary>
			/// Store Doubleword Right.
			/// </summary>
			SDR = 0x2D,
			/// <summary>
			/// Store Word Right.
			/// </summary>
			SWR = 0x2E,
			/// <summary>
			/// The rt field of CACHE holds a cache operation code, not a register. Register-use
			/// tracking must not treat it as a GPR.
			/// </summary>
			CACHE = 0x2F,
			/// <summary>
			/// Load Linked
			/// </summary>
			LL = 0x30,
			/// <summary>
			/// Load floating-point single.
			/// </summary>
			LWC1 = 0x31,

			/// <summary>
			/// Load floating-point double.
			/// </summary>
			LDC1 = 0x35,
			/// <summary>
			/// Load Doubleword
			/// </summary>
			LD = 0x37,
			/// <summary>
			/// Store Conditional
			/// </summary>
			SC = 0x38,
			/// <summary>
			/// Store floating-point single.
			/// </summary>
			SWC1 = 0x39,

			/// <summary>
			/// Store floating-point double.
			/// </summary>
			SDC1 = 0x3D,
			/// <summary>
			/// Store Doubleword
			/// </summary>
			SD = 0x3F,
		}
		/// <summary>
		/// Opcodes for the TLB class instructions.
		/// </summary>
		public enum TLB : int
		{
			/// <summary>
			/// Read indexed TLB entry (Copy entryHi, entryLo1, entryLo0, pageMask).
			/// </summary>
			TLBR = 1,
			/// <summary>
			/// Write indexed TLB entry.
			/// </summary>
			TLBWI = 2,
			/// <summary>
			/// Write random TLB entry.
			/// </summary>
			TLBWR = 6,
			/// <summary>
			/// Probe TLB for matching Entry.
			/// </summary>
			TLBP = 8,
			/// <summary>
			/// Return from Interrupt, Exception, or Error.
			/// </summary>
			ERET = 24,
		}

		/// <summary>
		/// Instruction bitfield opcodes for instructions in the REGIMM catagory.
		/// </summary>
		public enum Regimm : int
		{
			/// <summary>
			/// Branch on Less Than Zero.
			/// </summary>
			BLTZ = 0x00,
			/// <summary>
			/// Branch on Greater Than or Equal to Zero.
			/// </summary>
			BGEZ = 0x01,

			/// <summary>
			/// Branch on Less Than Zero.  If the branch is not taken, this instruction nullifies the instruction in the delay slot.
			/// </summary>
			BLTZL = 0x02,
			/// <summary>
			/// Branch on Greater Than or Equal to Zero.  If the branch is not taken, this instruction nullifies the instruction in the delay slot.
			/// </summary>
			BGEZL = 0x03,

			/// <summary>
			/// Branch on Less Than Zero And Link
			/// </summary>
			BLTZAL = 0x10,
			/// <summary>
			/// Branch on Greater Than or Equal to Zero And Link
			/// </summary>
			BGEZAL = 0x11,
			/// <summary>
			/// Branch on Less Than Zero And Link
			/// </summary>
			BLTZALL = 0x12,
			/// <summary>
			/// Branch on Greater Than or Equal to Zero And Link
			/// </summary>
			BGEZALL = 0x13,
		}
		/// <summary>
		/// Special instruction bitfield opcodes. Use for the last 6 bits (5:0).
		/// </summary>
		public enum Special : int
		{
			/// <summary>
			/// Shift Word Left Logical.
			/// </summary>
			SLL = 0x00,
			/// <summary>
			/// Shift Word Right Logical.
			/// </summary>
			SRL = 0x02,
			/// <summary>
			/// Shift Word Right Arithmetic
			/// </summary>
			SRA = 0x03,
			/// <summary>
			/// Shift Word Left Logical Variable
			/// </summary>
			SLLV = 0x04,
			/// <summary>
			/// Shift Word Right Logical Variable
			/// </summary>
			SRLV = 0x06,
			/// <summary>
			/// Shift Word Right Arithmetic Variable
			/// </summary>
			SRAV = 0x07,
			/// <summary>
			/// Jump Register
			/// </summary>
			JR = 0x08,
			/// <summary>
			/// Jump And Link Register
			/// </summary>
			JALR = 0x09,
			/// <summary>
			/// System Call
			/// </summary>
			SYSCALL = 0x0C,
			/// <summary>
			/// SYNC has no register operands. It only orders earlier loads and stores before later
			/// ones.
			/// </summary>
			SYNC = 0x0F,
			/// <summary>
			/// Move From HI Register
			/// </summary>
			MFHI = 0x10,
			/// <summary>
			/// Move To HI Register
			/// </summary>
			MTHI = 0x11,
			/// <summary>
			/// Move From LO Register
			/// </summary>
			MFLO = 0x12,
			/// <summary>
			/// Move To LO Register
			/// </summary>
			MTLO = 0x13,
			/// <summary>
			/// Doubleword Shift Left Logical Variable
			/// </summary>
			DSLLV = 0x14,

			/// <summary>
			/// Doubleword Shift Right Logical Variable
			/// </summary>
			DSRLV = 0x16,
			/// <summary>
			/// Doubleword Shift Right Arithmetic Variable
			/// </summary>
			DSRAV = 0x17,
			/// <summary>
			/// Multiply Word
			/// </summary>
			MULT = 0x18,
			/// <summary>
			/// Multiply Unsigned Word
			/// </summary>
			MULTU = 0x19,
			/// <summary>
			/// Divide Word
			/// </summary>
			DIV = 0x1A,
			/// <summary>
			/// Divide Unsigned Word
			/// </summary>
			DIVU = 0x1B,
			/// <summary>
			/// Doubleword Multiply
			/// </summary>
			DMULT = 0x1C,
			/// <summary>
			/// Doubleword Multiply Unsigned
			/// </summary>
			DMULTU = 0x1D,
			/// <summary>
			/// Doubleword Divide
			/// </summary>
			DDIV = 0x1E,
			/// <summary>
			/// Doubleword Divide Unsigned
			/// </summary>
			DDIVU = 0x1F,
			/// <summary>
			/// Add Word
			/// </summary>
			ADD = 0x20,
			/// <summary>
			/// Add Unsigned Word
			/// </summary>
			ADDU = 0x21,
			/// <summary>
			/// Subtract Word
			/// </summary>
			SUB = 0x22,
			/// <summary>
			/// Subtract Unsigned Word
			/// </summary>
			SUBU = 0x23,
			/// <summary>
			/// And
			/// </summary>
			AND = 0x24,
			/// <summary>
			/// Or
			/// </summary>
			OR = 0x25,
			/// <summary>
			/// Exclusive OR
			/// </summary>
			XOR = 0x26,
			/// <summary>
			/// Not Or
			/// </summary>
			NOR = 0x27,
			/// <summary>
			/// Set on Less Than
			/// </summary>
			SLT = 0x2A,
			/// <summary>
			/// Set on Less Than Unsigned
			/// </summary>
			SLTU = 0x2B,
			/// <summary>
			/// Doubleword Add
			/// </summary>
			DADD = 0x2C,
			/// <summary>
			/// Doubleword Add Unsigned
			/// </summary>
			DADDU = 0x2D,
			/// <summary>
			/// Doubleword Subtract
			/// </summary>
			DSUB = 0x2E,
			/// <summary>
			/// Doubleword Subtract Unsigned
			/// </summary>
			DSUBU = 0x2F,
			/// <summary>
			/// Trap if Equal
			/// </summary>
			TEQ = 0x34,
			/// <summary>
			/// Doubleword Shift Left Logical
			/// </summary>
			DSLL = 0x38,
			/// <summary>
			/// Doubleword Shift Right Logical
			/// </summary>
			DSRL = 0x3A,

			/// <summary>
			/// Doubleword Shift Right Arithmetic
			/// </summary>
			DSRA = 0x3B,
			/// <summary>
			/// Doubleword Shift Left Logical +32
			/// </summary>
			DSLL32 = 0x3C,
			/// <summary>
			/// Doubleword Shift Right Logical +32
			/// </summary>
			DSRL32 = 0x3E,
			/// <summary>
			/// Doubleword Shift Right Arithmetic +32
			/// </summary>
			DSRA32 = 0x3F,
		}
	}
}
