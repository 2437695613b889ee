using System;
using System.Collections.Generic;

namespace SYRIRIA.MIPS.ISA.Def
{
	/// <summary>
	/// Internal constants for MIPS registers.
	/// <remarks>
	/// Note: This class is jsut a container for other enum definitions and is not actually a C# class.</remarks>
	/// </summary>
	public class Regs
	{
		/// <summary>
		/// Coprocessor 0 register indicies.
		/// </summary>
		public enum Cop0 : int
		{
			/// <summary>
			/// TLB access index.
			/// </summary>
			C0_INX = 0x00,
			/// <summary>
			/// TLB random index register.
			/// </summary>
			C0_RAND = 0x01,
			/// <summary>
			/// TLB entry accessed by MT1/MF1 at page referenced by the Random Index 
			/// </summary>
			C0_ENTRYLO0 = 0x02,
			/// <summary>
			/// TLB entry accessed by MT1/MF1 at page Random Index+1
			/// </summary>
			C0_ENTRYLO1 = 0x03,
			/// <summary>
			/// Points to page table entry for current VI address.
			/// </summary>
			C0_CONTEXT = 0x04,
		}
		/// <summary>
		/// General purpose registers indicies.
		/// </summary>
		public enum GPR : int
		{
			/// <summary>
			/// Always zero (0)
			/// </summary>
			R0 = 0x00,
			/// <summary>
			/// Always zero (0)
			/// </summary>
			ZERO = 0x00,
			/// <summary>
			/// Reversed for the assembler (Stands for "Assembler Temporary").
			/// </summary>
			AT = 0x01,
			/// <summary>
			/// Function returns, expression evaluation.
			/// </summary>
			V0 = 0x02,
			/// <summary>
			/// Function returns, expression evaluation.
			/// </summary>
			V1 = 0x03,
			/// <summary>
			/// Subroutine argument 1.
			/// </summary>
			A0 = 0x04,
			/// <summary>
			/// Subroutine argument 2.
			/// </summary>
			A1 = 0x05,
			/// <summary>
			/// Subroutine argument 3.
			/// </summary>
			A2 = 0x06,
			/// <summary>
			/// Subroutine argument 4.
			/// </summary>
			A3 = 0x07,
			/// <summary>
			/// Temporary registers (not preserved across subroutine calls).
			/// </summary>
			T0 = 0x08,
			/// <summary>
			/// Temporary registers (not preserved across subroutine calls).
			/// </summary>
			T1 = 0x09,
			/// <summary>
			/// Temporary registers (not preserved across subroutine calls).
			/// </summary>
			T2 = 0x0A,
			/// <summary>
			/// Temporary registers (not preserved across subroutine calls).
			/// </summary>
			T3 = 0x0B,
			/// <summary>
			/// Temporary registers (not preserved across subroutine calls).
			/// </summary>
			T4 = 0x0C,
			/// <summary>
			/// Temporary registers (not preserved across subroutine calls).
			/// </summary>
			T5 = 0x0D,
			/// <summary>
			/// Temporary registers (not preserved across subroutine calls).
			/// </summary>
			T6 = 0x0E,
			/// <summary>
			/// Temporary registers (not preserved across subroutine calls).
			/// </summary>
			T7 = 0x0F,
			/// <summary>
			/// Saved values (preserved across subroutine calls).
			/// </summary>
			S0 = 0x10,
			/// <summary>
			/// Saved values (preserved across subroutine calls).
			/// </summary>
			S1 = 0x11,
			/// <summary>
			/// Saved values (preserved across subroutine calls).
			/// </summary>
			S2 = 0x12,
			/// <summary>
			/// Saved values (preserved across subroutine calls).
			/// </summary>
			S3 = 0x13,
			/// <summary>
			/// Saved values (preserved across subroutine calls).
			/// </summary>
			S4 = 0x14,
			/// <summary>
			/// Saved values (preserved across subroutine calls).
			/// </summary>
			S5 = 0x15,
			/// <summary>
			/// Saved values (preserved across subroutine calls).
			/// </summary>
			S6 = 0x16,
			/// <summary>
			/// Saved values (preserved across subroutine calls).
			/// </summary>
			S7 = 0x17,
			/// <summary>
			/// Temporary registers (not preserved across subroutine calls).
			/// </summary>
			T8 = 0x18,
			/// <summary>
			/// Temporary registers (not preserved across subroutine calls).
			/// </summary>
			T9 = 0x19,
			/// <summary>
			/// Reserved for kernel (OS). Do not use.
			/// </summary>
			K0 = 0x1A,
			/// <summary>
			/// Reserved for kernel (OS). Do not use.
			/// </summary>
			K1 = 0x1B,
			/// <summary>
			/// Global pointer. Some runtime systems maintain this to point to static data.
			/// </summary>
			GP = 0x1C,
			/// <summary>
			/// Stack pointer.
			/// </summary>
			SP = 0x1D,
			/// <summary>
			/// Frame pointer, if not used should be saved like any other S register.
			/// </summary>
			FP = 0x1E,
			/// <summary>
			/// Saved values (preserved across subroutine calls).
			/// </summary>
			S8 = 0x1E,
			/// <summary>
			/// Return address (used by the JAL, JALR, and BCzAL instructions).
			/// </summary>
			RA = 0x1F,
		}
	}
}
