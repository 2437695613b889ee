/*
 * Splits a contiguous list of decoded MIPS instructions, starting at a given address, into a tree
 * of Blocks. Skeleton sends branch opcodes to Branch and everything else to Default, and both add
 * the instruction to the current block. A branch whose target lies inside the current block opens
 * a child block that covers the branch's range (a loop's body moves into it), and Perform climbs
 * back to the parent once the pc passes that child's end. Build the object, call Perform, then
 * read Result.
 */
using System.Collections.Generic;
using SYRIRIA.MIPS.InterpreterSkeleton;
using SYRIRIA.MIPS.ISA;

namespace SYRIRIA.MIPS.Decompiler.CFlowAnalyzer
{
    public class CFlow
    {
        private Block       _top = new Block();
        private Block       _current;

        private Skeleton    _skel = new Skeleton();

        private Instruction _insn;
        private uint        _pc;
        private uint        _pc_start;

        private List<Instruction> _input;
        
        private void InitJumpTables()
        {
            _skel.ThrowException = false;

            _skel.OpDefault = Default;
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
        }

        private Instruction GetInstruction(uint pc)
        {
            // The list index is the word distance from the start: with a start of 0x400, a pc of
            // 0x410 gives index 4.
            return _input[(((int)pc) - ((int)_pc_start)) / 4];
        }

        private void Branch()
        {
            _current.AddInstruction(_insn);
            // The delay slot goes into the same block as its branch. The extra _pc += 4 below,
            // together with the one in Perform, steps past the slot so it is not handled a second
            // time.
            _current.AddInstruction(GetInstruction(_pc + 4));

            // Are we jumping within our current block?
            if (_current.IsWithin((uint)((long)_pc + _insn.BranchOffset)))
            {
                Block oldcurrent = _current;
                Block newcurrent = oldcurrent.NewChildBlock();

                // This allows our block tree to be ordered by execution
                if (_insn.BranchOffset < 0)
                {
                    newcurrent.OffsetStart = (uint)((long)_pc + _insn.BranchOffset);
                    newcurrent.OffsetEnd = _pc + 8;

                    // The loop body, the branch and its slot are in the parent already: they move
                    // into the new block, which takes their place.
                    int first = oldcurrent.Entities.Count - 1;
                    for (int words = 0; words < (newcurrent.OffsetEnd - newcurrent.OffsetStart) / 4; )
                    {
                        BlockEntity e = oldcurrent.Entities[--first];
                        words += e.IsBlock ? Block.CountInstructions(e.EntityBlock) : 1;
                    }
                    List<BlockEntity> body = oldcurrent.Entities.GetRange(first, oldcurrent.Entities.Count - 1 - first);
                    oldcurrent.Entities.RemoveRange(first, body.Count);
                    newcurrent.Entities.AddRange(body);
                    foreach (BlockEntity e in body)
                    {
                        if (e.IsBlock)
                        {
                            oldcurrent.Children.Remove(e.EntityBlock);
                            newcurrent.Children.Add(e.EntityBlock);
                            e.EntityBlock.Parent = newcurrent;
                        }
                    }
                }
                else
                {
                    newcurrent.OffsetStart = _pc + 8;
                    newcurrent.OffsetEnd = (uint)((long)_pc + _insn.BranchOffset);
                }

                // The name comes from the start offset, for example "$L000000E0".
                newcurrent.Name = string.Format("$L{0:X8}", newcurrent.OffsetStart);

                _current = newcurrent;
            }

            _pc += 4;
        }

        private void Default()
        {
            _current.AddInstruction(_insn);
        }

        public Block Result { get { return _top; } }

        public CFlow(uint pc, List<Instruction> insns)
        {
            InitJumpTables();

            _pc_start = pc;
            _input = insns;
        }

        public void Perform()
        {
            _pc = _pc_start;
            // The tree is rebuilt on every call, so Perform can be run more than once.
            _top = _current = new Block();
            _top.OffsetStart = _pc;
            _top.OffsetEnd = (uint)(_pc + (_input.Count * 4));

            while (_pc < _top.OffsetEnd)
            {
                // Climbs until _pc is inside the current block, and the instruction at _pc is
                // added there in the same pass. Reaching the end of the top block stops the walk.
                while (_pc >= _current.OffsetEnd)
                {
                    if (_current == _top)
                        return;

                    _current = _current.Parent;
                }
                
                // _insn must be set before Execute because the handlers read _insn and _pc rather
                // than taking arguments.
                _skel.Execute(_insn = GetInstruction(_pc));
                _pc += 4;
            }
        }
    }
}
