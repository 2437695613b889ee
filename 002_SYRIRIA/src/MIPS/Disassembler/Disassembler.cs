/*
 * Turns one instruction into its mnemonic and operand text. The Skeleton decodes the word; each
 * slot that an ISA.Def.Ops enum names gets a handler that prints that enum name in lower case, and
 * a word that no table names falls to the default handler and prints as data.
 */
using System;
using System.Reflection;
using SYRIRIA.MIPS.InterpreterSkeleton;
using SYRIRIA.MIPS.ISA;
using SYRIRIA.MIPS.ISA.Def;

namespace SYRIRIA.MIPS.Disassembler
{
    public class Disassembler
    {
        private Skeleton _skel = new Skeleton();
        private uint _pc;
        private DisassemblerOutput _output;
        /// <summary>
        /// GPR names by number, the first RegShorthand name of each, so 30 is fp rather than s8.
        /// </summary>
        private string[] _gpr = new string[32];

        public Disassembler()
        {
            foreach (FieldInfo f in typeof(RegShorthand).GetFields())
            {
                uint n = (uint)f.GetValue(null);
                if (_gpr[n] == null)
                    _gpr[n] = "$" + f.Name.ToLower();
            }

            _skel.ThrowException = false;
            _skel.OpDefault = () => Emit(".word", string.Format("0x{0:X8}", _skel.Instruction.Word));
            Register(_skel.OpcodesMain, typeof(Ops.Main), MainOperands);
            Register(_skel.OpcodesSpecial, typeof(Ops.Special), SpecialOperands);
            Register(_skel.OpcodesRegimm, typeof(Ops.Regimm), name => Gpr(I.RS) + ", " + BranchTarget());
            Register(_skel.OpcodesCop0, typeof(Ops.Cop0), name => Gpr(I.RT) + ", $" + I.RD);
            Register(_skel.OpcodesTlb, typeof(Ops.TLB), name => "");
            Register(_skel.OpcodesCop1, typeof(Ops.Cop1), name => Gpr(I.RT) + ", " + (name.StartsWith("C") ? "$" + I.RD : Fpr(I.RD)));
            Register(_skel.OpcodesCop1_BC, typeof(Ops.BC), name => BranchTarget());
            Register(_skel.OpcodesCop1_S, typeof(Ops.Cop1_S), FormatOperands);
            Register(_skel.OpcodesCop1_D, typeof(Ops.Cop1_D), FormatOperands);
            Register(_skel.OpcodesCop1_W, typeof(Ops.Cop1_W), FormatOperands);
            Register(_skel.OpcodesCop1_L, typeof(Ops.Cop1_L), FormatOperands);
        }

        private Instruction I { get { return _skel.Instruction; } }

        /// <summary>
        /// Gives each slot that the enum names a handler printing that name; slots that already
        /// hold the Skeleton's bridges into the next table stay as they are.
        /// </summary>
        private void Register(Skeleton.InstructionHandler[] table, Type ops, Func<string, string> operands)
        {
            foreach (int value in Enum.GetValues(ops))
            {
                if (table[value] != null)
                    continue;
                string name = Enum.GetName(ops, value);
                string mnemonic = name.ToLower().Replace('_', '.');
                table[value] = () => Emit(mnemonic, operands(name));
            }
        }

        private void Emit(string opcode, string operands)
        {
            _output = new DisassemblerOutput(opcode, operands);
        }

        private string Gpr(uint n) { return _gpr[n]; }
        private string Fpr(uint n) { return "$f" + n; }
        private string Signed(uint imm) { return ((short)imm).ToString(); }
        private string Hex(uint value) { return string.Format("0x{0:X}", value); }
        private string BranchTarget() { return string.Format("0x{0:X8}", (uint)(_pc + I.BranchOffset)); }

