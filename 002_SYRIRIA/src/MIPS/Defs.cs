/*
 * Holds MIPS encoding constants as nested enums. Main lists primary opcode values, Special, Regimm
 * and the Cop enums list the secondary field values that some primary opcodes lead to, and Regs
 * names register numbers. The values follow the MIPS instruction encoding, so a decoder can cast
 * an extracted field straight to one of these types.
 */
using System.Collections.Generic;

namespace SYRIRIA.MIPS
{
	namespace ISA
	{
		namespace Def
		{
			public class Ops
			{
				/// <summary>
				/// Values are the top six bits of a word. _SPECIAL and _COP1 mark words whose
				/// operation is chosen by a further field, listed in Special and Cop1.
				/// </summary>
				public enum Main
				{
					_SPECIAL=0x0,
					_COP1=0x11,

					J=0x02,
					JAL=0x03,
					BEQ=0x04,
					BNE=0x05,
					BLEZ=0x06,
					BGTZ=0x07,
					ADDI=0x08,
					ADDIU=0x09,
					SLTI=0x0A,
					SLTIU=0x0B,
					ANDI=0x0C,
					ORI=0x0D,
					XORI=0x0E,
					LUI=0x0F,

					BEQL=0x14,
					BNEL=0x15,
					BLEZL=0x16,
					BGTZL=0x17,
					DADDI=0x18,
					DADDIU=0x19,
					LDL=0x1A,
					LDR=0x1B,

					LB=0x20,
					LH=0x21,
					LWL=0x22,
					LW=0x23,
					LBU=0x24,
					LHU=0x25,
					LWR=0x26,
					LWU=0x27,
					SB=0x28,
					SH=0x29,
					SWL=0x2A,
					SW=0x2B,
					SDL=0x2C,
					SDR=0x2D,
					SWR=0x2E,
					CACHE=0x2F,

					LL=0x30,
					LWC1=0x31,
					LDC1=0x35,
					LD=0x37,

					SC=0x38,
					SWC1=0x39,
					SDC1=0x3D,
					SD=0x3F
				}

				/// <summary>
				/// Values are the low six function bits, used when the primary opcode is 0. For
				/// example, 0x03E00008 (jr ra) has opcode 0 and function 0x08, which is JR.
				/// </summary>
				public enum Special
				{
					SLL=0x00,
					SRL=0x02,
					SRA=0x03,
					SLLV=0x04,
					SRLV=0x06,
					SRAV=0x07,

					JR=0x08,
					JALR=0x09,
					SYSCALL=0x0C,
					SYNC=0x0F,

					MFHI=0x10,
					MTHI=0x11,
					MFLO=0x12,
					MTLO=0x13,
					DSLLV=0x14,
					DSRLV=0x16,
					DSRAV=0x17,

					MULT=0x18,
					MULTU=0x19,
					DIV=0x1A,
					DIVU=0x1B,
					DMULT=0x1C,
					DMULTU=0x1D,
					DDIV=0x1E,
					DDIVU=0x1F,

					ADD=0x20,
					ADDU=0x21,
					SUB=0x22,
					SUBU=0x23,
					AND=0x24,
					OR=0x25,
					XOR=0x26,
					NOR=0x27,

					SLT=0x2A,
					SLTU=0x2B,
					DADD=0x2C,
					DADDU=0x2D,
					DSUB=0x2E,
					DSUBU=0x2F,
					TEQ=0x34,

					DSLL=0x38,
					DSRL=0x3A,
					DSRA=0x3B,
					DSLL32=0x3C,
					DSRL32=0x3E,
					DSRA32=0x3F
				}

				/// <summary>
				/// Values come from the rt field, bits 20 to 16, of branch words whose primary
				/// opcode is 1.
				/// </summary>
				public enum Regimm
				{
					BLTZ=0x00,
					BGEZ=0x01,
					BLTZL=0x02,
					BGEZL=0x03,
					BLTZAL=0x10,
					BGEZAL=0x11,
					BLTZALL=0x12,
					BGEZALL=0x13
				}

				/// <summary>
				/// Values come from the rs field, bits 25 to 21, under primary opcode 0x11; mtc1,
				/// for example, has rs 0x04.
				/// </summary>
				public enum Cop1
				{
					MFC1=0x00,
					DMFC1=0x01,
					CFC1=0x02,

					MTC1=0x04,
					DMTC1=0x05,
					CTC1=0x06,

					BC=0x08
				}

				/// <summary>
				/// Function values for the single format. ADD_S and ADD_D both use 0x00, so only
				/// the format field tells them apart.
				/// </summary>
				public enum Cop1_S
				{
					ADD_S=0x00,
					SUB_S=0x01,
					MUL_S=0x02,
					DIV_S=0x03,
					SQRT_S=0x04,
					ABS_S=0x05,
					MOV_S=0x06,
					NEG_S=0x07,
					ROUND_L_S=0x08,
					TRUNC_L_S=0x09,
					CEIL_L_S=0x0A,
					FLOOR_L_S=0x0B,
					ROUND_W_S=0x0C,
					TRUNC_W_S=0x0D,
					CEIL_W_S=0x0E,
					FLOOR_W_S=0x0F,

