/*
 * Cuts a flat run of instructions starting at a given address into function ranges in one linear
 * pass. Each instruction goes through a Skeleton whose handlers, wired in InitJumpTables, push
 * MaxPC out to the furthest branch or jump target and set _done when a return or a terminal jump
 * ends the function. Segregate then moves the PC up to MaxPC, copies the covered instructions into
 * a FunctionRange, skips zero words and starts the next range. The per-function flags are shared
 * between the handlers and Segregate and are cleared there between ranges.
 */
using System.Collections.Generic;

using SYRIRIA.MIPS.ISA;
using SYRIRIA.MIPS.InterpreterSkeleton;

namespace SYRIRIA.MIPS.FunctionSegregator
{
	public class Segregator
    {
        /// <summary>
        /// Half-open byte range [Start, End). Size is in bytes, so a filled Stream holds Size/4
        /// instructions.
        /// </summary>
        public class FunctionRange
        {
            public uint Start;
            public uint End;
            public List<Instruction> Stream;

            public uint Size
            {
                get { return End - Start; }
            }

            public override string ToString()
            {
                return string.Format("0x{0:X8} - 0x{1:X8}; {2}b", Start, End, Size);
            }


            public FunctionRange(uint s, uint e)
            {
                Start = s;
                End = e;
            }
            
        }

        private List<Instruction> _input;
        private List<FunctionRange> _output = new List<FunctionRange>();

        private uint _pc;
        private uint _max_pc;
        /// <summary>
        /// The setter only raises the value: a branch or jump can extend the function but never
        /// shorten it, and smaller assignments are ignored.
        /// </summary>
        private uint MaxPC
        {
            get { return _max_pc;}
            set { if (value > _max_pc) _max_pc = value; }
        }

        private Instruction _current;
        private Skeleton _skel = new Skeleton();

        private bool _done = false;
        private bool _have_return = false;

        /// <summary>
        /// Per-register flags indexed by register number: one for a register last set by LUI, and
        /// one for a register built from such a value by ADDIU.
        /// </summary>
        bool[] _have_lui = new bool[32];
        bool[] _have_built_value = new bool[32];

        #region JUMP TABLES
        private void InitJumpTables()
        {
            _skel.ThrowException = false;
            
            _skel.OpLUI = LUI;
            _skel.OpADDIU = ADDIU;

            _skel.OpBC1F = Branch;
            _skel.OpBC1FL = Branch;
            _skel.OpBC1T = Branch;
            _skel.OpBC1TL = Branch;
            _skel.OpBEQ = Branch;
            _skel.OpBEQL = Branch;
            _skel.OpBGEZ = Branch;
            _skel.OpBGEZL = Branch;
            _skel.OpBGTZ = Branch;
            _skel.OpBGTZL = Branch;
            _skel.OpBLEZ = Branch;
            _skel.OpBLEZL = Branch;
            _skel.OpBLTZ = Branch;
            _skel.OpBLTZL = Branch;
            _skel.OpBNE = Branch;
            _skel.OpBNEL = Branch;

            _skel.OpJ = Jump;
            _skel.OpJR = JR;
            _skel.OpERET = ERET;

        }

        private void LUI()
        {
            _have_lui[_current.RT] = true;
        }

        /// <summary>
        /// RS is tested before RT's LUI flag is cleared, so an ADDIU whose RS equals RT still marks
        /// the register as built.
        /// </summary>
        private void ADDIU()
        {
            if (_have_lui[_current.RS])
            {
                _have_built_value[_current.RT] = true;
            }

            _have_lui[_current.RT] = false;
        }

        /// <summary>
        /// _pc still holds the branch's own address here, because Segregate advances only after
        /// Execute returns.
        /// </summary>
        private void Branch()
        {
            MaxPC = (uint)(_pc + _current.BranchOffset);
        }

        /// <summary>
        /// Forces the top bit into the target, so 0x00012340 becomes 0x80012340. A backward jump
        /// that follows a noted return, once the PC is past the furthest target, ends the function,
        /// and MaxPC then covers the jump and its delay slot. Any other jump only extends MaxPC.
        /// </summary>
        private void Jump()
        {
            uint target = _current.Target | 0x80000000;
            if (target < _pc && _have_return && _pc > _max_pc)
            {
                MaxPC = _pc + 8;
                _done = true;
                return;
            }

            MaxPC = target;

            
        }