        private string MainOperands(string name)
        {
            switch ((Ops.Main)I.Opcode)
            {
                case Ops.Main.J:
                case Ops.Main.JAL:
                    return string.Format("0x{0:X8}", I.Target | (_pc & 0xF0000000));
                case Ops.Main.BEQ:
                case Ops.Main.BNE:
                case Ops.Main.BEQL:
                case Ops.Main.BNEL:
                    return Gpr(I.RS) + ", " + Gpr(I.RT) + ", " + BranchTarget();
                case Ops.Main.BLEZ:
                case Ops.Main.BGTZ:
                case Ops.Main.BLEZL:
                case Ops.Main.BGTZL:
                    return Gpr(I.RS) + ", " + BranchTarget();
                case Ops.Main.ANDI:
                case Ops.Main.ORI:
                case Ops.Main.XORI:
                    return Gpr(I.RT) + ", " + Gpr(I.RS) + ", " + Hex(I.Immediate);
                case Ops.Main.LUI:
                    return Gpr(I.RT) + ", " + Hex(I.Immediate);
                case Ops.Main.LWC1:
                case Ops.Main.LDC1:
                case Ops.Main.SWC1:
                case Ops.Main.SDC1:
                    return Fpr(I.RT) + ", " + Signed(I.Immediate) + "(" + Gpr(I.Base) + ")";
                case Ops.Main.CACHE:
                    return Hex(I.RT) + ", " + Signed(I.Immediate) + "(" + Gpr(I.Base) + ")";
            }
            // The rest of the immediate forms: arithmetic below LDL, loads and stores from it on.
            if (I.Opcode < (uint)Ops.Main.LDL)
                return Gpr(I.RT) + ", " + Gpr(I.RS) + ", " + Signed(I.Immediate);
            return Gpr(I.RT) + ", " + Signed(I.Immediate) + "(" + Gpr(I.Base) + ")";
        }

        private string SpecialOperands(string name)
        {
            switch ((Ops.Special)I.Func)
            {
                case Ops.Special.SLL:
                case Ops.Special.SRL:
                case Ops.Special.SRA:
                case Ops.Special.DSLL:
                case Ops.Special.DSRL:
                case Ops.Special.DSRA:
                case Ops.Special.DSLL32:
                case Ops.Special.DSRL32:
                case Ops.Special.DSRA32:
                    return Gpr(I.RD) + ", " + Gpr(I.RT) + ", " + I.ShAmt;
                case Ops.Special.SLLV:
                case Ops.Special.SRLV:
                case Ops.Special.SRAV:
                case Ops.Special.DSLLV:
                case Ops.Special.DSRLV:
                case Ops.Special.DSRAV:
                    return Gpr(I.RD) + ", " + Gpr(I.RT) + ", " + Gpr(I.RS);
                case Ops.Special.JR:
                case Ops.Special.MTHI:
                case Ops.Special.MTLO:
                    return Gpr(I.RS);
                case Ops.Special.JALR:
                    return Gpr(I.RD) + ", " + Gpr(I.RS);
                case Ops.Special.MFHI:
                case Ops.Special.MFLO:
                    return Gpr(I.RD);
                case Ops.Special.SYSCALL:
                case Ops.Special.SYNC:
                    return "";
            }
            // MULT to DDIVU and TEQ compare or multiply two sources; the rest write RD.
            if (I.Func < (uint)Ops.Special.ADD || I.Func == (uint)Ops.Special.TEQ)
                return Gpr(I.RS) + ", " + Gpr(I.RT);
            return Gpr(I.RD) + ", " + Gpr(I.RS) + ", " + Gpr(I.RT);
        }

        /// <summary>
        /// The cop1 formats: fd is the ShAmt field, fs the RD field and ft the RT field.
        /// </summary>
        private string FormatOperands(string name)
        {
            if (name.StartsWith("C_"))
                return Fpr(I.RD) + ", " + Fpr(I.RT);
            if (I.Func < 4)
                return Fpr(I.ShAmt) + ", " + Fpr(I.RD) + ", " + Fpr(I.RT);
            return Fpr(I.ShAmt) + ", " + Fpr(I.RD);
        }

        public DisassemblerOutput Disassemble(uint pc, Instruction insn)
        {
            _pc = pc;
            _skel.Execute(insn);
            return _output;
        }
    }
}