					CVT_D_S=0x21,
					CVT_W_S=0x24,
					CVT_L_S=0x25,
					C_F_S=0x30,
					C_UN_S=0x31,
					C_EQ_S=0x32,
					C_UEQ_S=0x33,
					C_OLT_S=0x34,
					C_ULT_S=0x35,
					C_OLE_S=0x36,
					C_ULE_S=0x37,
					C_SF_S=0x38,
					C_NGLE_S=0x39,
					C_SEQ_S=0x3A,
					C_NGL_S=0x3B,
					C_LT_S=0x3C,
					C_NGE_S=0x3D,
					C_LE_S=0x3E,
					C_NGT_S=0x3F
				}

				public enum Cop1_D
				{
					ADD_D=0x00,
					SUB_D=0x01,
					MUL_D=0x02,
					DIV_D=0x03,
					SQRT_D=0x04,
					ABS_D=0x05,
					MOV_D=0x06,
					NEG_D=0x07,
					ROUND_L_D=0x08,
					TRUNC_L_D=0x09,
					CEIL_L_D=0x0A,
					FLOOR_L_D=0x0B,
					ROUND_W_D=0x0C,
					TRUNC_W_D=0x0D,
					CEIL_W_D=0x0E,
					FLOOR_W_D=0x0F,

					CVT_S_D=0x20,
					CVT_W_D=0x24,
					CVT_L_D=0x25,
					C_F_D=0x30,
					C_UN_D=0x31,
					C_EQ_D=0x32,
					C_UEQ_D=0x33,
					C_OLT_D=0x34,
					C_ULT_D=0x35,
					C_OLE_D=0x36,
					C_ULE_D=0x37,
					C_SF_D=0x38,
					C_NGLE_D=0x39,
					C_SEQ_D=0x3A,
					C_NGL_D=0x3B,
					C_LT_D=0x3C,
					C_NGE_D=0x3D,
					C_LE_D=0x3E,
					C_NGT_D=0x3F
				}

				/// <summary>
				/// Only the conversions are listed for the word and long formats.
				/// </summary>
				public enum Cop1_W
				{
					CVT_S_W=0x20,
					CVT_D_W=0x21
				}

				public enum Cop1_L
				{
					CVT_S_L=0x20,
					CVT_D_L=0x21
				}

				/// <summary>
				/// Values are the rt field of a coprocessor branch, where bit 0 selects true and
				/// bit 1 selects the likely form.
				/// </summary>
				public enum BC		// branch on coprocessor z condition code
				{
					BC1C=0x00,
					BC1T=0x01,
					BC1FL=0x02,
					BC1TL=0x03
				}

				/// <summary>
				/// Values are the rs field of a coprocessor 0 word; TLB leads on to the TLB enum
				/// below.
				/// </summary>
				public enum Cop0
				{
					MFC0=0x00,
					MTC0=0x04,
					TLB=0x10
				}

				/// <summary>
				/// Values are the function field that selects the operation once Cop0 is TLB.
				/// </summary>
				public enum TLB // copz z operation (used when coprocessor z is CP0)
				{
					TLBR=0x01,
					TLBWI=0x02,
					TLBWR=0x06,
					TLBP=0x08,
					ERET=0x18
				}
			}

			public class Regs
			{
				/// <summary>
				/// Several names share a number (R0 and ZERO are both 0, FP and S8 both 30), so
				/// turning a number back into a name may give either one.
				/// </summary>
				public enum GPR
				{
					R0=0,
					ZERO=0,		//Hard-wired

					AT=1,		//Assembler reserved

					V0=2,
					V1=3,

/*arg regs*/A0=4, A1=5, A2=6, A3=7,

					T0=8,
					T1=9,
					T2=10,
					T3=11,
					T4=12,
					T5=13,
					T6=14,
					T7=15,

					S0=16,
					S1=17,
					S2=18,
					S3=19,
					S4=20,
					S5=21,
					S6=22,
					S7=23,

					T8=24,
					T9=25,

					K0=26,		//Kernel reserved
					K1=27,		//Kernel reserved

					GP=28,		//Global pointer
					SP=29,		//Stack pointer
					FP=30,		//Frame pointer
					S8=30,		//Saved reg 8

					RA=31		//Return address
				}

				/// <summary>
				/// Only the first five coprocessor 0 register numbers are named.
				/// </summary>
				public enum Cop0
				{
					C0_INX=0,
					C0_RAND=1,
					C0_ENTRYLO0=2,
					C0_ENTRYLO1=3,
					C0_CONTEXT=4
				}
			}
		}
	}
}
