/*
 * Carries one disassembled instruction as two strings, the mnemonic and its operand text, which
 * the block listing prints side by side.
 */
namespace SYRIRIA.MIPS.Disassembler
{
    public class DisassemblerOutput
    {
        string _opcode;
        string _operands;

        public string Opcode
        {
            get
            {
                return _opcode;
            }
            set
            {
                _opcode = value;
            }
        }
        public string Operands
        {
            get
            {
                return _operands;
            }
            set
            {
                _operands = value;
            }
        }

        /// <summary>
        /// Starts both parts as empty strings rather than null, so a listing can format them
        /// without checks.
        /// </summary>
        public DisassemblerOutput()
        {
            _opcode = "";
            _operands = "";
        }
        public DisassemblerOutput(string op, string opr)
        {
            _opcode = op;
            _operands = opr;
        }
    }
}