        /// <summary>
        /// A register-31 return ends the function only if no branch reaches past it, and MaxPC then
        /// covers the return and its delay slot (a return at 0x80001010 gives 0x80001018). If a
        /// branch reaches further, the return is only noted. A jump through a register built by LUI
        /// then ADDIU also ends the function.
        /// </summary>
        private void JR()
        {
            if (_current.RS == RegShorthand.RA)
            {
                if (MaxPC < _pc + 8)
                {
                    MaxPC = _pc + 8;
                    _done = true;
                    
                }
                else
                {
                    _have_return = true;
                }
                
            }
            else
            {
                if (_have_built_value[_current.RS])
                {
                    MaxPC = _pc + 8; _done = true;
                }
            }


        }

        /// <summary>
        /// Same rule as a register-31 return, but the range ends right after the ERET, with no
        /// delay-slot word added.
        /// </summary>
        private void ERET()
        {
            if (MaxPC < _pc + 4)
            {
                MaxPC = _pc + 4;
                _done = true;
            }
            else
            {
                _have_return = true;
            }
        }

        #endregion

        /// <summary>
        /// pos indexes _input for the current word, and range_start marks where the current range
        /// began. A range still open when the input runs out is not added to the output. Because _pc
        /// is left at or past end, a second call returns the same list without doing further work.
        /// </summary>
        public List<FunctionRange> Segregate()
        {
           
            int pos = 0;
            int range_start = 0;

            uint end = (uint)(_pc + (_input.Count * 4));
           
            FunctionRange r = new FunctionRange(_pc, _pc);

            while (_pc < end)
            {

                _current = _input[pos];
                
                _skel.Execute(_current);

                if (_done)
                {
                    // Steps to MaxPC, clamped to the input's end. For a range from 0x80001000
                    // whose return at 0x80001010 set MaxPC to 0x80001018, End becomes 0x80001018
                    // and Size is 24 bytes, so six instructions are copied from range_start.
                    while (_pc < MaxPC && _pc < end)
                    {
                        _pc += 4;
                        pos += 1;
                    }

                    
                    r.End = _pc;
                    r.Stream = new List<Instruction>();
                    
                    for (int i = 0; i < r.Size / 4; i++)
                    {
                        r.Stream.Add(_input[range_start + i]);
                    }

                    _output.Add(r);

                    _have_return = false;
                    _done = false;

                    // Zero words between functions are skipped, so the next range starts on a
                    // non-zero word.
                    while (_pc < end && _input[pos].Word == 0x00000000)
                    {
                        pos += 1;
                        _pc += 4;
                    }

                    if (_pc >= end)
                    {
                        break;
                    }

                    System.Array.Clear(_have_lui, 0, 32);
                    System.Array.Clear(_have_built_value, 0, 32);
                    
                    range_start = pos;
                    r = new FunctionRange(_pc, _pc);
                    MaxPC = 0;
                    
                }
                else
                {
                    _pc += 4; pos += 1;
                }
            }

            return _output;
        }

        /// <summary>
        /// Takes the array four bytes at a time and leaves the decoding of each word to the
        /// Instruction constructor.
        /// </summary>
        public Segregator(uint pc, byte[] instructions)
        {
            _pc = pc;
            _input = new List<Instruction>();
            for (int i = 0; i < instructions.Length; i += 4)
            {
                _input.Add(new Instruction(instructions, i));
            }

            InitJumpTables();
            
        }

        public Segregator(uint pc, uint[] instructions)
        {
            _pc = pc;
            _input = new List<Instruction>();
            for(int i = 0; i < instructions.Length; i++)
            {
                _input.Add(new Instruction(instructions[i]));
            }

            InitJumpTables();
        }

        /// <summary>
        /// Keeps the caller's list itself, so later changes to that list are seen here.
        /// </summary>
        public Segregator(uint pc, List<Instruction> instructions)
        {
            _pc = pc;
            _input = instructions;

            InitJumpTables();

        }
    }
}
