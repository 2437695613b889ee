/*
 * Names every MIPS instruction this program knows as an enum value, and gives the conventional
 * names of the 32 general-purpose register numbers as constants. The two are independent: InsnID
 * identifies an instruction, and RegShorthand gives the numbers used as register operands.
 */
using System;

namespace SYRIRIA.MIPS.ISA
{
    /// <summary>
    /// Members after Undefined number from 0 in declaration order, so inserting or reordering a
    /// member shifts the value of every later one.
    /// </summary>
    public enum InsnID
    {
        /// <summary>
        /// At -1 this value lies outside the 0-based run of real instructions, so it never collides
        /// with one.
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// J takes 0 and JAL takes 1; numbering then continues line by line with no gaps.
        /// </summary>
        J, JAL,
        BEQ, BNE, BLEZ, BGTZ,
        ADDI, ADDIU, SLTI, SLTIU,
        ANDI, ORI, XORI, LUI,
        BEQL, BNEL, BLEZL, BGTZL,
        DADDI, DADDIU,
        LDL, LDR, LB, LH, LWL, LW, LBU, LHU, LWR, LWU,
        SB, SH, SWL, SW, SDL, SDR, SWR,
        CACHE,
        LL, LWC1, LDC1, LD,
        SC, SWC1, SDC1, SD,
        SLL, SRL, SRA, SLLV, SRLV, SRAV,
        JR, JALR, SYSCALL, SYNC,
        MFHI, MTHI, MFLO, MTLO, DSLLV, DSRLV, DSRAV,
        MULT, MULTU, DIV, DIVU, DMULT, DMULTU, DDIV, DDIVU,
        ADD, ADDU, SUB, SUBU, AND, OR, XOR, NOR, SLT, SLTU,
        DADD, DADDU, DSUB, DSUBU,
        TEQ, DSLL, DSRL, DSRA, DSLL32, DSRL32, DSRA32,
        BLTZ, BGEZ, BLTZL, BGEZL, BLTZAL, BGEZAL, BLTZALL, BGEZALL,
        MFC0, MTC0, TLB,
        MFC1, DMFC1, CFC1, MTC1, DMTC1, CTC1, BC,
        ADD_S, SUB_S, MUL_S, DIV_S, SQRT_S, ABS_S, MOV_S, NEG_S,
        ROUND_L_S, TRUNC_L_S, CEIL_L_S, FLOOR_L_S,
        ROUND_W_S, TRUNC_W_S, CEIL_W_S, FLOOR_W_S,
        CVT_D_S, CVT_W_S, CVT_L_S,
        C_F_S, C_UN_S, C_EQ_S, C_UEQ_S, C_OLT_S, C_ULT_S, C_OLE_S, C_ULE_S,
        C_SF_S, C_NGLE_S, C_SEQ_S, C_NGL_S, C_LT_S, C_NGE_S, C_LE_S, C_NGT_S,
        ADD_D, SUB_D, MUL_D, DIV_D, SQRT_D, ABS_D, MOV_D, NEG_D,
        ROUND_L_D, TRUNC_L_D, CEIL_L_D, FLOOR_L_D,
        ROUND_W_D, TRUNC_W_D, CEIL_W_D, FLOOR_W_D,
        CVT_S_D, CVT_W_D, CVT_L_D,
        C_F_D, C_UN_D, C_EQ_D, C_UEQ_D, C_OLT_D, C_ULT_D, C_OLE_D, C_ULE_D,
        C_SF_D, C_NGLE_D, C_SEQ_D, C_NGL_D, C_LT_D, C_NGE_D, C_LE_D, C_NGT_D,
        CVT_S_W, CVT_D_W, CVT_S_L, CVT_D_L,
        BC1F, BC1T, BC1FL, BC1TL,
        TLBR, TLBWI, TLBWR, TLBP, ERET,
    }

    /// <summary>
    /// Each constant is a register index from 0 to 31, typed UInt32.
    /// </summary>
    public static class RegShorthand
    {
        public const UInt32 R0 = 0;
        public const UInt32 AT =  1;
        public const UInt32 V0 =  2;
        public const UInt32 V1 =  3;
        public const UInt32 A0 =  4;
        public const UInt32 A1 =  5;
        public const UInt32 A2 =  6;
        public const UInt32 A3 =  7;
        public const UInt32 T0 =  8;
        public const UInt32 T1 =  9;
        public const UInt32 T2 = 10;
        public const UInt32 T3 = 11;
        public const UInt32 T4 = 12;
        public const UInt32 T5 = 13;
        public const UInt32 T6 = 14;
        public const UInt32 T7 = 15;
        public const UInt32 S0 = 16;
        public const UInt32 S1 = 17;
        public const UInt32 S2 = 18;
        public const UInt32 S3 = 19;
        public const UInt32 S4 = 20;
        public const UInt32 S5 = 21;
        public const UInt32 S6 = 22;
        public const UInt32 S7 = 23;
        public const UInt32 T8 = 24;
        public const UInt32 T9 = 25;
        public const UInt32 K0 = 26;
        public const UInt32 K1 = 27;
        public const UInt32 GP = 28;
        public const UInt32 SP = 29;
        /// <summary>
        /// FP and S8 are two names for the same register 30, so turning a number back into a name
        /// cannot be done uniquely.
        /// </summary>
        public const UInt32 FP = 30;
        public const UInt32 S8 = 30;
        /// <summary>
        /// By MIPS convention, JAL and JALR write their return address to register 31.
        /// </summary>
        public const UInt32 RA = 31;
    }
}
